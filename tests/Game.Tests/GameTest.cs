// Shared test base: every test starts from a fresh engine, data folder, plugin stand-ins and game statics.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    // No server listens here: requests fail as with no connection.
    public const string NoServer = "http://127.0.0.1:9";

    protected readonly string DataFolder;

    protected GameTest()
    {
        Headless.Reset();
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Headless.DataFolder = DataFolder;
        Headless.Platform = RuntimePlatform.Android;
        Headless.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Headless.Reset();
        PluginStandIns.ResetAll();
        iCloudManager.Instance.Store.Clear();

        SetStatic(typeof(GlobalScript), "<Instance>k__BackingField", null);
        SetStatic(typeof(ScreenFade), "<Instance>k__BackingField", null);
        SetStatic(typeof(SocialInitialization), "alreadyDone", false);
        SetStatic(typeof(SocialInitialization), "instance", null);
        SetStatic(typeof(PlayerPrefsSerializer), "data", null);
        SetStatic(typeof(PlayerPrefsSerializer), "iCloudMerge", string.Empty);
        SetStatic(typeof(PlayerPrefsSerializer), "OnSaveChange", (Action<bool>)(a => { }));
        PlayerPrefsSerializer.prefs = new PlayerPrefsSerializer.SaveDataMergePreference();
        SetStatic(typeof(IAPManager), "m_StoreController", null);
        SetStatic(typeof(IAPManager), "m_StoreExtensionProvider", null);
        SetStatic(typeof(Analytics_Flurry.MonoSingleton<Analytics_Flurry.Flurry>), "s_IsDestroyed", false);
        LoadSceneHelper.Instance.Data.Clear();
        LoadSceneScript.nextSave = 0;
        LihServerCommunication.licensed = true;
        LihServerCommunication.lihServerMain = NoServer;
        BelladexServerCommunication.belladexServerMain = NoServer;
        SaveUtilities.canRegister = false;
        Menu.instance = null;
        SoundCloudSelect.scc = null;
        SoundCloudCommunication.serverOverride = NoServer;
        MenuSounds.Instance = null;
        SetStatic(typeof(ZensavikRoomAnim), "<Instance>k__BackingField", null);
        SetStatic(typeof(AssetBundleManager), "<Instance>k__BackingField", null);
        GameUtilities.planeTransform = null;
        GameUtilities.ClearAll();
        GameUtilities.globalSyncOffset = 0;
        GameUtilities.pressureTouchEnabled = true;
        GameUtilities.pressureSensitivity = .8f;
        SpawnSystem.Instance = null;
        ScoreDisplay.Instance = null;
        PlayerMove.Instance = null;
        TextureScroll.speed = .5f;
        SetStatic(typeof(Aya.AyaYellAnimations), "<Instance>k__BackingField", null);
        SetStatic(typeof(BearAnimator), "<Instance>k__BackingField", null);
        SetStatic(typeof(StarLink), "r", default(Rect));
        SetStatic(typeof(StarLink), "yFactor", 0f);
        LoadingScene.Register();
    }

    public void Dispose()
    {
        Headless.Reset();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>
    /// Plays the boot scene as the Player does and runs until the next scene is active.
    /// </summary>
    protected void Boot(float seconds = 3)
    {
        Headless.LoadScene(LoadingScene.Name);
        Headless.Run(seconds);
    }

    protected static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    protected static string ActiveScene
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}
