/*
 * Shows one heart icon as full or empty by swapping its Image sprite when Status changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartScript : MonoBehaviour {

    public Sprite emptyHeart, fullHeart;

    Image img;
    bool status = true;

    Image Img
    {
        get
        {
            if (img == null)
                img = GetComponent<Image>();
            return img;
        }
    }

    public bool Status
    {
        set
        {
            // The sprite is set only on a real change. Because status starts true, assigning true
            // first leaves the Image's original sprite in place.
            if (status != value)
            {
                status = value;
                Img.sprite = value ? fullHeart : emptyHeart;
            }
        }

        get
        {
            return status;
        }
    }
}
