using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score screen shown with the ritual at a level's end: score, best score, best combo, the count of each
/// grade and the collectible stars caught. The best score and the stars are saved for the level and difficulty.
/// </summary>
public class ScoreDisplay : MonoBehaviour
{
    public static ScoreDisplay Instance { get; set; }

    public Text scoreText, bestText, comboText;
    public Text[] gradeTexts;   // in ScoreGrade order
    public GameObject[] stars;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        GameplayEngine engine = GameUtilities.engine;
        Score score = engine.score;
        int best = score.ScoreValue;
        // Relax levels keep no score.
        if (engine.Difficulty != GameDifficulty.Relax)
        {
            bool normal = engine.Difficulty != GameDifficulty.Hard && engine.Difficulty != GameDifficulty.UserHard;
            int story = (int)LoadSceneHelper.Instance.GetData("Story_level", 0);
            LevelSaveData save = new LevelSaveData(engine.uid, story > 0, story);
            best = Mathf.Max(best, normal ? save.scoreNormal : save.scoreHard);
            save.SaveScore(score.ScoreValue, normal);
            save.SaveStars(engine.collectedStars, normal);
            score.UpdateStarsStats();
            PlayerPrefsSerializer.Save();
        }
        scoreText.text = score.ScoreValue.ToString();
        bestText.text = best.ToString();
        comboText.text = score.MaxCombo.ToString();
        for (int i = 0; i < gradeTexts.Length; i++) gradeTexts[i].text = score.scoreGrades[i].ToString();
        for (int i = 0; i < stars.Length; i++) stars[i].SetActive(engine.collectedStars.Contains(i));
    }

    public void ResetValues()
    {
        scoreText.text = bestText.text = comboText.text = string.Empty;
        foreach (Text t in gradeTexts) t.text = string.Empty;
        foreach (GameObject s in stars) s.SetActive(false);
    }
}
