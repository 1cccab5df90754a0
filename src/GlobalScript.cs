/*
 * Persistent singleton that holds app-wide settings and platform services. On its first Awake it
 * replays any deep link or quick action relayed through LoadSceneHelper, then initialises saving,
 * iCloud sync, Flurry, the Android license check and the Facebook SDK, and it survives scene
 * loads. Deep links and quick actions are routed by the active scene name, either acting on the
 * current menu or fading to another scene. Cloud saves go through Google Play Games callbacks,
 * which turn the PlayerPrefs save string into bytes and back. File picking is a flag handshake in
 * which PickFileCoroutine waits until FileCopy clears fileWait and records the result.
 */
using Facebook.Unity;
using I2.Loc;
using System;
using System.Collections;
using System.Text;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections.Generic;

public class GlobalScript : MonoBehaviour // Contient les paramètres globaux du jeu entier.
{
    /// <summary>
    /// Sent to Flurry as the app version in FlurryInit.
    /// </summary>
    public string version = "0.3";
    /// <summary>
    /// Set only by the first instance to run Awake; later instances destroy their own game object.
    /// </summary>
    static public GlobalScript Instance { get; private set; }   // to call from anywhere
    public IAPManager inAppPurchaseManager;
    public SaveHelperScript saveHelper;

    public LevelUnlockManager levelUnlock;
    public ICloudSync iCloudSync;

    public NotificationScheduler notificationScheduler;

    public BackButton backButton;

    public Animator[] animatorToKeep;

    public Spine.Skin spineSkin;



    public Texture2D saveTexture;

    public bool fileResult = false;
    /// <summary>
    /// Shared by PickFileCoroutine and FileCopy: fileWait stays true while a pick is pending, then
    /// fileResult and fileName hold its outcome.
    /// </summary>
    public bool fileWait = false;
    /// <summary>
    /// Store page opened by RateUs, both directly and from the rating popup.
    /// </summary>
    public string androidUrl = "market://details?id=YOUR_ANDROID_PACKAGE_ID";
    public string fileName = string.Empty;

    void Awake()
    {
        if (Instance == null)
        {
            // Values relayed before this instance existed are processed first. Each key is removed
            // after processing because ProcessUrl stores relayUrl again, so removing it earlier
            // would leave it in place.
            if ((string)LoadSceneHelper.Instance.GetData("relayUrl", string.Empty) != string.Empty)
            {
                ProcessUrl((string)LoadSceneHelper.Instance.GetData("relayUrl", string.Empty));
                LoadSceneHelper.Instance.Remove("relayUrl");
            }
            if ((string)LoadSceneHelper.Instance.GetData("relayQuickAction", string.Empty) != string.Empty)
            {
                ProcessQuickAction((string)LoadSceneHelper.Instance.GetData("relayQuickAction", string.Empty));
                LoadSceneHelper.Instance.Remove("relayQuickAction");
            }

            Instance = this;


            // saveHelper and iCloudSync must be non-null here, as both are called without a check.
            saveHelper.Init();
            ICloudInit();
            FlurryInit();


            // Keeps this object across scene loads, which is what lets the singleton check above
            // destroy later copies.
            DontDestroyOnLoad(this);

            if (Application.platform == RuntimePlatform.Android)
            {

                // Subscribes before starting the request. Only a not-licensed result acts, and it
                // calls LihServerCommunication.Check(false).
                AN_LicenseManager.OnLicenseRequestResult += LicenseResult;
                SA_Singleton<AN_LicenseManager>.Instance.StartLicenseRequest();
                SA_Singleton<AndroidApp>.Instance.OnActivityResult = ActivityResult;
            }



            // If the SDK is not yet initialised, InitCallback sends the app activation event
            // later; otherwise it is sent at once.
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, null, null);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }


        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void LicenseResult(AN_LicenseRequestResult obj)
    {
        if (obj == AN_LicenseRequestResult.RESULT_NOT_LICENSED)
        {
            LihServerCommunication.Check(false);
        }

    }


    /// <summary>
    /// Runs as a coroutine because the capture must wait until the frame has finished rendering.
    /// </summary>
    public void ShareScreenshot(string title, string text)
    {
        StartCoroutine(ShareScreenshotCoroutine(title, text));
    }

