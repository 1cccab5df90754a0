/*
 * Moves a text label and its flare onto one of several star markers, fading both out at the
 * previous star and back in at the new one. The fades run on unscaled time, so they still advance
 * when the time scale is zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StarInfo : MonoBehaviour
{
    public GameObject[] star;
    public RectTransform rect;
    public Text textComponent;
    public CanvasGroup canvasGroup;
    public bool starDisplayed;
    public RectTransform flare;
    public RitualFlare flareScript;
    public float fadeDuration = 0.3f;

    public IEnumerator Init(int otherStar, string text)
    {
        // On the first call nothing is visible yet, so the fade-out is skipped and only the flag
        // is set.
        if (starDisplayed)
        {
            // Alpha and brightness fall linearly, so with a fadeDuration of 0.3 a t of 0.15 gives
            // 0.5. A fadeDuration of zero skips this loop entirely.
            for (float t = 0f; t < fadeDuration; t += Time.unscaledDeltaTime)
            {
                canvasGroup.alpha = 1.0f - t / fadeDuration;
                flareScript.brightness = 1.0f - t / fadeDuration;
                yield return null;
            }
        }
        else
        {
            starDisplayed = true;
        }

        canvasGroup.alpha = 0f;

        // otherStar indexes the star array and must be within its bounds.
        RectTransform otherRect = star[otherStar].GetComponent<RectTransform>();

        rect.localPosition = otherRect.localPosition;
        flare.localPosition = otherRect.localPosition;
        textComponent.text = text;

        for (float t = 0f; t < fadeDuration; t += Time.unscaledDeltaTime)
        {
            canvasGroup.alpha = t / fadeDuration;
            flareScript.brightness = t / fadeDuration;
            yield return null;
        }

        // The loop ends before t reaches fadeDuration, so alpha and brightness are set to exactly 1
        // here.
        canvasGroup.alpha = 1f;
        flareScript.brightness = 1f;
        yield return null;
    }

    /// <summary>
    /// Snaps the label and flare to a star at once, with no fade and without changing the text or
    /// starDisplayed.
    /// </summary>
    public void SetPosition(int otherStar)
    {
        RectTransform otherRect = star[otherStar].GetComponent<RectTransform>();

        rect.localPosition = otherRect.localPosition;
        flare.localPosition = otherRect.localPosition;
    }
}
