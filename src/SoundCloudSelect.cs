/*
 * Drives the SoundCloud import panel. The shared SoundCloudCommunication lives in the static scc,
 * which is set on enable and cleared on destroy. setButtonToFunctions wires each result row so
 * that use either hands the id to a pending TrackDownload match, or downloads the track to
 * cache.mp3, resets the scene data keys and opens the Creator scene. preview plays one row at a
 * time through musicPlayer, with currentSCPlaying tracking the playing row and previewLoading its
 * loading coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

class SoundCloudSelect : MonoBehaviour
{
    public static SoundCloudCommunication scc = null;

    public GameObject searchGO; // if the search panel is displayed or not
    public InputField soundtrackInput;
    public ImportFrom importFromObj;
    public GameObject loadingPopUP;
    public CreatorLibrary ui;
    public AudioSource musicPlayer;
    public Sprite previewPlay;
    public Sprite previewPause;
    private SoundCloudSearchResult currentSCPlaying;
    private Coroutine previewLoading;

    public void OnDestroy()
    {
        // Clearing the static lets the next instance pick up its own component in OnEnable.
        scc = null;
    }


    public void OnEnable()
    {
        if (scc == null)
            scc = GetComponent<SoundCloudCommunication>();
    }

    // when the panel change state we stop any sound
    public void OnDisable()
    {
        if (currentSCPlaying != null)
        {
            musicPlayer.Stop();
            currentSCPlaying.getPreviewImage().sprite = previewPlay;
        }
    }

    // search function
    public void soundCloudSearch()
    {
        // Turning the panel off and back on re-runs OnEnable on the components of searchGO, and
        // that is what starts a new search.
        searchGO.SetActive(false);
        searchGO.SetActive(true);
    }

    // fonction de bouton de SCResult. Porr get the track from soundcloud id
    IEnumerator import()
    {
        // The id is parsed from the input text, which use() fills before starting this coroutine.
        yield return StartCoroutine(scc.pushCommand("Track", int.Parse(soundtrackInput.text)));
        SimpleJSON.JSONNode trackInfo = scc.json;

        // whether it fails to retrieve the track or not
        if (trackInfo == null)
        {
            ui.showErrorPopUp("8.1");
        }
        else
        {
            // begin to stream the track
            yield return StartCoroutine(scc.streamTrack(trackInfo, Application.persistentDataPath + "/cache.mp3"));

            if (scc.streamedFailed)
            {
                ui.showErrorPopUp("8.2");
            }
            else // finally load the sequence building
            {
                // Old keys are removed first, so each Add below writes fresh values instead of
                // clashing with keys from a previous import.
                LoadSceneHelper.Instance.Remove("sequence");
                LoadSceneHelper.Instance.Remove("mp3");
                LoadSceneHelper.Instance.Remove("seb");
                LoadSceneHelper.Instance.Remove("SC_ID");
                LoadSceneHelper.Instance.Remove("title");
                LoadSceneHelper.Instance.Remove("musicoffset");
                LoadSceneHelper.Instance.Remove("difficulty");
                // removing those to allow clean overwritting
                LoadSceneHelper.Instance.Remove("artWorkURL");
                LoadSceneHelper.Instance.Remove("iTunes");

                // iTunesinfo
                LoadSceneHelper.Instance.Remove("title");
                LoadSceneHelper.Instance.Remove("Artist");
                LoadSceneHelper.Instance.Remove("Album");
                LoadSceneHelper.Instance.Remove("BPM");
                LoadSceneHelper.Instance.Remove("Genre");
                LoadSceneHelper.Instance.Remove("iTunesURL");
                LoadSceneHelper.Instance.Remove("iTunesTrackID");
                LoadSceneHelper.Instance.Remove("SCContributor");

                LoadSceneHelper.Instance.Add("SC_ID", soundtrackInput.text);
                // Every double quote becomes an apostrophe, including the surrounding pair that
                // ToString adds, and then the result is trimmed.
                LoadSceneHelper.Instance.Add("title", trackInfo["title"].ToString().Replace("\"", "'").Trim());
                // Substring drops the first and last character, which are the quotes around the
                // JSON string value.
                LoadSceneHelper.Instance.Add("SCContributor", trackInfo["user"]["username"].ToString().Substring(1, trackInfo["user"]["username"].ToString().Length - 2));

                // A missing artwork shows up as the text "null" once the quotes are stripped. In
                // that case the uploader's avatar is used instead.
                if (trackInfo["artwork_url"].ToString().Substring(1, trackInfo["artwork_url"].ToString().Length - 2) != "null")
                {
                    LoadSceneHelper.Instance.Add("artWorkURL", trackInfo["artwork_url"].ToString().Substring(1, trackInfo["artwork_url"].ToString().Length - 2));
                }
                else
                {
                    // If the avatar cannot be read, the failure is swallowed and no artWorkURL is
                    // stored.
                    try
                    {
                        if (trackInfo["user"]["avatar_url"].ToString().Substring(1, trackInfo["user"]["avatar_url"].ToString().Length - 2) != "null")
                            LoadSceneHelper.Instance.Add("artWorkURL", trackInfo["user"]["avatar_url"].ToString().Substring(1, trackInfo["user"]["avatar_url"].ToString().Length - 2));
                    }
                    catch
                    {
                    }
                }

                // Fades into the Creator scene when a ScreenFade exists, and otherwise loads the
                // scene straight away.
                if (ScreenFade.Instance != null)
                    ScreenFade.Instance.FadeIn(0.5f, "Creator");
                else
                    SceneManager.LoadScene("Creator");
            }
        }
    }

    // set the SCResult buttons action
    public void setButtonToFunctions(SoundCloudSearchResult scsr)
    {
        // Clearing the listeners first keeps a re-wired row to a single handler per button.
        scsr.getMyUseButton().onClick.RemoveAllListeners();
        scsr.getMyUseButton().onClick.AddListener(() => { use(scsr); });
        scsr.getMyPreviewButton().onClick.RemoveAllListeners();
        scsr.getMyPreviewButton().onClick.AddListener(() => { preview(scsr); });
    }


    public void use(SoundCloudSearchResult scsr)
    {
        // While TrackDownload waits for a SoundCloud match, choosing a row only reports its id,
        // with no import or scene change.
        if (FindObjectOfType<TrackDownload>().scpending)
        {
            FindObjectOfType<TrackDownload>().scMatchDone(scsr.getID());
        }
        else
        {
            if (currentSCPlaying != null)
            {
                musicPlayer.Stop();
                currentSCPlaying.getPreviewImage().sprite = previewPlay;
            }
            if (MenuSounds.Instance != null)
                MenuSounds.Instance.ValidSound();
            // import() reads the id from this field.
            soundtrackInput.text = scsr.getID();
            loadingPopUP.SetActive(true);
            StartCoroutine(import());
        }
    }



    /// <summary>
    /// Tapping the row already playing stops it; tapping another switches the icons and starts its
    /// stream. Either way a preview still loading is cancelled.
    /// </summary>
    public void preview(SoundCloudSearchResult scsr)
    {
        // Playback stops, and any preview still loading is cancelled, before deciding whether to
        // switch rows or simply stop.
        musicPlayer.Stop();
        if (previewLoading != null)
            StopCoroutine(previewLoading);

        if (currentSCPlaying != scsr)
        {
            if (currentSCPlaying != null)
                currentSCPlaying.getPreviewImage().sprite = previewPlay;
            scsr.getPreviewImage().sprite = previewPause;
            currentSCPlaying = scsr;
            // The handle is kept so the next tap can cancel this load.
            previewLoading = StartCoroutine(previewCoroutine(scsr));
        }
        else
        {
            currentSCPlaying.getPreviewImage().sprite = previewPlay;
            currentSCPlaying = null;
        }


    }

    IEnumerator previewCoroutine(SoundCloudSearchResult scsr)
    {
        yield return StartCoroutine(scc.pushCommand("Track", int.Parse(scsr.getID())));
        SimpleJSON.JSONNode trackInfo = scc.json;

        // When the track lookup fails, nothing plays, but the row keeps its pause icon and stays
        // current.
        if (trackInfo != null)
        { 
            SoundCloudCommunication.streamInAudioSource(trackInfo, musicPlayer);


            // Waits until the streamed clip starts loading (or fails) before Play; tapping again
            // meanwhile cancels this coroutine.
            while ((musicPlayer.clip.loadState != AudioDataLoadState.Loading) && (musicPlayer.clip.loadState != AudioDataLoadState.Loaded) && (musicPlayer.clip.loadState != AudioDataLoadState.Failed))
            {
                yield return new WaitForEndOfFrame();
            }

            musicPlayer.Play();
        }
    }
}
