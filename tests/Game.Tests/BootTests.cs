// Job 1: the boot scene starts the services and loads the next scene.
using System.Linq;
using Analytics_Flurry;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootStartsServicesLoadsTheCloudSaveAndOpensMenus()
    {
        using StandInServer server = new StandInServer(System.IO.Path.Combine(DataFolder, "server"));
        LihServerCommunication.lihServerMain = server.Url + "/lih";
        Boot();

        Assert.Equal("Menus", ActiveScene);
        Assert.Empty(Headless.Exceptions);
        Assert.NotNull(GlobalScript.Instance);
        // The licence stand-in answers not licensed, and the game's own reaction reports it to the server.
        Assert.Equal(1, AN_LicenseManager.RequestCount);
        Assert.Contains("POST /lih/check.php", server.Requests);
        Assert.Equal(1, FB.ActivateAppCount);
        Assert.Contains("StartSession(FLURRY_KEY_PLACEHOLDER_1,FLURRY_KEY_PLACEHOLDER_2)", Flurry.Calls);
        // First pass: the cloud save is loaded and the save timer armed at five seconds.
        Assert.Equal(5, LoadSceneScript.nextSave);
        // Not signed in: the login finds no account.
        Assert.Equal("0", LoadSceneHelper.Instance.GetData("Remote_UID"));
        Assert.Equal(true, LoadSceneHelper.Instance.GetData("Internet"));
    }

    [Fact]
    public void SceneChangeGoesThroughTheBootSceneToTheStoredTargetKeepingOneOfEachService()
    {
        Boot(6);
        ScreenFade.Instance.FadeIn(0.5f, "CreatorMenus");
        Headless.Run(3);

        Assert.Equal("CreatorMenus", ActiveScene);
        Assert.False(LoadSceneHelper.Instance.KeyExists("scenetoload"));
        Assert.Single(Object.FindObjectsOfType<GlobalScript>());
        Assert.Single(Object.FindObjectsOfType<ScreenFade>());
        Assert.Single(Object.FindObjectsOfType<SocialInitialization>());
        // Second pass after more than five seconds: a cloud save is due again in 120 s.
        Assert.True(LoadSceneScript.nextSave > 120);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void SignedInPlayerWithoutServerAccountMayRegister()
    {
        GooglePlayGames.PlayGamesPlatform.TestSignIn("g123", "Kaito");
        Boot();

        Assert.Equal("Kaito", LoadSceneHelper.Instance.GetData("GameCenterAlias"));
        Assert.True(SaveUtilities.canRegister);
        Assert.Equal("g123", SaveUtilities.registerAuth);
        Assert.Equal("FR", SaveUtilities.registerCountry);
        Assert.Equal(1, PlayerPrefs.GetInt("ConnectOnStart", 0));
    }

    [Fact]
    public void PlayerWithAnAccountLogsInToTheGameServer()
    {
        using (StandInServer server = new StandInServer(System.IO.Path.Combine(DataFolder, "server")))
        {
            System.IO.File.WriteAllText(System.IO.Path.Combine(server.Folder, "players.json"),
                "{\"GooglePlay:g123\": {\"uid\": \"77\", \"userName\": \"kaito\", \"nbFollowers\": \"12\"}}");
            LihServerCommunication.lihServerMain = server.Url + "/lih";
            GooglePlayGames.PlayGamesPlatform.TestSignIn("g123", "Kaito");
            Boot();

            Assert.Equal("77", LoadSceneHelper.Instance.GetData("Remote_UID"));
            Assert.Equal("kaito", LoadSceneHelper.Instance.GetData("Remote_Name"));
            Assert.Equal(true, LoadSceneHelper.Instance.GetData("Internet"));
            Assert.False(SaveUtilities.canRegister);
            // Twelve followers complete the first two follower achievements.
            Assert.Equal(2, GooglePlayGames.PlayGamesPlatform.ReportedProgress.Count);
            Assert.Contains(server.Requests, q => q.StartsWith("POST /lih/changeSettings.php"));
        }
    }
}
