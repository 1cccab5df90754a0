using UnityEngine;

/// <summary>
/// Save facade over PlayerPrefsSerializer: full version, unlocks, achievements and the pending
/// account registration.
/// </summary>
public static class SaveUtilities
{
    // Pending server account registration, filled by the login when the player has no account.
    public static bool canRegister = false;
    public static string registerCountry = string.Empty;
    public static string registerType = string.Empty;
    public static string registerAuth = string.Empty;

    // Follower counts that complete an achievement, with the achievement ids.
    static readonly int[] followerSteps = { 1, 10, 100 };
    static readonly string[] followerAchievements = { "ACHIEVEMENT_FOLLOWERS_1_PLACEHOLDER", "ACHIEVEMENT_FOLLOWERS_10_PLACEHOLDER", "ACHIEVEMENT_FOLLOWERS_100_PLACEHOLDER" };

    public static bool HasFullVersion
    {
        get { return PlayerPrefsSerializer.GetInt("full_version", 0) == 1; }
    }

    public static void UnlockFull()
    {
        PlayerPrefsSerializer.SetInt("full_version", 1);
        PlayerPrefsSerializer.Save();
    }

    public static bool PMCFUnlocked()
    {
        return PlayerPrefsSerializer.GetInt("pmcf_unlocked", 0) == 1;
    }

    public static void UnlockPMCF()
    {
        PlayerPrefsSerializer.SetInt("pmcf_unlocked", 1);
        PlayerPrefsSerializer.Save();
    }

    // Written by the character purchase (CharacterSelection, IAPManager).
    public static bool AyaUnlocked()
    {
        return PlayerPrefsSerializer.GetInt("aya_unlocked", 0) == 1;
    }

    public static LevelSaveData GetSaveData(string uid)
    {
        return new LevelSaveData(uid);
    }

    // Story levels open in order: the first one without a saved score is the last unlocked.
    public static int LastUnlockedLevel
    {
        get
        {
            int level = 1;
            while (GetSaveData("zensavikL" + level).scoreNormal > 0 || GetSaveData("zensavikL" + level).scoreHard > 0)
            {
                level++;
            }
            return level;
        }
    }

    // The last phone story read in the memories room, counted from 1.
    public static int LastStorySeen
    {
        get { return PlayerPrefsSerializer.GetInt("story_last_seen", 0); }
        set { PlayerPrefsSerializer.SetInt("story_last_seen", value); }
    }

    // True until the first music-catalogue search session (SoundCloudCommunication.Start); reading it records that one was made.
    public static bool FirstSoundCloudQuery
    {
        get
        {
            bool first = PlayerPrefsSerializer.GetInt("soundcloud_queried", 0) == 0;
            PlayerPrefsSerializer.SetInt("soundcloud_queried", 1);
            return first;
        }
    }

    // True while the gameplay achievement is still to be completed.
    public static bool FirstFall
    {
        get { return PlayerPrefsSerializer.GetInt("achievement_first_falling", 0) == 0; }
    }

    public static bool FirstJumpOrb
    {
        get { return PlayerPrefsSerializer.GetInt("achievement_jump_over_orb", 0) == 0; }
    }

    // Lifetime star counts, added by each level's score.
    public static int TotalPerfectStarsTapped
    {
        get { return PlayerPrefsSerializer.GetInt("total_perfect_stars", 0); }
        set { PlayerPrefsSerializer.SetInt("total_perfect_stars", value); }
    }

    public static int TotalStarsTapped
    {
        get { return PlayerPrefsSerializer.GetInt("total_stars", 0); }
        set { PlayerPrefsSerializer.SetInt("total_stars", value); }
    }

    public static void CheckFollowersAchievement(int followers)
    {
        for (int i = 0; i < followerSteps.Length; i++)
        {
            if (followers >= followerSteps[i])
            {
                CompleteAchievement(followerAchievements[i], false);
            }
        }
    }

    /// <summary>
    /// Completes an achievement once: it is remembered in the save and reported to the platform
    /// when signed in.
    /// </summary>
    public static void CompleteAchievement(string id, bool show = true)
    {
        if (PlayerPrefsSerializer.GetInt("achievement_" + id, 0) == 0)
        {
            PlayerPrefsSerializer.SetInt("achievement_" + id, 1);
        }
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(id, 100.0, success => { });
        }
    }
}
