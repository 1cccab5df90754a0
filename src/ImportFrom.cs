/*
 * Lets the player pick where a song to import comes from, toggling between two sources, then runs
 * that source's import and hands the result to the Creator scene. Each path first clears the
 * shared keys in LoadSceneHelper.Instance, then writes title, artist, album and related keys
 * before loading "Creator". The iOS path is driven from outside the class: extract* calls fill
 * private metadata fields, and UserDidCanceliTunesLIbrary raises a flag that
 * iTunesLibraryCoroutine polls once per frame. importMethod is static and is reset to SOUNDCLOUD
 * each time the component is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using IOSInAppPurchase;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.IO;
using System.Collections.Generic;
using System;
using I2.Loc;

class ImportFrom : MonoBehaviour
{

    /// <summary>
    /// Panel that import() activates for the SoundCloud source; it is shown only when
    /// SocialInitialization.isInternet() returns true.
    /// </summary>
    public GameObject soundCloudImport;
    public GameObject libraryImport;
    /// <summary>
    /// Drop-down list of sources; arrow() flips its active state.
    /// </summary>
    public GameObject unselectedItemList;
    /// <summary>
    /// Needs at least two entries: texts[0] shows the selected source's label and texts[1] the
    /// other one.
    /// </summary>
    public UnityEngine.UI.Text[] texts;

    public GameObject loadingPopUp;
    public GameObject errorPopUp;

    /// <summary>
    /// Raised by UserDidCanceliTunesLIbrary and read once per frame by iTunesLibraryCoroutine,
    /// which clears it again when it ends through a cancel.
    /// </summary>
    private bool cancelSelection = false;

    /// <summary>
    /// Filled by the extract* methods and copied into LoadSceneHelper only once cache.wav exists;
    /// nothing resets them, so a value not sent on a later import keeps the earlier one.
    /// </summary>
    private string itunesTitle = string.Empty;
    private string itunesArtist = string.Empty;
    private string itunesAlbum = string.Empty;
    private string itunesBPM = string.Empty;
    private string itunesGenre = string.Empty;

    /// <summary>
    /// Static, so every instance shares the choice; OnEnable puts it back to SOUNDCLOUD.
    /// </summary>
    public static ImportMusicMethod importMethod = ImportMusicMethod.SOUNDCLOUD;

    void OnEnable()
    {
        importMethod = ImportMusicMethod.SOUNDCLOUD;
        // With SOUNDCLOUD selected, texts[0] gets SOCIAL_MUSIC_SOURCE_01 and texts[1]
        // SOCIAL_MUSIC_SOURCE_02; ITUNES swaps them.
        texts[0].text = importMethod == ImportMusicMethod.ITUNES ? ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_02") : ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_01");
        texts[1].text = importMethod == ImportMusicMethod.ITUNES ? ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_01") : ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_02");
    }

    public void import()
    {
        // Clears every key an earlier import may have left, including "m4a", which only the iOS
        // path writes, so the Creator scene starts from an empty set.
        LoadSceneHelper.Instance.Remove("iTunes");

        LoadSceneHelper.Instance.Remove("title");
        LoadSceneHelper.Instance.Remove("Artist");
        LoadSceneHelper.Instance.Remove("Album");
        LoadSceneHelper.Instance.Remove("BPM");
        LoadSceneHelper.Instance.Remove("Genre");
        LoadSceneHelper.Instance.Remove("iTunesURL");
        LoadSceneHelper.Instance.Remove("iTunesTrackID");
        LoadSceneHelper.Instance.Remove("difficulty");
        LoadSceneHelper.Instance.Remove("artWorkURL");
        LoadSceneHelper.Instance.Remove("m4a");

        LoadSceneHelper.Instance.Remove("sequence");

        if (importMethod == ImportMusicMethod.SOUNDCLOUD)
        {
            // The SoundCloud route needs a connection; when offline it shows the popup of the
            // CreatorLibrary found by FindObjectOfType, so one has to be present in the scene.
            if (!SocialInitialization.isInternet())
                FindObjectOfType<CreatorLibrary>().noInternetPopUp.SetActive(true);
            else
                soundCloudImport.SetActive(true);
        }
        else if (importMethod == ImportMusicMethod.ITUNES)
        {
            // On iOS the native loading is prepared, the loading popup is shown and
            // iTunesLibraryCoroutine waits for the outcome; Android uses a file picker; any other
            // platform does nothing.
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                musicManager.prepareITunesLoading();
                loadingPopUp.SetActive(true);
                StartCoroutine(iTunesLibraryCoroutine());
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                StartCoroutine(PickMusic());
            }
            else
            {
            }
        }
        else displayErrorPopUp();

    }

    
    
    public IEnumerator PickMusic()
    {
        yield return GlobalScript.Instance.StartCoroutine(GlobalScript.Instance.PickFileCoroutine("audio/*", "/cache.mp3"));
        // When the picker reports no file, only the error popup is shown and no scene loads.
        if (GlobalScript.Instance.fileResult)
        {

            string album  = string.Empty;
            string artist = string.Empty;
            // The picked file name is the fallback title; a non-empty tag title replaces it, while
            // album and artist fall back to empty strings.
            string title  = GlobalScript.Instance.fileName;

            // Any exception while reading tags is swallowed, so the import carries on with
            // whatever values are set at that point.
            try{
                if (System.IO.File.Exists(Application.persistentDataPath + "/cache.mp3"))
                {
                    TagLib.File f = TagLib.File.Create(Application.persistentDataPath + "/cache.mp3");

                    album  = string.IsNullOrEmpty(f.Tag.Album)         ? string.Empty : f.Tag.Album;
                    artist = string.IsNullOrEmpty(f.Tag.FirstPerformer)? string.Empty : f.Tag.FirstPerformer;
                    title = string.IsNullOrEmpty(f.Tag.Title)          ? title        : f.Tag.Title;

                    f.Dispose();
                }
            }catch{}

            LoadSceneHelper.Instance.Add("iTunesTrackID", "null");
            LoadSceneHelper.Instance.Add("artWorkURL", "null");

            LoadSceneHelper.Instance.Remove("iTunes");

            LoadSceneHelper.Instance.Remove("title");
            LoadSceneHelper.Instance.Remove("Artist");
            LoadSceneHelper.Instance.Remove("Album");
            LoadSceneHelper.Instance.Remove("BPM");
            LoadSceneHelper.Instance.Remove("Genre");
            LoadSceneHelper.Instance.Remove("iTunesURL");
            LoadSceneHelper.Instance.Remove("iTunesTrackID");
            LoadSceneHelper.Instance.Remove("difficulty");
            LoadSceneHelper.Instance.Remove("artWorkURL");

            LoadSceneHelper.Instance.Remove("sequence");

            // Writes the same keys the iOS path uses, storing the title under both "title" and
            // "iTunesTitle"; BPM is always empty because no tempo is read here.
            LoadSceneHelper.Instance.Add("iTunes", "iTunes");
            LoadSceneHelper.Instance.Add("title", title);
            LoadSceneHelper.Instance.Add("iTunesTitle", title);

            LoadSceneHelper.Instance.Add("Artist", artist);
            LoadSceneHelper.Instance.Add("Album", album);
            LoadSceneHelper.Instance.Add("BPM", string.Empty);

            // Loads the Creator scene at once, without the ScreenFade transition the iOS path
            // uses.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Creator");

        }
        else displayErrorPopUp();
    }

    public void UserDidCanceliTunesLIbrary()
    {
        cancelSelection = true;
    }

    /// <summary>
    /// Two phases: first wait for a track choice or a cancel, then wait for the native loading to
    /// finish and check for cache.wav.
    /// </summary>
    private IEnumerator iTunesLibraryCoroutine()
    {
        // Clears a cancel left over from a previous run so it cannot end this one at once.
        cancelSelection = false;
        musicManager.loadAudioClip();
        // Polls once per frame; UserDidCanceliTunesLIbrary can set the flag between polls, and the
        // check inside the loop hides the popup in that same frame.
        while (!musicManager.isTrackChosen() && !cancelSelection)
        {
            yield return new WaitForEndOfFrame();
            if (cancelSelection)
            {
                loadingPopUp.SetActive(false);
                break;
            }
        }


        if (cancelSelection)
        {
            cancelSelection = false;
            loadingPopUp.SetActive(false);
        }
        else
        {
            // Keeps the loading popup shown while isLoadingDone() is polled once per frame.
            loadingPopUp.SetActive(true);
            while (!musicManager.isLoadingDone())
            {
                yield return new WaitForEndOfFrame();
            }
            // Success is judged only by cache.wav existing under persistentDataPath; without it
            // the error popup is shown instead.
            if (System.IO.File.Exists(UnityEngine.Application.persistentDataPath + "/cache.wav"))
            {
                LoadSceneHelper.Instance.Remove("iTunes");

                LoadSceneHelper.Instance.Remove("title");
                LoadSceneHelper.Instance.Remove("Artist");
                LoadSceneHelper.Instance.Remove("Album");
                LoadSceneHelper.Instance.Remove("BPM");
                LoadSceneHelper.Instance.Remove("Genre");
                LoadSceneHelper.Instance.Remove("iTunesURL");
                LoadSceneHelper.Instance.Remove("iTunesTrackID");
                LoadSceneHelper.Instance.Remove("difficulty");
                LoadSceneHelper.Instance.Remove("artWorkURL");

                LoadSceneHelper.Instance.Remove("sequence");

                LoadSceneHelper.Instance.Add("iTunes", "iTunes");
                // A fixed path string is stored under "m4a"; it is not built from the chosen
                // track.
                LoadSceneHelper.Instance.Add("m4a", "file://@DATA@/song.m4a");

                LoadSceneHelper.Instance.Add("title", itunesTitle);
                LoadSceneHelper.Instance.Add("iTunesTitle", itunesTitle);
                LoadSceneHelper.Instance.Add("Artist", itunesArtist);
                LoadSceneHelper.Instance.Add("Album", itunesAlbum);
                LoadSceneHelper.Instance.Add("BPM", itunesBPM);
                LoadSceneHelper.Instance.Add("Genre", itunesGenre);

                // When online, the iTunes Search API is queried with artist and title to find a
                // track id and a 100-pixel artwork URL.
                if (SocialInitialization.isInternet())
                {
                    Debug.Log("Internet : API Search");
                    // Artist and title are escaped, spaces become '+', and the two are joined by
                    // '+'; the country comes from the "CountryCode" entry in LoadSceneHelper.
                    var searchUrl     =    SoundCloudCommunication.At("https://itunes.apple.com/search?term=") + WWW.EscapeURL(itunesArtist).Replace(' ', '+') + "+" + WWW.EscapeURL(itunesTitle).Replace(' ', '+');
                    WWW www = new WWW(searchUrl + "&explicit=Yes&country=" + LoadSceneHelper.Instance.GetData("CountryCode") + "&media=music");
                    yield return www;

                    var node = SimpleJSON.JSON.Parse(www.text);
                    try
                    {
                        // JSON ToString wraps string values in quotes, and Substring(1, Length -
                        // 2) strips the first and last character: "\"abc\"" (5 chars) gives
                        // Substring(1, 3) = abc. Any failure, such as an empty result list, is
                        // caught and these two keys stay unset.
                        LoadSceneHelper.Instance.Add("iTunesTrackID", node["results"][0]["trackId"].ToString().Substring(1, node["results"][0]["trackId"].ToString().Length - 2));
                        LoadSceneHelper.Instance.Add("artWorkURL", node["results"][0]["artworkUrl100"].ToString().Substring(1, node["results"][0]["artworkUrl100"].ToString().Length - 2));

                    }
                    catch
                    {

                    }
                }
                else
                {
                    // When offline, both keys hold the literal text "null", the same values the
                    // Android path writes.
                    LoadSceneHelper.Instance.Add("iTunesTrackID", "null");
                    LoadSceneHelper.Instance.Add("artWorkURL", "null");
                }

                // Fades into the Creator scene when a ScreenFade instance exists, otherwise loads
                // it directly.
                if (ScreenFade.Instance != null) ScreenFade.Instance.FadeIn(0.5f, "Creator");
                else UnityEngine.SceneManagement.SceneManager.LoadScene("Creator");
            }
            else
            {
                displayErrorPopUp();
            }
        }
    }

    public void displayErrorPopUp()
    {
        errorPopUp.SetActive(true);
    }

    public void undisplayErrorLoadingPopups()
    {
        // Hides both popups together, whichever one is showing.
        loadingPopUp.SetActive(false);
        errorPopUp.SetActive(false);
    }

    public void arrow()
    {
        // Uses activeInHierarchy, so a list whose parent is inactive counts as hidden and is set
        // active.
        unselectedItemList.SetActive(!unselectedItemList.activeInHierarchy);
    }

    public void newOptionSelected(int n)
    {
        // The argument n is not read: there are two sources, so any selection flips to the other
        // one, e.g. SOUNDCLOUD becomes ITUNES and texts[0] then shows SOCIAL_MUSIC_SOURCE_02.
        if (importMethod == ImportMusicMethod.ITUNES)
            importMethod = ImportMusicMethod.SOUNDCLOUD;
        else
            importMethod = ImportMusicMethod.ITUNES;

        texts[0].text = importMethod == ImportMusicMethod.ITUNES ? ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_02") : ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_01");
        texts[1].text = importMethod == ImportMusicMethod.ITUNES ? ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_01") : ScriptLocalization.Get("SOCIAL_MUSIC_SOURCE_02");

        // Toggles the drop-down list after the labels are updated.
        arrow();
    }

    /// <summary>
    /// Each extract* setter stores one metadata string for iTunesLibraryCoroutine to copy into
    /// LoadSceneHelper under its key.
    /// </summary>
    public void extractTitle(string s)
    {
        itunesTitle = s;
    }

    public void extractArtist(string s)
    {
        itunesArtist = s;
    }

    public void extractAlbumTitle(string s)
    {
        itunesAlbum = s;
    }

    public void extractBPM(string s)
    {
        itunesBPM = s;
    }

    public void extractGenre(string s)
    {
        itunesGenre = s;
    }
}
