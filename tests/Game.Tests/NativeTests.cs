// Job 5: rate the app, share a text or a screenshot, pick an audio file; job 3: the cloud save.
using System.Text;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks each native feature through proxies that record what the game asked of the platform.
/// </summary>
public class NativeTests : GameTest
{
    [Fact]
    public void RateAsksThroughThePopupOrOpensTheStorePage()
    {
        Boot();
        GlobalScript.Instance.RateUs();
        // Asking for a rating sets RateShown to 1 and shows the rate popup.
        Assert.Equal(1, PlayerPrefs.GetInt("RateShown"));
        Assert.Equal("RATE_TITLE", AndroidRateUsPopUp.Last.title);
        Assert.Equal(GlobalScript.Instance.androidUrl, AndroidRateUsPopUp.Last.url);
        // A RATED answer shows a thank-you message.
        AndroidRateUsPopUp.Last.Complete(AndroidDialogResult.RATED);
        Assert.Equal("Thank you!", AndroidMessage.Shown[AndroidMessage.Shown.Count - 1].title);

        // Passing true opens the store page directly; no second popup is created.
        GlobalScript.Instance.RateUs(true);
        Assert.Single(AndroidRateUsPopUp.Created);
        Assert.Equal(GlobalScript.Instance.androidUrl, AN_PoupsProxy.OpenedRatePages[AN_PoupsProxy.OpenedRatePages.Count - 1]);
    }

    [Fact]
    public void ShareTextAndScreenshot()
    {
        Boot();
        GlobalScript.ShareText("My level");
        Assert.Equal("My level", UM_ShareUtility.Last.text);
        // A text share carries no image.
        Assert.Null(UM_ShareUtility.Last.png);

        GlobalScript.Instance.ShareScreenshot("Score", "I got 1200");
        // The screenshot is shared only after a frame runs.
        Headless.Frame();
        Assert.Equal("Score", UM_ShareUtility.Last.title);
        // A PNG of the screen's size.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, UM_ShareUtility.Last.png[..4]);
        // Bytes 16 to 19 hold the IHDR chunk's big-endian width, after the 8-byte signature and
        // that chunk's 4-byte length and type fields.
        Assert.Equal(Screen.width, (UM_ShareUtility.Last.png[16] << 24) | (UM_ShareUtility.Last.png[17] << 16) | (UM_ShareUtility.Last.png[18] << 8) | UM_ShareUtility.Last.png[19]);
    }

    [Fact]
    public void PickAudioFileWaitsForTheNativeAnswer()
    {
        Boot();
        GlobalScript global = GlobalScript.Instance;
        global.StartCoroutine(global.PickFileCoroutine());
        Headless.Run(1);
        // After a second the coroutine is still waiting for the native answer.
        Assert.True(global.fileWait);
        Assert.Equal("audio/*", AN_SocialSharingProxy.FileIntents[0].mime);
        Assert.Equal(Application.persistentDataPath + "/temp.mp3", AN_SocialSharingProxy.FileIntents[0].path);

        // The native answer is "ok|" followed by the file name.
        global.FileCopy("ok|My Song.mp3");
        Assert.True(global.fileResult);
        Assert.Equal("My Song.mp3", global.fileName);
        global.FileCopy("ok|");
        // An empty name is replaced with "No title".
        Assert.Equal("No title", global.fileName);
        // A cancel clears both the result and the waiting flag.
        global.FileCopy("cancelled");
        Assert.False(global.fileResult);
        Assert.False(global.fileWait);
    }

    [Fact]
    public void CloudSaveIsWrittenAndMergedBackOnlyWhenSignedIn()
    {
        Boot();
        PlayerPrefsSerializer.SetInt("level_a_scoreNormal", 800);
        PlayerPrefsSerializer.Save();
        GlobalScript.Instance.SaveGame();
        // While no one is signed in, nothing is written to the cloud.
        Assert.Empty(PlayGamesPlatform.TestSavedGames);

        PlayGamesPlatform.TestSignIn("g1", "Kaito");
        SocialInitialization.ConnectToGplay();
        PlayerPrefsSerializer.Save();
        GlobalScript.Instance.SaveGame();
        byte[] saved = PlayGamesPlatform.TestSavedGames["save"];
        // The cloud copy is the local savedata string encoded as UTF-16.
        Assert.Equal(Encoding.Unicode.GetBytes(PlayerPrefs.GetString("savedata")), saved);

        PlayerPrefsSerializer.SetInt("level_a_scoreNormal", 300);
        PlayerPrefsSerializer.SetInt("currency", 5);
        // Loading merges the cloud copy: the score returns to the cloud's higher 800, while
        // currency, which the cloud save lacked, keeps its local value of 5.
        GlobalScript.Instance.LoadGame();
        Assert.Equal(800, PlayerPrefsSerializer.GetInt("level_a_scoreNormal"));
        Assert.Equal(5, PlayerPrefsSerializer.GetInt("currency"));
    }
}
