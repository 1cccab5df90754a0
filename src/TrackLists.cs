/*
 * Fills the library's list either from the .seq files on this device or from the server's JSON,
 * which is kept in a file cache. GetTrackList clears the rows and the entries, adds one
 * TrackTemplate per track through Add, then copies rowTemplate once per entry and gives each copy
 * its index. InitNumber takes that index to fill a Playtrack from the stored entry and to bind its
 * buttons to CreatorLibrary actions. The last list and argument are kept so that Reload can run
 * the request again.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scrolling list of the library: rows are children of dataZone, copies of rowTemplate (a row of the scene, kept
/// inactive) each filled from its entry of tracks.
/// </summary>
class TrackLists : MonoBehaviour
{
    public CreatorLibrary ui;
    public GameObject noInternet;
    public GameObject loadingGO;
    public GameObject dataZone;
    /// <summary>
    /// Height of one row: the data zone's height is the row count times this, e.g. 12 rows at 100
    /// give 1200.
    /// </summary>
    public float elementHeight = 100;
    public TrackScrollElement rowTemplate;
    /// <summary>
    /// Entries in display order; a row's index into this list is the number given to Init and to
    /// InitNumber.
    /// </summary>
    List<TrackTemplate> tracks = new List<TrackTemplate>();
    /// <summary>
    /// The last request, which Reload repeats; before any request it is the "top" list with no
    /// argument.
    /// </summary>
    string list = "top", arg = string.Empty;

    public void setDataRectSize(int count)
    {
        RectTransform rect = dataZone.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, count * elementHeight);
        }
    }

    public void emptyScrollRectData()
    {
        foreach (Transform child in dataZone.transform)
        {
            Destroy(child.gameObject);
        }
        setDataRectSize(0);
    }

    /// <summary>
    /// Shows the one track whose id is given.
    /// </summary>
    public IEnumerator GetOneTrack(string trackId)
    {
        // The "track" list with the id as argument; a non-empty argument makes the server be asked
        // whenever the device is online.
        return GetTrackList("track", trackId);
    }

    public void Reload()
    {
        // Stops a load still waiting on the server so that it cannot add its rows after this one;
        // it stops every coroutine of this component.
        StopAllCoroutines();
        StartCoroutine(GetTrackList(list, arg));
    }

    /// <summary>
    /// Lists "mine" from the tracks on this device, any other list from the server (BelladexServerCommunication.GetTrackList),
    /// whose answer is kept in tracks_&lt;list&gt;.cache and used again within the hour.
    /// </summary>
    public IEnumerator GetTrackList(string list, string arg)
    {
        // Stored before anything else, so Reload repeats this request even when it ends early
        // without internet.
        this.list = list;
        this.arg = arg;
        emptyScrollRectData();
        tracks.Clear();
        noInternet.SetActive(false);
        loadingGO.SetActive(true);
        if (list == "mine")
        {
            // Files that readSEQ rejects are skipped; a "Shared" header gives kind 2, otherwise
            // kind 0, and local entries all get position 0.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.seq"))
            {
                SequenceParser sp = new SequenceParser();
                if (sp.readSEQ(file))
                {
                    Add(Local(sp, Path.GetFileNameWithoutExtension(file)), sp.getHeaderData().ContainsKey("Shared") ? 2 : 0, 0);
                }
            }
        }
        else
        {
            // One cache file per list name, e.g. "top" gives tracks_top.cache; the argument is not
            // part of the name, so an answer fetched with an argument goes to the same file.
            string cache = Application.temporaryCachePath + "/tracks_" + list + ".cache";
            BelladexServerCommunication.BelladexServerResponse response = new BelladexServerCommunication.BelladexServerResponse();
            // The server is asked only when online and either an argument is given or the cache is
            // stale; otherwise the cached answer is read again.
            if (SocialInitialization.isInternet() && (arg != string.Empty || LibraryCache.isCacheNeedUpdate(cache)))
            {
                yield return StartCoroutine(BelladexServerCommunication.Instance.GetTrackList((string)LoadSceneHelper.Instance.GetData("Remote_UID", "0"), list, arg, response));
                if (!response.error)
                {
                    LibraryCache.writeCache(response.text, cache);
                }
            }
            // Offline shows the no-internet panel even when a fresh cache exists, and a failed
            // call does the same; the list stays empty because it was cleared above.
            if (!SocialInitialization.isInternet() || response.error)
            {
                noInternet.SetActive(true);
                loadingGO.SetActive(false);
                yield break;
            }
            JSONNode json = JSON.Parse(LibraryCache.getCache(cache));
            for (int i = 0; i < json.Count; i++)
            {
                // Kind 3 when a .seq named by the track id is already on the device, else kind 1;
                // positions count from 1, so the first entry is 1.
                Add(json[i], File.Exists(Application.persistentDataPath + "/" + (string)json[i]["id_musicTrack"] + ".seq") ? 3 : 1, i + 1);
            }
        }
        for (int i = 0; i < tracks.Count; i++)
        {
            TrackScrollElement row = Instantiate(rowTemplate, dataZone.transform, false);
            // The template is inactive, so each copy is switched on before Init gets its index.
            row.gameObject.SetActive(true);
            row.Init(i);
        }
        setDataRectSize(tracks.Count);
        // Also reached for "mine", so an empty data folder shows the no-match text.
        ui.noMatchingSongText.SetActive(tracks.Count == 0);
        ui.noNotificationText.SetActive(false);
        loadingGO.SetActive(false);
    }

    // A track on this device described as the server describes a shared one.
    static JSONNode Local(SequenceParser sp, string id)
    {
        // A store import has no SoundCloudID header but an iTunesTrackID; this decides id_origine
        // and which header becomes the link.
        bool store = sp.GetHeaderOrValue("SoundCloudID") == string.Empty && sp.GetHeaderOrValue("iTunesTrackID") != string.Empty;
        JSONClass json = new JSONClass();
        json["id_musicTrack"] = id;
        json["id_origine"] = store ? "2" : "1";
        json["musicName"] = sp.GetHeaderOrValue("Title");
        json["artistName"] = sp.GetHeaderOrValue("Artist");
        json["creatorName"] = sp.GetHeaderOrValue("Author");
        json["link"] = sp.GetHeaderOrValue(store ? "iTunesTrackID" : "SoundCloudID");
        json["genre"] = sp.GetHeaderOrValue("Genre");
        json["duration"] = sp.GetHeaderOrValue("Duration");
        json["contributor"] = sp.GetHeaderOrValue("SCContributor");
        json["artwork"] = sp.GetHeaderOrValue("artWorkURL");
        return json;
    }

    // initNumber: which Playtrack.InitFromJson fills the row (1: shared, 2: on this device and shared, 3: shared and
    // downloaded), 0 for an unshared track of this device.
    void Add(JSONNode json, int initNumber, int position)
    {
        // Artwork downloaded earlier is kept as <id>.seq.jpg in the temporary cache; when that
        // file exists it is used instead of the artwork URL.
        string artwork = Application.temporaryCachePath + "/" + (string)json["id_musicTrack"] + ".seq.jpg";
        TrackTemplate t = new TrackTemplate();
        t.json = json;
        t.initNumber = initNumber;
        t.position = position;
        t.genre = json["genre"];
        t.duration = json["duration"];
        t.contributor = json["contributor"];
        t.iTuneslink = json["id_origine"].AsInt == (int)ImportMusicMethod.ITUNES ? (string)json["link"] : string.Empty;
        t.artworkLocal = File.Exists(artwork);
        t.artworkPath = t.artworkLocal ? artwork : (string)json["artwork"];
        tracks.Add(t);
    }

    /// <summary>
    /// Fills a row with the list entry whose number is given and wires its buttons.
    /// </summary>
    internal void InitNumber(int number, Playtrack pt)
    {
        TrackTemplate t = tracks[number];
        JSONNode json = t.json;
        // Kinds 1 to 3 use Playtrack's JSON initialisers; kind 0, an unshared local track, is
        // filled field by field.
        switch (t.initNumber)
        {
            case 1: pt.InitFromJson(json, t.position); break;
            case 2: pt.InitFromJsonLocal(json, t.position, t.iTuneslink); break;
            case 3: pt.InitFromJsonDownloaded(json, t.position); break;
            default:
                // The link is passed as a number only when there is no store link, e.g. "123456"
                // gives 123456; a store track passes 0 and its link as the last argument.
                pt.setInfos(json["musicName"], json["artistName"], json["creatorName"], (string)json["id_musicTrack"] + ".seq", 0, false, true, (ImportMusicMethod)json["id_origine"].AsInt,
                    0, 0, string.Empty, true, t.iTuneslink == string.Empty ? json["link"].AsInt : 0, false, false, t.iTuneslink);
                break;
        }
        pt.setGenre(t.genre);
        pt.setDuration(t.duration);
        pt.setSCContributor(t.contributor);
        // A local file wins; a URL is set only when not empty, and with neither the row's artwork
        // is left unchanged.
        if (t.artworkLocal)
        {
            pt.setArtwork_file(t.artworkPath);
        }
        else if (!string.IsNullOrEmpty(t.artworkPath))
        {
            pt.setArtwork_url(t.artworkPath);
        }
        Wire(pt.getDetailledInfoButton(), () => ui.trackInfo.setTrack(pt));
        Wire(pt.getMyPlayButton(), () => ui.play(pt));
        Wire(pt.getMyEditButton(), () => ui.StartCoroutine(ui.edit(pt.getSEQFile())));
        Wire(pt.getMyDeleteButton(), () => ui.confirmationDeletingTrack(pt));
        Wire(pt.getMyDownloadButton(), () => ui.downloadScript.downloadTrack(pt));
        Wire(pt.getMyShareButton(), () => ui.uploadScript.shareTrack(pt));
        Wire(pt.getDuplicateButton(), () => ui.duplicateTrack(pt));
        Wire(pt.getBuyiTunesButton(), () => ui.buyOniTunes(pt));
    }

    static void Wire(Button button, UnityAction action)
    {
        // Clears listeners added by earlier calls so that a button bound twice fires its action
        // once; listeners set in the inspector are not removed by this call.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }
}
