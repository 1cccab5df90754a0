using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The glow behind a star caption on the score screen: brightness is its image's alpha.
/// </summary>
public class RitualFlare : MonoBehaviour
{
    public Image image;
    public float brightness;

    void Update()
    {
        Color c = image.color;
        c.a = brightness;
        image.color = c;
    }
}
