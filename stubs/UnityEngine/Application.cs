// Stand-in for the Unity engine: Application, SystemInfo, Screen and QualitySettings, from Headless settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18,
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static string persistentDataPath => Headless.Ensure(Path.Combine(Headless.DataFolder, "persistent"));
        public static string temporaryCachePath => Headless.Ensure(Path.Combine(Headless.DataFolder, "cache"));
        public static string dataPath => Path.Combine(Headless.DataFolder, "app");
        public static string streamingAssetsPath => Headless.StreamingAssetsFolder;
        public static RuntimePlatform platform => Headless.Platform;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => Headless.Platform == RuntimePlatform.Android || Headless.Platform == RuntimePlatform.IPhonePlayer;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability => Headless.Reachability;
        public static string version => Headless.Version;
        public static string unityVersion => "5.6.0f3";
        public static string productName => "Game";
        public static string companyName => "Company";
        public static string identifier => "com.company.game";
        public static string bundleIdentifier => identifier;
        public static SystemLanguage systemLanguage => Headless.Language;
        public static string absoluteURL => string.Empty;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
        }

        public static void OpenURL(string url) { lock (Headless.OpenedUrls) Headless.OpenedUrls.Add(url); }
        public static void Quit() { Headless.QuitCalled = true; }
        public static void Quit(int exitCode) { Headless.QuitCalled = true; }

        // Writes a blank PNG of the screen's size (nothing is drawn headless). Relative names go under persistentDataPath.
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            File.WriteAllBytes(path, tex.EncodeToPNG());
        }

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
        public static AsyncOperation LoadLevelAsync(int index) => SceneManagement.SceneManager.LoadSceneAsync(index);
        public static void LoadLevelAdditive(string name) => SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive);
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static int levelCount => Headless.BuildScenes.Count;
        public static bool isLoadingLevel => SceneManagement.SceneManager.HasPending;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Headless.DeviceId;
        public static string deviceModel => Headless.DeviceModel;
        public static string deviceName => "headless";
        public static string operatingSystem => Headless.Platform == RuntimePlatform.IPhonePlayer ? "iOS 10.0" : Headless.Platform == RuntimePlatform.Android ? "Android OS 7.0 / API-24" : Environment.OSVersion.ToString();
        public static int systemMemorySize => 2048;
        public static int graphicsMemorySize => 512;
        public static int processorCount => Environment.ProcessorCount;
        public static bool supportsVibration => true;
        public static bool supportsAccelerometer => true;
        public static string graphicsDeviceName => "Headless";
        public static int maxTextureSize => 4096;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width => Headless.ScreenWidth;
        public static int height => Headless.ScreenHeight;
        public static float dpi => 326f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { Headless.ScreenWidth = w; Headless.ScreenHeight = h; fullScreen = full; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        static int s_Level = 2;
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }
}
