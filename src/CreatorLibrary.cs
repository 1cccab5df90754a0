using System;
using System.Collections;
using System.IO;
using I2.Loc;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the "CreatorMenus" scene: the community and own track library.
/// </summary>
class CreatorLibrary : MonoBehaviour
{
    public TrackLists trackLists;
    public GameObject noMatchingSongText;
    public GameObject noNotificationText;
    public Text notificationCountText;
    public GameObject noInternetPopUp;
    public GameObject errorPopUp;
    public Text errorCodeText;
    public TrackInfo trackInfo;
    public TrackDownload downloadScript;
    public TrackUpload uploadScript;
    public CurrencyDisplay currencyDisplay;
    public GameObject downloadingPopUp;
    public GameObject difficultyPopUp;
    public GameObject deletePopUp;
    // Currency changes of a download and a share; the rows show them without sign.
    public int priceDownloadTrack;
    public int priceShareTrack;
    // Row backgrounds of the player's own tracks and of the others'.
    public Color colorMyPlaytracks = Color.white;
    public Color colorOthersPlaytraks = Color.white;
    string seqToPlay;
    bool musicFailed;
    Playtrack trackToDelete;

    /// <summary>
    /// A track link opened from outside (GlobalScript.ProcessUrl) shows that track, else the most played are listed.
    /// </summary>
    void Start()
    {
        if (LoadSceneHelper.Instance.KeyExists("TrackSearch"))
        {
            SearchOneTrack((string)LoadSceneHelper.Instance.GetData("TrackSearch"));
            LoadSceneHelper.Instance.Remove("TrackSearch");
        }
        else
        {
            ShowList("top");
        }
        RefreshNotifCount();
    }

    /// <summary>
    /// The list tabs: "mine" (the tracks on this device), "top", "new" or "following".
    /// </summary>
    public void ShowList(string list)
    {
        trackLists.StopAllCoroutines();
        trackLists.StartCoroutine(trackLists.GetTrackList(list, string.Empty));
    }

    /// <summary>
    /// Shows the error popup with the code of the step that failed (e.g. "8.1": the catalogue track was not fetched).
    /// </summary>
    public void showErrorPopUp(string code)
    {
        errorCodeText.text = code;
        errorPopUp.SetActive(true);
    }

    public void SearchOneTrack(string id)
    {
        trackLists.StopAllCoroutines();
        trackLists.StartCoroutine(trackLists.GetOneTrack(id));
    }

    public void RefreshNotifCount()
    {
        ShowNotificationCount(notificationCountText);
    }

    /// <summary>
    /// Shows how many notifications notifications.cache holds; the text is hidden when there are none.
    /// </summary>
    public static void ShowNotificationCount(Text countText)
    {
        string path = Application.temporaryCachePath + "/notifications.cache";
        int count = File.Exists(path) ? JSON.Parse(File.ReadAllText(path)).Count : 0;
        if (countText != null)
        {
            countText.text = count.ToString();
            countText.gameObject.SetActive(count > 0);
        }
    }

    public void play(Playtrack pt)
    {
        StartCoroutine(playCoroutine(pt.getSEQFile()));
    }

    IEnumerator playCoroutine(string seqFile)
    {
        yield return StartCoroutine(fetchMusic(seqFile));
        if (!musicFailed)
        {
            showDifficultyChoise(Application.persistentDataPath + "/" + seqFile);
        }
    }

    /// <summary>
    /// A track whose music came from the catalogue plays the cache.mp3 its header points at: the music is streamed there first.
    /// </summary>
    IEnumerator fetchMusic(string seqFile)
    {
        musicFailed = false;
        string scId = Read(seqFile).GetHeaderOrValue("SoundCloudID");
        if (scId != string.Empty)
        {
            SoundCloudCommunication scc = downloadScript.GetComponent<SoundCloudCommunication>();
            downloadingPopUp.SetActive(true);
            yield return StartCoroutine(scc.pushCommand("Track", int.Parse(scId)));
            yield return StartCoroutine(scc.streamTrack(scc.json, Application.persistentDataPath + "/cache.mp3"));
            downloadingPopUp.SetActive(false);
            musicFailed = scc.streamedFailed;
            if (musicFailed)
            {
                showErrorPopUp("11.2");
            }
        }
    }

    static SequenceParser Read(string seqFile)
    {
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(Application.persistentDataPath + "/" + seqFile);
        return sp;
    }

