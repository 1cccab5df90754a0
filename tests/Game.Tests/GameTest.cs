// Shared test base: every test starts from a fresh engine, data folder, plugin stand-ins and game statics.
using System;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for every test, so the constructor below runs before each test and
/// Dispose after it. The constructor rewrites static state shared by the whole process, and the
/// assembly attribute above runs the tests one at a time so that no two tests share that state.
/// </summary>
public abstract class GameTest : IDisposable
{
    // No server listens here: requests fail as with no connection.
    public const string NoServer = "http://127.0.0.1:9";

    /// <summary>
    /// Each test gets its own folder, handed to Headless as its data folder and deleted with
    /// everything in it by Dispose.
    /// </summary>
    protected readonly string DataFolder;

    protected GameTest()
    {
        // Reset runs twice: once before the new folder, platform and reachability are set, and
        // again after, when those three values are already in place.
        Headless.Reset();
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Headless.DataFolder = DataFolder;
        Headless.Platform = RuntimePlatform.Android;
        Headless.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Headless.Reset();
        PluginStandIns.ResetAll();
        iCloudManager.Instance.Store.Clear();

        // Instance properties without a public setter are cleared by reflection through the field
        // behind the property, so no object from an earlier test is still returned as the
        // instance.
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
        // Every server address points at NoServer, so requests made during a test fail as if the
        // device were offline instead of reaching a real host.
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
        // Pressure touch starts enabled at 0.8 sensitivity; the pressure settings test expects
        // exactly these values when its screen first opens.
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
        foreach (var l in new System.Collections.IList[] { StarsCreator.timeOfStars, StarsCreator.posOfStars, StarsCreator.durationOfStars, StarsCreator.finishOfStars }) l.Clear();
        LoadingScene.Register();
    }

    public void Dispose()
    {
        // Headless is reset before the folder is removed. An IOException, such as one from a file
        // still held open, is swallowed so that the failed delete does not fail the test; the
        // folder then stays in the temp path.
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

    /// <summary>
    /// A WAV file, 8 kHz mono 16-bit, of the given samples (a sine tone by default).
    /// </summary>
    protected static byte[] Wav(float seconds, Func<int, double> sample = null)
    {
        // Samples run at 8000 per second, cut down to whole samples: 10 s gives 80000 samples and
        // 160000 data bytes, so the RIFF size field is 36 + 160000 = 160036.
        int n = (int)(seconds * 8000);
        var w = new BinaryWriter(new MemoryStream());
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
        // The default tone advances 0.35 radians per sample, about 446 Hz at 8000 Hz, with an
        // amplitude of 8000 out of the 32767 a short can hold.
        for (int i = 0; i < n; i++) w.Write((short)(sample != null ? sample(i) : Math.Sin(i * 0.35) * 8000));
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    /// <summary>
    /// An asset bundle as the engine stand-in reads it: a zip of its assets by name (text or bytes).
    /// </summary>
    protected static byte[] Zip(params (string name, object data)[] entries)
    {
        var ms = new MemoryStream();
        // The archive leaves the memory stream open when it is disposed. The central directory is
        // written only at that disposal, so ToArray runs after the using block. Data that is
        // neither a byte array nor a string fails the string cast.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (name, data) in entries)
                using (Stream s = zip.CreateEntry(name).Open())
                    s.Write(data as byte[] ?? Encoding.UTF8.GetBytes((string)data));
        return ms.ToArray();
    }

    protected static void SetStatic(Type type, string name, object value)
    {
        // GetField returns null for a misspelt or missing name, and the call then fails with a
        // NullReferenceException rather than naming the field.
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    protected static string ActiveScene
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}
