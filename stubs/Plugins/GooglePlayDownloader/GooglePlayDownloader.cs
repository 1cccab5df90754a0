// Stand-in for the Google Play OBB downloader plugin: the expansion folder is "obb" under the data folder,
// and a main expansion file exists only when one was placed there.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        return Path.Combine(Headless.DataFolder, "obb");
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return ObbPath(expansionFilePath, "main");
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return ObbPath(expansionFilePath, "patch");
    }

    static string ObbPath(string folder, string prefix)
    {
        string path = Path.Combine(folder, prefix + ".1." + Application.identifier + ".obb");
        return File.Exists(path) ? path : null;
    }
}
