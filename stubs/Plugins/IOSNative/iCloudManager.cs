// Stand-in for the iOS native plugin's iCloud key-value store: values kept in memory for the run.
using System;
using System.Collections.Generic;

public class iCloudManager
{
    public static readonly iCloudManager Instance = new iCloudManager();

    public readonly Dictionary<string, string> Store = new Dictionary<string, string>();

    public void SetString(string key, string value)
    {
        Store[key] = value;
    }

    public void RequestDataForKey(string key, Action<string> callback)
    {
        string value;
        callback(Store.TryGetValue(key, out value) ? value : string.Empty);
    }
}
