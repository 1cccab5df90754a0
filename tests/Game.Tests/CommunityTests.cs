// Job 11: the community library (track lists, details, download and play, edit, delete, duplicate, share, follow) and
// job 12c: the notifications list, in the "CreatorMenus" scene against the stand-in server.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor's server, JSON files and scene
/// loader are set up fresh every time and torn down by Dispose.
/// </summary>
public class CommunityTests : GameTest, IDisposable
{
    /// <summary>
    /// These fields are filled only when the CreatorMenus loader builds the scene, so they stay
    /// null until OpenLibrary loads it. Each later load replaces them with the new scene's objects.
    /// </summary>
    CreatorLibrary library;
    TrackLists lists;
    TrackInfo info;
    TrackDownload download;
    NotificationList notifications;
    /// <summary>
    /// Its Folder holds the JSON files and the tracks folder that the server answers from, so tests
    /// change the server's state by writing files there.
    /// </summary>
    readonly StandInServer server;

    public CommunityTests()
    {
        // All three back ends point at this one server: the lih and belladex clients get their own
        // path prefix, and the catalogue override takes the bare URL.
        server = new StandInServer(Path.Combine(DataFolder, "server"));
        LihServerCommunication.lihServerMain = server.Url + "/lih";
        BelladexServerCommunication.belladexServerMain = server.Url + "/belladex";
        SoundCloudCommunication.serverOverride = server.Url;
        // Kaito is uid 7 under g1, the account OpenLibrary signs in with, and Aya is uid 8. The
        // later notification and follow checks read their entries under these uids.
        Write("players.json", "{'GooglePlay:g1': {'uid': '7', 'userName': 'kaito', 'nbFollowers': '0'}, 'GooglePlay:g2': {'uid': '8', 'userName': 'aya'}}");
        // Aya's track 1 (music from the catalogue) and Kaito's track 2 (music from the store).
        Write("tracks.json", "[{'id_musicTrack': 1, 'id_origine': 1, 'musicName': 'Night Run', 'artistName': 'Someone', 'creatorName': 'aya', 'link': '101', 'nbPlays': 40, 'bestScore': 900, " +
            "'bestName': 'kaito', 'progress': '-2', 'genre': '1', 'duration': '125', 'artwork': 'file://" + Path.Combine(CatalogueServer.Folder, "art.png") + "'}, " +
            "{'id_musicTrack': 2, 'id_origine': 2, 'musicName': 'Day Run', 'artistName': 'Someone', 'creatorName': 'kaito', 'link': '555', 'nbPlays': 3, 'bestScore': 0, 'bestName': '', 'progress': 'new'}]");
        // Track 1 links its music through the catalogue id 101 and plays it from cache.mp3 in the
        // data folder.
        Level(Path.Combine(server.Folder, "tracks"), "1", "SoundCloudID", "101", "Author", "aya", "mp3Path", "file://@DATA@/cache.mp3");
        // Track 2 carries store fields and an m4a path instead. The store-music test expects the
        // download to rewrite these fields.
        Level(Path.Combine(server.Folder, "tracks"), "2", "iTunesTrackID", "555", "iTunesTitle", "Night Runner", "m4a", "file://@DATA@/cache.m4a");

        // The loader builds the scene again on every load and wires the references the inspector
        // would set. The test fields therefore always point at the scene that is currently loaded.
        Headless.SceneLoaders["CreatorMenus"] = () => Headless.BuildScene(() =>
        {
            library = Fill(new GameObject("CreatorLibrary").AddComponent<CreatorLibrary>());
            // dataZone is the only GameObject field made active here, because the rows and
            // notifications are placed under it, and Rows reads them from there.
            lists = Fill(new GameObject("TrackLists").AddComponent<TrackLists>(), "dataZone");
            lists.ui = library;
            library.trackLists = lists;
            GameObject row = new GameObject("Row");
            // The row template is kept inactive, so only the rows that TrackLists adds show up
            // under dataZone.
            row.SetActive(false);
            row.AddComponent<Image>();
            Playtrack pt = Fill(row.AddComponent<Playtrack>());
            // Fill gives avatar an Image but no Button, so the Button is added here by hand.
            pt.avatar.gameObject.AddComponent<Button>();
            pt.socialPanel = library;
            lists.rowTemplate = row.AddComponent<TrackScrollElement>();
            // TrackScrollElement keeps list and pt as private serialized fields, so they can only
            // be set through reflection.
            Set(lists.rowTemplate, "list", lists);
            Set(lists.rowTemplate, "pt", pt);

            GameObject panel = new GameObject("TrackInfo");
            // The panel starts hidden. The details tests show it by clicking detailedInfo and
            // check activeSelf afterwards.
            panel.SetActive(false);
            library.trackInfo = info = Fill(panel.AddComponent<TrackInfo>());
            info.ui = library;
            GameObject downloader = new GameObject("TrackDownload");
            downloader.AddComponent<SoundCloudCommunication>();
            library.downloadScript = download = Fill(downloader.AddComponent<TrackDownload>());
            download.ui = library;
            library.uploadScript = new GameObject("TrackUpload").AddComponent<TrackUpload>();
            library.uploadScript.ui = library;
            notifications = new GameObject("Notifications").AddComponent<NotificationList>();
            notifications.tl = lists;
            GameObject prefab = Headless.CreatePrefab("Notification");
            prefab.AddComponent<Image>();
            // The prefab's fields are filled like the others, so each Notification copy already
            // has its text and buttons.
            notifications.prefabNotification = Fill(prefab.AddComponent<Notification>());
        });
    }

