using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

//Used to fade between screens and to load scenes
public class ScreenFade : MonoBehaviour {

    public Image image;
	//Empty sprite to set if image is null
	public Sprite empty;
	//Loading object used to animate "Loading..." text
    public GameObject loadingObject;
    bool status;	//fade state - ignore multiple calls

	public static ScreenFade Instance
	{
		get;
		private set;
	}
	//Is the screen currently faded to base colour?
	public bool Faded
	{
		get
		{
			// Anything above 10% opacity counts as faded, so this is true for most of a fade in
			// either direction.
			return group.alpha > 0.1f;
		}
	}
	//Create singleton instance so other scripts can easily access
	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			// The whole object persists across scene loads, and later copies destroy themselves,
			// so one fader survives every scene.
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	//Set an image to display in the middle of the screen
	public void SetImage(Sprite s)
	{
		if (s == null)
		{
			image.sprite = empty;
			return;
		}
		image.sprite = s;
	}

	//Clear the image
	public void ClearImage()
	{
		if(image.sprite != empty)
			image.sprite = empty;
	}

	//Set the text and subtest to display for next load.
	//This should show the user what is loading
	public void SetText(string text, string subtext = "")
	{
		textObject.text = text;
		subText.text = subtext;
		
		// Text is also handed to LoadSceneHelper so the loading scene can show the same caption.
		LoadSceneHelper.Instance.Add("fadetext", text);
		LoadSceneHelper.Instance.Add("fadesubtext", subtext);
    }

	public Text textObject;
    public Text subText;
	public CanvasGroup group;
	
	//Fade text in (used as intro as well)
	public void FadeTextIn(float duration = 0.5f, float wait = 0f, Action onComplete = null)
	{
		StartCoroutine(FadeTextInCoroutine (duration, wait, onComplete));
	}
	
	//Fade text out
	public void FadeTextOut(float duration = 0.5f, float wait = 0f, Action onComplete = null)
	{
		StartCoroutine(FadeTextOutCoroutine(duration, wait, onComplete));
	}
	
	//Fade in to base colour and image - call from intro scene
	public void FadeIn (float duration = 0.5f, string sceneToLoad = "", Action onComplete = null, bool async = false)
	{
		// Only warns. The new fade still starts, and two coroutines then fight over group.alpha.
		if(status)
		{
			Debug.LogWarning("Already in fade");
		}
		status = true;

		FadeTextIn (duration);
		StartCoroutine(FadeInCoroutine (duration, sceneToLoad, onComplete, async));
	}
	
	//Fade out to displayed scene - call from each other screen
	public void FadeOut (float duration = 0.5f, Action onComplete = null)
	{
		if(status)
		{
			Debug.LogWarning("Already in fade");
		}

		// The caption fade starts 0.2 seconds after the screen fade, so it lingers briefly.
		FadeTextOut (duration, 0.2f);

		status = true;
		StartCoroutine(FadeOutCoroutine (duration, onComplete));
	}
	
	//Fade in to base colour
	public IEnumerator FadeInCoroutine (float duration = 0.5f, string sceneToLoad = "", Action onComplete = null, bool async = false)
	{
		// Blocks input from the first frame of fading in and until the fade out fully ends.
		group.blocksRaycasts = true;
		float counter = 0;
		// Unscaled time keeps fades running while Time.timeScale is 0. A duration of 0 skips the
		// loop and jumps straight to full alpha.
		for(counter = 0; counter < duration; counter += Time.unscaledDeltaTime)
		{
			group.alpha = counter / duration;
			yield return null;
		}
		group.alpha = 1;
		status = false;
		
		// Waits one frame at full cover before the callback or scene load, so the solid frame is
		// drawn first.
		yield return null;
		
		if(onComplete != null)
		{
			onComplete();
		}
		
		//If we are loading a new scene, set in motion, baby
		if(sceneToLoad != string.Empty)
		{
			loadingObject.SetActive(true);
			
			// The target scene goes through LoadSceneHelper, and the fixed "LoadingScene" is what
			// actually loads.
			LoadSceneHelper.Instance.Add("scenetoload", sceneToLoad);
			
			if(async)
				Application.LoadLevelAsync ("LoadingScene");
			else
				Application.LoadLevel ("LoadingScene");
		}
	}
	
	//Fade out to displayed scene
	public IEnumerator FadeOutCoroutine (float duration = 0.5f, Action onComplete = null)
	{
		for(float counter = duration; counter > 0; counter -= Time.unscaledDeltaTime)
		{
			group.alpha = counter / duration;
			yield return null;
		}
		group.alpha = 0;
		group.blocksRaycasts = false;
		status = false;
		
		yield return null;
		
		//If normal scene, remove the loading text etc
		if(onComplete != null)
        {
			onComplete();
        }

		if(image.sprite != empty)
		{
			image.sprite = empty;
		}
		
		loadingObject.SetActive(false);
	}

	public IEnumerator FadeTextInCoroutine (float duration = 0.5f, float wait = 0f, Action onComplete = null)
	{
		for(float counter = 0; counter < wait; counter += Time.unscaledDeltaTime)
		{
			yield return null;
		}

		Color c = textObject.color;
		for(float counter = 0; counter < duration; counter += Time.unscaledDeltaTime)
		{
			c.a = counter / duration;
			textObject.color = c;
			yield return null;
		}
		
		c.a = 1;
		textObject.color = c;
		yield return null;

		if(onComplete != null)
		{
			onComplete();
		}
	}
	
	//Fade text out
	public IEnumerator FadeTextOutCoroutine (float duration = 0.5f, float wait = 0f, Action onComplete = null)
	{
		for(float counter = 0; counter < wait; counter += Time.unscaledDeltaTime)
		{
			yield return null;
		}

		Color c = textObject.color;
		for(float counter = duration; counter > 0; counter -= Time.unscaledDeltaTime)
		{
			c.a = counter / duration;
			textObject.color = c;
			yield return null;
		}
		
		c.a = 0;
		textObject.color = c;
		yield return null;

		if(onComplete != null)
		{
			onComplete();
		}
		
		// Captions are cleared only after the callback, so onComplete still sees the old text.
		textObject.text = string.Empty;
		subText.text = string.Empty;
	}
}
