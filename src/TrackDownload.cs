/*
 * Downloads a shared track's sequence file from the server and rewrites its header so the audio
 * and beat-data paths point to local files named after the track id. It then gets audio according
 * to the track's source. SoundCloud tracks go straight to play. iTunes tracks on iPhone or Android
 * open a match popup, where the user links a song from the device library, opens the iTunes store,
 * or picks a SoundCloud substitute. trackToPlay is the state all these paths share: downloadSEQ or
 * setTrackToPlay must set it before any match, cancel or play handler runs. The library coroutines
 * poll musicManager at the end of each frame, copy the imported audio next to the .seq under the
 * same base name, and then show the difficulty choice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System;
using SimpleJSON;
class TrackDownload : MonoBehaviour
{
    public CreatorLibrary ui;
    public GameObject playDownloadedTrackPopUp;
    public GameObject trackMatchPopUp;
    public Text matchFoundSongText;
    public Text matchFoundSongRelinkText;
    public Button matchFoundButton;
    public GameObject loadingPopUp;
    public GameObject matchNotFoundText;
    /// <summary>
    /// Captured in downloadSEQ for iTunes tracks; the title is the search term used by
    /// matchiTunesCorountine.
    /// </summary>
    string iTunesTrackId;
    string iTunesTrackTitle;
    /// <summary>
    /// Filled from the sequence header by showMatchMyLibrary, or set directly through getFoundTitle
    /// and getFoundArtist, which store rather than return.
    /// </summary>
    string foundTitle = string.Empty;
    string foundArtist = string.Empty;
    Playtrack trackToPlay;
    /// <summary>
    /// playSearchedTrack does nothing unless this is true, and showMatchMyLibrary clears it every
    /// time the popup opens.
    /// </summary>
    bool trackFoundByLocalSearch = false;
    /// <summary>
    /// Set by matchiTunes and consumed once by OnApplicationFocus, so only the first return to the
    /// app after opening the store reopens the match popup.
    /// </summary>
    bool iTunesLaunched = false;
    public GameObject soundcloudSelectPopUp;
    /// <summary>
    /// True while the SoundCloud select popup is open; scMatchDone and cancelMatchMyLibrary both
    /// clear it.
    /// </summary>
    public bool scpending = false;

    /// <summary>
    /// When offline, only the no-internet popup is shown and no spinner appears; otherwise
    /// downloadSEQ is left to hide the spinner once it finishes.
    /// </summary>
    public void downloadTrack(Playtrack pt)
    {
        // No el·lemints
        if (!SocialInitialization.isInternet())
        {
            ui.noInternetPopUp.SetActive(true);
            return;
        }

        // Mostrem la spinnerada
        ui.downloadingPopUp.SetActive(true);
        // Començem la descarregada
        StartCoroutine(downloadSEQ(pt.getSEQFile(), pt));
    }

    /// <summary>
    /// The server coroutine fills response and leaves the file at persistentDataPath/seq. The
    /// header is then rewritten in place, because seq and pt.getSEQFile() are the same name when
    /// this is started by downloadTrack.
    /// </summary>
    private IEnumerator downloadSEQ(string seq, Playtrack pt)
    {
        // El servidor ens retorna el fitxer i un resultat
        BelladexServerCommunication.BelladexServerResponse response = new BelladexServerCommunication.BelladexServerResponse();
        // The server takes the id without its extension, e.g. "1234.seq" becomes "1234"; the user
        // id defaults to "0" when none is stored.
        yield return StartCoroutine(BelladexServerCommunication.Instance.DownloadTrack((string)LoadSceneHelper.Instance.GetData("Remote_UID", "0"), seq.Replace(".seq", string.Empty), response));
        
        // Si no hi ha hagut un error en la descàrrega, continuem, sino mostrem un error
        if (!response.error)
        {
            //Write to file
            int newID = 0;
            SequenceParser sp = new SequenceParser();
            sp.readSEQ(Application.persistentDataPath + "/" + seq);

            try
            {
                // A name that is not numeric, such as "abc.seq", fails to parse and leaves newID
                // at 0, so the paths below become @DATA@/0.m4a and @DATA@/0.seb.
                newID = int.Parse(seq.Replace(".seq", string.Empty));
            }
            catch
            {
                newID = 0;
            }

            if (sp.getHeaderData().ContainsKey("m4a"))
            {
                sp.getHeaderData()["m4a"] = "file://@DATA@/" + newID + ".m4a";
            }

            sp.addHeaderEntry("seb", "@DATA@/" + newID + ".seb");
            sp.writeToFile(Application.persistentDataPath + "/" + pt.getSEQFile());
            sp = null;

            // SoundCloud tracks are marked downloaded and handed to ui.play right away; no audio
            // file is fetched on this path.
            if (pt.getMusicSource() == ImportMusicMethod.SOUNDCLOUD)
            {
                // Marquem la track com a descarregada
                pt.downloaded();

                // Tanquem la spinnerada
                ui.downloadingPopUp.SetActive(false);
                trackToPlay = pt;
                ui.play(pt);
            }
            else if (pt.getMusicSource() == ImportMusicMethod.ITUNES)
            {
                // The iPhone and Android branches do the same thing; on any other platform an
                // iTunes track skips the match popup and only the loading popup is hidden.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    iTunesTrackId = pt.getItunesID();
                    iTunesTrackTitle = pt.getTitle();
                    ui.downloadingPopUp.SetActive(false);
                    trackToPlay = pt;
                    showMatchMyLibrary();
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    iTunesTrackId = pt.getItunesID();
                    iTunesTrackTitle = pt.getTitle();
                    ui.downloadingPopUp.SetActive(false);
                    trackToPlay = pt;
                    showMatchMyLibrary();
                }
                loadingPopUp.SetActive(false);
            }
        }
        else
        {
            //Popup
            ui.showErrorPopUp("10.1");
            ui.downloadingPopUp.SetActive(false);
        }
    }

    private IEnumerator add1ToDownloadCount(string seq)
    {
        yield return null;
    }

    /// <summary>
    /// Opens the music picker, waits until a track is chosen, then shows the loading popup until
    /// the import finishes. It polls once per frame with no timeout.
    /// </summary>
    private IEnumerator iTunesLibraryCoroutine()
    {
        musicManager.loadAudioClip();
        while (!musicManager.isTrackChosen())
        {
            yield return new WaitForEndOfFrame();
        }
        loadingPopUp.SetActive(true);
        while (!musicManager.isLoadingDone())
        {
            yield return new WaitForEndOfFrame();
        }
        // The output name drops the 3-letter extension and adds m4a, e.g. "1234.seq" gives "1234."
        // + "m4a" = "1234.m4a". Overwrite is on, so linking the track again replaces the earlier
        // audio.
        File.Copy(Application.persistentDataPath + "/song.m4a", Application.persistentDataPath + "/" + trackToPlay.getSEQFile().Substring(0, trackToPlay.getSEQFile().Length - 3) + "m4a", true);
        trackToPlay.downloaded();
        trackMatchPopUp.SetActive(false);
        trackToPlay.downloaded();
        ui.showDifficultyChoise(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
        ui.currencyDisplay.RefreshValue();
        loadingPopUp.SetActive(false);
    }


    /// <summary>
    /// Lets the user pick any audio file through GlobalScript. On failure only the loading popup is
    /// closed, which leaves the match popup open for another option.
    /// </summary>
    private IEnumerator MyLibraryCoroutine()
    {
        loadingPopUp.SetActive(true);
        // The target is passed as a path relative to the data folder with a leading slash, e.g.
        // "/1234.mp3" for "1234.seq".
        yield return GlobalScript.Instance.StartCoroutine(GlobalScript.Instance.PickFileCoroutine("audio/*", "/" + trackToPlay.getSEQFile().Substring(0, trackToPlay.getSEQFile().Length - 3) + "mp3"));
        if (GlobalScript.Instance.fileResult)
        {
            trackToPlay.downloaded();
            trackMatchPopUp.SetActive(false);
            ui.showDifficultyChoise(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
            loadingPopUp.SetActive(false);
        }
        else
        {
            loadingPopUp.SetActive(false);
        }
    }

    /// <summary>
    /// Fetches SoundCloud track info and streams the audio to base.mp3. Each of the three failure
    /// kinds shows its own error popup, deletes the .seq and its sibling .seb, and hides the
    /// spinner.
    /// </summary>
    private IEnumerator getSCTrack(Playtrack pt, string seq)
    {
        // SoundCloud convertor and download
        yield return StartCoroutine(gameObject.GetComponent<SoundCloudCommunication>().pushCommand("Track", pt.getSoundCloudID()));

        JSONNode trackInfo = gameObject.GetComponent<SoundCloudCommunication>().json;
        if (trackInfo == null)
        {
            ui.showErrorPopUp("11.1");
            System.IO.File.Delete(Application.persistentDataPath + "/" + seq);
            // Replacing the last character gives the beat-data file, e.g. "1234.seq" becomes
            // "1234.se" + "b" = "1234.seb".
            System.IO.File.Delete(Application.persistentDataPath + "/" + seq.Substring(0, seq.Length - 1) + "b");
            ui.downloadingPopUp.SetActive(false);
        }
        else
        {
            // An empty errors field in the response is treated as success.
            if (trackInfo["errors"].Value.Length == 0)
            {
                yield return StartCoroutine(gameObject.GetComponent<SoundCloudCommunication>().streamTrack(trackInfo, Application.persistentDataPath + "/" + seq.Substring(0, seq.Length - 3) + "mp3"));
                // The stream coroutine reports failure only through this flag, so it is read after
                // the coroutine completes.
                if (gameObject.GetComponent<SoundCloudCommunication>().streamedFailed)
                {
                    //Error Code
                    ui.showErrorPopUp("11.2");
                    System.IO.File.Delete(Application.persistentDataPath + "/" + seq);
                    System.IO.File.Delete(Application.persistentDataPath + "/" + seq.Substring(0, seq.Length - 1) + "b");
                    ui.downloadingPopUp.SetActive(false);
                }
                else
                {
                    pt.downloaded();
                    ui.downloadingPopUp.SetActive(false);
                    trackToPlay = pt;
                    ui.showDifficultyChoise(Application.persistentDataPath + "/" + seq);
                }
            }
            else
            {
                //Error in response from web server
                ui.showErrorPopUp("11.3");
                System.IO.File.Delete(Application.persistentDataPath + "/" + seq);
                System.IO.File.Delete(Application.persistentDataPath + "/" + seq.Substring(0, seq.Length - 1) + "b");
                ui.downloadingPopUp.SetActive(false);
            }
        }
    }

    public Playtrack getTrackToPlay()
    {
        return trackToPlay;
    }

    /// <summary>
    /// Lets callers set the shared track before they call the match or cancel handlers directly.
    /// </summary>
    public void setTrackToPlay(Playtrack pt)
    {
        trackToPlay = pt;
    }

    public void getFoundTitle(string str)
    {
        foundTitle = str;
    }

    public void getFoundArtist(string str)
    {
        foundArtist = str;
    }

    /// <summary>
    /// Resets the popup to its not-found state and clears the local-search flag before reading the
    /// header again. Artist is optional and falls back to empty; iTunesTitle is read without a
    /// presence check.
    /// </summary>
    public void showMatchMyLibrary()
    {
        matchFoundSongText.gameObject.SetActive(false);
        matchFoundSongRelinkText.gameObject.SetActive(false);
        matchFoundButton.gameObject.SetActive(false);
        matchNotFoundText.SetActive(true);
        trackFoundByLocalSearch = false;
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
        foundTitle = sp.getHeaderData()["iTunesTitle"];
        if (sp.getHeaderData().ContainsKey("Artist"))
        {
            foundArtist = sp.getHeaderData()["Artist"];
        }
        else
        {
            foundArtist = string.Empty;
        }
        Debug.Log("Looking for match");
        trackMatchPopUp.SetActive(true);
    }

    public void playSearchedTrack()
    {
        if (trackFoundByLocalSearch)
        {
            trackToPlay.downloaded();
            loadingPopUp.SetActive(true);
            StartCoroutine(playSearchedTrackCorountine());
        }
    }

    /// <summary>
    /// Same copy-and-finish sequence as iTunesLibraryCoroutine, but it loads the searched track and
    /// does not wait for the user to choose.
    /// </summary>
    IEnumerator playSearchedTrackCorountine()
    {
        musicManager.loadSearchedTrack();
        while (!musicManager.isLoadingDone())
        {
            yield return new WaitForEndOfFrame();
        }
        File.Copy(Application.persistentDataPath + "/song.m4a", Application.persistentDataPath + "/" + trackToPlay.getSEQFile().Substring(0, trackToPlay.getSEQFile().Length - 3) + "m4a", true);
        trackToPlay.downloaded();
        trackMatchPopUp.SetActive(false);
        loadingPopUp.SetActive(false);
        ui.showDifficultyChoise(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
        ui.currencyDisplay.RefreshValue();
    }

    /// <summary>
    /// Removes the .seq and its .seb, each only if it exists, so a declined match leaves no
    /// half-downloaded track behind.
    /// </summary>
    public void cancelMatchMyLibrary()
    {
        if (File.Exists(Application.persistentDataPath + "/" + trackToPlay.getSEQFile()))
        {
            File.Delete(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
        }
        if (File.Exists(Application.persistentDataPath + "/" + trackToPlay.getSEQFile().Substring(0, trackToPlay.getSEQFile().Length - 1) + "b"))
        {
            File.Delete(Application.persistentDataPath + "/" + trackToPlay.getSEQFile().Substring(0, trackToPlay.getSEQFile().Length - 1) + "b");
        }
        scpending = false;
    }

    public void matchMyLibrary()
    {
        // The "iTunes" entry is cleared from LoadSceneHelper's data before the file picker runs.
        LoadSceneHelper.Instance.Remove("iTunes");
        StartCoroutine(MyLibraryCoroutine());
    }

    public void matchiTunes()
    {
        // The flag is set before the coroutine starts, so OnApplicationFocus can reopen the match
        // popup once the store has sent the app to the background.
        iTunesLaunched = true;
        StartCoroutine(matchiTunesCorountine());
    }

    IEnumerator matchiTunesCorountine()
    {
        // Spaces in the title become '+' before escaping, and the query adds the stored country
        // code and music-only filters.
        string searchUrl = SoundCloudCommunication.At("https://itunes.apple.com/search?term=") + WWW.EscapeURL(iTunesTrackTitle.Replace(' ', '+'));
        WWW www = new WWW(searchUrl + "&explicit=Yes&country=" + LoadSceneHelper.Instance.GetData("CountryCode", null) + "&media=music");
        yield return www;
        JSONNode node = JSON.Parse(www.text);
        try
        {
            if (node["results"][0]["collectionViewUrl"].ToString() != string.Empty)
            {
                string url = node["results"][0]["collectionViewUrl"].ToString().Substring(1);
                Application.OpenURL(url.Substring(0, url.Length - 1) + "&at=AFFILIATE_TOKEN");
            }
            else
            {
                Application.OpenURL("https://itunes.apple.com/" + LoadSceneHelper.Instance.GetData("CountryCode", null).ToString().ToLower() + "/");
            }
        }
        catch
        {
            Application.OpenURL("https://itunes.apple.com/" + LoadSceneHelper.Instance.GetData("CountryCode", null).ToString().ToLower() + "/");
        }
    }

    /// <summary>
    /// Unity calls this whenever focus changes; only regaining focus after matchiTunes acts.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (focus && iTunesLaunched)
        {
            iTunesLaunched = false;
            showMatchMyLibrary();
        }
    }

    /// <summary>
    /// The chosen id comes back through scMatchDone.
    /// </summary>
    public void matchSoundCloud() {
        soundcloudSelectPopUp.SetActive(true);
        scpending = true;
    }

    /// <summary>
    /// Turns an iTunes track into a SoundCloud one. The iTunes header entries are removed, and the
    /// track is pointed at the shared cache.mp3 and the chosen id. The header is written before
    /// ui.play is called.
    /// </summary>
    public void scMatchDone(string scId) {
        soundcloudSelectPopUp.SetActive(false);
        scpending = false;
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
        if (sp.getHeaderData().ContainsKey("m4a"))
        {
            sp.getHeaderData().Remove("m4a");
        }
        if (sp.getHeaderData().ContainsKey("iTunesTrackID"))
        {
            sp.getHeaderData().Remove("iTunesTrackID");
        }
        if (sp.getHeaderData().ContainsKey("iTunesTitle"))
        {
            sp.getHeaderData().Remove("iTunesTitle");
        }
        sp.getHeaderData()["mp3Path"] = "file://@DATA@/cache.mp3";
        sp.getHeaderData()["SoundCloudID"] = scId;
        sp.writeToFile(Application.persistentDataPath + "/" + trackToPlay.getSEQFile());
        ui.play(trackToPlay);
    }
}
