using System.Collections;
using UnityEngine;

/// <summary>
/// Client of the community server: notifications and the shared tracks.
/// </summary>
public class BelladexServerCommunication : MonoBehaviour
{
    public class BelladexServerResponse
    {
        public string text = string.Empty;
        public bool error = false;

        public BelladexServerResponse()
        {
        }
    }

    public static string belladexServerMain = "http://www.game.example/belladex";

    private static BelladexServerCommunication instance;

    public static BelladexServerCommunication Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("BelladexServerCommunication").AddComponent<BelladexServerCommunication>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Fetches the player's notifications and rewrites notifications.cache with them.
    /// </summary>
    public IEnumerator GetNotifications(string uid, BelladexServerResponse r)
    {
        yield return StartCoroutine(Get("/notifications.php?uid=" + WWW.EscapeURL(uid), r));
        if (!r.error)
        {
            LibraryCache.writeCache(r.text, Application.temporaryCachePath + "/notifications.cache");
        }
    }

    private IEnumerator Get(string page, BelladexServerResponse r)
    {
        WWW www = new WWW(belladexServerMain + page);
        yield return www;
        r.error = !string.IsNullOrEmpty(www.error);
        r.text = r.error ? string.Empty : www.text;
    }
}
