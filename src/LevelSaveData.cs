using UnityEngine;
using System.Collections.Generic;

//Used to store stars and highscores for a single level
public class LevelSaveData
{
	//Level UID
	public string uid;
	//Scores
	public int scoreNormal;
	public int scoreHard;
	//Stars
	public bool star1N, star2N, star3N;
	public bool star1H, star2H, star3H;
	//Other
	bool story;
	int number;
	//Key to read and write PlayerPrefs
	string key;
	
	//Create a new save data for a level. Can be story or skirmish
	public LevelSaveData (string uid, bool story = false, int number = 0)
	{
		this.uid = uid;
		this.story = story;
		this.number = number;
		
		// Every load and save is skipped for an empty uid, so such a level keeps zero scores and
		// no stars and never touches PlayerPrefs.
		if (uid != string.Empty)
		{
			// Keys take the form "level_<uid>_<name>". Star keys are zero-based, so star1N is
			// stored under "star0N".
			key = "level_" + uid + "_";
			scoreHard = PlayerPrefsSerializer.GetInt (key + "scoreHard", 0);
			scoreNormal = PlayerPrefsSerializer.GetInt (key + "scoreNormal", 0);
			
			star1N = PlayerPrefsSerializer.GetInt(key + "star0N", 0) == 1;
			star2N = PlayerPrefsSerializer.GetInt(key + "star1N", 0) == 1;
			star3N = PlayerPrefsSerializer.GetInt(key + "star2N", 0) == 1;

			star1H = PlayerPrefsSerializer.GetInt(key + "star0H", 0) == 1;
			star2H = PlayerPrefsSerializer.GetInt(key + "star1H", 0) == 1;
			star3H = PlayerPrefsSerializer.GetInt(key + "star2H", 0) == 1;
		}
	}
	
	/// <summary>
	/// Leaves key null and uid null. A null uid passes the empty check in the save methods.
	/// </summary>
	public LevelSaveData ()
	{}

	//If all stars in normal mode are awarded
	public bool AllStarsNormal
	{
		get
		{
			return star1N && star2N && star3N;
		}
	}

	//If all stars in hard mode are awarded
	public bool AllStarsHard
	{
		get
		{
			return star1H && star2H && star3H;
		}
	}

	//Save a list of awarded stars
	public void SaveStars(List<int> stars, bool normal)
	{
		if (uid == string.Empty) return;

		foreach(int i in stars)
		{
			// The key is rebuilt here rather than using key, but it must match it. A star index of
			// 0 to 2 maps to the fields, and other indices are written but never read back.
			PlayerPrefsSerializer.SetInt("level_" + uid + "_star" + i + (normal ? "N" : "H"), 1);
		}
		
		if(normal)
		{
			// All-stars state is captured before reloading, so the unlock runs only on the save
			// that completes the set, never again.
			bool done = AllStarsNormal;
			star1N = PlayerPrefsSerializer.GetInt(key + "star0N", 0) == 1;
			star2N = PlayerPrefsSerializer.GetInt(key + "star1N", 0) == 1;
			star3N = PlayerPrefsSerializer.GetInt(key + "star2N", 0) == 1;
			
			if(story && AllStarsNormal && !done)
			{
				// A story level's number is one-based; a number of 0 would index -1.
				GlobalScript.Instance.levelUnlock.levels[number - 1].SetStarsComplete(normal);
			}
		}
		else
		{
			bool done = AllStarsHard;
			star1H = PlayerPrefsSerializer.GetInt(key + "star0H", 0) == 1;
			star2H = PlayerPrefsSerializer.GetInt(key + "star1H", 0) == 1;
			star3H = PlayerPrefsSerializer.GetInt(key + "star2H", 0) == 1;

			if (story && AllStarsHard && !done)
			{
				GlobalScript.Instance.levelUnlock.levels[number - 1].SetStarsComplete(normal);
			}
		}
	}

	//Save the given score if it updates the highscore
	public void SaveScore(int score, bool normal)
	{
		if (uid == string.Empty) return;

		// Compares with the best score held, which is refreshed on each save.
		if(score > (normal ? scoreNormal : scoreHard))
		{
			PlayerPrefsSerializer.SetInt(key + (normal ? "scoreNormal" : "scoreHard"), score);
			if (normal) scoreNormal = score; else scoreHard = score;
		}
	}
	
}