    public void ShareTexture(string title, string text, Texture2D texture)
    {
        UM_ShareUtility.ShareMedia(title, text, texture);
    }

    /// <summary>
    /// Share a text using UM_ShareUtility
    /// </summary>
    /// <param name="text"></param>
    public static void ShareText(string text)
    {
        UM_ShareUtility.ShareMedia(string.Empty, text);
    }

    /// <summary>
    /// Open the store for rating the game. If direct=false, open a rating popup instead
    /// </summary>
    /// <param name="direct"></param>
    public void RateUs(bool direct = false)
    {
        // set that feedback already shown
        PlayerPrefs.SetInt("RateShown", 1);
        // RateShown is saved before either branch runs, so it is recorded even if the player
        // dismisses the popup.
        PlayerPrefs.Save();

        if (!direct)
        {
            // Texts come from localization terms; the popup reports its choice through the
            // AndroidDialogResult overload of Rate_OnComplete.
            AndroidRateUsPopUp fiveStarsDialog = AndroidRateUsPopUp.Create(ScriptLocalization.GetOrTerm("RATE_TITLE", null, true), ScriptLocalization.GetOrTerm("RATE_MESSAGE_GOOGLE", null, true), androidUrl, ScriptLocalization.GetOrTerm("RATE_RATE_BUTTON", null, true), ScriptLocalization.GetOrTerm("RATE_LATER_BUTTON", null, true), ScriptLocalization.GetOrTerm("RATE_DECLINED_BUTTON", null, true));
            fiveStarsDialog.ActionComplete += Rate_OnComplete;
        }
        else
        {
            AN_PoupsProxy.OpenAppRatePage(androidUrl);
        }
    }

    public static void HidePreloader()
    {
    }

    public static void ShowPreloader()
    {
    }

    /// <summary>
    /// RATED shares its case with default, so any result other than DECLINED or REMIND shows the
    /// thank-you message.
    /// </summary>
    private void Rate_OnComplete(IOSDialogResult result)
    {
        switch (result)
        {
            case IOSDialogResult.RATED:
            default:
                IOSMessage.Create(ScriptLocalization.GetOrTerm("RATE_THANKS_TITLE", "Thank you!", true), ScriptLocalization.GetOrTerm("RATE_THANKS_MESSAGE", "Thank you for rating Lost in Harmony!", true));
                break;
            case IOSDialogResult.DECLINED:
                break;
            case IOSDialogResult.REMIND:
                break;
        }
    }

    private void Rate_OnComplete(AndroidDialogResult result)
    {
        // As in the iOS overload, RATED shares default, so every result except DECLINED and REMIND
        // thanks the player.
        switch (result)
        {
            case AndroidDialogResult.RATED:
            default:
                AndroidMessage.Create(ScriptLocalization.GetOrTerm("RATE_THANKS_TITLE", "Thank you!", true), ScriptLocalization.GetOrTerm("RATE_THANKS_MESSAGE", "Thank you for rating Lost in Harmony!", true));
                break;
            case AndroidDialogResult.DECLINED:
                break;
            case AndroidDialogResult.REMIND:
                break;
        }
    }

    public IEnumerator ShareScreenshotCoroutine(string title = "Title", string text = "Content")
    {

        // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen. Apply
        // then uploads the pixels before sharing, and the texture is destroyed right after
        // ShareMedia returns.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
        tex.Apply();
        UM_ShareUtility.ShareMedia(title, text, tex);
        Destroy(tex);
    }

    public void InitSkin(CustomizationGlobal global, bool menu = false)
    {
    }

    public void ICloudInit()
    {
        iCloudSync.Init();
    }

    public void FlurryInit()
    {
        Analytics_Flurry.IAnalytics flurryInstance = Analytics_Flurry.MonoSingleton<Analytics_Flurry.Flurry>.Instance;
        // If the Flurry singleton is missing, the method only logs a warning and skips crash
        // reporting, version logging and the session.
        if (flurryInstance == null)
        {
            Debug.LogWarning("Failed to init Flurry");
            return;
        }

        Analytics_Flurry.FlurryIOS.SetCrashReportingEnabled(true);
        Analytics_Flurry.MonoSingleton<Analytics_Flurry.Flurry>.Instance.LogAppVersion(version);
        flurryInstance.StartSession("FLURRY_KEY_PLACEHOLDER_1", "FLURRY_KEY_PLACEHOLDER_2");
    }