    public void showDifficultyChoise(string seqPath)
    {
        seqToPlay = seqPath;
        difficultyPopUp.SetActive(true);
    }

    // The difficulty popup's buttons.
    public void playNormal()
    {
        launch(GameDifficulty.UserNormal);
    }

    public void playHard()
    {
        launch(GameDifficulty.UserHard);
    }

    void launch(GameDifficulty difficulty)
    {
        difficultyPopUp.SetActive(false);
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(seqToPlay);
        LoadSceneHelper.Instance.Remove("trackBundle");
        LoadSceneHelper.Instance.Add("sequence", seqToPlay);
        LoadSceneHelper.Instance.Add("difficulty", difficulty);
        LoadSceneHelper.Instance.Add("trackauthor", sp.GetHeaderOrValue("Author"));
        ScreenFade.Instance.SetText(sp.GetHeaderOrValue("Title"), ScriptLocalization.Get("GAMEPLAY_BUILDING"));
        ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
    }

    /// <summary>
    /// Opens a local track in the editor; the keys a former track left are cleared first.
    /// </summary>
    public IEnumerator edit(string seqFile)
    {
        yield return StartCoroutine(fetchMusic(seqFile));
        if (musicFailed)
        {
            yield break;
        }
        SequenceParser sp = Read(seqFile);
        foreach (string key in new[] { "SC_ID", "iTunes", "m4a", "iTunesTrackID", "iTunesTitle", "Artist", "Genre", "artWorkURL", "SCContributor", "AncientVisual", "Shared" })
        {
            LoadSceneHelper.Instance.Remove(key);
        }
        LoadSceneHelper.Instance.Add("sequence", "@DATA@/" + seqFile);
        LoadSceneHelper.Instance.Add("seb", sp.GetHeaderOrValue("seb"));
        LoadSceneHelper.Instance.Add("title", sp.GetHeaderOrValue("Title"));
        ScreenFade.Instance.FadeIn(0.5f, "Creator");
    }

    public void confirmationDeletingTrack(Playtrack pt)
    {
        trackToDelete = pt;
        deletePopUp.SetActive(true);
    }

    /// <summary>
    /// The delete popup's confirmation: the track's files go and the list is shown again.
    /// </summary>
    public void deleteTrack()
    {
        deletePopUp.SetActive(false);
        string seq = Application.persistentDataPath + "/" + trackToDelete.getSEQFile();
        File.Delete(Read(trackToDelete.getSEQFile()).GetHeaderOrValue("seb", Path.ChangeExtension(seq, ".seb")).Replace("@DATA@", Application.persistentDataPath));
        File.Delete(seq);
        trackInfo.Close();
        trackLists.Reload();
    }

    /// <summary>
    /// An editable, unshared copy of the player's own shared track, under a new name.
    /// </summary>
    public void duplicateTrack(Playtrack pt)
    {
        string dir = Application.persistentDataPath + "/", name = "copy" + DateTime.Now.Ticks;
        SequenceParser sp = Read(pt.getSEQFile());
        File.Copy(sp.GetHeaderOrValue("seb").Replace("@DATA@", Application.persistentDataPath), dir + name + ".seb");
        sp.getHeaderData().Remove("Shared");
        sp.addHeaderEntry("seb", "@DATA@/" + name + ".seb");
        sp.writeToFile(dir + name + ".seq");
        trackLists.Reload();
    }

    /// <summary>
    /// The store's page of the track's music.
    /// </summary>
    public void buyOniTunes(Playtrack pt)
    {
        Application.OpenURL("https://itunes.apple.com/" + ((string)LoadSceneHelper.Instance.GetData("CountryCode", "us")).ToLower() + "/song/id" + pt.getItunesID() + "?at=AFFILIATE_TOKEN");
    }

    public IEnumerator followPlayer(string userName)
    {
        return follow(userName, true);
    }

    public IEnumerator unfollowPlayer(string userName)
    {
        return follow(userName, false);
    }

    IEnumerator follow(string userName, bool on)
    {
        BelladexServerCommunication.BelladexServerResponse response = new BelladexServerCommunication.BelladexServerResponse();
        yield return BelladexServerCommunication.Instance.StartCoroutine(BelladexServerCommunication.Instance.Follow((string)LoadSceneHelper.Instance.GetData("Remote_UID", "0"), userName, on, response));
        if (response.error)
        {
            showErrorPopUp("12.2");
        }
    }
}
