/*
 * Actions for UI buttons: play the pressed animation, play menu sounds through the shared
 * MenuSounds instance, and open web or store pages.
 */
using UnityEngine;
using I2.Loc;

public class ButtonScript : MonoBehaviour
{
	public Animator controller;
	
	public void Press()
	{
		controller.Play("Pressed");
	}
	
    public void ValidSound()
    {
        // With no MenuSounds instance present the sound is skipped.
        if (MenuSounds.Instance != null)
            MenuSounds.Instance.ValidSound();
    }

    public void CancelSound()
    {
        if (MenuSounds.Instance != null)
            MenuSounds.Instance.CancelSound();
    }

	public void OpenWebPage(string url)
	{
		Application.OpenURL(url);
	}

	public void OpenWebPageLoc(string loc_url) 
    {	
		OpenWebPage(ScriptLocalization.GetOrTerm(loc_url, "http://www.game.example", false));
    }

	public void PMCFApp()
	{
		// Android opens the store page, iPhone the rating page; any other platform does nothing.
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID");
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			IOSNativeUtility.RedirectToAppStoreRatingPage("YOUR_APP_STORE_ID");
		}
	}
	
	public void ShowEveryPlay()
	{
		Everyplay.Show();
	}
}
