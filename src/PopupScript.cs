/*
 * Base popup that sets its title and body text and shows or hides itself. It fades through an
 * optional CanvasGroup, and without one it turns the GameObject on or off at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupScript : MonoBehaviour
{
    public Text titleText;
    public Text mainText;
    public CanvasGroup group;

    public void Show()
    {
        gameObject.SetActive(true);
        if (group != null)
        {
            // Alpha is reset to zero first so that the fade-in starts from fully transparent.
            group.alpha = 0;
            FadeIn();
        }
    }

    public void Hide()
    {
        if (group != null)
            StartCoroutine(FadeOut());
        else
            gameObject.SetActive(false);
    }

    public void InitText(string title, string text)
    {
        if (titleText != null)
            titleText.text = title;
        // A null text leaves the body unchanged, while the title is written even when null if its
        // field exists.
        if (text != null)
            mainText.text = text;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void FadeIn()
    {
        if (group != null)
            StartCoroutine(group.Fade(0.75f, true, true));
    }

    public IEnumerator FadeOut()
    {
        if (group != null)
            yield return StartCoroutine(group.Fade(0.75f, false, true));
        // One extra frame passes after the fade before the object is deactivated.
        yield return null;
        gameObject.SetActive(false);
    }
}
