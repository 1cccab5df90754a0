/*
 * Runs one row of a playtrack list. One of the three InitFromJson variants maps a server JSON
 * record into setInfos, which fills the texts, stores the track's fields and shows or hides the
 * row's buttons according to whether the track is shared, downloaded, owned by the current player,
 * or a zensavik track. Later calls (downloaded, nowInDataBase, isBought) move an existing row into
 * a new state after an action completes. The artwork arrives through a coroutine and is cached
 * under the temporary cache path, named after seqFile. The getters hand the row's buttons and
 * stored values to other code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.UI;
using SimpleJSON;
using I2.Loc;

class Playtrack : MonoBehaviour
{
    private string ScContributor = string.Empty;
    public Text number;
    public Text title;
    public Text author;
    public Button edit;
    public Button play;
    public Button delete;
    public Button download;
    public Button shareButton;
    public Text numberOfDownloads;
    public Text numberPosition;
    public Button duplicate;
    public Text currencyDownload;
    public Text currencyShare;
    public Text highScore;
    public Image buyOnItunes;
    public Image SCorigin;
    public Image iTunesorigin;
    public Button buyOniTunesButton;
    public Image avatar;
    // button for detailled info
    public Button detailedInfo;
    /// <summary>
    /// The InitFromJson methods only ever switch on index 0 or index 2 here, and always switch
    /// index 1 off when they change anything.
    /// </summary>
    public GameObject[] progression; // 0=low, 1=equal, 2=high

    // information about the track
    // musicsource (soundcloud)
    //      soundcloudid    (int)
    // itunes
    //      itunesid    (string)
    private ImportMusicMethod source;
    /// <summary>
    /// Non-zero only for SOUNDCLOUD tracks, where it comes from the record's "link" field. Other
    /// sources store 0.
    /// </summary>
    private int soundcloudid;
    private bool inDataBase;
    /// <summary>
    /// Holds "&lt;id_musicTrack&gt;.seq" when filled from JSON. loadArtwork also uses it to name
    /// the cached artwork file "&lt;seqFile&gt;.jpg".
    /// </summary>
    private string seqFile;
    /// <summary>
    /// Keeps this default until setGenre replaces it.
    /// </summary>
    private string genre = "World";
    public CreatorLibrary socialPanel;
    private string fullTitle = string.Empty;
    /// <summary>
    /// When true, setInfos hides the download, duplicate, delete and counter widgets and skips the
    /// rest of the row setup. nowInDataBase then does nothing.
    /// </summary>
    bool zensavikTrack;
    int bestScore;
    string bestScoreUser;
    int dls;
    private string itunes;
    string artworkURL;
    public bool isMine;
    /// <summary>
    /// setInfos sets this only for non-zensavik tracks. downloaded() also sets it.
    /// </summary>
    public bool trackDownloaded;
    private bool bought;
    private float duration;

    public bool canShare = false;

    /// <summary>
    /// Shared by every row. It is built once, on the first GenreIdToString call, with the localized
    /// names current at that moment.
    /// </summary>
    public static Dictionary<string, string> genreDic = null;

    /// <summary>
    /// Finds the CreatorLibrary when none was assigned in the inspector, because setInfos and the
    /// price texts depend on it.
    /// </summary>
    void Start()
    {
        if (socialPanel == null)
        { 
            socialPanel = (CreatorLibrary)FindObjectOfType(typeof(CreatorLibrary));
        }
        // Absolute values are shown, so a price stored as -50 displays as "50".
        currencyDownload.text = Math.Abs(socialPanel.priceDownloadTrack).ToString();
        currencyShare.text = Math.Abs(socialPanel.priceShareTrack).ToString();
    }

    public void InitFromJson(JSONNode json, int num)
    {
        ImportMusicMethod musicSource = (ImportMusicMethod)json["id_origine"].AsInt;

        // Passes the flags shared=true, downloaded=false, inDatabase=true. mine is true only when
        // the stored Remote_Name matches creatorName exactly (CompareTo returns 0). "link" is read
        // as a SoundCloud int or as an iTunes string, depending on the source.
        setInfos(
            (string)json["musicName"],
            (string)json["artistName"],
            (string)json["creatorName"],
            (string)json["id_musicTrack"] + ".seq",
            num,
            true,
            false,
            musicSource,
            json["nbPlays"].AsInt,
            json["bestScore"].AsInt,
            (string)json["bestName"],
            ((((string)LoadSceneHelper.Instance.GetData("Remote_Name", string.Empty)).CompareTo((string)json["creatorName"]) == 0)),
            (musicSource == ImportMusicMethod.SOUNDCLOUD) ? json["link"].AsInt : 0,
            true,
            false,
            (musicSource == ImportMusicMethod.ITUNES) ? (string)json["link"] : string.Empty
            );

        // "new" or a positive number lights only the high indicator, and a negative number lights
        // only the low one.
        string progress = (string)json["progress"];
        if (!string.IsNullOrEmpty(progress))
        {
            if (progress == "new") {
				progression[0].SetActive(false);
				progression[1].SetActive(false);
				progression[2].SetActive(true);
			} else {
				int p = json["progress"].AsInt;
				// Zero falls through both branches and leaves the indicators as they were.
				if (p > 0) {
					progression[0].SetActive(false);
					progression[1].SetActive(false);
					progression[2].SetActive(true);
				} else if (p < 0) {
					progression[0].SetActive(true);
					progression[1].SetActive(false);
					progression[2].SetActive(false);
				}
			}
        }
    }

    public void InitFromJsonLocal(JSONNode json, int num, string itunesLink)
    {
        ImportMusicMethod musicSource = (ImportMusicMethod)json["id_origine"].AsInt;

        // Same mapping as InitFromJson, except the flags are downloaded=true and inDatabase=false.
        setInfos(
            (string)json["musicName"],
            (string)json["artistName"],
            (string)json["creatorName"],
            (string)json["id_musicTrack"] + ".seq",
            num,
            true,
            true,
            musicSource,
            json["nbPlays"].AsInt,
            json["bestScore"].AsInt,
            (string)json["bestName"],
            ((((string)LoadSceneHelper.Instance.GetData("Remote_Name", string.Empty)).CompareTo((string)json["creatorName"]) == 0)),
            (musicSource == ImportMusicMethod.SOUNDCLOUD) ? json["link"].AsInt : 0,
            false,
            false,
            (musicSource == ImportMusicMethod.ITUNES) ? (string)json["link"] : string.Empty
            );
        // Same progress-to-indicator mapping as in InitFromJson.
        string progress = (string)json["progress"];
        if (!string.IsNullOrEmpty(progress))
        {
            if (progress == "new") {
				progression[0].SetActive(false);
				progression[1].SetActive(false);
				progression[2].SetActive(true);
			} else {
				int p = json["progress"].AsInt;
				if (p > 0) {
					progression[0].SetActive(false);
					progression[1].SetActive(false);
					progression[2].SetActive(true);
				} else if (p < 0) {
					progression[0].SetActive(true);
					progression[1].SetActive(false);
					progression[2].SetActive(false);
				}
			}
        }
    }

    public void InitFromJsonDownloaded(JSONNode json, int num)
    {
        ImportMusicMethod musicSource = (ImportMusicMethod)json["id_origine"].AsInt;

        // Same mapping again, with downloaded=true and inDatabase=true.
        setInfos(
            (string)json["musicName"],
            (string)json["artistName"],
            (string)json["creatorName"],
            (string)json["id_musicTrack"] + ".seq",
            num,
            true,
            true,
            musicSource,
            json["nbPlays"].AsInt,
            json["bestScore"].AsInt,
            (string)json["bestName"],
            ((((string)LoadSceneHelper.Instance.GetData("Remote_Name", string.Empty)).CompareTo((string)json["creatorName"]) == 0)),
            (musicSource == ImportMusicMethod.SOUNDCLOUD) ? json["link"].AsInt : 0,
            true,
            false,
            (musicSource == ImportMusicMethod.ITUNES) ? (string)json["link"] : string.Empty
            );

        // Same progress-to-indicator mapping as in InitFromJson.
        string progress = (string)json["progress"];
        if (!string.IsNullOrEmpty(progress))
        {
            if (progress == "new") {
				progression[0].SetActive(false);
				progression[1].SetActive(false);
				progression[2].SetActive(true);
			} else {
				int p = json["progress"].AsInt;
				if (p > 0) {
					progression[0].SetActive(false);
					progression[1].SetActive(false);
					progression[2].SetActive(true);
				} else if (p < 0) {
					progression[0].SetActive(true);
					progression[1].SetActive(false);
					progression[2].SetActive(false);
				}
			}
        }
    }

    public void setInfos(string strTitle, string strArtist, string strAuthor, string seqFileName, int num, bool shared, bool downloaded,
        ImportMusicMethod musicSource, int nbDown, int hs, string userhs, bool mine, int soundcloud = 0, bool inDatabase = false,
        bool syvinexTracks = false, string itunesId = "")
    {
        // Runs Start early when the row has not been set up yet, so socialPanel is found before
        // the colour lookup below.
        if (title == null)
            Start();
        if (musicSource == 0) { musicSource = ImportMusicMethod.SOUNDCLOUD; } // legacy code. Previous playtrack may have missed value
        fullTitle = strTitle;
        title.text = strTitle;
        author.text = strAuthor;
        seqFile =  seqFileName;
        // Rank 0 shows as "-". Any other rank shows its number, so 3 shows "3".
        number.text = num == 0 ? "-" : num.ToString();
        soundcloudid = soundcloud;
        inDataBase = inDatabase;
        source = musicSource;
        numberOfDownloads.text = nbDown.ToString();
        zensavikTrack = syvinexTracks;
        // With hs=1200 and userhs "x", the text reads "1200 x". A score of 0 shows "0" and leaves
        // the name out.
        if (hs != 0)
        {
            highScore.text = hs + " " + userhs;
        }
        else
        {
            highScore.text = "0";
        }
        bestScore = hs;
        bestScoreUser = userhs;
        dls = nbDown;
        itunes = itunesId;
        isMine = mine;
        // Zensavik rows return after hiding widgets. They get no origin icons, no avatar listener,
        // no canShare and no background colour.
        if (zensavikTrack)
        {
            download.gameObject.SetActive(false);
            duplicate.gameObject.SetActive(false);
            delete.gameObject.SetActive(false);
            currencyShare.gameObject.SetActive(false);
            number.gameObject.SetActive(false);
            numberOfDownloads.gameObject.SetActive(false);
        }
        else
        {
            trackDownloaded = downloaded;
            // Download and play are never visible together, because the download state decides
            // which one shows.
            download.gameObject.SetActive(!downloaded);
            play.gameObject.SetActive(downloaded);
            edit.gameObject.SetActive(!(shared));
            // Sharing shows only for an unshared track when Remote_UID and Remote_Name both hold
            // values other than the defaults "0" and "Playtracker". A missing key therefore hides
            // the button.
            shareButton.gameObject.SetActive(((!(shared)) && (((string)LoadSceneHelper.Instance.GetData("Remote_UID", "0") != "0") && ((string)LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker") != "Playtracker"))));
            currencyShare.gameObject.SetActive(!(shared));

            number.gameObject.SetActive(shared);
            numberOfDownloads.gameObject.SetActive(shared);
            // Duplicate needs the track to be shared, downloaded and owned by the current player
            // all at once.
            duplicate.gameObject.SetActive(shared && downloaded && mine);

            highScore.gameObject.SetActive(shared);

            SCorigin.gameObject.SetActive(musicSource == ImportMusicMethod.SOUNDCLOUD);
            // The iTunes origin icon appears only on iPhone or in the Windows editor, even for
            // ITUNES tracks.
            iTunesorigin.gameObject.SetActive(musicSource == ImportMusicMethod.ITUNES && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor));
            buyOnItunes.gameObject.SetActive(true);
            if (musicSource == ImportMusicMethod.ITUNES)
            {
                // Existing listeners are cleared first, so calling setInfos again on the same row
                // does not stack extra buy handlers.
                avatar.GetComponent<Button>().onClick.RemoveAllListeners();
                avatar.GetComponent<Button>().onClick.AddListener(() => { socialPanel.buyOniTunes(this); });
            }

            canShare = (!(shared)) && (!syvinexTracks);

            // Change the background color in case of the track is created by the current player
            GetComponent<Image>().color = (isMine ? socialPanel.colorMyPlaytracks : socialPanel.colorOthersPlaytraks);
        }
    }

    public void setGenre(string g)
    {
        // Stores the localized name instead of the id.
        genre = GenreIdToString(g);
    }

    public static string GenreIdToString(string id)
    {
        try
        {
            // The dictionary is filled only once, so its localized names reflect the language
            // active on that first call.
            if (genreDic == null)
                genreDic = new Dictionary<string, string> { { "0", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_01", "Electro") }, 
                    { "1", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_02", "Pop") }, { "2", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_03", "Hip-hop") }, 
                    { "3", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_04", "Rock") }, { "4", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_05", "Games music") }, 
                    { "5", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_06", "World") }, { "6", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_07", "Kids") }, 
                    { "7", ScriptLocalization.GetOrTerm("SOCIAL_MUSIC_STYLE_08", "My country") }
                };
            return genreDic[id];
        }
        catch
        {
            // Any failure, such as an id outside "0" to "7", returns the fixed text "Electro"
            // without localizing it.
            return "Electro";
        }
    }

    public string getGenre()
    {
        return genre;
    }

    public void setSCContributor(string sccontrib)
    {
        ScContributor = sccontrib;
    }

    public void setDuration(float f)
    {
        duration = f;
    }

    /// <summary>
    /// Turns an "h:m:s" or "m:s" string into seconds. Null or empty input gives 0.
    /// </summary>
    public void setDuration(string duration)
    {
        if (string.IsNullOrEmpty(duration))
        {
            this.duration = 0;
        }
        else
        {
            try
            {
                int seconds = 0;

                string[] buffer = duration.Split(':');
                foreach (string bit in buffer)
                {
                    // Each part multiplies the running total by 60 before adding. "3:25" gives
                    // 3*60+25 = 205, and "1:02:03" gives 3723.
                    seconds = (seconds * 60) + int.Parse(bit);
                }

                this.duration = seconds;
            }
            catch
            {
                // A part that does not parse as an int makes the whole duration 0.
                this.duration = 0;
            }
        }
    }

    /// <summary>
    /// Hides the price display under the download button and records the purchase for isItBought.
    /// </summary>
    public void isBought()
    {
        // desactiver le currency et le marquer comme acheté
        download.transform.FindChild("CurrencyDisplay").gameObject.SetActive(false);
        bought = true;
    }

    public void setArtwork_file(string path)
    {
        artworkURL = "file:///" + path;
        StartCoroutine(loadArtwork());
    }

    public void setArtwork_url(string url)
    {
        artworkURL = url;
        StartCoroutine(loadArtwork());

    }

    IEnumerator loadArtwork()
    {
        // Any URL without an http, https or file scheme is ignored, and the avatar keeps its
        // current sprite.
        if (artworkURL.StartsWith("http://") || artworkURL.StartsWith("https://") || artworkURL.StartsWith("file://"))
        {
            WWW www = new WWW(artworkURL);

            yield return www;

            if (www.error == null)
            {
                // The sprite covers the whole texture with its pivot at the bottom-left. The bytes
                // are cached only when no file exists yet, so the first artwork saved for a
                // seqFile stays.
                Texture2D texture = www.texture;
                avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

                // copie du fichier sur le cache.
                if (!File.Exists(Application.temporaryCachePath + "/" + seqFile + ".jpg"))
                    File.WriteAllBytes(Application.temporaryCachePath + "/" + seqFile + ".jpg", www.bytes);
            }
            else Debug.Log(title.text + " - loadArtwork failed (" + artworkURL + ") : " + www.error);
            // Runs after both success and failure, releasing the request before the coroutine
            // ends.
            www.Dispose();
        }
        yield return null;
    }

    /// <summary>
    /// Moves the row into the downloaded state after a download: play and delete appear, while
    /// download, edit and share disappear.
    /// </summary>
    public void downloaded()
    {
        trackDownloaded = true;
        download.gameObject.SetActive(false);
        play.gameObject.SetActive(true);
        edit.gameObject.SetActive(false);
        delete.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(false);
        currencyShare.gameObject.SetActive(false);
        number.gameObject.SetActive(true);
        numberOfDownloads.gameObject.SetActive(true);
        // The duplicate button follows ownership alone here, because the track is now both shared
        // and downloaded.
        duplicate.gameObject.SetActive(isMine);
        highScore.gameObject.SetActive(true);


        // Any TrackInfo panel open in the hierarchy is told about the download too, so it can
        // update along with the row.
        TrackInfo ti = FindObjectOfType<TrackInfo>();
        if (ti != null && ti.gameObject.activeInHierarchy)
            ti.downloaded();
    }

    /// <summary>
    /// Marks the track as uploaded: editing and sharing are hidden, and the rank and download count
    /// are shown.
    /// </summary>
    public void nowInDataBase()
    {
        if (zensavikTrack)
            return;
        
        inDataBase = true;
        edit.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
        currencyShare.gameObject.SetActive(false);
        number.gameObject.SetActive(true);
        numberOfDownloads.gameObject.SetActive(true);
    }

    public string getSCContributor()
    {
        return ScContributor;
    }

    public Image getThumbnail()
    {
        return avatar;
    }

    public float getDuration()
    {
        return duration;
    }

    public Button getDetailledInfoButton()
    {
        return detailedInfo;
    }

    public bool isItBought()
    {
        return bought;
    }

    public Button getBuyiTunesButton()
    {
        return buyOniTunesButton;
    }

    public string getItunesID()
    {
        return itunes;
    }

    public Text getNumber()
    {
        return number;
    }

    public string getTitle()
    {
        // Never returns null, so callers can compare or concatenate the result directly.
        if (fullTitle == null)
        { return string.Empty; }
        return fullTitle;
    }

    public int getDownloads()
    {
        return dls;
    }

    public int getScoreToBeat()
    {
        return bestScore;
    }

    public string getUserScoreToBeat()
    {
        return bestScoreUser;
    }

    public bool isSyvinexTrack()
    {
        return zensavikTrack;
    }

    public Text getAuthorText()
    {
        return author;
    }

    public Button getDuplicateButton()
    {
        return duplicate;
    }

    public bool isInDataBase()
    {
        return inDataBase;
    }

    public int getSoundCloudID()
    {
        return soundcloudid;
    }

    public ImportMusicMethod getMusicSource()
    {
        return source;
    }

    public Button getMyEditButton()
    {
        return edit;
    }

    public Button getMyPlayButton()
    {
        return play;
    }

    public Button getMyDeleteButton()
    {
        return delete;
    }

    public Button getMyDownloadButton()
    {
        return download;
    }

    public Button getMyShareButton()
    {
        return shareButton;
    }

    public void setSEQFile(string seqFileName)
    {
        seqFile = seqFileName;
    }

    public string getSEQFile()
    {
        return seqFile;
    }
}
