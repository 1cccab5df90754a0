// Job 10: music import — search the catalogue, preview and use a track for a new level; import from the device library.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the library scene's import flow in a headless scene, with catalogue requests
/// sent to a local server whose received requests are recorded as "GET /host/path?query" strings.
/// </summary>
public class MusicTests : GameTest
{
    /// <summary>
    /// Query suffix the tests expect on the track lookup and stream requests, though not on the
    /// search, which carries client_id after its other parameters.
    /// </summary>
    const string Auth = "?client_id=YOUR_SOUNDCLOUD_CLIENT_ID";
    CreatorLibrary library;
    ImportFrom import;
    SoundCloudSelect select;
    SoundCloudSearch search;

    /// <summary>
    /// The loader runs on every Headless.LoadScene("CreatorMenus"), so the fields below always
    /// point at the objects of the latest load.
    /// </summary>
    public MusicTests()
    {
        // The library scene's import objects, wired as the inspector does.
        Headless.SceneLoaders["CreatorMenus"] = () => Headless.BuildScene(() =>
        {
            library = new GameObject("CreatorLibrary").AddComponent<CreatorLibrary>();
            // Popups start inactive so that a test's activeSelf check proves the code under test
            // showed them.
            library.noInternetPopUp = Hidden("NoInternet");
            library.errorPopUp = Hidden("Error");
            library.errorCodeText = new GameObject("ErrorCode").AddComponent<Text>();
            library.trackLists = new GameObject("TrackLists").AddComponent<TrackLists>();
            // The track lists hold a reference back to the library.
            library.trackLists.ui = library;
            library.trackLists.noInternet = Hidden("NoInternet");
            library.trackLists.loadingGO = Hidden("ListLoading");
            library.trackLists.dataZone = new GameObject("Rows");
            // No field keeps this component; it only has to be present in the scene.
            new GameObject("TrackDownload").AddComponent<TrackDownload>();

            // The catalogue panel starts hidden; choosing the catalogue source is expected to
            // activate it.
            GameObject panel = Hidden("SoundCloud");
            panel.AddComponent<SoundCloudCommunication>();
            select = panel.AddComponent<SoundCloudSelect>();
            select.ui = library;
            select.loadingPopUP = Hidden("Loading");
            select.soundtrackInput = new GameObject("TrackId").AddComponent<InputField>();
            select.musicPlayer = new GameObject("Player").AddComponent<AudioSource>();
            // Play and pause get separate sprite instances so Assert.Same can tell which one the
            // preview button shows.
            select.previewPlay = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            select.previewPause = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);

            // The search object sits under the panel, so it is shown and hidden along with it.
            select.searchGO = new GameObject("Search", typeof(RectTransform));
            select.searchGO.transform.SetParent(panel.transform);
            search = select.searchGO.AddComponent<SoundCloudSearch>();
            GameObject bar = new GameObject("Scrollbar", typeof(RectTransform));
            // The scroll view's vertical scrollbar, whose RectTransform is also handed to the
            // search as dataScrollbar.
            select.searchGO.AddComponent<ScrollRect>().verticalScrollbar = bar.AddComponent<Scrollbar>();
            search.dataScrollbar = (RectTransform)bar.transform;
            // Container that receives the result rows.
            search.data = (RectTransform)new GameObject("Data", typeof(RectTransform)).transform;
            search.soundtrackSearchInput = new GameObject("Query").AddComponent<InputField>();
            // Each search result row is built from this template.
            search.prefabSCReasult = ResultPrefab();

            import = new GameObject("ImportFrom").AddComponent<ImportFrom>();
            import.soundCloudImport = panel;
            import.unselectedItemList = Hidden("Sources");
            import.texts = new[] { new GameObject("Source").AddComponent<Text>(), new GameObject("Other").AddComponent<Text>() };
            import.loadingPopUp = Hidden("ImportLoading");
            import.errorPopUp = Hidden("ImportError");
        });
    }

    /// <summary>
    /// Creates a named object that starts inactive.
    /// </summary>
    static GameObject Hidden(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Builds the result row template with one named child per field the row fills in, at a
    /// preferred height of 80.
    /// </summary>
    static SoundCloudSearchResult ResultPrefab()
    {
        GameObject row = Headless.CreatePrefab("Result");
        row.AddComponent<RectTransform>();
        row.AddComponent<LayoutElement>().preferredHeight = 80;
        SoundCloudSearchResult result = row.AddComponent<SoundCloudSearchResult>();
        result.title = Child<Text>(row, "Title");
        result.author = Child<Text>(row, "Author");
        result.duration = Child<Text>(row, "Duration");
        result.use = Child<Button>(row, "Use");
        result.preview = Child<Button>(row, "Preview");
        result.previewImage = Child<Image>(row, "PreviewImage");
        return result;
    }

    /// <summary>
    /// Creates a named child under the parent and returns the added component.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Requests go to the local server for as long as serverOverride holds its URL; callers dispose
    /// the server through using.
    /// </summary>
    StandInServer Catalogue()
    {
        StandInServer server = new StandInServer(Path.Combine(DataFolder, "server"));
        SoundCloudCommunication.serverOverride = server.Url;
        return server;
    }

    // Boots, opens the library and chooses the catalogue as the source of a new level's music.
    void OpenCatalogue()
    {
        // Boots the game, loads the library scene, chooses the catalogue source, then runs one
        // frame so the import can take effect.
        Boot();
        Headless.LoadScene("CreatorMenus");
        import.import();
        Headless.Frame();
    }

    /// <summary>
    /// The search runs inside this call, because the rows are counted right after it returns; when
    /// a new search returns no rows, the earlier rows are gone.
    /// </summary>
    SoundCloudSearchResult[] Search(string words)
    {
        search.soundtrackSearchInput.text = words;
        select.soundCloudSearch();
        // Rows are found in the scene, not under search.data, so rows from an earlier search would
        // be counted too.
        return Object.FindObjectsOfType<SoundCloudSearchResult>();
    }

    [Fact]
    public void SearchListsTheStreamableResultsWithTitleAndDuration()
    {
        using (StandInServer server = Catalogue())
        {
            OpenCatalogue();
            Assert.True(select.gameObject.activeSelf);

            // "night" finds two tracks; the one that cannot be streamed gets no row.
            SoundCloudSearchResult row = Assert.Single(Search("night"));
            Assert.Equal("Night Runner", row.title.text);
            // The duration is shown as minutes and seconds.
            Assert.Equal("2:05", row.duration.text);
            Assert.Equal("101", row.getID());
            // Results are limited to 25 per request.
            Assert.Contains("GET /api.soundcloud.com/tracks.json?q=night&limit=25&client_id=YOUR_SOUNDCLOUD_CLIENT_ID", server.Requests);

            Assert.Empty(Search("nothing like it"));
            // The words go escaped: an ampersand stays in the query.
            Assert.Empty(Search("night & day"));
            // Spaces become '+' and the ampersand becomes %26, so the ampersand stays part of q.
            Assert.Contains("GET /api.soundcloud.com/tracks.json?q=night+%26+day&limit=25&client_id=YOUR_SOUNDCLOUD_CLIENT_ID", server.Requests);

            // The catalogue answers an error (here a 404): the list is emptied.
            Assert.Single(Search("night"));
            // Requests under this path make the server answer with an error.
            SoundCloudCommunication.serverOverride = server.Url + "/down";
            Assert.Empty(Search("night"));
            // None of the failures raised an unhandled exception.
            Assert.Empty(Headless.Exceptions);
        }
    }

    [Fact]
    public void PreviewStreamsTheTrackIntoTheMusicPlayer()
    {
        using (StandInServer server = Catalogue())
        {
            OpenCatalogue();
            SoundCloudSearchResult row = Search("night runner")[0];
            row.preview.onClick.Invoke();
            // The button switches to the pause sprite as soon as it is tapped, before any audio
            // arrives.
            Assert.Same(select.previewPause, row.previewImage.sprite);

            AudioSource player = select.musicPlayer;
            // Waits for up to two seconds for a clip whose data has finished loading.
            Assert.True(Headless.RunUntil(() => player.clip != null && player.clip.loadState == AudioDataLoadState.Loaded, 2));
            Assert.True(player.isPlaying);
            // The clip keeps the stream's rate and its length of about two seconds.
            Assert.Equal(22050, player.clip.frequency);
            Assert.InRange(player.clip.length, 1.9f, 2.2f);
            // Previewing first fetches the track's JSON, then requests the stream from the
            // catalogue folder, both with the client id.
            Assert.Contains("GET /api.soundcloud.com/tracks/101.json" + Auth, server.Requests);
            Assert.Contains("GET /catalogue/song.mp3" + Auth, server.Requests);

            // A second tap stops playback and restores the play sprite.
            row.preview.onClick.Invoke();
            Assert.False(player.isPlaying);
            Assert.Same(select.previewPlay, row.previewImage.sprite);

            // Tapped again, the track's command is pending, not finished with the last one's reply;
            // stopped before its stream starts, nothing plays.
            row.preview.onClick.Invoke();
            // Tapped again right away, the static communication object's command has not finished
            // yet.
            Assert.False(SoundCloudSelect.scc.finishedCmd);
            row.preview.onClick.Invoke();
            // Runs for half a second, long enough for a stream that was not cancelled to start.
            Headless.Run(0.5f);
            Assert.False(player.isPlaying);
            Assert.Empty(Headless.Exceptions);
        }
    }

    [Fact]
    public void UseDownloadsTheTrackAndOpensTheEditorWithItsKeys()
    {
        using (StandInServer server = Catalogue())
        {
            OpenCatalogue();
            // Keys left over from an earlier level; using a catalogue track has to remove them.
            LoadSceneHelper.Instance.Add("sequence", "old.seq");
            LoadSceneHelper.Instance.Add("iTunes", "iTunes");
            Search("night runner")[0].use.onClick.Invoke();

            // Downloading and switching scenes may take up to five seconds.
            Assert.True(Headless.RunUntil(() => ActiveScene == "Creator", 5));
            // The downloaded track is byte-for-byte the file on the server, saved as cache.mp3 in
            // the data folder.
            Assert.Equal(File.ReadAllBytes(Path.Combine(CatalogueServer.Folder, "song.mp3")), File.ReadAllBytes(Application.persistentDataPath + "/cache.mp3"));
            Assert.Equal("101", LoadSceneHelper.Instance.GetData("SC_ID"));
            // The title keeps the JSON text's quotes, turned into apostrophes.
            Assert.Equal("'Night Runner'", LoadSceneHelper.Instance.GetData("title"));
            Assert.Equal("Kaito", LoadSceneHelper.Instance.GetData("SCContributor"));
            // The artwork URL resolves to the local server's path.
            Assert.Equal(server.Url + "/catalogue/art.png", LoadSceneHelper.Instance.GetData("artWorkURL"));
            Assert.False(LoadSceneHelper.Instance.KeyExists("sequence"));
            Assert.False(LoadSceneHelper.Instance.KeyExists("iTunes"));
            Assert.Empty(Headless.Exceptions);
        }
    }

    [Fact]
    public void UseShowsTheStepThatFailedAndStaysInTheLibrary()
    {
        using (StandInServer server = Catalogue())
        {
            OpenCatalogue();
            SoundCloudSearchResult row = Search("night runner")[0];

            // The catalogue no longer has the track: its error reply has no stream.
            row.initialize("999", "Gone", "Not yet", "1000");
            row.use.onClick.Invoke();
            Headless.Run(0.5f);
            // Error code 8.2 marks a reply that has no stream.
            Assert.Equal("8.2", library.errorCodeText.text);

            // No connection: no track at all.
            SoundCloudCommunication.serverOverride = NoServer;
            // Hiding the popup first shows that the second failure opens it again.
            library.errorPopUp.SetActive(false);
            row.use.onClick.Invoke();
            Headless.Run(0.5f);
            Assert.Equal("8.1", library.errorCodeText.text);
            Assert.True(library.errorPopUp.activeSelf);
            Assert.Equal("CreatorMenus", ActiveScene);
            // A failed use leaves no cache file behind.
            Assert.False(File.Exists(Application.persistentDataPath + "/cache.mp3"));
        }
    }

    [Fact]
    public void AndroidImportCopiesThePickedSongAndReadsItsTags()
    {
        Boot();
        Headless.LoadScene("CreatorMenus");
        import.newOptionSelected(0);
        Assert.Equal("SOCIAL_MUSIC_SOURCE_02", import.texts[0].text);

        // A cancelled pick leaves the library as it was; the native answer is the same as for a failed copy,
        // so the import error popup shows.
        import.import();
        Headless.Frame();
        // The file intent that the import sends to the native picker.
        AN_SocialSharingProxy.FileIntent intent = AN_SocialSharingProxy.FileIntents[0];
        Assert.Equal("audio/*", intent.mime);
        // The native callback answering a cancelled pick.
        GlobalScript.Instance.FileCopy("cancelled");
        Headless.Run(0.2f);
        Assert.Equal("CreatorMenus", ActiveScene);
        Assert.False(LoadSceneHelper.Instance.KeyExists("iTunes"));
        Assert.True(import.errorPopUp.activeSelf);

        // The native side copies the chosen song where it was asked to and answers with its name.
        import.import();
        Headless.Frame();
        // The file must be at the intent's path before the native side answers "ok".
        File.Copy(Path.Combine(CatalogueServer.Folder, "song.mp3"), intent.path);
        GlobalScript.Instance.FileCopy("ok|song.mp3");
        Assert.True(Headless.RunUntil(() => ActiveScene == "Creator", 1));
        // The intent asks for the copy to be written to cache.mp3 in the data folder.
        Assert.Equal(Application.persistentDataPath + "/cache.mp3", intent.path);
        Assert.Equal("Night Runner", LoadSceneHelper.Instance.GetData("title"));
        // The title, artist and album come from the copied file's tags; the "iTunes" key marks a
        // library song, and no store track id is set.
        Assert.Equal("Night Runner", LoadSceneHelper.Instance.GetData("iTunesTitle"));
        Assert.Equal("Kaito", LoadSceneHelper.Instance.GetData("Artist"));
        Assert.Equal("Skyline", LoadSceneHelper.Instance.GetData("Album"));
        Assert.Equal("iTunes", LoadSceneHelper.Instance.GetData("iTunes"));
        Assert.False(LoadSceneHelper.Instance.KeyExists("iTunesTrackID"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void IosImportFindsTheSongInTheStoreAndOpensTheEditor()
    {
        using (StandInServer server = Catalogue())
        {
            // Switches the platform so that the import goes through the native music library.
            Headless.Platform = RuntimePlatform.IPhonePlayer;
            CreatorTests.UseScene();
            Boot();
            Headless.LoadScene("CreatorMenus");
            import.newOptionSelected(0);
            import.import();
            Headless.Run(0.2f);
            // Importing first prepares the library and then asks it to load the clip, in that
            // order.
            Assert.Equal(new[] { "prepareITunesLoading", "loadAudioClip" }, MusicLibraryNative.Calls);
            Assert.True(import.loadingPopUp.activeSelf);

            // The native side: the player picks a song, its tags arrive, then its PCM copy is written.
            MusicLibraryNative.TrackChosen = true;
            import.gameObject.SendMessage("extractTitle", "Night Runner");
            import.gameObject.SendMessage("extractArtist", "Kaito");
            import.gameObject.SendMessage("extractAlbumTitle", "Skyline");
            import.gameObject.SendMessage("extractBPM", "128");
            import.gameObject.SendMessage("extractGenre", "Electronic");
            Headless.Run(0.2f);
            // A three-second WAV, the length the editor's clip is checked against further on.
            File.WriteAllBytes(Application.persistentDataPath + "/cache.wav", Wav(3));
            MusicLibraryNative.LoadingDone = true;

            Assert.True(Headless.RunUntil(() => ActiveScene == "Creator", 5));
            // The store search term joins the artist and the title with '+'.
            Assert.Contains(server.Requests, r => r.StartsWith("GET /itunes.apple.com/search?term=Kaito+Night+Runner&explicit=Yes&country="));
            Assert.Equal("101", LoadSceneHelper.Instance.GetData("iTunesTrackID"));
            Assert.Equal(server.Url + "/catalogue/art.png", LoadSceneHelper.Instance.GetData("artWorkURL"));
            Assert.Equal("Night Runner", LoadSceneHelper.Instance.GetData("iTunesTitle"));
            Assert.Equal("Electronic", LoadSceneHelper.Instance.GetData("Genre"));
            Assert.Equal("128", LoadSceneHelper.Instance.GetData("BPM"));

            // The editor opens the library song's PCM copy, and the level it saves points at it.
            CreatorUI ui = null;
            // Waits until the editor has finished loading the sequence.
            Assert.True(Headless.RunUntil(() => (ui = Object.FindObjectOfType<CreatorUI>()) != null && ui.finishedLoadingOfSEB, 5));
            Assert.Equal(3f, ui.musicPlayer.clip.length, 2);
            ui.save();
            Assert.True(Headless.RunUntil(() => ui.saveFinished, 2));
            var sp = new SequenceParser();
            // The stored sequence uses @DATA@ in place of the data folder, so it is expanded
            // before parsing.
            sp.readSEQ(((string)LoadSceneHelper.Instance.GetData("sequence")).Replace("@DATA@", Application.persistentDataPath));
            // The saved music path keeps the @DATA@ token rather than the device's folder.
            Assert.Equal("file://@DATA@/cache.wav", sp.getHeaderData()["mp3Path"]);

            // A catalogue import afterwards is not taken for a library song.
            Headless.LoadScene("CreatorMenus");
            import.import();
            // A library import leaves no "m4a" key that a later catalogue import could take for a
            // library song.
            Assert.False(LoadSceneHelper.Instance.KeyExists("m4a"));
            Assert.Empty(Headless.Exceptions);
        }
    }
}
