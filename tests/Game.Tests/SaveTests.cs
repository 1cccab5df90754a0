// Job 2: the encrypted local save, its autosave and the merge of a cloud save.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the save layer directly, mostly without booting, and swaps its static state to act like
/// separate runs.
/// </summary>
public class SaveTests : GameTest
{
    // Restarts the game's save state as a new run would: prefs reloaded from the data folder.
    void Restart()
    {
        Headless.Reset();
        // Clearing the cached data makes the next access reload it from the stored prefs.
        SetStatic(typeof(PlayerPrefsSerializer), "data", null);
    }

    // A save made in another run, as the cloud hands it back.
    string OtherSave(Action write)
    {
        write();
        PlayerPrefsSerializer.Save();
        string save = PlayerPrefs.GetString("savedata");
        // Clears the cached data and the prefs, so the test's local state starts empty.
        SetStatic(typeof(PlayerPrefsSerializer), "data", null);
        PlayerPrefs.DeleteAll();
        return save;
    }

    [Fact]
    public void SaveIsEncryptedAndReadBackAfterARestart()
    {
        PlayerPrefsSerializer.SetInt("Level_zensavikL1_scoreNormal", 1200);
        PlayerPrefsSerializer.SetString("pendingstory", "chapter2");
        PlayerPrefsSerializer.Save();
        // Decoding the stored base64 must not reveal the plain text.
        Assert.DoesNotContain("chapter2", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString("savedata"))));

        Restart();

        // Keys are read back case-insensitively.
        Assert.Equal(1200, PlayerPrefsSerializer.GetInt("level_zensavikl1_scorenormal"));
        Assert.Equal("chapter2", PlayerPrefsSerializer.GetString("PENDINGSTORY"));
    }

    [Fact]
    public void AutosaveWritesTwoSecondsAfterTheLastChange()
    {
        Boot();
        PlayerPrefsSerializer.SetInt("aya_unlocked", 1);
        Assert.True(PlayerPrefsSerializer.Dirty);
        // After one second the change is still unsaved; after two and a half it has been written.
        Headless.Run(1);
        Assert.True(PlayerPrefsSerializer.Dirty);
        Headless.Run(1.5f);
        Assert.False(PlayerPrefsSerializer.Dirty);

        Restart();
        Assert.Equal(1, PlayerPrefsSerializer.GetInt("aya_unlocked"));
    }

    [Fact]
    public void CloudMergeKeepsTheBestLevelKeysAndTakesTheOthers()
    {
        string cloud = OtherSave(() =>
        {
            PlayerPrefsSerializer.SetInt("level_a_scoreNormal", 500);
            PlayerPrefsSerializer.SetInt("level_b_scoreNormal", 900);
            PlayerPrefsSerializer.SetInt("currency", 10);
            PlayerPrefsSerializer.SetFloat("story_level_time", 2.5f);
        });
        PlayerPrefsSerializer.SetInt("level_a_scoreNormal", 700);
        PlayerPrefsSerializer.SetInt("level_b_scoreNormal", 100);
        PlayerPrefsSerializer.SetInt("currency", 99);
        PlayerPrefsSerializer.SetFloat("story_level_time", 4f);

        PlayerPrefsSerializer.PrepareICloudMerge(cloud);
        PlayerPrefsSerializer.MergeICloud();

        // Level scores keep the higher value (700 over 500, 900 over 100), while currency takes
        // the cloud's 10; the time float stays at its local 4.
        Assert.Equal(700, PlayerPrefsSerializer.GetInt("level_a_scoreNormal"));
        Assert.Equal(900, PlayerPrefsSerializer.GetInt("level_b_scoreNormal"));
        Assert.Equal(10, PlayerPrefsSerializer.GetInt("currency"));
        Assert.Equal(4f, PlayerPrefsSerializer.GetFloat("story_level_time"));
        // The merge marks the data dirty so that the merged result gets saved.
        Assert.True(PlayerPrefsSerializer.Dirty);
    }

    [Fact]
    public void MergePreferencesFromTheSceneRuleOverTheDefaults()
    {
        string cloud = OtherSave(() =>
        {
            PlayerPrefsSerializer.SetInt("level_a_scoreNormal", 900);
            PlayerPrefsSerializer.SetInt("deaths", 3);
            PlayerPrefsSerializer.SetString("name", "cloud");
        });
        // Rules from the scene replace the defaults, and their keys match regardless of case.
        PlayerPrefsSerializer.prefs = new PlayerPrefsSerializer.SaveDataMergePreference(new[]
        {
            new PlayerPrefsSerializer.MergePrefsArray { key = "LEVEL_a_scoreNormal", order = PlayerPrefsSerializer.SaveDataMergePreference.Order.Min },
            new PlayerPrefsSerializer.MergePrefsArray { key = "deaths", order = PlayerPrefsSerializer.SaveDataMergePreference.Order.RejectOther },
            new PlayerPrefsSerializer.MergePrefsArray { key = "name", order = PlayerPrefsSerializer.SaveDataMergePreference.Order.RejectOther },
        });
        PlayerPrefsSerializer.SetInt("level_a_scoreNormal", 700);
        PlayerPrefsSerializer.SetString("name", "local");

        PlayerPrefsSerializer.PrepareICloudMerge(cloud);
        PlayerPrefsSerializer.MergeICloud();

        // With Min, 700 wins over the cloud's 900; with RejectOther, the cloud's deaths key is not
        // added and the local name stays.
        Assert.Equal(700, PlayerPrefsSerializer.GetInt("level_a_scoreNormal"));
        Assert.False(PlayerPrefsSerializer.HasKey("deaths"));
        Assert.Equal("local", PlayerPrefsSerializer.GetString("name"));
    }

    [Fact]
    public void SaveOfAnotherDeviceIsDiscardedAndCloudSaveOfAnotherPlayerIgnored()
    {
        // A check2 value from another player makes the merge ignore that whole save.
        string otherPlayer = OtherSave(() => PlayerPrefsSerializer.SetString("check2", "someone-else"));
        PlayerPrefsSerializer.SetInt("level_x", 5);
        PlayerPrefsSerializer.PrepareICloudMerge(otherPlayer);
        PlayerPrefsSerializer.MergeICloud();
        Assert.Equal("", PlayerPrefsSerializer.GetString("check2"));

        PlayerPrefsSerializer.Save();
        // A different device id makes the local save unreadable after a restart, so it is
        // discarded.
        Headless.DeviceId = "fedcba9876543210fedcba9876543210";
        try
        {
            Restart();
            Assert.False(PlayerPrefsSerializer.HasKey("level_x"));
        }
        finally
        {
            // Restores the default device id for the other tests.
            Headless.DeviceId = "0123456789abcdef0123456789abcdef";
        }
    }

    [Fact]
    public void OnIOSTheICloudSaveIsMergedAtBootAndEverySaveIsSentBack()
    {
        string cloud = OtherSave(() => PlayerPrefsSerializer.SetInt("level_a_scoreHard", 640));
        // The cloud copy is placed in the iCloud store before boot so that the boot merges it.
        iCloudManager.Instance.SetString("savedata", cloud);
        Headless.Platform = RuntimePlatform.IPhonePlayer;
        Boot();

        Assert.Equal("Menus", ActiveScene);
        Assert.Equal(640, PlayerPrefsSerializer.GetInt("level_a_scoreHard"));
        PlayerPrefsSerializer.SetInt("level_b_scoreHard", 10);
        PlayerPrefsSerializer.Save();
        // Every save is also written to the iCloud store.
        Assert.Equal(PlayerPrefs.GetString("savedata"), iCloudManager.Instance.Store["savedata"]);
        Assert.Empty(Headless.Exceptions);
    }
}
