/*
 * Draws a line between two stars on the 7-by-3 grid and animates it through the image fill. It
 * fills over a given duration, then empties from the other end over minTime and destroys itself.
 * Grid size comes from a static cache of the stars container's rect, which all links and
 * StarHoldContainer share. The line's color follows combo and multi-tap state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StarLink : MonoBehaviour {

    public CanvasGroup group;
    public Animator anim;
    public RectTransform rect;
    public Image image;
    public float minTime = 0.4f;

    public Color baseColor;
    public Color comboColor;
    public Color multiColor;

    public bool isMulti;

    public float goalTime;

    private bool started;
    private bool destroying;

    /// <summary>
    /// Cached container rect. A width of zero means it has not been read yet, so R reads it on
    /// first access; the setter discards any value.
    /// </summary>
    private static Rect r;
    public static Rect R {
        get {
            if (r.width == 0)
                r = GameUtilities.starsContainer.GetComponent<RectTransform>().rect;
            return r;
        }
        set { }
    }

    private static float yFactor = 0;
    public static float YFactor {
        get {
            if(yFactor == 0) {
                r = GameUtilities.starsContainer.GetComponent<RectTransform>().rect;
                // Half the ratio of cell width to cell height. It is computed once, and computing
                // it also refreshes the shared rect cache.
                yFactor = (r.width / 7) / (r.height / 3) / 2;
            }
            return yFactor;
        }
    }

    /// <summary>
    /// Hides the link for one frame while it switches to the multi-tap color and the LinkDouble
    /// animation at full fill, then shows it.
    /// </summary>
    public IEnumerator SetMulti() {
        group.alpha = 0;

        SetMultiColor();
        anim.speed = 2f / GameUtilities.starOffset;
        anim.Play("LinkDouble");
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, 30);
        image.fillAmount = 1f;

        yield return null;

        group.alpha = 1;
    }

    public void StartLink(float time) {
        if (started)
            return;
        
        // A negative sum is clamped to zero, so Animate fills instantly; the fill starts with no
        // initial wait.
        float duration = goalTime + time;

        StartCoroutine(Animate(duration < 0 ? 0 : duration, 0));
    }

    public void Kill() {
        try {
            if (gameObject != null)
                Destroy(gameObject);
        } catch { }
    }

    public void SetPosition(Vector2 star, Vector2 nextStar) {
        SetPosition((int)star.x, 2 - (int)star.y, (int)nextStar.x, 2 - (int)nextStar.y);
    }
    public void SetPosition(int x, int y, int x2, int y2) {
        //y to 2 - y because image needs to be flipped (it starts at bottom left, not top left)
        Vector2 pos = new Vector2((x + .5f) / 7, ((y / 3f) + .16666667f));
        rect.anchorMin = pos;
        rect.anchorMax = pos;

        Vector2 diff = new Vector2((x2 - x) * R.width / 7, (y2 - y) * R.height / 3);
        float angle = Mathf.Atan2(diff.y, diff.x) * 180 / Mathf.PI;
        float distance = diff.magnitude;

        rect.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        rect.sizeDelta = new Vector2(distance, 15);
    }

    public IEnumerator Animate(float time = 1, float waitTime = .5f) {
        yield return new WaitForSeconds(waitTime);

        for (float t = 0; t < time; t += Time.deltaTime) {
            float v = t / time;
            // Smootherstep 6v^5 - 15v^4 + 10v^3 eases in and out: v = 0.5 stays 0.5 and the curve
            // ends exactly at 1.
            v = v * v * v * (v * (6f * v - 15f) + 10f);

            image.fillAmount = v;

            yield return null;
        }
        image.fillAmount = 1f;
        // Switching the fill origin makes the emptying pass measured from the opposite end.
        image.fillOrigin = 1;

        time = minTime;

        for (float t = 0; t < time; t += Time.deltaTime) {
            float v = t / time;
            v = v * v * v * (v * (6f * v - 15f) + 10f);

            image.fillAmount = 1.0f - v;

            yield return null;
        }

        image.fillAmount = 0;

        //Destroy object when link finishes animation.
        if (gameObject != null)
            Destroy(gameObject);
    }

    public void SetColorCombo() {
        image.color = comboColor;
    }
    public void SetColorNormal() {
        image.color = isMulti ? multiColor : baseColor;
    }
    public void SetMultiColor() {
        isMulti = true;
        image.color = multiColor;
    }

    public void ComboMessage(bool comboActive) {
        if (comboActive)
            SetColorCombo();
        else
            SetColorNormal();
    }

}
