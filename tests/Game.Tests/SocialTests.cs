// Job 12: sign-in to the games service and login to the game server from the menu, achievements and leaderboards.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests : GameTest
{
    /// <summary>
    /// Set only when the Menus scene loader below runs, so it stays null until Boot builds that
    /// scene.
    /// </summary>
    Menu menu;

    public SocialTests()
    {
        // Replaces the Menus scene loader so that booting builds a Menu with a count text and two
        // service buttons.
        Headless.SceneLoaders["Menus"] = () => Headless.BuildScene(() =>
        {
            menu = new GameObject("Menu").AddComponent<Menu>();
            menu.notificationCountText = new GameObject("Count").AddComponent<Text>();
            menu.googleServiceButtons = new[] { new GameObject("SignIn"), new GameObject("Achievements") };
        });
    }

    [Fact]
    public void SigningInFromTheMenuLogsInToTheServerAfterAnOfflineStart()
    {
        using (StandInServer server = new StandInServer(Path.Combine(DataFolder, "server")))
        {
            // The player keyed "GooglePlay:g1" maps to uid 7, and notifications.json holds one
            // entry for that uid.
            File.WriteAllText(Path.Combine(server.Folder, "players.json"), "{\"GooglePlay:g1\": {\"uid\": \"7\", \"userName\": \"kaito\", \"nbFollowers\": \"1\"}}");
            File.WriteAllText(Path.Combine(server.Folder, "notifications.json"), "{\"7\": [{\"id_type\": 1, \"values\": [\"aya\"], \"date\": \"d1\"}]}");
            LihServerCommunication.lihServerMain = server.Url + "/lih";
            BelladexServerCommunication.belladexServerMain = server.Url + "/belladex";
            Boot();
            // Not signed in: the offline identity, and the next start does not try again.
            Assert.Contains("POST /lih/connect.php", server.Requests);
            Assert.Equal("0", LoadSceneHelper.Instance.GetData("Remote_UID"));
            Assert.Equal("Playtracker", LoadSceneHelper.Instance.GetData("Remote_Name"));
            Assert.False(LoadSceneHelper.Instance.KeyExists("GameCenterID"));
            // The getter's default of 1 means a 0 here proves startup wrote 0.
            Assert.Equal(0, PlayerPrefs.GetInt("ConnectOnStart", 1));
            Assert.False(menu.notificationCountText.gameObject.activeSelf);

            PlayGamesPlatform.TestSignIn("g1", "Kaito");
            SocialInitialization.ConnectToGplay();
            // Runs the headless loop for 0.3 seconds so the server login can finish.
            Headless.Run(0.3f);
            Assert.Equal("7", LoadSceneHelper.Instance.GetData("Remote_UID"));
            Assert.Equal("kaito", LoadSceneHelper.Instance.GetData("Remote_Name"));
            Assert.Equal("g1", LoadSceneHelper.Instance.GetData("GameCenterID"));
            // The getter's default of 0 means a 1 here proves the sign-in wrote 1.
            Assert.Equal(1, PlayerPrefs.GetInt("ConnectOnStart", 0));
            // The menu shows the server's notifications; one follower completes the first follower achievement.
            Assert.Equal("1", menu.notificationCountText.text);
            Assert.True(menu.notificationCountText.gameObject.activeSelf);
            Assert.Equal("ACHIEVEMENT_FOLLOWERS_1_PLACEHOLDER", Assert.Single(PlayGamesPlatform.ReportedProgress).Key);
            Assert.Empty(Headless.Exceptions);
        }
    }

    [Fact]
    public void AchievementsAndLeaderboardsNeedTheGamesService()
    {
        Boot();
        GlobalScript.Instance.ShowAchievements();
        GlobalScript.Instance.ShowLeaderBoards();
        // Both calls, made while signed out, show the same message and open nothing.
        Assert.Equal(2, AndroidMessage.Shown.Count(m => m.title == "This feature requires a connection to Google Play Games"));
        // While signed out, completing an achievement only records it in local prefs and reports
        // nothing.
        SaveUtilities.CompleteAchievement("ACH_1");
        Assert.Empty(PlayGamesPlatform.ReportedProgress);
        Assert.Equal(1, PlayerPrefsSerializer.GetInt("achievement_ACH_1"));

        PlayGamesPlatform.TestSignIn("g1", "Kaito");
        SocialInitialization.ConnectToGplay();
        GlobalScript.Instance.ShowAchievements();
        GlobalScript.Instance.ShowLeaderBoards();
        Assert.Equal(1, PlayGamesPlatform.AchievementsUIShown);
        Assert.Equal(1, PlayGamesPlatform.LeaderboardUIShown);
        SaveUtilities.CompleteAchievement("ACH_1");
        // After sign-in, the same achievement is reported at 100.
        Assert.Equal(new KeyValuePair<string, double>("ACH_1", 100), Assert.Single(PlayGamesPlatform.ReportedProgress));
        // The count is still 2, so no further message appeared after sign-in.
        Assert.Equal(2, AndroidMessage.Shown.Count);
    }
}
