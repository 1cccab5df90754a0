using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Client of the community server: notifications, the shared tracks' lists, download and upload, and follows.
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
        yield return StartCoroutine(Send("/notifications.php?uid=" + WWW.EscapeURL(uid), null, r));
        if (!r.error)
        {
            LibraryCache.writeCache(r.text, Application.temporaryCachePath + "/notifications.cache");
        }
    }

    /// <summary>
    /// A list of shared tracks as a JSON array: "top", "new", "following" (the authors uid follows) or "track" (the one whose id is arg).
    /// </summary>
    public IEnumerator GetTrackList(string uid, string list, string arg, BelladexServerResponse r)
    {
        yield return StartCoroutine(Send("/tracks.php?uid=" + WWW.EscapeURL(uid) + "&list=" + list + "&arg=" + WWW.EscapeURL(arg), null, r));
    }

    /// <summary>
    /// Writes the shared track's &lt;trackId&gt;.seq and &lt;trackId&gt;.seb into the persistent data folder, once both came.
    /// </summary>
    public IEnumerator DownloadTrack(string uid, string trackId, BelladexServerResponse r)
    {
        string[] files = { "seq", "seb" }, texts = new string[2];
        for (int i = 0; i < 2; i++)
        {
            yield return StartCoroutine(Send("/download.php?uid=" + WWW.EscapeURL(uid) + "&id=" + WWW.EscapeURL(trackId) + "&file=" + files[i], null, r));
            if (r.error)
            {
                yield break;
            }
            texts[i] = r.text;
        }
        for (int i = 0; i < 2; i++)
        {
            File.WriteAllText(Application.persistentDataPath + "/" + trackId + "." + files[i], texts[i]);
        }
    }

    /// <summary>
    /// Shares a level; the answer's text is the id the server gave it.
    /// </summary>
    public IEnumerator UploadTrack(string uid, string seqPath, string sebPath, BelladexServerResponse r)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", uid);
        form.AddBinaryData("seq", File.ReadAllBytes(seqPath), "track.seq", "text/plain");
        form.AddBinaryData("seb", File.ReadAllBytes(sebPath), "track.seb", "text/plain");
        yield return StartCoroutine(Send("/upload.php", form, r));
    }

    /// <summary>
    /// Follows or unfollows an author and rewrites following.cache with the authors now followed.
    /// </summary>
    public IEnumerator Follow(string uid, string userName, bool follow, BelladexServerResponse r)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", uid);
        form.AddField("userName", userName);
        yield return StartCoroutine(Send(follow ? "/follow.php" : "/unfollow.php", form, r));
        if (!r.error)
        {
            LibraryCache.writeCache(r.text, Application.temporaryCachePath + "/following.cache");
        }
    }

    private IEnumerator Send(string page, WWWForm form, BelladexServerResponse r)
    {
        WWW www = form == null ? new WWW(belladexServerMain + page) : new WWW(belladexServerMain + page, form);
        yield return www;
        r.error = !string.IsNullOrEmpty(www.error);
        r.text = r.error ? string.Empty : www.text;
    }
}
