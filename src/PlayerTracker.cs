using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's progress line: its marker follows the music from start to end, and the collectible stars sit on
/// it at their times and light up when caught.
/// </summary>
public class PlayerTracker : MonoBehaviour
{
    public Slider slider;
    public Image[] stars;
    public Color emptyColor = new Color(1, 1, 1, .3f), collectedColor = Color.white;
    float start, end;

    public void Init(List<float> collectibleStars, float start, float end)
    {
        this.start = start;
        this.end = end;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(i < collectibleStars.Count);
            if (i >= collectibleStars.Count) continue;
            RectTransform r = stars[i].rectTransform;
            float x = (collectibleStars[i] - start) / (end - start);
            r.anchorMin = new Vector2(x, r.anchorMin.y);
            r.anchorMax = new Vector2(x, r.anchorMax.y);
        }
        Reset();
    }

    public void Reset()
    {
        foreach (Image s in stars) s.color = emptyColor;
    }

    public void Collect(int id)
    {
        stars[id].color = collectedColor;
    }

    void Update()
    {
        if (end > start) slider.value = (GameUtilities.GetCurrentAudioTime() - start) / (end - start);
    }
}
