/*
 * Fills a track details panel from a Playtrack and wires its buttons to CreatorLibrary actions.
 * setTrack is the entry point. It first resets every button's visibility, then mirrors the
 * visibility of the track's own row buttons. It fills in the text, checks the cached following
 * list to choose subscribe or unsubscribe, and formats the duration. Each button's listeners are
 * replaced with closures bound to that track. While enabled, the panel registers Close as a
 * back-button handler, and it stops its audio player when disabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;
using System;

class TrackInfo : MonoBehaviour
{
    public CreatorLibrary ui;
    public AudioSource musicPlayer;
    public Text title;
    public Text author;
    public Text duration;
    public Text highScore;
    public Text contributorText;
    public Text genre;
    public Image sourceSC;
    public Image sourceiTunes;
    public Image thumbnail;
    public Button duplicate;
    public Button edit;
    public Button subscribe;
    public Button unsub;
    public Button show;
    public Button share;
    public Button download;
    public Button play;
    public Button delete;
    public Button getOnITunes;
    public GameObject getOnITunesObject;
    public GameObject soundCloudBadge;
    public GameObject shareLink;
    /// <summary>
    /// Taken from the track's author label; follow, unfollow and the subscribe check all use it.
    /// </summary>
    string authorName;
    private Playtrack ptInfo;

    public void OnEnable() {
        GlobalScript.Instance.backButton.Add(new Func<bool>(Close));
    }

    /// <summary>
    /// Returns whether it actually hid the panel; when the panel is already inactive it does
    /// nothing and returns false.
    /// </summary>
    public bool Close() {
        if (gameObject.activeInHierarchy) {
            gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    public void OnDisable()
    {
        // A new delegate to the same method on the same target compares equal to the one added in
        // OnEnable, so the handler registered there is the one removed.
        GlobalScript.Instance.backButton.Remove(new Func<bool>(Close));
        if (musicPlayer != null)
        {
            musicPlayer.Stop();
        }
    }

    public void setTrack(Playtrack p)
    {
        // The get-on-iTunes control is shown only on iPhone and in the Windows editor.
        getOnITunesObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor);
        ptInfo = p;
        // Everything is first set to a default state, then most buttons are overridden below to
        // match the track's row, so the panel shows the same actions as the list.
        download.gameObject.SetActive(true);
        play.gameObject.SetActive(true);
        edit.gameObject.SetActive(true);
        delete.gameObject.SetActive(true);
        share.gameObject.SetActive(true);
        duplicate.gameObject.SetActive(true);
        sourceSC.gameObject.SetActive(true);
        sourceiTunes.gameObject.SetActive(true);
        subscribe.gameObject.SetActive(true);
        unsub.gameObject.SetActive(false);
        show.gameObject.SetActive(true);
        // The share link is shown exactly when the track cannot be shared.
        shareLink.SetActive(!p.canShare);
        authorName = p.getAuthorText().text;
        title.text = p.getTitle();
        author.text = I2.Loc.ScriptLocalization.Get("SOCIAL_LEVEL_BY") + " " + authorName;
        highScore.text = I2.Loc.ScriptLocalization.Get("SOCIAL_SCORE_BEAT") + " " + p.getScoreToBeat() + " " + p.getUserScoreToBeat();
        genre.text = p.getGenre();
        contributorText.text = p.getSCContributor();
        download.gameObject.SetActive(p.getMyDownloadButton().gameObject.activeInHierarchy);
        play.gameObject.SetActive(p.getMyPlayButton().gameObject.activeInHierarchy);
        edit.gameObject.SetActive(p.getMyEditButton().gameObject.activeInHierarchy);
        delete.gameObject.SetActive(p.trackDownloaded);
        share.gameObject.SetActive(p.getMyShareButton().gameObject.activeInHierarchy);
        duplicate.gameObject.SetActive(p.getDuplicateButton().gameObject.activeInHierarchy);
        soundCloudBadge.gameObject.SetActive(p.getMusicSource() == ImportMusicMethod.SOUNDCLOUD);
        sourceSC.gameObject.SetActive(p.getMusicSource() == ImportMusicMethod.SOUNDCLOUD);
        sourceiTunes.gameObject.SetActive(p.getMusicSource() == ImportMusicMethod.ITUNES && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor));
        // Subscribing is hidden for the player's own tracks (Remote_Name, default "Playtracker")
        // and for "Playtracker" itself.
        if (authorName == (string)LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker") || authorName == "Playtracker")
        {
            subscribe.gameObject.SetActive(false);
        }
        else
        {
            // A missing cache falls back to "[]", so the loop never runs and subscribe stays
            // visible.
            JSONNode following = JSON.Parse(LibraryCache.GetCacheFallBack(Application.temporaryCachePath + "/following.cache", "[]"));
            for (int i = 0; i < following.Count; i++)
            {
                if ((string)following[i]["userName"] == authorName)
                {
                    subscribe.gameObject.SetActive(false);
                    unsub.gameObject.SetActive(true);
                    break;
                }
            }
        }
        // The duration is split by repeated subtraction: 125 seconds gives 2 and 5, shown as
        // "2:05". A fractional value keeps its decimals, e.g. 65.5 gives "1:05.5".
        float seconds = p.getDuration();
        float minutes = 0;
        while (seconds >= 60)
        {
            seconds -= 60;
            minutes++;
        }
        duration.text = minutes.ToString() + ":" + (seconds < 10 ? "0" + seconds.ToString() : seconds.ToString());
        show.transform.GetChild(0).GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("SOCIAL_SHOW") + " " + ((p.getMusicSource() == ImportMusicMethod.SOUNDCLOUD) ? "SoundCloud" : "iTunes");
        thumbnail.sprite = p.getThumbnail().sprite;
        gameObject.SetActive(true);
        // Listeners are cleared before new ones are added, so reopening the panel for another
        // track leaves no handler bound to the previous one.
        edit.onClick.RemoveAllListeners();
        edit.onClick.AddListener(() => {
            StartCoroutine(ui.edit(p.getSEQFile()));
        });
        play.onClick.RemoveAllListeners();
        play.onClick.AddListener(() =>
        {
            ui.play(p);
        });
        delete.onClick.RemoveAllListeners();
        delete.onClick.AddListener(() =>
        {
            ui.confirmationDeletingTrack(p);
        });
        share.onClick.RemoveAllListeners();
        share.onClick.AddListener(()=> {
            ui.uploadScript.shareTrack(p);
        });
        download.onClick.RemoveAllListeners();
        download.onClick.AddListener(() =>
        {
            ui.downloadScript.downloadTrack(p);
        });
        duplicate.onClick.RemoveAllListeners();
        duplicate.onClick.AddListener(() =>
        {
            ui.duplicateTrack(p);
        });
        subscribe.onClick.RemoveAllListeners();
        subscribe.onClick.AddListener(() =>
        {
            follow(p);
        });
        unsub.onClick.RemoveAllListeners();
        unsub.onClick.AddListener(() =>
        {
            unfollow(p);
        });
        getOnITunes.onClick.RemoveAllListeners();
        getOnITunes.onClick.AddListener(()=>{
            ui.buyOniTunes(p);
        });
        show.onClick.RemoveAllListeners();
        // iTunes tracks open the store and SoundCloud tracks open their permalink, with the button
        // visible only when SoundCloud is usable; any other source leaves show with no listener.
        if (p.getMusicSource() == ImportMusicMethod.ITUNES)
        {
            show.onClick.RemoveAllListeners();
            show.onClick.AddListener(() =>
            {
                ui.buyOniTunes(p);
            });
        }
        else if (p.getMusicSource() == ImportMusicMethod.SOUNDCLOUD)
        {
            show.onClick.RemoveAllListeners();
            show.onClick.AddListener(() =>
            {
                StartCoroutine(showOnSC(p));
            });
            show.gameObject.SetActive(SoundCloudCommunication.CanUse);
        }
        // The preview is only attempted while online.
        if (SocialInitialization.isInternet())
        {
            launchPreview();
        }
    }

    void launchPreview()
    {
        if (ptInfo.getMusicSource() == ImportMusicMethod.ITUNES)
        {
        }
        else if (ptInfo.getMusicSource() == ImportMusicMethod.SOUNDCLOUD)
        {
        }
    }

    /// <summary>
    /// Fetches SoundCloud info for ptInfo, streams it into musicPlayer, waits until the clip is
    /// loading or loaded, then plays. A null response plays nothing.
    /// </summary>
    IEnumerator previewSCCoroutine()
    {
        SoundCloudCommunication scc = FindObjectOfType<SoundCloudCommunication>();
        yield return StartCoroutine(scc.pushCommand("Track", ptInfo.getSoundCloudID()));

        JSONNode trackInfo = scc.json;

        if (trackInfo != null)
        {
            SoundCloudCommunication.streamInAudioSource(trackInfo, musicPlayer);
            //========= STREAM SONG =========
            while (musicPlayer.clip.loadState != AudioDataLoadState.Loading && musicPlayer.clip.loadState != AudioDataLoadState.Loaded)
            {
                yield return new WaitForEndOfFrame();
            }
            musicPlayer.Play();
        }
    }

    /// <summary>
    /// Runs setTrack again on the stored track so the buttons reflect the new download state.
    /// </summary>
    public void downloaded()
    {
        setTrack(ptInfo);
    }

    /// <summary>
    /// The buttons switch at once, without waiting for the follow request to finish.
    /// </summary>
    private void follow(Playtrack pt)
    {
        subscribe.gameObject.SetActive(false);
        StartCoroutine(ui.followPlayer(authorName));
        unsub.gameObject.SetActive(true);
    }

    private void unfollow(Playtrack pt)
    {
        StartCoroutine(ui.unfollowPlayer(authorName));
        unsub.gameObject.SetActive(false);
        subscribe.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the track's permalink, or the SoundCloud home page if opening it throws; a null
    /// response opens nothing.
    /// </summary>
    IEnumerator showOnSC(Playtrack p)
    {
        int scID = p.getSoundCloudID();
        SoundCloudCommunication scCom = FindObjectOfType<SoundCloudCommunication>();
        yield return StartCoroutine(scCom.pushCommand("Track", scID));

        JSONNode trackInfo = scCom.json;
        if (trackInfo != null)
        {
            try
            {
                Application.OpenURL(trackInfo["permalink_url"]);
            }
            catch
            {
                Application.OpenURL("http://soundcloud.com");
            }
        }
    }

    public string getAuthorName()
    {
        return authorName;
    }

    /// <summary>
    /// Returns the sequence name without its extension, e.g. "1234.seq" gives "1234", and an empty
    /// string before any track is set.
    /// </summary>
    public string GetId() {
        return ptInfo != null ? ptInfo.getSEQFile().Replace(".seq", string.Empty) : string.Empty;
    }
}
