/*
 * Keeps one run's score: tap and hold judgements, dust catches, bonuses, obstacle jumps and
 * elapsed time feed separate running totals, and ScoreValue combines them on demand. Tap and hold
 * grades go through AddTapScore, which raises or resets the combo and drives its multiplier. Each
 * scoring step calls BumpText so a registered callbackScoreUpdate can refresh the display.
 * ResetScore clears the totals for a new run, first passing star counts to SaveUtilities unless
 * UpdateStarsStats already did.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Score {

    public int holdMiss = 250;
    public float timeFactor = 2;
    int combo;
    int maxCombo;
    /// <summary>
    /// Count of judgements per grade, indexed by the grade's integer value and sized to the number
    /// of ScoreGrade names.
    /// </summary>
    public int[] scoreGrades;
    /// <summary>
    /// Signed tap offsets in whole time units; the sign is kept so TapPrecision averages early and
    /// late taps against each other.
    /// </summary>
    List<int> tapPrecision;
    List<double> dustPrecision;
    int[] thresholds;
    float[] holdThresholds;
    int starScore;
    int dustScore;
    int scoreBonus;
    int starPrecision;
    /// <summary>
    /// Grows by 250 for every judged tap or hold, including misses, so StarPrecision is earned
    /// points over the points of an all-Perfect run.
    /// </summary>
    int starTotalPrecision;
    int dustCatchedPrecise;
    int dustCatched;
    int obstaclesJumped;
    int obstaclesJumpedScore;
    float time;
    public List<string> hitTag;
    int timesHit;
    int timesFell;
    public Action callbackScoreUpdate;
    public Action<int> callbackComboChange;
    /// <summary>
    /// Set once star totals are passed on, so ResetScore does not add the same run to SaveUtilities
    /// twice.
    /// </summary>
    bool statsUpdated;

    public Score(int[] thresholds, float[] holdThresholds) {

        statsUpdated = false;
        starScore = 0;
        dustScore = 0;
        scoreBonus = 0;

        starPrecision = 0;
        starTotalPrecision = 0;
        Combo = 0;
        MaxCombo = 0;
        Continues = 0;
        obstaclesJumped = 0;
        obstaclesJumpedScore = 0;
        timesFell = 0;
        timesHit = 0;
        hitTag = new List<string>();
        scoreGrades = new int[Enum.GetNames(typeof(ScoreGrade)).Length];
        tapPrecision = new List<int>();
        dustPrecision = new List<double>();
        time = 0;

        this.thresholds = thresholds;
        this.holdThresholds = holdThresholds;
    }

    public int TimesHit {
        get {
            return timesHit;
        }
    }
    public int TimesFell {
        get {
            return timesFell;
        }
    }

    public int Continues {
        get;
        private set;
    }

    public int DustTotal {
        get;
        private set;
    }

    public float DustCatchedPrecise {
        get {
            if (DustTotal == 0)
                return 1f;
            return (float)dustCatchedPrecise / DustTotal;
        }
    }

    public int TappedStars {
        get {
            return scoreGrades[(int)ScoreGrade.Perfect] + scoreGrades[(int)ScoreGrade.Great] + scoreGrades[(int)ScoreGrade.Good];
        }
    }

    int ObstaclesJumpedScore {
        get {
            return obstaclesJumpedScore;
        }
    }

    public int MissedStars {
        get {
            return scoreGrades[(int)ScoreGrade.Miss];
        }
    }

    public float DustCatchedPrecision {
        get {
            if (dustCatched == 0)
                return 1f;
            return (float)dustCatchedPrecise / dustCatched;
        }
    }

    public float DustCatched {
        get {
            if (DustTotal == 0)
                return 1f;
            return (float)dustCatched / DustTotal;
        }
    }

    public int ScoreValue {
        get {
            // Obstacle score is counted here but GameOverContinueScore does not halve it; with
            // time 30 and timeFactor 2 the time term adds 60.
            return (starScore + dustScore + scoreBonus + ObstaclesJumpedScore) * 10 + Continues % 10 + (int)(time * timeFactor);
        }
    }

    public float StarPrecision {
        get {
            if (starTotalPrecision == 0)
                return 1f;
            return (float)starPrecision / starTotalPrecision;
        }
    }

    public int Combo {
        get {
            return combo;
        }
        // The callback fires on every set, resets to 0 included, while MaxCombo only ever moves up
        // from here.
        private set {
            combo = value;
            if (callbackComboChange != null)
                callbackComboChange(value);
            if (maxCombo < combo)
                MaxCombo = combo;
        }
    }

    public int MaxCombo {
        get {
            return maxCombo;
        }
        private set {
            maxCombo = value;
        }
    }

    public double TapPrecision {
        get {
            // Empty lists give 0 instead of letting Average throw.
            return tapPrecision.Count > 0 ? tapPrecision.Average() : 0;
        }
    }

    public double DustPrecision {
        get {
            return dustPrecision.Count > 0 ? dustPrecision.Average() : 0;
        }
    }

    public ScoreGrade JudgeTap(double tapTime, double starTime, bool tapped = true) {
        // Without a match the grade is the value equal to thresholds.Length, so thresholds must be
        // in rising order. Example: tap 1030, star 1000, thresholds {50, 100, 150}: offset 30 is
        // under 50, giving grade 0.
        ScoreGrade grade = (ScoreGrade)thresholds.Length;
        if (tapped) {
            int timing = (int)(tapTime - starTime);
            tapPrecision.Add(timing);
            timing = Math.Abs(timing);
            for (int i = 0; i < thresholds.Length; i++) {
                if (timing < thresholds[i]) {
                    grade = (ScoreGrade)i;
                    break;
                }
            }
        } else {
            grade = ScoreGrade.Miss;
        }
        AddTapScore(grade);
        scoreGrades[(int)grade]++;
        return grade;
    }

    /// <summary>
    /// The first hold threshold that heldPercent strictly exceeds gives the grade by index; if none
    /// is exceeded, it stays Miss.
    /// </summary>
    public ScoreGrade JudgeHold(float heldPercent) {
        ScoreGrade grade = ScoreGrade.Miss;
        for (int i = 0; i < holdThresholds.Length; i++) {
            if (heldPercent > holdThresholds[i]) {
                grade = (ScoreGrade)i;
                break;
            }

        }
        AddTapScore(grade);
        scoreGrades[(int)grade]++;
        return grade;
    }

    void AddTapScore(ScoreGrade grade) {
        switch (grade) {
            case ScoreGrade.Perfect:
                // The multiplier gains 1 for each full 10 of combo before this hit: combo 23 gives
                // 1 + 2 = 3, so a Perfect scores 750.
                starScore += 250 * (1 + (int)Math.Truncate(Combo / 10f));
                starPrecision += 250;
                Combo++;
                break;
            case ScoreGrade.Great:
                starScore += 100 * (1 + (int)Math.Truncate(Combo / 10f));
                starPrecision += 100;
                Combo++;
                break;
            case ScoreGrade.Good:
                starScore += 25 * (1 + (int)Math.Truncate(Combo / 10f));
                starPrecision += 25;
                Combo++;
                break;
            case ScoreGrade.Miss:
                ResetCombo();
                break;
            default:
                break;
        }
        // Any grade but Miss refreshes the display, the unmatched default case included.
        if (grade != ScoreGrade.Miss)
            BumpText();
        starTotalPrecision += 250;
    }

    /// <summary>
    /// Precision is a 0 to 1 factor of the 25 points; the cast truncates, so 0.5 earns 12 and a
    /// precision of 0 still counts toward DustTotal.
    /// </summary>
    public void AddDustScore(double precision) {
        if (precision > 0) {
            BumpText();
            dustCatched += 25;
        }
        dustPrecision.Add(precision);
        dustScore += (int)(25 * precision);
        dustCatchedPrecise += (int)(25 * precision);
        DustTotal += 25;
    }

    public void AddScoreBonus(int bonus) {
        BumpText();
        scoreBonus += bonus;
    }

    /// <summary>
    /// Integer halving rounds down, so an odd total of 25 becomes 12.
    /// </summary>
    public void GameOverContinueScore() {
        Combo = 0;
        starScore /= 2;
        dustScore /= 2;
        scoreBonus /= 2;
        ++Continues;
    }

    public void ResetCombo() {
        Combo = 0;
    }

    public int CurrencyConversion() {
        // Example: MaxCombo 40 and a dust average of 0.75 give 100 + 40 + 75 = 215.
        return 100 + MaxCombo + (int)(DustPrecision * 100);
    }

    public void ResetScore() {
        // Star counts must be read before scoreGrades is replaced below.
        if (!statsUpdated)
            UpdateStarsStats();
        starScore = 0;
        dustScore = 0;
        scoreBonus = 0;
        dustCatched = 0;
        dustCatchedPrecise = 0;
        DustTotal = 0;

        starPrecision = 0;
        starTotalPrecision = 0;
        Combo = 0;
        MaxCombo = 0;
        Continues = 0;
        time = 0;
        obstaclesJumped = 0;
        obstaclesJumpedScore = 0;
        timesFell = 0;
        timesHit = 0;
        hitTag.Clear();
        scoreGrades = new int[Enum.GetNames(typeof(ScoreGrade)).Length];
        tapPrecision.Clear();
        dustPrecision.Clear();
        statsUpdated = false;
    }

    public void BumpText() {
        if (callbackScoreUpdate != null)
            callbackScoreUpdate();
    }

    public void UpdateTime(float t) {
        time = t;
    }

    public void JumpObstacle(float objectsize = 0.5f) {
        // Rounds the doubled size to a count of half units: 0.5 gives 1 and 500 points, 1.0 gives
        // 2 and 350, and 1.5 or 0.2 fall to the 200 case.
        int halfUnits = (int)(objectsize * 2 + 0.5f);
        if (halfUnits == 1)
            obstaclesJumpedScore += 500;
        else if (halfUnits == 2)
            obstaclesJumpedScore += 350;
        else
            obstaclesJumpedScore += 200;

        obstaclesJumped++;
        BumpText();
    }

    /// <summary>
    /// Adds this run's Perfect and tapped-star counts to the totals in SaveUtilities and marks them
    /// as sent.
    /// </summary>
    public void UpdateStarsStats() {
        statsUpdated = true;
        SaveUtilities.TotalPerfectStarsTapped += scoreGrades[(int)ScoreGrade.Perfect];
        SaveUtilities.TotalStarsTapped += TappedStars;
    }
}
