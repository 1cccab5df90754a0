/*
 * Keeps text in files next to a sibling ".date" file that records the local year, month, day and
 * hour of the write, and treats a cache as stale once that hour has passed.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;
using SimpleJSON;

class LibraryCache : MonoBehaviour
{
    public static void writeCache(string data, string path)
    {
        // Parts are joined with '/' and not zero-padded, so hour 9 is written as "9"; the date
        // file is written before the data file.
        string cachedate = DateTime.Now.Year + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day + "/" + DateTime.Now.Hour;
        File.WriteAllText(path + ".date", cachedate, Encoding.UTF8);
        File.WriteAllText(path, data, Encoding.UTF8);
    }

    public static bool isCacheNeedUpdate(string path)
    {
        if (!File.Exists(path))
            return true;

        string cachedate = File.ReadAllText(path + ".date");
        // Backslashes and quotes become spaces before splitting on '/', and int.Parse accepts the
        // surrounding whitespace left behind.
        string[] cachedateSplit = cachedate.Replace("\\", " ").Replace("\"", " ").Split('/');

        return !isInThisHour(int.Parse(cachedateSplit[0]), int.Parse(cachedateSplit[1]), int.Parse(cachedateSplit[2]), int.Parse(cachedateSplit[3]));
    }

    public static string getCache(string path)
    {
        return File.ReadAllText(path);
    }

    public static string GetCacheFallBack(string path, string fallback = "")
    {
        return File.Exists(path) ? File.ReadAllText(path): fallback;
    }

    /// <summary>
    /// All four fields must match the current time, so the same hour on another day still counts as
    /// stale.
    /// </summary>
    static bool isInThisHour(int y, int m, int d, int h)
    {
        if (h == DateTime.Now.Hour)
        {
            if (d == DateTime.Now.Day)
            {
                if (m == DateTime.Now.Month)
                {
                    if (y == DateTime.Now.Year)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
