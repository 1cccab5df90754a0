/*
 * Lights up a feedback text and image while a touch inside a screen region presses hard enough, so
 * the player can try the sensitivity chosen in PressureSettings.
 */
using UnityEngine;
using UnityEngine.UI;

public class PressureTouchTest : MonoBehaviour {

    public float sensitivity;
    public Vector2 minAnchor;
    public Vector2 maxAnchor;
    public RectTransform rect;
    public Image sprite;

    public Text t;
    public string baseText;
    public string okText;
    public Color baseColor;
    public Color okColor;
    private bool isForce;
    public bool forceEnabled = true;

	void Start () {
        minAnchor = rect.anchorMin;
        maxAnchor = rect.anchorMax;

    }

    void Update()
    {
        bool force = CheckForce();
        // Text and color are written only when the detected state flips, not every frame.
        if(force != isForce)
        {
            t.text = force ? okText : baseText;
            sprite.color = force ? okColor : baseColor;
        }
        isForce = force;
    }


    bool CheckForce()
    {
        if (!forceEnabled)
        {
            return false;
        }

        foreach (Touch touch in Input.touches)
        {
            // Turns the touch into a 0..1 screen fraction and compares it strictly against the
            // rect's anchors, which Start captures.
            Vector2 pos = new Vector2(touch.position.x / Screen.width, touch.position.y / Screen.height);
            if (pos.y > minAnchor.y && pos.y < maxAnchor.y && pos.x > minAnchor.x && pos.x < maxAnchor.x)
            {
                Debug.Log("¤Pressure:" + touch.pressure);
                // The threshold runs from 1 at sensitivity 0 to the device maximum at sensitivity
                // 1; with a maximum of 3 and sensitivity 0.5 it is 1 + 0.5 * 2 = 2.
                if (touch.pressure >= (1+(sensitivity*(touch.maximumPossiblePressure - 1))))
                {
                    return true;
                }
                
            }
        }

        return false;
    }
}
