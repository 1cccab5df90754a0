/*
 * Keeps a static key/value bag that outlives scene loads: one scene stores values with Add, the
 * next reads them with GetData and a default, then drops them with Remove. Values are untyped, so
 * readers cast them.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Key/value bag that survives scene changes: scenes hand values to the next one through it.
/// </summary>
public class LoadSceneHelper
{
    private static LoadSceneHelper instance;

    public static LoadSceneHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LoadSceneHelper();
            }
            return instance;
        }
    }

    public Dictionary<string, object> Data = new Dictionary<string, object>();

    public void Add(string key, object value)
    {
        // Indexer assignment overwrites an existing key rather than throwing as Dictionary.Add
        // would.
        Data[key] = value;
    }

    public object GetData(string key, object defaultValue = null)
    {
        object value;
        // A missing key yields defaultValue, so a cast such as (bool)GetData(key, false) works
        // before anything is stored.
        return Data.TryGetValue(key, out value) ? value : defaultValue;
    }

    public void Remove(string key)
    {
        // Removing an absent key does nothing.
        Data.Remove(key);
    }

    public bool KeyExists(string key)
    {
        return Data.ContainsKey(key);
    }

    public string FullInfo()
    {
        StringBuilder info = new StringBuilder();
        foreach (KeyValuePair<string, object> pair in Data)
        {
            info.Append(pair.Key).Append(" : ").Append(pair.Value).Append('\n');
        }
        return info.ToString();
    }
}
