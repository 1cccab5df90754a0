// Stand-in for the Unity engine: Application, SystemInfo, Screen and QualitySettings, from Headless settings.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static string persistentDataPath => Headless.Ensure(Path.Combine(Headless.DataFolder, "persistent"));
        public static string temporaryCachePath => Headless.Ensure(Path.Combine(Headless.DataFolder, "cache"));
        public static string dataPath => Path.Combine(Headless.DataFolder, "app");
        public static string streamingAssetsPath => Headless.StreamingAssetsFolder;
        public static RuntimePlatform platform => Headless.Platform;
        /// <summary>
        /// Only stored here; Unity also uses it to limit the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => Headless.Reachability;
        /// <summary>
        /// A fixed value here; Unity returns the application identifier set in the player settings.
        /// </summary>
        public static string identifier => "com.company.game";

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
        }

        /// <summary>
        /// Only records the URL; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { lock (Headless.OpenedUrls) Headless.OpenedUrls.Add(url); }

        // Writes a blank PNG of the screen's size (nothing is drawn headless). Relative names go under persistentDataPath.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            // superSize is ignored here; Unity multiplies the screenshot's resolution by it.
            var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            File.WriteAllBytes(path, tex.EncodeToPNG());
        }

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Headless.DeviceId;
    }

    public static class Screen
    {
        public static int width => Headless.ScreenWidth;
        public static int height => Headless.ScreenHeight;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
