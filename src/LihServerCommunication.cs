using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Client of the game server: login, player settings and the licence report. Every request is a
/// form POST signed with MakeHash over its sorted parameters.
/// </summary>
public class LihServerCommunication : MonoBehaviour
{
    public class LihServerResponse
    {
        public string text = string.Empty;
        public bool error = false;

        public LihServerResponse()
        {
        }
    }

    public static string lihServerMain = "http://www.game.example/lih";

    /// <summary>
    /// True once the licence answer came from the server side rather than the device.
    /// </summary>
    public static bool serverCheck = false;

    private static LihServerCommunication instance;

    public static LihServerCommunication Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("LihServerCommunication").AddComponent<LihServerCommunication>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public IEnumerator Connect(string authType, string playerId, string deviceType, string deviceToken, LihServerResponse r)
    {
        SortedDictionary<string, string> dicParams = new SortedDictionary<string, string>();
        dicParams.Add("authType", authType);
        dicParams.Add("playerId", playerId);
        dicParams.Add("deviceType", deviceType);
        dicParams.Add("deviceToken", deviceToken);
        yield return StartCoroutine(Post("/connect.php", dicParams, r));
    }

    public IEnumerator ChangeSettings(string uid, string key, string value, LihServerResponse r)
    {
        SortedDictionary<string, string> dicParams = new SortedDictionary<string, string>();
        dicParams.Add("uid", uid);
        dicParams.Add("key", key);
        dicParams.Add("value", value);
        yield return StartCoroutine(Post("/changeSettings.php", dicParams, r));
    }

    /// <summary>
    /// Signature of a request: the MD5 of its values joined in key order.
    /// </summary>
    public string MakeHash(SortedDictionary<string, string> dicParams)
    {
        StringBuilder joined = new StringBuilder();
        foreach (KeyValuePair<string, string> kvp in dicParams)
        {
            joined.Append(kvp.Key).Append('=').Append(kvp.Value).Append('&');
        }
        return Md5(joined.ToString());
    }

    public static string Md5(string str)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
        StringBuilder hex = new StringBuilder();
        foreach (byte b in hash)
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }

    /// <summary>
    /// Licence result for this copy: a failed check is reported to the server.
    /// </summary>
    public static void Check(bool valid)
    {
        if (!valid)
        {
            Debug.LogWarning("Licence check failed");
            SortedDictionary<string, string> dicParams = new SortedDictionary<string, string>();
            dicParams.Add("dev", Md5(SystemInfo.deviceUniqueIdentifier.ToLower()));
            dicParams.Add("server", serverCheck ? "1" : "0");
            Instance.StartCoroutine(Instance.Post("/check.php", dicParams, new LihServerResponse()));
        }
    }

    private IEnumerator Post(string page, SortedDictionary<string, string> dicParams, LihServerResponse r)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> kvp in dicParams)
        {
            form.AddField(kvp.Key, string.IsNullOrEmpty(kvp.Value) ? "NULL" : kvp.Value);
        }
        form.AddField("hash", MakeHash(dicParams));
        WWW www = new WWW(lihServerMain + page, form);
        yield return www;
        r.error = !string.IsNullOrEmpty(www.error);
        r.text = r.error ? string.Empty : www.text;
    }
}
