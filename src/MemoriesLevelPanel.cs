/*
 * Fills a level detail panel from saved progress and starts runs from it. RetrieveLevelData stores
 * the level id and passes the save key on under "uid" in LoadSceneHelper. The Play methods then
 * add a "difficulty" entry and hand the stored id to MemoriesRoom.Gameplay. Start sets alternative
 * to true, so keys and names take the alternate suffixes.
 */
using UnityEngine;
using System;
using I2.Loc;
using UnityEngine.UI;

public class MemoriesLevelPanel : MonoBehaviour
{
	public Text levelNumber;
	public Text levelName;
	public Text normalScore;
	public Text hardScore;
	public MemoriesRoom menu;
	
	public Image normalStar1;
	public Image normalStar2;
	public Image normalStar3;
	
	public Image hardStar1;
	public Image hardStar2;
	public Image hardStar3;

	public GameObject altButton;
	public Image altImage;
	public ParticleSystem altFX;
	public Color altColorInactive;

	private int levelId;
	
	private bool init;

	public bool alternative;

	public string lockString;

	void Start( )
	{
		// Built once here. RetrieveLevelData shows it in place of the level name when the level
		// counts as locked.
		lockString = string.Format( "<b><color=red>{0}</color></b>" , ScriptLocalization.GetOrTerm( "KAITO_TITLE_LOCKED" , "Locked" , true ) );

		alternative = true;
	}

	/// <summary>
	/// Reads the save entry for the level and shows its name and both scores. The save key is
	/// "zensavikL" plus the level plus "a" for the alternate, so level 5 alternate reads "zensavikL5a".
	/// </summary>
	public void RetrieveLevelData( int level , bool resetAlt = true )
	{
		levelId = level;

		LevelSaveData saveData = SaveUtilities.GetSaveData( "zensavikL" + level + ( alternative ? "a" : string.Empty ) );

		// The same save key is kept under "uid" in the shared scene-load data, alongside the
		// entries the Play methods add later.
		LoadSceneHelper.Instance.Add( "uid" , "zensavikL" + level + ( alternative ? "a" : string.Empty ) );

		levelName.text = ScriptLocalization.GetOrTerm( "KAITO_TITLE_MAP_" + level.ToString( "D2" ) + ( alternative ? "_ALT" : string.Empty ) , string.Empty , true );

		// The localized text may write its placeholder with a non-ASCII zero digit. Replacing it
		// with {0} lets string.Format insert the level number.
		levelNumber.text = string.Format( ScriptLocalization.GetOrTerm( "KAITO_TITLE_LOAD_MAIN" ).Replace( "{٠}" , "{0}" ) , level );

		// The lock check is skipped while unlockAll is on. Otherwise, with LastUnlockedLevel 3,
		// level 5 shows lockString, and so does any level listed in forceBlock.
		if( !menu.unlockAll )
		{
			if( menu.forceBlock.Contains( levelId ) || levelId > SaveUtilities.LastUnlockedLevel )
			{
				levelName.text = lockString;
			}
		}

		int scoreNormal = saveData.scoreNormal;
		int scoreHard   = saveData.scoreHard;

		// "n" with a space group separator and no decimals turns 1234567 into "1 234 567".
		normalScore.text = scoreNormal.ToString( "n" , new System.Globalization.NumberFormatInfo { NumberGroupSeparator = " " , NumberDecimalDigits = 0 } );
		hardScore.text   = scoreHard.ToString( "n" , new System.Globalization.NumberFormatInfo { NumberGroupSeparator = " " , NumberDecimalDigits = 0 } );
	}

	public void PlayNormal()
	{
		LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.Normal);
		menu.Gameplay(levelId);
		menu.LevelInfoFade( false );
	}
	
	public void PlayHard()
	{
		LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.Hard);
		menu.Gameplay(levelId);
		menu.LevelInfoFade( false );
	}

	/// <summary>
	/// Unlike PlayNormal and PlayHard, this leaves the level info panel faded in.
	/// </summary>
	public void PlayRelax()
	{
		LoadSceneHelper.Instance.Add( "difficulty" , GameDifficulty.Relax );
		menu.Gameplay( levelId );
	}


	public void SwitchInfo()
	{
		// Rebuilds the panel for the stored level using the current alternative flag.
		RetrieveLevelData( levelId );
	}

	public void ToggleAlternative()
	{
	}

	public void ResetAlt()
	{
	}
}
