using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Story-level menu ("KaitoAdventure" scene): the level select with each level's info panel, the lock
/// popup, the start of a story level, and the fades of the level list and info around the outfit screen.
/// </summary>
public class KaitoAdventure : MonoBehaviour
{
	public CanvasGroup levelInfoCanvasGroup;
	public CanvasGroup levelsCanvasGroup;
	public float fadeInfoOut = 0.3f;
	public float fadeInfoIn = 0.5f;
	public float levelEnterDelay = 1.0f;

	public GameObject levelPanel;
	public LevelPanel levelPanelScript;
	// Shown for a locked level, or from the fifth without the full version: the full version's offer.
	public PopupScript lockPopUp;
	public CustomizationMenu customizationMenu;
	// One per level from 1, shown behind the fade while the level loads.
	public Sprite[] levelVisual = new Sprite[0];
	// The colours of the level panel's won and missing stars.
	public Color starWon = Color.white;
	public Color starMissing = Color.gray;

	// Levels kept locked whatever the progress; unlockAll (a cheat) opens every level but the full version's.
	public List<int> forceBlock = new List<int>();
	public bool unlockAll;

	// True once the scene has set itself up; until then the outfit screen leaves the level list alone.
	public bool fullInit;

	public bool PopupShown { get; set; }

	IEnumerator Start()
	{
		yield return null;
		if (ScreenFade.Instance != null && ScreenFade.Instance.Faded)
		{
			ScreenFade.Instance.FadeOut(1.0f);
		}
		Time.timeScale = 1.0f;
		// Set by the story levels' start so that the level comes back here; it is back.
		LoadSceneHelper.Instance.Remove("zensavik");
		fullInit = true;
		// The character screen sends here to dress its character (Aya's outfits with ForceAya).
		if ((bool)LoadSceneHelper.Instance.GetData("ShowCusto", false))
		{
			customizationMenu.aya = (bool)LoadSceneHelper.Instance.GetData("ForceAya", false);
			LoadSceneHelper.Instance.Remove("ShowCusto");
			LoadSceneHelper.Instance.Remove("ForceAya");
			customizationMenu.Show();
		}
		GlobalScript.Instance.backButton.Add(BackToMenu);
	}

	public bool BackToMenu()
	{
		ScreenFade.Instance.FadeIn(0.666f, "Menus", null, true);
		CancelSound();
		return true;
	}

	// A level of the map: its panel with the title, best scores and stars won.
	public void LevelInfo(int level)
	{
		levelPanel.SetActive(true);
		levelPanelScript.RetrieveLevelData(level);
		LevelPanel panel = levelPanelScript;
		LevelSaveData data = SaveUtilities.GetSaveData((string)LoadSceneHelper.Instance.GetData("uid", string.Empty));
		Image[] stars = { panel.normalStar1, panel.normalStar2, panel.normalStar3, panel.hardStar1, panel.hardStar2, panel.hardStar3 };
		bool[] won = { data.star1N, data.star2N, data.star3N, data.star1H, data.star2H, data.star3H };
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].color = won[i] ? starWon : starMissing;
		}
		LevelInfoFade(true);
	}

	public void ShowLockPopUp()
	{
		lockPopUp.Show();
		PopupShown = true;
	}

	// The lock popup's buy button.
	public void BuyFullVersion()
	{
		StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuyFullVersion());
	}

	public void Gameplay(int level)
	{
		StartCoroutine(GameplayCoroutine(level));
	}

	IEnumerator GameplayCoroutine(int level)
	{
		// Level 0 is level 5's alternative, as its panel shows it.
		bool alternative = level == 0 || levelPanelScript.alternative;
		if (level == 0)
		{
			level = 5;
		}
		levelsCanvasGroup.blocksRaycasts = false;
		LoadSceneHelper.Instance.Add("sequence", Application.persistentDataPath + "/Levels/Level" + level + (alternative ? "_alt" : string.Empty) + ".seq");
		LoadSceneHelper.Instance.Add("trackBundle", "level/" + level + (alternative ? "alt" : string.Empty));
		LoadSceneHelper.Instance.Add("Story_level", level);
		LoadSceneHelper.Instance.Add("Alternative", alternative);
		LoadSceneHelper.Instance.Add("zensavik", true);
		ScreenFade.Instance.SetText(levelPanelScript.levelNumber.text, levelPanelScript.levelName.text);
		ScreenFade.Instance.SetImage(levelVisual.Length >= level ? levelVisual[level - 1] : null);
		if (MenuSounds.Instance != null)
		{
			MenuSounds.Instance.PlaySfx("level_enter");
		}
		yield return new WaitForSeconds(levelEnterDelay);
		ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
	}

	public void LevelInfoFade(bool fadeIn)
	{
		StartCoroutine(levelInfoCanvasGroup.Fade(fadeIn ? fadeInfoIn : fadeInfoOut, fadeIn));
	}

	public void CancelSound()
	{
		if (MenuSounds.Instance != null)
		{
			MenuSounds.Instance.CancelSound();
		}
	}

	public void ValidSound()
	{
		if (MenuSounds.Instance != null)
		{
			MenuSounds.Instance.ValidSound();
		}
	}

	public void HideLevels(float duration)
	{
		StartCoroutine(levelsCanvasGroup.Fade(duration, false));
	}

	public void ShowLevels(float duration)
	{
		StartCoroutine(levelsCanvasGroup.Fade(duration, true));
	}

	public void HideLevelInfo(float duration)
	{
		StartCoroutine(levelInfoCanvasGroup.Fade(duration, false));
	}

	public void ShowLevelInfo(float duration)
	{
		StartCoroutine(levelInfoCanvasGroup.Fade(duration, true));
	}
}
