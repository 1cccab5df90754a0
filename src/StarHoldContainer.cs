/*
 * Places a bar on a 7-column, 3-row star grid so it runs from one cell toward another, keeps the
 * attached star upright, and sizes the bar, star and particle trail from the distance and the
 * screen aspect ratio.
 */
using UnityEngine;

public class StarHoldContainer : MonoBehaviour {
    public RectTransform rect;

    public StarScript starScript;
    public RectTransform starTransform;
    public ParticleSystemRenderer particle;

    public void SetPosition(Vector2 star, Vector2 nextStar) {
        SetPosition((int)star.x, 2 - (int)star.y, (int)nextStar.x, 2 - (int)nextStar.y);
    }
    public void SetPosition(int x, int y, int x2, int y2) {
        //y to 2 - y because image needs to be flipped (it starts at bottom left, not top left)
        Vector2 pos = new Vector2((x + .5f) / 7, ((y / 3f) + .16666667f));
        rect.anchorMin = pos;
        rect.anchorMax = pos;

        Vector2 diff = new Vector2((x2 - x) * StarLink.R.width / 7, (y2 - y) * StarLink.R.height / 3);

        float angle = Mathf.Atan2(diff.y, diff.x) * 180 / Mathf.PI;
        float distance = diff.magnitude;

        rect.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        // Counter-rotating cancels the bar's rotation so the star stays level.
        starTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));

        Vector2 d = starTransform.sizeDelta;
        // On a 16:9 screen this gives 120 / 1.778 - 30 = 37.5.
        d.y = 120f / ((float)UnityEngine.Screen.width / UnityEngine.Screen.height) - 30;
        starTransform.sizeDelta = d;

        rect.sizeDelta = new Vector2(distance, 30);

        // Dividing by 4:3 makes the aspect factor exactly 1 on a 4:3 screen.
        particle.lengthScale = distance * -0.0755f * ((float)UnityEngine.Screen.width / UnityEngine.Screen.height / 1.3333334f);
    }
}
