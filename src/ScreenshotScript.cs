using UnityEngine;
using System.IO;

public class ScreenshotScript : MonoBehaviour
{
    private int startNumber = 1;

    [Range(0, 10)]
    public int screenshotSizeFactor = 1;
    public string screenshotBasename = "Screenshot_";
	
	/// <summary>
	/// Names are zero-padded to three digits, so 7 becomes "Screenshot_007.png".
	/// </summary>
	void Update ()
    {
        // The loop moves the counter to the first free name from 1 on; the capture uses it and steps past it.
        if (Input.GetKeyDown(KeyCode.F3))
        {
            while (File.Exists(screenshotBasename + startNumber.ToString("d3") + ".png"))
            {
                startNumber++;
            }
            // The size factor scales the capture resolution.
            Application.CaptureScreenshot(screenshotBasename + (startNumber++).ToString("d3") + ".png", screenshotSizeFactor);
        }
	}
}