    /// <summary>
    /// The class names IDisposable again, so xUnit's interface call reaches this method and not
    /// GameTest's. That is why it must call base.Dispose itself, after the server is stopped.
    /// </summary>
    public new void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    // Gives every unset UI field an object of its own, as the scene holds them: popups hidden, the names given active.
    static T Fill<T>(T c, params string[] active) where T : Component
    {
        // Only public instance fields that are still null are filled, so fields already assigned
        // before the call keep their values. Fields of value types are never null and are skipped.
        // Fields of other reference types stay null.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(c) == null))
        {
            if (f.FieldType == typeof(GameObject))
                f.SetValue(c, Child(c.gameObject, f.Name, active.Contains(f.Name)));
            else if (f.FieldType == typeof(GameObject[]))
                f.SetValue(c, new[] { Child(c.gameObject, "0", true), Child(c.gameObject, "1", true), Child(c.gameObject, "2", true) });
            else if (f.FieldType.Namespace == "UnityEngine.UI")
            {
                GameObject go = Child(c.gameObject, f.Name, true);
                // Each Button gets a Label child holding a Text.
                if (f.FieldType == typeof(Button)) Child(go, "Label", true).AddComponent<Text>();
                f.SetValue(c, go.AddComponent(f.FieldType));
            }
        }
        return c;
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        // The RectTransform is given so that the UI components added later have the transform they
        // expect.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    // A serialized private field, set as the inspector would.
    static void Set(object o, string field, object value)
    {
        // If the name is misspelt, GetField returns null and the SetValue call throws
        // NullReferenceException.
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }

    void Write(string name, string json)
    {
        // Single quotes become double quotes, so the JSON can be written inline. An apostrophe
        // inside a value would be changed too.
        File.WriteAllText(Path.Combine(server.Folder, name), json.Replace('\'', '"'));
    }

    // <name>.seq and .seb in the folder, from the sample level with these header entries.
    static void Level(string folder, string name, params string[] header)
    {
        Directory.CreateDirectory(folder);
        SequenceParser sp = new SequenceParser();
        // Every level is built from the sample level.seq in the test output's Data folder.
        sp.readSEQ(Path.Combine(AppContext.BaseDirectory, "Data", "level.seq"));
        // The seb entry is written as the @DATA@ form, so the level points at its .seb wherever
        // the data folder lies.
        sp.addHeaderEntry("seb", "@DATA@/" + name + ".seb");
        // The header arguments are name/value pairs. For example, ("SoundCloudID", "101",
        // "Author", "aya") adds two entries. An odd count throws IndexOutOfRangeException at i +
        // 1.
        for (int i = 0; i < header.Length; i += 2) sp.addHeaderEntry(header[i], header[i + 1]);
        sp.writeToFile(Path.Combine(folder, name + ".seq"));
        // The copy overwrites any earlier file, so calling Level again for the same name replaces
        // both files.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "level.seb"), Path.Combine(folder, name + ".seb"), true);
    }

    static string Data(string file)
    {
        // The result is the full path on disk, unlike the @DATA@ paths that the headers hold.
        return Application.persistentDataPath + "/" + file;
    }

    // Signs in as Kaito, boots and opens the library, which lists the most played tracks.
    void OpenLibrary()
    {
        GooglePlayGames.PlayGamesPlatform.TestSignIn("g1", "Kaito");
        Boot();
        Headless.LoadScene("CreatorMenus");
        // 0.3 s of play gives the list request time to finish and its rows time to be built.
        Headless.Run(0.3f);
    }

    Playtrack[] Rows()
    {
        return lists.dataZone.GetComponentsInChildren<Playtrack>();
    }

    Playtrack Show(string list)
    {
        library.ShowList(list);
        Headless.Run(0.2f);
        // It returns null when the list comes back empty, which the following and no-internet
        // checks rely on.
        return Rows().FirstOrDefault();
    }

    static bool Shown(Component c)
    {
        // It uses activeSelf, so a button counts as shown even when its parent panel is hidden.
        return c.gameObject.activeSelf;
    }

    [Fact]
    public void ListsShowTheServersTracksAndUseTheCacheWithinTheHour()
    {
        OpenLibrary();
        Playtrack[] rows = Rows();
        // Night Run, with 40 plays, comes before Day Run, with 3.
        Assert.Equal(new[] { "Night Run", "Day Run" }, rows.Select(r => r.title.text));
        Assert.Equal("aya", rows[0].author.text);
        Assert.Equal("40", rows[0].numberOfDownloads.text);
        // The best score and best name are joined with a space: 900 and kaito give "900 kaito".
        Assert.Equal("900 kaito", rows[0].highScore.text);
        Assert.Equal("1", rows[0].number.text);
        // Fallen in the ranking: only the low indicator; a new track: the high one.
        Assert.Equal(new[] { true, false, false }, rows[0].progression.Select(p => p.activeSelf));
        Assert.Equal(new[] { false, false, true }, rows[1].progression.Select(p => p.activeSelf));
        Assert.True(Shown(rows[0].download) && !Shown(rows[0].play));
        Assert.False(rows[0].isMine);
        Assert.True(rows[1].isMine);
        // The genre value '1' is shown as "Pop".
        Assert.Equal("Pop", rows[0].getGenre());
        // The artwork came from its file URL and is kept in the cache for the next time.
        Assert.Equal(2, rows[0].avatar.sprite.texture.width);
        // The artwork cache file is named after the track's level, 1.seq, with ".jpg" added.
        Assert.True(File.Exists(Application.temporaryCachePath + "/1.seq.jpg"));
        Assert.False(library.noMatchingSongText.activeSelf || lists.noInternet.activeSelf);

        // The tracks.php count must not change when the list is shown again, which shows that the
        // rows came from the cache.
        int asked = server.Requests.Count(q => q.StartsWith("GET /belladex/tracks.php"));
        Show("top");
        Assert.Equal(2, Rows().Length);
        Assert.Equal(asked, server.Requests.Count(q => q.StartsWith("GET /belladex/tracks.php")));

        // Nobody followed yet: an empty list.
        Assert.Null(Show("following"));
        Assert.True(library.noMatchingSongText.activeSelf);

        // With the network unreachable, the list shows the no-internet notice and hides the
        // loading indicator.
        Headless.Reachability = NetworkReachability.NotReachable;
        Assert.Null(Show("new"));
        Assert.True(lists.noInternet.activeSelf);
        Assert.False(lists.loadingGO.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TrackDetailsShowTheTrackAndWireItsButtonsByOwnership()
    {
        // Day Run's music comes from a source the game does not know.
        string tracks = Path.Combine(server.Folder, "tracks.json");
        // The replace string matches the file as Write saved it, with double quotes and ": "
        // spacing. If the format differed, nothing would change.
        File.WriteAllText(tracks, File.ReadAllText(tracks).Replace("\"id_origine\": 2", "\"id_origine\": 3"));
        OpenLibrary();
        Playtrack[] rows = Rows();
        rows[0].detailedInfo.onClick.Invoke();
        Assert.True(info.gameObject.activeSelf);
        Assert.Equal("Night Run", info.title.text);
        Assert.Equal("SOCIAL_LEVEL_BY aya", info.author.text);
        Assert.Equal("SOCIAL_SCORE_BEAT 900 kaito", info.highScore.text);
        // A duration of 125 s is shown as 2 minutes and 5 seconds, "2:05".
        Assert.Equal("2:05", info.duration.text);
        Assert.Equal("Pop", info.genre.text);
        // The panel reuses the row's own sprite object; it does not load a second copy.
        Assert.Same(rows[0].avatar.sprite, info.thumbnail.sprite);
        // Another player's track, not downloaded: download and follow, nothing to play, edit, delete, share or duplicate.
        Assert.True(Shown(info.download) && Shown(info.subscribe));
        // Not owned and not downloaded: only download and subscribe may be shown.
        Assert.False(Shown(info.play) || Shown(info.edit) || Shown(info.delete) || Shown(info.share) || Shown(info.duplicate) || Shown(info.unsub));

        // The player's own track cannot be followed; the back key closes the panel.
        rows[1].detailedInfo.onClick.Invoke();
        Assert.Equal("Day Run", info.title.text);
        Assert.False(Shown(info.subscribe) || Shown(info.unsub));
        // Its show button no longer acts on the track shown before.
        info.show.onClick.Invoke();
        Headless.Run(0.2f);
        Assert.Empty(Headless.OpenedUrls);
        Headless.PressKey(KeyCode.Escape);
        // One frame is enough for the Escape key to close the panel.
        Headless.Frame();
        Assert.False(info.gameObject.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void DownloadRewritesTheHeaderThenPlaysTheTrackWithItsMusic()
    {
        OpenLibrary();
        Rows()[0].detailedInfo.onClick.Invoke();
        info.download.onClick.Invoke();
        // RunUntil's result is asserted, so a difficulty popup that never opens makes the test
        // fail.
        Assert.True(Headless.RunUntil(() => library.difficultyPopUp.activeSelf, 3));
        SequenceParser sp = new SequenceParser();
        Assert.True(sp.readSEQ(Data("1.seq")));
        // The downloaded header's seb entry is rewritten to the @DATA@ form of 1.seb in the data
        // folder.
        Assert.Equal("@DATA@/1.seb", sp.getHeaderData()["seb"]);
        Assert.True(File.Exists(Data("1.seb")));
        // The music came from the catalogue: it is streamed to the cache.mp3 the header plays.
        Assert.Equal("file://@DATA@/cache.mp3", sp.getHeaderData()["mp3Path"]);
        // The cached music must be byte for byte the catalogue's song.mp3.
        Assert.Equal(File.ReadAllBytes(Path.Combine(CatalogueServer.Folder, "song.mp3")), File.ReadAllBytes(Data("cache.mp3")));
        Assert.True(Shown(Rows()[0].play) && !Shown(Rows()[0].download));
        Assert.True(Shown(info.play) && Shown(info.delete) && !Shown(info.download));
        Assert.False(library.downloadingPopUp.activeSelf);
        // The download raises the server's play count for track 1 from 40 to 41.
        Assert.Contains("\"nbPlays\":41", File.ReadAllText(Path.Combine(server.Folder, "tracks.json")));

        library.playHard();
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 3));
        // Playing passes the full path of the level on disk, while editing passes the @DATA@ form.
        Assert.Equal(Data("1.seq"), LoadSceneHelper.Instance.GetData("sequence"));
        Assert.Equal(GameDifficulty.UserHard, LoadSceneHelper.Instance.GetData("difficulty"));
        Assert.Equal("aya", LoadSceneHelper.Instance.GetData("trackauthor"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void StoreMusicTrackAsksForAMatchAndRelinkingToTheCataloguePlaysIt()
    {
        OpenLibrary();
        // Row 1 is Day Run, whose music comes from the store.
        Rows()[1].download.onClick.Invoke();
        Assert.True(Headless.RunUntil(() => download.trackMatchPopUp.activeSelf, 3));
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(Data("2.seq"));
        // The server's cache.m4a path is rewritten to 2.m4a in the data folder.
        Assert.Equal("file://@DATA@/2.m4a", sp.getHeaderData()["m4a"]);
        Assert.False(library.difficultyPopUp.activeSelf || library.downloadingPopUp.activeSelf);

        download.matchSoundCloud();
        Assert.True(download.soundcloudSelectPopUp.activeSelf && download.scpending);
        // The player picks catalogue track 101; SoundCloudSelect.use hands it on.
        download.scMatchDone("101");
        Assert.True(Headless.RunUntil(() => library.difficultyPopUp.activeSelf, 3));
        sp = new SequenceParser();
        sp.readSEQ(Data("2.seq"));
        Assert.Equal("101", sp.getHeaderData()["SoundCloudID"]);
        Assert.Equal("file://@DATA@/cache.mp3", sp.getHeaderData()["mp3Path"]);
        // Relinking removes every store field from the header.
        Assert.False(sp.getHeaderData().ContainsKey("m4a") || sp.getHeaderData().ContainsKey("iTunesTrackID") || sp.getHeaderData().ContainsKey("iTunesTitle"));
        Assert.True(File.Exists(Data("cache.mp3")));
        Assert.False(download.scpending || download.soundcloudSelectPopUp.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void LocalTrackIsDuplicatedDeletedAndEdited()
    {
        // There are two local levels: "mine", authored by Kaito, and "5", marked Shared.
        Level(Application.persistentDataPath, "mine", "SoundCloudID", "101", "Author", "kaito");
        Level(Application.persistentDataPath, "5", "Shared", "1", "Author", "kaito");
        OpenLibrary();
        Show("mine");
        Playtrack own = Rows().Single(r => r.getSEQFile() == "mine.seq"), shared = Rows().Single(r => r.getSEQFile() == "5.seq");
        // The player's own unshared level can be edited and shared. The shared one can only be
        // duplicated and played.
        Assert.True(Shown(own.edit) && Shown(own.shareButton) && !Shown(own.duplicate));
        Assert.True(Shown(shared.duplicate) && Shown(shared.play) && !Shown(shared.edit) && !Shown(shared.shareButton));

        // The copy of a shared track is the player's to edit and share again.
        shared.duplicate.onClick.Invoke();
        Headless.Run(0.2f);
        // Single fails unless exactly one copy*.seq file was written.
        string copy = Path.GetFileName(Directory.GetFiles(Application.persistentDataPath, "copy*.seq").Single());
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(Data(copy));
        Assert.False(sp.getHeaderData().ContainsKey("Shared"));
        // The copy's seb entry must resolve to a file that exists once @DATA@ is replaced with the
        // data folder.
        Assert.True(File.Exists(sp.getHeaderData()["seb"].Replace("@DATA@", Application.persistentDataPath)));
        Assert.True(Shown(Rows().Single(r => r.getSEQFile() == copy).edit));

        Rows().Single(r => r.getSEQFile() == "5.seq").delete.onClick.Invoke();
        Assert.True(library.deletePopUp.activeSelf);
        library.deleteTrack();
        Headless.Run(0.2f);
        Assert.False(File.Exists(Data("5.seq")) || File.Exists(Data("5.seb")));
        // Two rows remain after the delete: "mine" and the copy.
        Assert.Equal(2, Rows().Length);

        // Editing streams the track's music first, then opens the editor on it.
        Rows().Single(r => r.getSEQFile() == "mine.seq").edit.onClick.Invoke();
        Assert.True(Headless.RunUntil(() => ActiveScene == "Creator", 3));
        // The editor receives both paths in their @DATA@ form.
        Assert.Equal("@DATA@/mine.seq", LoadSceneHelper.Instance.GetData("sequence"));
        Assert.Equal("@DATA@/mine.seb", LoadSceneHelper.Instance.GetData("seb"));
        Assert.Equal("Night Run", LoadSceneHelper.Instance.GetData("title"));
        Assert.True(File.Exists(Data("cache.mp3")));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void SharedTrackReachesTheServersListsAndTheAuthorsFollowers()
    {
        // The share notification is expected under key 8, the one listed here.
        Write("follows.json", "{'8': ['kaito']}");
        Level(Application.persistentDataPath, "mine", "SoundCloudID", "101", "Title", "My Run");
        OpenLibrary();
        Show("mine").shareButton.onClick.Invoke();
        Headless.Run(0.2f);
        // The server gave it id 3: the local copy now goes by it, marked shared.
        Assert.False(File.Exists(Data("mine.seq")) || File.Exists(Data("mine.seb")));
        SequenceParser sp = new SequenceParser();
        Assert.True(sp.readSEQ(Data("3.seq")));
        Assert.Equal("1", sp.getHeaderData()["Shared"]);
        Assert.Equal("@DATA@/3.seb", sp.getHeaderData()["seb"]);
        Assert.True(File.Exists(Data("3.seb")));
        // Once shared, the level can no longer be shared or edited.
        Assert.False(Shown(Rows()[0].shareButton) || Shown(Rows()[0].edit));

        Playtrack row = Show("new");
        Assert.Equal("My Run", row.title.text);
        Assert.Equal("kaito", row.author.text);
        // The new list shows it as playable, because its level is already on disk as 3.seq.
        Assert.True(Shown(row.play) && !Shown(row.download));
        // A type 7 notification carries the author, the title and the server id, here kaito, My
        // Run and 3.
        Assert.Contains("{\"8\":[{\"id_type\":7,\"values\":[\"kaito\",\"My Run\",\"3\"]", File.ReadAllText(Path.Combine(server.Folder, "notifications.json")));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void FollowingAnAuthorListsTheirTracksAndTellsThem()
    {
        OpenLibrary();
        Rows()[0].detailedInfo.onClick.Invoke();
        info.subscribe.onClick.Invoke();
        Headless.Run(0.2f);
        Assert.True(Shown(info.unsub) && !Shown(info.subscribe));
        // Following Aya sends uid 8 a type 1 notification that carries Kaito's name.
        Assert.Contains("{\"8\":[{\"id_type\":1,\"values\":[\"kaito\"]", File.ReadAllText(Path.Combine(server.Folder, "notifications.json")));
        Assert.Equal("Night Run", Show("following").title.text);

        // Shown again, the panel knows from following.cache that Aya is followed.
        Rows()[0].detailedInfo.onClick.Invoke();
        Assert.True(Shown(info.unsub));
        info.unsub.onClick.Invoke();
        Headless.Run(0.2f);
        // Unfollowing leaves following.cache holding an empty list.
        Assert.Equal("[]", File.ReadAllText(Application.temporaryCachePath + "/following.cache"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void NotificationsAreListedDeletedAndOpenTheirTrack()
    {
        // Kaito (uid 7) has three notifications: d1 of type 1, d2 of the unknown type 9, and d3 of
        // type 7, which names track 1.
        Write("notifications.json", "{'7': [{'id_type': 1, 'values': ['aya'], 'date': 'd1'}, {'id_type': 9, 'values': [], 'date': 'd2'}, {'id_type': 7, 'values': ['aya', 'Night Run', '1'], 'date': 'd3'}]}");
        OpenLibrary();
        // Asked again while the first load waits for the server: the rows come once.
        notifications.refreshNotifications(true);
        // The second refresh is sent while the first is still waiting for the server.
        notifications.refreshNotifications(true);
        Headless.Run(0.2f);
        // Newest first; the unknown type is dropped from the cache.
        Notification[] rows = lists.dataZone.GetComponentsInChildren<Notification>();
        // Two rows remain: d3 first, then d1.
        Assert.Equal(new[] { "SOCIAL_MESSAGES_ID_02", "SOCIAL_MESSAGES_ID_01" }, rows.Select(n => n.notificationText.text));
        Assert.True(rows[0].notifButton.enabled);
        // Only the track notification's button is enabled.
        Assert.False(rows[1].notifButton.enabled);
        Assert.False(library.noNotificationText.activeSelf);

        rows[1].deleteNotifButton.onClick.Invoke();
        Assert.Equal("1", library.notificationCountText.text);
        // Deleting the d1 row lowers the count to 1 and removes d1 from notifications.cache.
        Assert.DoesNotContain("d1", File.ReadAllText(Application.temporaryCachePath + "/notifications.cache"));

        rows[0].GotoTrack();
        Headless.Run(0.2f);
        Assert.Equal("Night Run", Rows().Single().title.text);
        // Opening the track replaces the notification rows with the list holding only Night Run.
        Assert.Empty(lists.dataZone.GetComponentsInChildren<Notification>());
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void FailedDownloadOrMusicShowsTheStepThatFailedAndStartsNoLevel()
    {
        OpenLibrary();
        // With the server's 1.seb gone, the download fails with code "10.1" and no 1.seq is kept.
        File.Delete(Path.Combine(server.Folder, "tracks", "1.seb"));
        Rows()[0].download.onClick.Invoke();
        Headless.Run(0.2f);
        Assert.Equal("10.1", library.errorCodeText.text);
        Assert.False(File.Exists(Data("1.seq")) || library.downloadingPopUp.activeSelf);

        // Downloaded, but the catalogue is out of reach: without its music the level does not start.
        Level(Path.Combine(server.Folder, "tracks"), "1", "SoundCloudID", "101");
        SoundCloudCommunication.serverOverride = NoServer;
        Rows()[0].download.onClick.Invoke();
        Headless.Run(0.2f);
        // Code "11.2" marks the music step. The level file stays on disk and playable, but no
        // difficulty popup opens.
        Assert.Equal("11.2", library.errorCodeText.text);
        Assert.True(File.Exists(Data("1.seq")) && Shown(Rows()[0].play));
        Assert.False(library.difficultyPopUp.activeSelf || library.downloadingPopUp.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }
}
