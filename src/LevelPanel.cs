/*
 * Shows a level's title, number and normal and hard scores from its save data, and starts that
 * level at a chosen difficulty. RetrieveLevelData must run first: it sets levelId and registers
 * the save key under "uid" with LoadSceneHelper. PlayNormal and PlayHard then add "difficulty" and
 * pass levelId to the menu, or show the menu's lock pop-up when the level is blocked. The
 * alternative flag selects the alternative save key and title terms.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Globalization;

public class LevelPanel : MonoBehaviour
{
	public Text levelNumber;
	public Text levelName;
	public Text normalScore;
	public Text hardScore;
	public KaitoAdventure menu;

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
	private bool init = false;
	public string lockString;

	public bool alternative = false;

	void Start() {
		// This is set in Start, so a RetrieveLevelData call that runs earlier shows whatever
		// lockString already held.
		lockString = string.Format("<b><color=red>{0}</color></b>", ScriptLocalization.GetOrTerm ("KAITO_TITLE_LOCKED", "Locked"));
	}

	public void RetrieveLevelData(int level, bool resetAlt = true)
	{
		levelId = level;

		// The save key is "zensavikL" plus the level number, with "a" appended for the alternative
		// variant; the same key is registered as "uid" just below, so both must stay in step.
		LevelSaveData data = SaveUtilities.GetSaveData("zensavikL" + level + (alternative ? "a" : string.Empty));

		LoadSceneHelper.Instance.Add("uid", "zensavikL" + level + (alternative ? "a" : string.Empty));
		
		// The level is padded to two digits, so level 3 reads term "KAITO_TITLE_MAP_03", or
		// "KAITO_TITLE_MAP_03_ALT" for the alternative, with an empty fallback.
		levelName.text = ScriptLocalization.GetOrTerm("KAITO_TITLE_MAP_" + level.ToString("D2") + (!alternative ? "" : "_ALT"), string.Empty);
		// The Arabic-Indic "{٠}" placeholder is turned into "{0}" so string.Format can insert the
		// level number.
		levelNumber.text = string.Format(ScriptLocalization.GetOrTerm( (!alternative ? "KAITO_TITLE_LOAD_MAIN" : "KAITO_TITLE_LOAD_ALT") ).Replace("{٠}", "{0}"), level);

		if(!menu.unlockAll)
			if(menu.forceBlock.Contains(levelId) || (levelId > SaveUtilities.LastUnlockedLevel))
			{
				levelName.text = lockString;
			}

		int scoreNormal = data.scoreNormal;
		int scoreHard = data.scoreHard;
		// Format "n" with no decimals and a space separator turns 1234567 into "1 234 567".
		normalScore.text = scoreNormal.ToString("n", new NumberFormatInfo() {NumberGroupSeparator = " ", NumberDecimalDigits = 0});
		hardScore.text = scoreHard.ToString("n", new NumberFormatInfo() {NumberGroupSeparator = " ", NumberDecimalDigits = 0});

		// Level 0 overrides everything above with the data, title and uid of "zensavikL5a", so the
		// earlier lock text is lost for it.
		if(level == 0)
		{
			data = SaveUtilities.GetSaveData("zensavikL5a");
			LoadSceneHelper.Instance.Add("uid", "zensavikL5a");

			levelName.text = ScriptLocalization.GetOrTerm("KAITO_TITLE_MAP_05_ALT", string.Empty);
			levelNumber.text = string.Format(ScriptLocalization.GetOrTerm("KAITO_TITLE_LOAD_MAIN").Replace("{٠}", "{0}"), level);

			scoreNormal = data.scoreNormal;
			scoreHard = data.scoreHard;

			normalScore.text = scoreNormal.ToString("n", new NumberFormatInfo() {NumberGroupSeparator = " ", NumberDecimalDigits = 0});
			hardScore.text = scoreHard.ToString("n", new NumberFormatInfo() {NumberGroupSeparator = " ", NumberDecimalDigits = 0});
		}
	}

	public void PlayNormal()
	{
		// The same lock test as the title, except that without the full version, levels 5 and up
		// are also blocked; returning here leaves difficulty unset.
		if(((menu.forceBlock.Contains(levelId) || (levelId > SaveUtilities.LastUnlockedLevel)) && !menu.unlockAll) || (!SaveUtilities.HasFullVersion && levelId >= 5))
		{
			menu.ShowLockPopUp();
			return;
		}

		// The difficulty joins the "uid" entry added by RetrieveLevelData before the scene is
		// loaded.
		LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.Normal);
		menu.Gameplay(levelId);
		menu.LevelInfoFade(false);
	}

	public void PlayHard()
	{
		if(((menu.forceBlock.Contains(levelId) || (levelId > SaveUtilities.LastUnlockedLevel)) && !menu.unlockAll) || (!SaveUtilities.HasFullVersion && levelId >= 5))
		{
			menu.ShowLockPopUp();
			return;
		}

		LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.Hard);
		menu.Gameplay(levelId);
		menu.LevelInfoFade(false);
	}

	public void SwitchInfo() {
		// This reloads the current level with the current alternative flag.
		RetrieveLevelData(levelId);
	}

	public void ToggleAlternative()
	{

	}

	public void ResetAlt()
	{

	}
}
