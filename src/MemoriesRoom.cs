/*
 * Runs the memories room menu scene. Start stops the menu audio and picks the character's opening
 * animation from the "zensavik" flag in LoadSceneHelper. It also fills the level panel for level 5
 * and registers the back button handler. Gameplay starts GameplayCoroutine, which writes the
 * scene-load keys, plays the enter animation and fades into the "Gameplay" scene. It sets
 * "zensavik" so that the next Start plays the exit animation. Most other public methods fade
 * canvas groups, play sounds or drive the animator. CheatTap flips unlockAll, which
 * MemoriesLevelPanel reads to skip its lock check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

public class MemoriesRoom : MonoBehaviour
{
	public CanvasGroup starsCanvasGroup;
	public CanvasGroup levelInfoCanvasGroup;
	public CanvasGroup buttonsCanvasGroup;
	public CanvasGroup levelsCanvasGroup;
	
	public float fadeInfoOut  = 0.3f;
	public float fadeInfoIn   = 0.5f;
	public float levelEnterDelay = 1.0f;
	public float fadeDuration = 1.00f;

	public int storyLevel;

	public GameObject[] informationPopup;

	public GameObject mainInformationPopup;

	public GameObject lockPopUp;

	public bool readyForPopup;

	public GameObject lockInput;

	public bool PopupShown { get; set; }

	/// <summary>
	/// Static, so its value would outlive a reload of this scene. It is not read anywhere in this
	/// class.
	/// </summary>
	private static bool missingChecked = false;

	public bool fullInit;

	public int pendingStory;

	public GameObject levelPanel;

	public GameObject levelInfo;

	public MemoriesLevelPanel levelPanelScript;
	
	public GameObject starsCanvas;
	
	public int selectedLevel;

	public Toggle everyplayRecord;

	public Image[] everyplayGraphics;

	public Animator menuAnimator;

	public ZensavikRoomAnim zensavikAnimator;

	public GameObject[] starsCompleted;
	
	public Image[] stars;

	public Sprite[] levelVisual;

	public Color starCompleted;

	public Color starLocked;

	public Color starUnlocked;
	
	public float totalMonthTime = 3;

	[SerializeField]
	public List<int> forceBlock;

	public bool unlockAll;
	
	private float lastCheatTap;

	[SerializeField]
	public List<GameObject> objectsToEnable;

	public StoryAsset[] storyList;
	
	public ChatManager chatManager;

	public GameObject shopButton;
	
	public GameObject backButton;

	public bool forceStory;
	
	private bool storyMode;
	
	public string[] months;
	
	public Text[] calendarText;

	public GameObject lastLevel;
	
	public IEnumerator Start()
	{
		if( MenuSounds.Instance != null )
		{
			MenuSounds.Instance.MainMusicStop( 2.0f );

			MenuSounds.Instance.sfx.StopAllLoops( 2.0f );

			MenuSounds.Instance.PlaySfx( "Amb_Kaito_Room" , 3.0f );
		}

		fullInit = false;

		foreach( GameObject go in objectsToEnable )
		{
			// Start puts these objects in line with the initial unlockAll value before anything
			// can toggle it.
			go.SetActive( unlockAll );
		}

		int musicNumber = 0;

		yield return null;

		if( ScreenFade.Instance != null && ScreenFade.Instance.Faded )
		{
			// Lifts a fade left over from the previous scene, one frame after the scene begins.
			ScreenFade.Instance.FadeOut( 3.0f );
		}
		
		Time.timeScale = 1.0f;
		
		LoadSceneHelper.Instance.Remove( "title" );

		// GameplayCoroutine sets "zensavik" when a run starts, so returning from a run plays the exit
		// animation. Otherwise the character starts lying down.
		if( (bool) LoadSceneHelper.Instance.GetData( "zensavik" , false ) || forceStory )
		{
			menuAnimator.Play( "Level_Exit" , -1 , 0.0f );
			
			LoadSceneHelper.Instance.Remove( "zensavik" );
			
			LoadSceneHelper.Instance.Remove( "Story" );
			
			StartCoroutine( zensavikAnimator.LevelExit( false ) );
		}
		else
		{
			zensavikAnimator.LayDown( true );
		}

		// The panel is filled with level 5, which matches the level GameplayCoroutine loads.
		levelPanelScript.RetrieveLevelData( 5 );

		int lastUnlock = SaveUtilities.LastUnlockedLevel;

		yield return null;

		if( MenuSounds.Instance != null )
		{
			MenuSounds.Instance.sfx.StopAllLoops( 2.0f );

			MenuSounds.Instance.PlaySfx( "kaito_music" , 1.0f , musicNumber );
		}
		
		menuAnimator.speed = 1.0f;
		
		fullInit = true;

		// The story keys are cleared again at the end, so a later Start with forceStory off lays
		// the character down.
		LoadSceneHelper.Instance.Remove( "zensavik" );
		
		LoadSceneHelper.Instance.Remove( "Story" );

		PlayerPrefsSerializer.SetInt( "pendingstory" , 0 );

		PlayerPrefsSerializer.Save();

		// BackToMenu is added only after initialisation completes, so the back button cannot leave
		// the scene before that point.
		GlobalScript.Instance.backButton.Add( BackToMenu );
	}

	public bool BackToMenu()
	{
		goToMainMenu();

		return true;
	}

	public void LevelInfo( int level = 1 )
	{
		levelPanel.SetActive( true );

		levelPanelScript.RetrieveLevelData( level );
	}

	public void Gameplay( int level = 1 )
	{
		StartCoroutine( GameplayCoroutine( level ) );
	}

	public void SetReadyForPopup()
	{
		readyForPopup = true;
	}
	
	public IEnumerator GameplayCoroutine( int level )
	{
		// The argument is overwritten, so whatever level is passed in, every run loads the level 5
		// alternate sequence and "level/5alt" track bundle.
		level = 5;

		LoadSceneHelper.Instance.Add( "forcecharacter" , 4 );

		zensavikAnimator.Sleep();

		// Stops the level canvas from taking further taps while the transition runs.
		levelsCanvasGroup.blocksRaycasts = false;

		LoadSceneHelper.Instance.Add( "sequence" , Application.persistentDataPath + "/Levels/Level" + level + "_alt.seq" );

		LoadSceneHelper.Instance.Add( "trackBundle" , string.Format( "level/{0}alt" , level ) );

		ScreenFade.Instance.SetText( string.Format( ScriptLocalization.GetOrTerm( "KAITO_TITLE_LOAD_MAIN" ).Replace( "{٠}" , "{0}" ) , level ) , ScriptLocalization.GetOrTerm( "KAITO_TITLE_MAP_" + level.ToString( "D2" ) + "_ALT" ) );

		// This uses the sprite at index level - 1 only when the array holds at least level
		// entries. For level 5 that means five or more sprites; with fewer, no image is passed.
		ScreenFade.Instance.SetImage( levelVisual.Length >= level ? levelVisual[ level - 1 ] : null );

		LoadSceneHelper.Instance.Add( "Story_level" , level );

		LoadSceneHelper.Instance.Add( "Alternative" , true );

		LoadSceneHelper.Instance.Add( "zensavik" , true );

		MenuSounds.Instance.sfx.StopAllLoops( 2.0f );
		
		MenuSounds.Instance.PlaySfx( "level_enter" );

		// The sound plays first. The enter animation starts 0.6 s later, and the fade to
		// "Gameplay" begins levelEnterDelay seconds after that.
		yield return new WaitForSeconds( 0.6f );

		menuAnimator.Play( "Level_Enter" , -1 , 0);

		yield return new WaitForSeconds( levelEnterDelay );

		ScreenFade.Instance.FadeIn( 0.5f , "Gameplay" );

		// Removed before the check so that a "record" entry left from an earlier run cannot carry
		// over when the toggle is off.
		LoadSceneHelper.Instance.Remove( "record" );

		if( everyplayRecord.isOn )
		{
			LoadSceneHelper.Instance.Add( "record" , true );
		}

		yield return null;
	}

	public void goToMainMenu()
	{
		ScreenFade.Instance.FadeIn( 0.666f , "Menus" , null , true );

		if( MenuSounds.Instance != null )
		{
			MenuSounds.Instance.sfx.StopBank( "kaito_music" , 1.0f );

			MenuSounds.Instance.CancelSound();
		}
	}

	public void FadeOutEnd( )
	{
		levelInfo.SetActive( true );
	}

	public void PlayAnimation( string animation )
	{
		ZensavikRoomAnim.Instance.SetAnimation( ZensavikRoomAnim.AnimationTrack.MainAnimation , animation , false );
	}

	public void EndEllypsis()
	{
		ZensavikRoomAnim.Instance.LayDown( false );

		ZensavikRoomAnim.Instance.QueueAnimation( ZensavikRoomAnim.AnimationTrack.MainAnimation , zensavikAnimator.armUpAnimation , false );
	}

	public void ShowPhone()
	{
		chatManager.Flush();
		
		chatManager.DisplayStory();
	}
	
	public void CancelSound()
	{
		if( MenuSounds.Instance != null )
		{
			MenuSounds.Instance.CancelSound();
		}
	}

	public void ValidSound()
	{
		if( MenuSounds.Instance != null )
		{
			MenuSounds.Instance.ValidSound();
		}
	}

	public void CheatTap()
	{
		// A tap counts as the second tap of a pair when it comes within 0.5 s of the previous tap.
		// Taps at 10.0 and 10.3 toggle unlockAll. A third tap at 10.6 also lands within 0.5 s of
		// 10.3 and toggles it back.
		if( lastCheatTap > Time.unscaledTime - 0.5f )
		{
			unlockAll = !unlockAll;

			if( unlockAll )
			{
				ValidSound();
			}
			else
			{
				CancelSound();
			}
			
			foreach( GameObject objToEnable in objectsToEnable )
			{
				objToEnable.SetActive( unlockAll );
			}
		}
		
		// Updated on every tap, whether or not a toggle happened, so each tap starts a new window.
		lastCheatTap = Time.unscaledTime;
	}

	public void ToggleBack( int status )
	{
	}	
	
	public void ToggleShop( int status )
	{
	}

	public void PhoneTap()
	{
		menuAnimator.SetTrigger("PhoneTap");
	}

	public void EndPhone()
	{
		storyMode = false;
		
		MenuSounds.Instance.PlaySfx( "Amb_Kaito_Room" , 3.0f );

		menuAnimator.SetTrigger("EndPhone");

		// LastStorySeen only ever rises here. An older pendingStory never lowers it.
		if( pendingStory > SaveUtilities.LastStorySeen )
		{
			SaveUtilities.LastStorySeen = pendingStory;
		}
	}

	public void LevelInfoFade( bool fadeIn )
	{
		StartCoroutine( levelInfoCanvasGroup.Fade( fadeIn ? fadeInfoIn : fadeInfoOut , fadeIn ) );
	}

	public void HideLevels( float duration )
	{
		StartCoroutine( levelsCanvasGroup.Fade( duration , false ) );
	}

	public void ShowLevels( float duration )
	{
		StartCoroutine( levelsCanvasGroup.Fade( duration , true ) );
	}

	public void HideStars( float duration )
	{
		StartCoroutine( starsCanvasGroup.Fade( duration , false ) );
	}

	public void ShowStars( float duration )
	{
		// Fades in only when the stars are nearly invisible, so a call while they are already
		// shown does not start another fade.
		if( starsCanvasGroup.alpha < 0.1f )
		{
			StartCoroutine( starsCanvasGroup.Fade( duration , true ) );
		}
	}

	public void HideLevelInfo( float duration )
	{
		StartCoroutine( levelInfoCanvasGroup.Fade( duration , false ) );
	}

	public void ShowLevelInfo( float duration )
	{
		StartCoroutine( levelInfoCanvasGroup.Fade( duration , true ) );
	}

	public void HideButtons( float duration )
	{
		StartCoroutine( buttonsCanvasGroup.Fade( duration , false ) );
	}

	public void ShowButtons( float duration )
	{
		StartCoroutine( buttonsCanvasGroup.Fade( duration , true ) );
	}

	public void ShowNextLevel()
	{
		StartCoroutine( ShowLevelCoroutine( storyLevel + 1 ) );
	}

	public IEnumerator ShowLevelCoroutine( int level )
	{
		yield return null;
	}

	public void ShowLevelDesc()
	{
		mainInformationPopup.SetActive( true );
		
		foreach( GameObject go in informationPopup )
		{
			if( go.activeSelf )
			{
				go.SetActive( false );
			}
		}
		
		// Every popup is hidden first so that only one stays active. selectedLevel must be a valid
		// index into informationPopup.
		informationPopup[selectedLevel].SetActive(true);
	}

	public void ToggleEveryplay()
	{
		// All record graphics turn red while the Everyplay toggle is on and white while it is off.
		Color recordColor = everyplayRecord.isOn ? Color.red : Color.white;

		foreach( Image img in everyplayGraphics )
		{
			img.color = recordColor;
		}
	}

	public void LockEverything( float value )
	{
		// The float is treated as a switch: values above 0.5 show the input blocker, and anything
		// else hides it.
		lockInput.SetActive( value > 0.5f );
	}

	public void RemoveScreenFade( float time )
	{
		if( ScreenFade.Instance != null && ScreenFade.Instance.Faded )
		{
			ScreenFade.Instance.FadeOut( time );
		}
	}

	public void PlayMusic( int music )
	{
		// Plays with a fade value of 0, unlike Start, which passes 1.0 for the same bank.
		MenuSounds.Instance.PlaySfx( "kaito_music" , 0.0f , music );
	}
}