    public void ShowLeaderBoards()
    {
        // Both UI methods fall back to NotConnected when the local user is not signed in.
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            NotConnected();
        }
    }

    public void ShowAchievements()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            NotConnected();
        }
    }

    /// <summary>
    /// Interpret the url for going into the app
    /// </summary>
    /// <param name="url"></param>
    public void ProcessUrl(string url)
    {
        Debug.Log("Process url : " + url);

        // Stored before parsing, so the raw link is kept in LoadSceneHelper even when no branch
        // below handles it.
        LoadSceneHelper.Instance.Add("relayUrl", url);

        url = url.Replace("lihgame://", string.Empty).Replace("http://www.rhythmrunner.example/", string.Empty).Replace("http://rhythmrunner.example/", string.Empty);



        // Track links act only with the full version. In any scene other than those tested below,
        // the id is stored and nothing else happens.
        if (SaveUtilities.HasFullVersion && url.StartsWith("track?id="))
        {
            LoadSceneHelper.Instance.Add("TrackSearch", url.Substring("track?id=".Length));

            string activeSceneName = SceneManager.GetActiveScene().name;

            if (activeSceneName == "Menus")
            {
                FindObjectOfType<Menu>().Creator();
            }
            else
            {
                if (activeSceneName == "KaitoAdventure" || activeSceneName == "Memories")
                {
                    if (ScreenFade.Instance != null)
                    {
                        // With ScreenFade present, the scene switch goes through its fade, passing
                        // 2 and the target scene; otherwise the scene loads asynchronously with no
                        // fade.
                        ScreenFade.Instance.FadeIn(2, "CreatorMenus");
                    }
                    else
                    {
                        SceneManager.LoadSceneAsync("CreatorMenus");
                    }
                }
                else
                {
                    if (activeSceneName == "CreatorMenus")
                    {
                        // Already in CreatorMenus, so the id is searched at once in the
                        // CreatorLibrary found in the scene.
                        FindObjectOfType<CreatorLibrary>().SearchOneTrack(url.Substring("track?id=".Length));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Interpret the quick action for going into the app
    /// </summary>
    /// <param name="quickAction"></param>
    public void ProcessQuickAction(string quickAction)
    {
        Debug.Log("Process quick action : " + quickAction);

        string activeSceneName = SceneManager.GetActiveScene().name;
        // Two quick actions are known. kaito-adventure opens IsaosRoom from Menus or loads
        // KaitoAdventure from CreatorMenus. community mirrors the track link routing without a
        // CreatorMenus case. Any other string is only logged.
        if (quickAction == "kaito-adventure")
        {
            if (activeSceneName == "Menus")
            {
                FindObjectOfType<Menu>().IsaosRoom();
            }
            else
            {
                if (activeSceneName == "CreatorMenus")
                {
                    if (ScreenFade.Instance != null)
                    {
                        ScreenFade.Instance.FadeIn(2, "KaitoAdventure");
                    }
                    else
                    {
                        SceneManager.LoadSceneAsync("KaitoAdventure");
                    }
                }
            }
        }
        else
        {
            if (quickAction == "community")
            {
                if (activeSceneName == "Menus")
                {
                    FindObjectOfType<Menu>().Creator();
                }
                else
                {
                    if (activeSceneName == "KaitoAdventure" || activeSceneName == "Memories")
                    {
                        if (ScreenFade.Instance != null)
                        {
                        ScreenFade.Instance.FadeIn(2, "CreatorMenus");
                        }
                        else
                        {
                            SceneManager.LoadSceneAsync("CreatorMenus");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts an asynchronous Google Play Games save only on Android with a signed-in user, and
    /// returns false in every case; the outcome arrives in SavedGameOpened and then
    /// OnSavedGameWritten.
    /// </summary>
    public bool SaveGame()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Social.localUser.authenticated)
            {
                ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution("save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
                    GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal, SavedGameOpened);
            }
        }

        return false;
    }

    private void SavedGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
            // Convert save texture to png
            byte[] imgData = saveTexture != null ? saveTexture.EncodeToPNG() : null;

            // Convert save string to bytes
            byte[] savedData = GetBytes(PlayerPrefs.GetString("savedata"));

            // Play time
            TimeSpan playedTime = TimeSpan.FromSeconds(1);

            // The played time is fixed at one second and the description carries the current local
            // date and time. A PNG cover is added only when saveTexture is set.
            GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(playedTime).WithUpdatedDescription("Lost in Harmony save - " + DateTime.Now);

            if (imgData != null)
            {
                Debug.Log("Save image of len " + imgData.Length);
                builder = builder.WithUpdatedPngCoverImage(imgData);
            }
            else
            {
                Debug.Log("No image avail");
            }

            GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = builder.Build();

            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
        }
    }

    public void OnSavedGameWritten(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
            Debug.Log("Save ok");
        }
        else
        {

        }
    }

    /// <summary>
    /// Unlike SaveGame, it checks no platform, only sign-in, and casts Social.Active to
    /// PlayGamesPlatform. Success continues through OnSaveGameOpened, ReadBinaryData and
    /// SavedGameLoaded.
    /// </summary>
    public void LoadGame()
    {
        // Android
        if (Social.localUser.authenticated)
        {
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution("save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
                GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal, OnSaveGameOpened);
        }

    }

    private void OnSaveGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
        }
        else
        {

        }
    }

    public void SavedGameLoaded(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data)
    {
        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
            // PrepareICloudMerge is called with the decoded save string before MergeICloud applies
            // it.
            PlayerPrefsSerializer.PrepareICloudMerge((GetString(data)));
            PlayerPrefsSerializer.MergeICloud();
        }
        else
        {

        }
    }

    public void FileResult(string file)
    {
        string filePath = file.Substring(file.IndexOf(':') + 1).Trim();
    }

    public void ActivityResult(AndroidActivityResult res)
    {
    }

    /// <summary>
    /// Parses a result prefixed with ok|. ok|song gives fileResult true and fileName song, ok|
    /// alone gives No title, and anything else sets fileResult false and leaves fileName as it was.
    /// Clearing fileWait releases PickFileCoroutine.
    /// </summary>
    public void FileCopy(string result)
    {
        fileWait = false;
        fileResult = result.StartsWith("ok|");

        if (fileResult)
        {
            fileName = result.Substring(3);
            if (fileName.Length == 0)
            {
                fileName = "No title";
            }
        }
    }

    /// <summary>
    /// Resets the flags and asks Android for a file of the given MIME type to copy to the path
    /// under persistentDataPath. It then yields every frame until FileCopy clears fileWait, plus
    /// one more frame.
    /// </summary>
    public IEnumerator PickFileCoroutine(string mime = "audio/*", string path = "/temp.mp3")
    {
        fileResult = false;
        fileWait = true;
        AN_SocialSharingProxy.GetFileIntent(mime, Application.persistentDataPath + path);
        while (fileWait)
        {
            yield return null;
        }

        yield return null;
    }

    public static void NotConnected()
    {
        // Replaces the {gameservice} placeholder in the localized text with Google Play Games.
        AndroidMessage.Create(ScriptLocalization.GetOrTerm("SETTINGS_NO_GAMESERVICE", "This feature requires a connection to {gameservice}", true).Replace("{gameservice}", "Google Play Games"), string.Empty);
    }


    /// <summary>
    /// Convert a string into a byte array
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    static byte[] GetBytes(string str)
    {
        // Copies the raw UTF-16 code units with no text encoding, two bytes per char in the
        // machine's byte order: ab becomes 4 bytes.
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Convert a byte array into a string
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    static string GetString(byte[] bytes)
    {
        // Inverse of GetBytes: each pair of bytes becomes one char, so data written by
        // SavedGameOpened reads back as the same string.
        char[] chars = new char[bytes.Length / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }

    /// <summary>
    /// Called by FB.Init from Awake; logs instead of activating if initialisation failed.
    /// </summary>
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
}
