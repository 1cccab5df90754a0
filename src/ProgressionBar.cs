using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The life bar: hits, falls and missed stars take life, stars, dust and orbs give it back, and at zero the level
/// is over. Each difficulty has its own settings. The bar also shows how far the level has gone.
/// </summary>
public class ProgressionBar : MonoBehaviour
{
    [Serializable]
    public class Settings
    {
        public GameDifficulty difficulty;
        public float startLife = 1, hitDamage = .25f, fallDamage = .34f, missDamage = .05f;
        public float starGain = .02f, dustGain = .01f, bonusGain = .25f;
        // How fast the level's progress fills: 1 follows the music to its end.
        public float durationFactor = 1;
    }

    public Settings[] settings = new Settings[0];
    public Image lifeFill, progressFill;

    // The level's counts, from its sequence.
    public int seqTotalDust, seqTotalStar, totalObstFront, totalObstBack, totalObstSide, totalOrbs;

    public float Progress { get; private set; }
    public Settings CurrentSettings { get; private set; }

    public void Init(GameDifficulty difficulty)
    {
        CurrentSettings = Array.Find(settings, s => s.difficulty == difficulty) ?? new Settings { difficulty = difficulty };
        Progress = CurrentSettings.startLife;
    }

    public float DustFactor(float ratio)
    {
        return Mathf.Clamp01(ratio);
    }

    public float StarFactor(ScoreGrade grade)
    {
        return grade == ScoreGrade.Great ? .75f : grade == ScoreGrade.Good ? .5f : 1;
    }

    public void ProgressUpdate(ProgressEventType type, float amount = 1)
    {
        Settings s = CurrentSettings;
        switch (type)
        {
            case ProgressEventType.HitFront:
            case ProgressEventType.HitBack: Change(-s.hitDamage * amount); break;
            case ProgressEventType.Fall: Change(-s.fallDamage * amount); break;
            case ProgressEventType.StarMiss: Change(-s.missDamage * amount); break;
            case ProgressEventType.Star: Change(s.starGain * amount); break;
            case ProgressEventType.Dust: Change(s.dustGain * amount); break;
            case ProgressEventType.PowerupBonus: Change(s.bonusGain * amount); break;
            case ProgressEventType.PowerupLife: Change(1); break;
        }
    }

    void Change(float amount)
    {
        Progress = Mathf.Clamp01(Progress + amount);
        if (Progress == 0) GameUtilities.engine.GameOver();
    }

    public void UpdateBar(float time)
    {
        lifeFill.fillAmount = Progress;
        progressFill.fillAmount = ProgressPercent(time) / 100;
    }

    public float ProgressPercent(float time)
    {
        return Mathf.Clamp01(time / SpawnSystem.Instance.musicEnd * CurrentSettings.durationFactor) * 100;
    }
}
