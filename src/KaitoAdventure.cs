using UnityEngine;

/// <summary>
/// Story-level menu ("KaitoAdventure" scene): fades the level list and the level info around the outfit
/// screen and plays the menu's button sounds.
/// </summary>
public class KaitoAdventure : MonoBehaviour
{
	public CanvasGroup levelInfoCanvasGroup;
	public CanvasGroup levelsCanvasGroup;

	// True once the scene has set itself up; until then the outfit screen leaves the level list alone.
	public bool fullInit;

	public bool PopupShown { get; set; }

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
