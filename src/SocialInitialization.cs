/*
 * Sets up the game's online identity once per session. A single persistent object signs in with
 * the social platform and, on Android, also registers for push messages and loads locale data. On
 * other platforms it fills in fixed values instead. Every path ends in updateUserID, which logs in
 * to the game server and stores alias, ids, country and connectivity in the shared LoadSceneHelper
 * data that menus and saves read. The static instance lets the static ConnectToGplay start that
 * coroutine, so Start must have run first. MusicSync is a separate calibration screen that plays a
 * clip and lets the player shift a global beat offset, saved when it closes.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

internal class SocialInitialization : MonoBehaviour
{
    /// <summary>
    /// Guards against duplicates across scene loads; it is static so it outlives the destroyed
    /// copies.
    /// </summary>
    private static bool alreadyDone = false;
    private static SocialInitialization instance;
    /// <summary>
    /// Tracks whether an Everyplay recording is running; testRecording toggles it.
    /// </summary>
    private static bool recording = false;
    private static Action<bool> bab;

    public Menu ui;

    /// <summary>
    /// Manual sign-in from the menu. On success it re-enables sign-in on start and stores the
    /// social alias and id. On failure it turns sign-in off and removes them. Either way the server
    /// login reruns through the instance set in Start.
    /// </summary>
    public static void ConnectToGplay()
    {
        Social.localUser.Authenticate(delegate(bool result)
        {
            if (result)
            {
                PlayerPrefs.SetInt("ConnectOnStart", 1);
                PlayerPrefs.Save();
                LoadSceneHelper.Instance.Add("GameCenterAlias", Social.localUser.userName);
                LoadSceneHelper.Instance.Add("GameCenterID", Social.localUser.id);
                PlayerPrefsSerializer.UpdateCloud();
                instance.StartCoroutine(instance.updateUserID());
            }
            else
            {
                PlayerPrefs.SetInt("ConnectOnStart", 0);
                PlayerPrefs.Save();
                SaveUtilities.canRegister = false;
                LoadSceneHelper.Instance.Remove("GameCenterAlias");
                LoadSceneHelper.Instance.Remove("GameCenterID");
                instance.StartCoroutine(instance.updateUserID());
            }
        });
    }

    public void InitGooglePlay()
    {
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();
        PlayGamesPlatform.InitializeInstance(configuration);
        PlayGamesPlatform.Activate();
        // The default of 1 makes the first launch try to sign in. A failure stores 0, and later
        // launches skip this until ConnectToGplay succeeds.
        if (PlayerPrefs.GetInt("ConnectOnStart", 1) == 1)
        {
            Social.localUser.Authenticate(delegate(bool result)
            {
                if (result)
                {
                    PlayerPrefs.SetInt("ConnectOnStart", 1);
                    PlayerPrefs.Save();
                    LoadSceneHelper.Instance.Add("GameCenterAlias", Social.localUser.userName);
                    LoadSceneHelper.Instance.Add("GameCenterID", Social.localUser.id);
                    Debug.Log("Play Services : Connected!");
                    PlayerPrefsSerializer.UpdateCloud();
                    StartCoroutine(updateUserID());
                }
                else
                {
                    PlayerPrefs.SetInt("ConnectOnStart", 0);
                    PlayerPrefs.Save();
                    SaveUtilities.canRegister = false;
                    LoadSceneHelper.Instance.Remove("GameCenterAlias");
                    LoadSceneHelper.Instance.Remove("GameCenterID");
                    StartCoroutine(updateUserID());
                }
            });
        }
    }

    private IEnumerator Start()
    {
        // The object is made persistent before the duplicate check. A second copy that arrives
        // with a new scene is then destroyed while the first keeps running.
        DontDestroyOnLoad(transform);
        if (alreadyDone)
        {
            Destroy(gameObject);
            yield break;   
        }
        alreadyDone = true;
        instance = this;
        // Appends a certificate callback. A multicast delegate returns the last handler's result,
        // so this lambda decides, and only certificates with no policy errors pass.
        ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)Delegate.Combine(ServicePointManager.ServerCertificateValidationCallback, new RemoteCertificateValidationCallback(
                (sender, certificate, chain, policyErrors) => policyErrors == SslPolicyErrors.None));
        
        yield return null;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // The locale handler unsubscribes itself after the first answer.
            AndroidNativeUtility.LocaleInfoLoaded += LocaleInfoLoaded;
            AndroidNativeUtility.Instance.LoadLocaleInfo();
            InitGooglePlay();

            // The registration result stores the device token and may rerun the server login.
            GoogleCloudMessageService.ActionCMDRegistrationResult += new System.Action<GP_GCM_RegistrationResult>(this.GoogleCloudMessageService_ActionCMDRegistrationResult);
            GoogleCloudMessageService.Instance.Init();
            GoogleCloudMessageService.Instance.RgisterDevice();
        }
        else
        {
            // With no platform service, fixed identity, country and connectivity values are
            // written directly.
            LoadSceneHelper.Instance.Add("GameCenterAlias", "Norvelor_PC");
            LoadSceneHelper.Instance.Add("GameCenterID", "Nope");
            LoadSceneHelper.Instance.Add("UserID", "1");
            LoadSceneHelper.Instance.Add("CountryCodeDisplay", "FR");
            LoadSceneHelper.Instance.Add("CountryCode", "FR");
            LoadSceneHelper.Instance.Add("Internet", "true");
            StartCoroutine(updateUserID());

            StartCoroutine(NotificationList.refreshNotificationCache()); // The game should check for notification...
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) 
        {
            // Only the first run adds EveryplayReady, set to not ready until the Everyplay ready
            // event reports otherwise.
            if (!LoadSceneHelper.Instance.KeyExists("EveryplayReady"))
            {
                LoadSceneHelper.Instance.Add("EveryplayReady", "0");
                if (Everyplay.IsRecordingSupported()) 
                {
                    Everyplay.ReadyForRecording += OnReadyForRecording;
                }
            }
        }

        alreadyDone = true;
    }

    void GoogleCloudMessageService_ActionCMDRegistrationResult(GP_GCM_RegistrationResult result)
    {
        // Failed registrations and null ids are skipped, so any token already stored stays
        // unchanged.
        if (result.IsSucceeded && result.RegistrationDeviceId != null)
        {
            LoadSceneHelper.Instance.Add("DeviceToken", result.RegistrationDeviceId);
            // A Remote_Name other than the default means a server login already succeeded, so the
            // login is repeated to send the new token. Otherwise the token is only stored for the
            // next login.
            if ((string)LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker") != "Playtracker")
            {
                StartCoroutine(updateUserID());
            }
        }
    }

    void LocaleInfoLoaded(AN_Locale locale)
    {
        AndroidNativeUtility.LocaleInfoLoaded -= LocaleInfoLoaded;
        // Empty codes return early, and single-character codes are dropped by the length check.
        if (string.IsNullOrEmpty (locale.CountryCode)) { return; }
        string code = locale.CountryCode;
        if (code.Length > 1)
        {
            LoadSceneHelper.Instance.Add("CountryCode", code);
        }
    }


    /// <summary>
    /// Swaps the two Google service buttons. Index 1 shows only when connected; index 0 shows for
    /// every other state, including unknown ones.
    /// </summary>
    void ActionConnectionStateChanged(GPConnectionState state)
    {
        switch (state)
        {
            case GPConnectionState.STATE_CONNECTED:
                if (Menu.instance != null)
                {
                    Menu.instance.googleServiceButtons[0].SetActive(false);
                    Menu.instance.googleServiceButtons[1].SetActive(true);
                }
                break;
            case GPConnectionState.STATE_UNCONFIGURED:
            case GPConnectionState.STATE_DISCONNECTED:
            case GPConnectionState.STATE_CONNECTING:
            default:
                if (Menu.instance != null)
                {
                    Menu.instance.googleServiceButtons[0].SetActive(true);
                    Menu.instance.googleServiceButtons[1].SetActive(false);
                }
                break;
        }
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.code == GP_ConnectionResultCode.LICENSE_CHECK_FAILED)
        {
            LihServerCommunication.serverCheck = true;
            // Random.Range with ints excludes 50, so the argument is true in 20 of 50 cases, a 40%
            // chance.
            LihServerCommunication.Check(UnityEngine.Random.Range(0, 50) < 20);
            SaveUtilities.canRegister = false;
        }

        if (result.IsSuccess)
        {

            GooglePlayerTemplate player = GooglePlayManager.Instance.player;
            LoadSceneHelper.Instance.Add("GameCenterAlias", player.name);
            LoadSceneHelper.Instance.Add("GameCenterID", player.playerId);
            Debug.Log("Play Services : Connected!");

            StartCoroutine(updateUserID());

            // One-shot subscription: OnAchivmentsLoaded does nothing but remove itself.
            GooglePlayManager.ActionAchievementsLoaded += OnAchivmentsLoaded;
            GooglePlayManager.Instance.LoadAchievements();
        }
        else
        {
            SaveUtilities.canRegister = false;
            LoadSceneHelper.Instance.Remove("GameCenterAlias");
            LoadSceneHelper.Instance.Remove("GameCenterID");

            StartCoroutine(updateUserID());
        }
    }
    
    void OnAchivmentsLoaded(GooglePlayResult result)
    {
        GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;
    }

    void OnTokenReceived(IOSNotificationDeviceToken e)
    {
        // Same token handling as the Android registration handler, applied to the iOS token, with
        // the handler unsubscribing after the first token.
        IOSNotificationController.OnDeviceTokenReceived -= OnTokenReceived;
        LoadSceneHelper.Instance.Add("DeviceToken", e.tokenString);
        if ((string)LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker") != "Playtracker")
        {
            StartCoroutine(updateUserID());
        }
    }

    public void testLocalNotif()
    {
        sendLocalNotification("Test local notif");
    }

    /// <summary>
    /// Fires at local time now plus delaySec, so the default of 0 schedules it immediately, and
    /// sets the app badge to badgeNumber.
    /// </summary>
    public static void sendLocalNotification(string msg, float delaySec = 0.0f, bool sound = true, int badgeNumber = 1)
    {
        // create new notification 
        ISN_LocalNotification n = new ISN_LocalNotification(DateTime.Now.AddSeconds(delaySec), msg, sound);

        // set how much number will be shown on application badge         
        n.SetBadgesNumber(badgeNumber);

        // raise it
        n.Schedule();
    }

    public void sendPushTestNotification()
    {
    }     

    /// <summary>
    /// Handles the Game Center sign-in result. Success stores the player's id and alias, and the
    /// server login runs in both cases.
    /// </summary>
    void OnAuthFinished(ISN_Result res) 
    {
        if(res.IsSucceeded) 
        {
            LoadSceneHelper.Instance.Add("GameCenterID", GameCenterManager.Player.Id);
            LoadSceneHelper.Instance.Add("GameCenterAlias", GameCenterManager.Player.Alias);
            StartCoroutine(updateUserID());
         }
        else
        {
            StartCoroutine(updateUserID());
        }
    }

    public static bool isInternet()
    {

            return iOSGlobal.isConnected();
        
    }


    /// <summary>
    /// Logs in to the game server and publishes the result. Internet is set to false first and
    /// becomes true only when the request reports no error. A usable reply stores the server uid
    /// and name; anything else falls back to uid 0 and the default name.
    /// </summary>
    IEnumerator updateUserID()
    {
        LoadSceneHelper.Instance.Add("Internet", "false");
        string authType = "GameCenter";
        string playerId = "coincoin";
        string deviceType = "Apple";
        
        {
            // This block runs on every call, so the request always identifies as GooglePlay on
            // Android, using the social id, or "0" when not signed in.
            authType = "GooglePlay";
            playerId = Social.localUser.authenticated ? Social.localUser.id : "0";
            deviceType = "Android";
        }
        LihServerCommunication.LihServerResponse response = new LihServerCommunication.LihServerResponse();
        // Waits for the connect request. The device token is empty when no push registration has
        // reported yet.
        yield return StartCoroutine(LihServerCommunication.Instance.Connect(authType, playerId, deviceType, (string)LoadSceneHelper.Instance.GetData("DeviceToken", string.Empty), response));
        // Replies of ten characters or fewer, and the literal null, are treated as having no
        // account.
        if (response.text != string.Empty && response.text != "null" && response.text.Length > 10)
        {
            try
            {
                // Reads the first element of the returned array. Any parse or lookup error is
                // caught below and ignored, and keys already added stay in place.
                JSONNode infos = JSON.Parse(response.text)[0];
                LoadSceneHelper.Instance.Add("Remote_UID", (string)infos["uid"]);
                LoadSceneHelper.Instance.Add("Remote_Name", (string)infos["userName"]);
                Debug.Log("Login OK");
                SaveUtilities.CheckFollowersAchievement(infos["nbFollowers"].AsInt);

                LihServerCommunication.LihServerResponse loginResponse = new LihServerCommunication.LihServerResponse();
                // Sends the current localization language code to the server as the loc setting,
                // without waiting for the reply.
                StartCoroutine(LihServerCommunication.Instance.ChangeSettings(
                       (string)LoadSceneHelper.Instance.GetData("Remote_UID", "0"),
                       "loc",
                           I2.Loc.LocalizationManager.CurrentLanguageCode,
                       loginResponse));

            }
            catch
            {
            }
        }
        else
        {

            LihServerCommunication.LihServerResponse loginResponse = new LihServerCommunication.LihServerResponse();

            // A signed-in player with no server account is marked as able to register. Country,
            // auth type and id are kept for SaveUtilities, and the country falls back to ?? when
            // unknown.
            if (Social.localUser.authenticated && playerId != "0")
            {
                SaveUtilities.canRegister = true;
                SaveUtilities.registerCountry = (string)LoadSceneHelper.Instance.GetData("CountryCode", "??");
                SaveUtilities.registerType = authType;
                SaveUtilities.registerAuth = playerId;

                LoadSceneHelper.Instance.Add("Remote_UID", "0");
                LoadSceneHelper.Instance.Add("Remote_Name", "Playtracker");
            }
            else
            {

                SaveUtilities.canRegister = false;

                LoadSceneHelper.Instance.Add("Remote_UID", "0");
                LoadSceneHelper.Instance.Add("Remote_Name", "Playtracker");
            }
        }
        yield return null;
        if (!response.error)
        {
            LoadSceneHelper.Instance.Add("Internet", true);
        }
        // The menu refreshes its notification count after every login attempt, when a menu exists.
        if (Menu.instance != null)
        {
            Menu.instance.StartCoroutine(Menu.instance.RefreshNotificationCount());
        }
    }

    public void OnReadyForRecording(bool enabled) {
        LoadSceneHelper.Instance.Data["EveryplayReady"] = (enabled ? "1" : "0");
        Debug.Log("----- Everyplay : Ready for recording : " + enabled);
    }

    public void gatherCountryCode(string str)
            
    {
            // Sets both the lookup country code and the displayed one.
            LoadSceneHelper.Instance.Add("CountryCode", str);
            LoadSceneHelper.Instance.Add("CountryCodeDisplay", str);
            Debug.Log("----- Country Code : " + str);
            if (ui != null) {
                ui.countryCodeText.text = "Code Country : " + str;
            }

    }

    public void testRecording()
    {
        // Needs the key that Start adds only on mobile, so on other platforms this returns at
        // once.
        if (!LoadSceneHelper.Instance.KeyExists("EveryplayReady"))
        {
            return;
        }

        // The first call starts recording. The second call stops it with fixed metadata and opens
        // the share dialog.
        if (recording) {
            Everyplay.SetMetadata("level", "1");
            Everyplay.SetMetadata("score", "1");
            Everyplay.SetMetadata("lostinharmony", "lostinharmony");
            // Finish recording
            Everyplay.StopRecording();

            // Open sharing modal
            Everyplay.ShowSharingModal();
            recording = false;
        } else {
              Everyplay.StartRecording();
              recording = true;
        }
    }

    // Searches the current game's videos by the metadata typed into the menu input
    public void searchEveryplay()
    {
        // Escapes the menu input text into the metadata filter and asks for at most ten videos,
        // ordered by creation time.
        var path = "/games/current/videos?client_id=YOUR_EVERYPLAY_CLIENT_ID&meta_data=" + WWW.EscapeURL(GetComponent<Menu>().input.text) + "&offset=0&limit=10&order=created_at";
        
        GetComponent<Menu>().outputEveryplay.text = "...";
        GetComponent<Menu>().reseults.text = "...";
        Everyplay.MakeRequest("get", path, null, delegate (string data) {

            
            // On success the menu shows the number of videos found and the raw JSON; on failure it
            // shows the error text.
            List<object> videos = EveryplayMiniJSON.Json.Deserialize(data) as List<object>;
            GetComponent<Menu>().reseults.text = videos.Count.ToString();
            GetComponent<Menu>().outputEveryplay.text = data;
        }, (string error) => {

            GetComponent<Menu>().outputEveryplay.text = "Error : " + error;
        });
    }
}

/// <summary>
/// Beat calibration. The beat is due at timeSync plus the player's offset, in clip seconds. The
/// playback bar and the beat marker are placed as fractions of the clip length.
/// </summary>
public class MusicSync : MonoBehaviour
{
    public UnityEngine.AudioSource source;
    public RectTransform timeBar;
    public RectTransform playerSync;

    public Animator beatAnim;
    public float timeSync = 1;

    public Text outputText;

    /// <summary>
    /// These limits match the clamps in ChangeValue and OnDragSlider.
    /// </summary>
    [Range(-0.5f, 1f)]
    public float playerSyncOffset;
    private float totalTime;

    private bool beat;
    public Slider slider;

    private float time;

    public void OnEnable()
    {
        source.Play();
        totalTime = source.clip.length;
        // Starts from the saved global offset; OnDisable writes it back and saves it to
        // PlayerPrefs.
        playerSyncOffset = GameUtilities.globalSyncOffset;
        UpdateText();
    }

    public void OnDisable()
    {
        source.Stop();
        GameUtilities.globalSyncOffset = playerSyncOffset;
        PlayerPrefs.SetFloat("globalSyncOffset", playerSyncOffset);
        PlayerPrefs.Save();
    }


    public void Update()
    {
        time = source.time;

        // Edge detection: the trigger fires once when playback passes timeSync + offset, for
        // example 1 + 0.2 = 1.2 s. It rearms when the time drops back below that point, as when
        // playback restarts.
        if(beat)
        {
            if(time < (timeSync + playerSyncOffset))
            {
                beat = false;
            }
        } else
        {
            if (time >= (timeSync + playerSyncOffset))
            {
                beat = true;
                beatAnim.SetTrigger("Beat");
            }
        }

        MoveRect(timeBar, time / totalTime);
        MoveRect(playerSync, (timeSync + playerSyncOffset )/ totalTime);
       
    }

    public void MoveRect(RectTransform r, float f)
    {
        // Collapses the rect to a vertical line at fraction f of its parent's width.
        r.anchorMax = new Vector2(f, 1);
        r.anchorMin = new Vector2(f, 0);
    }

    public void ChangeValue(bool directionUp)
    {
        if (directionUp)
        {
            // Steps of 0.01 s, clamped to the range -0.5 to 1.
            playerSyncOffset = Mathf.Min(1, playerSyncOffset + 0.01f);
        } else
        {
            playerSyncOffset = Mathf.Max(-0.5f, playerSyncOffset - 0.01f);
        }

        UpdateText();
    }

    public void UpdateText()
    {
        // Invariant culture keeps a dot as the decimal separator, for example 0.20.
        outputText.text = playerSyncOffset.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
    }

    public void OnDragSlider()
    {
        // With a 4 s clip and timeSync 1, a slider at 0.3 gives 0.3 * 4 - 1 = 0.2 s, which is then
        // clamped and rounded to two decimals.
        float value = PositionToValue(slider.value);
        value = Mathf.Min(1, Mathf.Max(-0.5f, value));
        value = (float)System.Math.Round(value, 2);
        playerSyncOffset = value;
        MoveRect(playerSync, (timeSync + playerSyncOffset) / totalTime);
        UpdateText();
    }

    public float PositionToValue(float position)
    {
        return (position * totalTime)  - timeSync;
    }
}
