// Job 9: the level editor on a track the test makes (8 s of tone, its .seq and .seb), in the Creator scene as it
// holds the game's objects; the toolbar and the waveform's event triggers are called as their buttons would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test writes a track into the persistent data folder, loads the Creator scene through
/// Headless with Build as its loader, and then calls the editor's handlers directly instead of
/// sending real input. The fields below are filled only by Build, so they stay null until Open or
/// OpenEditor has run.
/// </summary>
public class CreatorTests : GameTest
{
    CreatorUI ui;
    SoundWaveform wave;
    WaveformGenerator gen;
    CreatorDust dust;
    CreatorTimer timer;
    CreatorPlayMenu playMenu;

    static string DataPath(string file) => Path.Combine(Application.persistentDataPath, file);
    /// <summary>
    /// Builds the header lines Shape0 to Shape10 with the values i/4, that is 0, 0.25 and so on up
    /// to 2.5. For example, Shape2 is "0.5", which is what the save test reads back from the
    /// header, and the opening test expects getRoadShape to give the same eleven values.
    /// </summary>
    static string Shapes => string.Concat(Enumerable.Range(0, 11).Select(i => "\"Shape" + i + "\":\"" + i / 4f + "\"\n"));
    /// <summary>
    /// Each entry is a run of key:value pairs separated by spaces. Seq puts each token on its own
    /// line, so "Obstacle:{ Type:Square ... }" becomes a nested block. The times are in
    /// milliseconds: the star at 1000 ends up at 1.0 s, and the dust at 4000 and 4500 ends up at 4
    /// and 4.5 s.
    /// </summary>
    static readonly string[] SeqEvents = { "Time:0 Speed:25", "Time:1000 Star:7 Scale:1 Id:0", "Time:2000 Obstacle:{ Type:Square Position:2 Size:2 Id:0 }",
        "Time:3000 Obstacle:{ Type:TriangleUp Position:1 Size:1 Id:0 }", "Time:3500 Border:BothSides", "Time:4000 Dust:2.5", "Time:4500 Dust:3", "Time:7000 End" };
    static readonly string[] SebEvents = { "Time:0 Kit:3", "Time:1500 Element:{ Type:Circle Position:2 Scale:1.5 Id:4 Offsetx:0.5 Offsety:0 }" };
    /// <summary>
    /// Both files share this header. The .seq adds the shape lines, while the .seb passes an empty
    /// string. Every event is wrapped in its own Event:{ } block, with each space turned into a
    /// newline.
    /// </summary>
    static string Seq(string header, params string[] events) => "Header:{\n\"Title\":\"Night Run\"\n\"Artist\":\"Kay\"\n\"Author\":\"Me\"\n\"seb\":\"@DATA@/run.seb\"\n" +
        "\"mp3Path\":\"file://@DATA@/cache.mp3\"\n" + header + "}\n" + string.Concat(events.Select(e => "Event:{\n" + e.Replace(" ", "\n") + "\n}\n"));

    // The library's edit hands on the track's keys; the music was streamed to the cache (a WAV is read by its header).
    void Open(string seq = null)
    {
        // Eight seconds of audio, which the waveform test relies on to expect four 2 s chunks and
        // a 9000-wide timeline.
        File.WriteAllBytes(DataPath("cache.mp3"), Wav(8, RisingTone));
        // A null argument writes the default track; the old-track and failing-save tests pass
        // their own text.
        File.WriteAllText(DataPath("run.seq"), seq ?? Seq(Shapes, SeqEvents));
        File.WriteAllText(DataPath("run.seb"), Seq("", SebEvents));
        // "sequence" points at the .seq through the @DATA@ token; without this key the editor
        // creates a new track, as the new-track test shows.
        LoadSceneHelper.Instance.Add("sequence", "@DATA@/run.seq");
        LoadSceneHelper.Instance.Add("title", "Night Run");
        OpenEditor();
    }

    void OpenEditor()
    {
        // Registering the loader first makes the next LoadScene("Creator") run Build, which
        // rewires this instance's fields to the new scene.
        Headless.SceneLoaders["Creator"] = () => Headless.BuildScene(Build);
        Headless.LoadScene("Creator");
        // The test waits until the beat file has been loaded, so it never starts on a half-built
        // timeline, and it fails if that takes longer than 5.
        Assert.True(Headless.RunUntil(() => ui.finishedLoadingOfSEB, 5));
    }


    // The Creator scene for tests of the ways into the editor, built into a holder made without this class's set-up.
    internal static void UseScene()
    {
        // GetUninitializedObject gives an instance without running any constructor or GameTest
        // set-up. Build only writes instance fields, so the holder just keeps references to the
        // scene it builds for the other test class.
        CreatorTests holder = (CreatorTests)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(CreatorTests));
        Headless.SceneLoaders["Creator"] = () => Headless.BuildScene(holder.Build);
    }

    /// <summary>
    /// A sine whose amplitude grows with the sample index, so samples at different points of the
    /// track have different heights for the mesh test to compare.
    /// </summary>
    static double RisingTone(int i) => Math.Sin(i * 0.05) * i;

    /// <summary>
    /// Reads the saved file with a fresh parser, fails the test if parsing fails, and turns each
    /// event into Describe text so whole files can be compared as lists of strings.
    /// </summary>
    static List<string> Read(string file, bool seb = false)
    {
        var sp = new SequenceParser();
        Assert.True(seb ? sp.readSEB(DataPath(file)) : sp.readSEQ(DataPath(file)));
        return sp.getListOfEvents().Select(Describe).ToList();
    }

    /// <summary>
    /// The getters are joined in a fixed order: time, type, zone, obstacle type, size, id, scale,
    /// speed, border, kit. A circle tapped at 5 s in zone 4 with size 2 therefore starts with "5000
    /// OBSTACLE 4 CIRCLE 2 ", which the tests match with StartsWith.
    /// </summary>
    static string Describe(Event e) => string.Join(" ", e.getTime(), e.getType(), e.getZone(), e.getObstacleType(), e.getSize(), e.getID(), e.getScale(), e.getSpeed(), e.getBorderType(), e.getKit());
    /// <summary>
    /// Negative times in the static record are left out, and the rest are rounded to three decimals
    /// so they compare exactly with whole seconds.
    /// </summary>
    static List<double> Stars => StarsCreator.timeOfStars.Where(t => t >= 0).Select(t => Math.Round(t, 3)).ToList();
    /// <summary>
    /// Maps a time and a zone to a world point inside the given layer. The y value is (zone - 3) *
    /// 20, so zone 3 sits on the centre line, zone 4 is at +20, and zone 7 is at +80, which the
    /// star test uses as a drop outside the waveform.
    /// </summary>
    Vector3 At(GameObject zone, float time, float zone1to5) => zone.transform.TransformPoint(new Vector3(wave.getXPositionByTime(time), (zone1to5 - 3) * 20));
    /// <summary>
    /// The scrollbar value is a fraction of the 8 s track, so Scrub(4) sets 0.5; the frame lets the
    /// editor react to the change.
    /// </summary>
    void Scrub(float time) { wave.GetComponent<Scrollbar>().value = time / 8; Headless.Frame(); }
    /// <summary>
    /// Saving finishes later, so the test waits for saveFinished for up to 2 before reading any
    /// file.
    /// </summary>
    void Save() { ui.save(); Assert.True(Headless.RunUntil(() => ui.saveFinished, 2)); }

    // ---- jobs ----

    [Fact]
    public void OpeningATrackRebuildsItsTimelineStarsDustAndSettings()
    {
        Open();
        var seq = ui.SEQZone.GetComponentsInChildren<DraggableObject>();
        // Only obstacles, the border and the end become timeline items. The speed, star and dust
        // events are rebuilt into their own views, and the border and end get zone 3 and size 1.
        Assert.Equal(new[] { "2000 OBSTACLE 2 SQUARE 2", "3000 OBSTACLE 1 TRIANGLE_UP 1", "3500 BORDER 3 NO_OBSTACLE 1", "7000 END 3 NO_OBSTACLE 1" },
            seq.Select(d => string.Join(" ", d.eventObj.getTime(), d.eventType, d.eventObj.getZone(), d.obstacleType, d.eventObj.getSize())));
        // Each sits at its time and zone on the waveform.
        Assert.Equal(wave.getXPositionByTime(2), seq[0].transform.localPosition.x, 2);
        // nbZone maps the item's height back to its zone: the square loaded with Position:2 reads
        // 2.
        Assert.Equal(2, wave.nbZone(seq[0].transform.localPosition.y));
        Assert.Equal("END", seq[3].customText.text);
        DraggableObject element = Assert.Single(ui.SEBZone.GetComponentsInChildren<DraggableObject>());
        Assert.Equal("1500 ELEMENT 2 CIRCLE 1 4 1.5", string.Join(" ", element.eventObj.getTime(), element.eventType, element.eventObj.getZone(), element.obstacleType, element.eventObj.getSize(), element.eventObj.getID(), element.eventObj.getScale()));
        Assert.True(element.isFromSEB && !element.isInMenu());

        // The Star:7 event at 1000 ms becomes a star at 1 s in grid cell 7.
        Assert.Equal(new[] { 1.0 }, Stars);
        Assert.Equal(new[] { 7 }, StarsCreator.posOfStars);
        Assert.Single(ui.starsGrid.starsParent.GetComponentsInChildren<StarDrag>());
        // The dust map is keyed by seconds, converted from the 4000 and 4500 ms events.
        Assert.Equal(new Dictionary<float, float> { { 4f, 2.5f }, { 4.5f, 3f } }, dust.getDust());
        Assert.Equal(Enumerable.Range(0, 11).Select(i => i / 4f), ui.getRoadShape());
        Assert.Equal(25, ui.getInitialSpeed());
        Assert.Equal(2, ui.indiceVisual);
        Assert.Equal("Night Run", ui.songTitle.text);
        // Header fields the editor doesn't show are kept as LoadSceneHelper data.
        Assert.Equal("Kay", LoadSceneHelper.Instance.GetData("Artist"));
        Assert.Equal("@DATA@/run.seb", LoadSceneHelper.Instance.GetData("seb"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TheWaveformIsDrawnFromTheMusicSamplesAndMapsTimeAndPositionBothWays()
    {
        Open();
        // 8 s in chunks of 2 s, side by side; worldSize was widened by the screen's aspect.
        WaveformChunk[] chunks = gen.GetComponentsInChildren<WaveformChunk>();
        // 8 s of music split into 2 s chunks gives four chunks.
        Assert.Equal(4, chunks.Length);
        float world = 20f * Screen.width / Screen.height;
        Assert.Equal(world, chunks[1].transform.position.x, 3);
        // 16000 samples a chunk, drawn one in two, each vertex at its sample's height.
        Vector3[] v = chunks[1].GetComponent<MeshFilter>().mesh.vertices;
        // A chunk spans 16000 samples and keeps one in two, which gives 8000 vertices.
        Assert.Equal(8000, v.Length);
        float[] sample = new float[1];
        // Vertex 100 of chunk 1 comes from sample 200 of that chunk, which is sample 16000 + 200
        // of the clip. Its x is the sample offset times the chunk width over the samples per
        // chunk, that is 200 * world / 16000.
        ui.musicPlayer.clip.GetData(sample, 16000 + 200);
        Assert.Equal(sample[0], v[100].y, 4);
        Assert.Equal(200 * world / 16000, v[100].x, 4);

        // One second is 1000 units of the timeline, which starts 2.5 s before the music.
        Assert.Equal(9000, wave.data.sizeDelta.x);
        // The x position is (time + 2.5) * 1000, so 1.5 s maps to 4000 and -2.5 s maps to 0.
        Assert.Equal(4000, wave.getXPositionByTime(1.5f), 2);
        Assert.Equal(1.5f, wave.getTimeByPosition(4000), 3);
        Assert.Equal(0, wave.getXPositionByTime(-2.5f), 3);
        // Scrolling moves the music time and the waveform camera.
        Scrub(4);
        Assert.Equal(4f, ui.musicPlayer.time, 3);
        Assert.Equal(0.5f, wave.progressionBar.value, 3);
        // 4 s is the start of chunk 2, and a chunk is one world width wide, so the camera moves to
        // 2 * world.
        Assert.Equal(2 * world, gen.cam.transform.localPosition.x, 2);
        // Without a scrollbar the camera follows the time.
        gen.scroll = null;
        // With overrideTime the generator follows gen.time instead of the music: 6 s is the start
        // of chunk 3, so the camera moves to 3 * world.
        gen.overrideTime = true;
        gen.time = 6;
        Headless.Frame();
        Assert.Equal(3 * world, gen.cam.transform.localPosition.x, 2);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void StarsArePlacedMovedAndDeletedAndUndoneThroughTheirRecords()
    {
        Open();
        Scrub(2);
        // Places a star at the scrubbed time, 2 s, in grid cell 9.
        ui.starsGrid.starClick(9);
        Assert.Equal(new[] { 1.0, 2.0 }, Stars);

        ui.starMode = true;
        // Finds the star whose record time rounds to t; Single fails if no star or more than one
        // star has that time.
        StarDrag Star(double t) => ui.starsGrid.starsParent.GetComponentsInChildren<StarDrag>().Single(s => Math.Round(StarsCreator.timeOfStars[s.getIndex()], 3) == t);
        void Drag(StarDrag s, float time, float zone)
        {
            // The mouse is on the star when the drag begins, then moves to the drop point before
            // drag and endDrag, in the order a real drag would follow.
            Headless.MousePosition = s.transform.position;
            s.beginDrag();
            Headless.MousePosition = At(ui.starsGrid.starsParent, time, zone);
            s.drag();
            s.endDrag();
        }
        // Dropped on the waveform it moves to the drop's time with its grid cell; dropped off it, it goes.
        Drag(Star(2), 5, 4);
        Assert.Equal(new[] { 1.0, 5.0 }, Stars);
        // The star keeps its grid cell 9 when it is moved along the timeline.
        Assert.Equal(9, StarsCreator.posOfStars[Star(5).getIndex()]);
        ui.undo();
        Assert.Equal(new[] { 1.0, 2.0 }, Stars);
        // Zone 7 lies outside the waveform, so this drop deletes the star instead of moving it.
        Drag(Star(2), 5, 7);
        Assert.Equal(new[] { 1.0 }, Stars);
        ui.undo();
        Assert.Equal(new[] { 1.0, 2.0 }, Stars);
        // Undoing the deletion brings back both the star's time and its grid cell.
        Assert.Equal(9, StarsCreator.posOfStars[Star(2).getIndex()]);

        // In delete mode a tap removes it.
        ui.deleteMode = true;
        Star(1).OnMouseDown();
        Assert.Equal(new[] { 2.0 }, Stars);
        Assert.Single(ui.starsGrid.starsParent.GetComponentsInChildren<StarDrag>());
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void DustIsPaintedAlongThePreviewAtThePaintersHeightAndErased()
    {
        Open();
        Scrub(1);
        // Starting the preview before switching to painting mode lets the painter record as the
        // music plays; both are switched off again in the reverse order.
        wave.switchToPlayMode();
        dust.switchAddingDustMode();
        Headless.Run(0.5f);
        // The painter is dragged up by one dust band (a fifth of the waveform and painter heights) and follows.
        Headless.MousePosition = dust.transform.position + new Vector3(0, 40);
        dust.beginDrag();
        dust.drag();
        Headless.Run(1);
        dust.switchAddingDustMode();
        wave.switchToPlayMode();
        // Only entries before 3 s are taken, which leaves out the dust at 4 and 4.5 s loaded from
        // the file.
        var painted = dust.getDust().Where(p => p.Key < 3).OrderBy(p => p.Key).ToList();
        Assert.InRange(painted.Count, 16, 24);
        // Painting starts at the scrubbed 1 s with the starting height of 2.5.
        Assert.Equal(1f, painted[0].Key, 2);
        Assert.Equal(2.5f, painted[0].Value, 2);
        Assert.Equal(3.5f, painted.Last().Value, 2);
        Assert.True(ui.DustZone.transform.childCount > 8);

        // Erasing while the preview plays clears what it passes over.
        Scrub(1.2f);
        wave.switchToPlayMode();
        dust.switchDeletingDustMode();
        Headless.Run(0.3f);
        dust.switchDeletingDustMode();
        wave.switchToPlayMode();
        // Erased entries stay in the map with the value -1; those between 1.2 and 1.4 s are
        // covered by 0.3 s of preview starting at 1.2.
        Assert.All(dust.getDust().Where(p => p.Key > 1.2f && p.Key <= 1.4f), p => Assert.Equal(-1, p.Value));
        Assert.Contains(dust.getDust(), p => p.Key > 1.6f && p.Key < 3 && p.Value > 0);
        Save();
        // Any event saved between 1300 and 1399 ms would start with "13". None of them is dust, so
        // erased entries are not written to the file.
        Assert.DoesNotContain(Read("run.seq"), e => e.StartsWith("13") && e.Contains("DUST"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ObstaclesAndSceneryTappedOnTheTimelineAreSavedAsTheirEvents()
    {
        Open();
        ui.gdMode = true;
        // Each tap sets the type, places the mouse, presses and releases. The hold time decides
        // whether the tap places an obstacle or, as a long press, takes it back.
        void Tap(GameObject zone, ObstacleType type, float time, float zone1to5, float hold = 0)
        {
            ui.gdObstacleType = type;
            Headless.MousePosition = At(zone, time, zone1to5);
            wave.OnClick();
            Headless.Run(hold);
            wave.pointerUp();
        }
        // The circle size chosen here is the size saved with the circle, shown as the 2 after
        // CIRCLE.
        ui.circleSize = 2;
        Tap(ui.SEQZone, ObstacleType.CIRCLE, 5, 4);
        // A long press takes the obstacle back.
        Tap(ui.SEQZone, ObstacleType.SQUARE, 6.5f, 2, 0.5f);
        // Scenery goes to the beat file; a triangle placed high points down, one placed low up.
        ui.sebMode = true;
        Tap(ui.SEBZone, ObstacleType.TRIANGLE_UP, 6, 5);
        Tap(ui.SEBZone, ObstacleType.TRIANGLE_UP, 6.5f, 2);
        Save();
        List<string> seq = Read("run.seq"), seb = Read("run.seb", true);
        Assert.Contains(seq, e => e.StartsWith("5000 OBSTACLE 4 CIRCLE 2 "));
        Assert.DoesNotContain(seq, e => e.StartsWith("6500"));
        // An upward triangle tapped in zone 5 is saved as TRIANGLE_DOWN, while the one in zone 2
        // keeps TRIANGLE_UP.
        Assert.Contains(seb, e => e.StartsWith("6000 ELEMENT 5 TRIANGLE_DOWN"));
        Assert.Contains(seb, e => e.StartsWith("6500 ELEMENT 2 TRIANGLE_UP"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void SaveWritesTheFilesTheParserReadsBackAndTheTimerShowsTheScrubTime()
    {
        Open();
        Save();
        var original = new SequenceParser();
        original.ReadSeqFromMemory(Seq(Shapes, SeqEvents));
        // Saving without any edits must give back the same events the source text parses to, in
        // the same order, for both files.
        Assert.Equal(original.getListOfEvents().Select(Describe), Read("run.seq"));
        var sebOriginal = new SequenceParser();
        sebOriginal.ReadSebFromMemory(Seq("", SebEvents));
        Assert.Equal(sebOriginal.getListOfEvents().Select(Describe), Read("run.seb", true));
        var sp = new SequenceParser();
        sp.readSEQ(DataPath("run.seq"));
        Dictionary<string, string> h = sp.getHeaderData();
        // Besides the header that was loaded, the save writes Duration 8, the music length in
        // seconds, and keeps the shape values, such as Shape2 = 0.5.
        Assert.Equal(new[] { "Night Run", "Kay", "Unregistred", "@DATA@/run.seb", "file://@DATA@/cache.mp3", "8", "0.5" },
            new[] { h["Title"], h["Artist"], h["Author"], h["seb"], h["mp3Path"], h["Duration"], h["Shape2"] });
        // No temporary file is left in the data folder once saving is done.
        Assert.False(File.Exists(DataPath("tmp")));

        Scrub(4.5f);
        timer.onDown();
        Assert.True(timer.panel.activeSelf);
        // The timer shows minutes:seconds with the seconds cut down, not rounded: 4.5 s shows
        // "0:04" and 7.9 s shows "0:07".
        Assert.Equal("0:04", timer.GetComponent<Text>().text);
        Scrub(7.9f);
        timer.onValueChanged();
        Assert.Equal("0:07", timer.GetComponent<Text>().text);
        timer.onUp();
        Assert.False(timer.panel.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TestPlaySavesHandsOnTheKeysAndGameplayPlaysTheSavedLevel()
    {
        // The Gameplay scene as GameplayTests builds it, and the kit its levels use.
        GameplayTests.UseScene();
        // Boot runs after the Gameplay loader is registered and before the editor opens, so that
        // starting a test play can load Gameplay.
        Boot();
        Open();
        Scrub(3);
        // A second star is added at 3 s, in cell 4, just before playing; it has to be in the save
        // that the play makes.
        ui.starsGrid.starClick(4);
        playMenu.whenToggles[0].isOn = true;
        playMenu.modeToggles[1].isOn = true;
        playMenu.play();
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 5));
        // The chosen toggles give a music offset of 0 and the UserHard difficulty, and the title
        // gets a bold line followed by a second line.
        Assert.Equal(new object[] { 0f, true, GameDifficulty.UserHard, "<b>Night Run</b>\nBuilding Level" },
            new[] { "musicoffset", "CanShare", "difficulty", "title" }.Select(k => LoadSceneHelper.Instance.GetData(k)));
        Assert.True(Headless.RunUntil(() => GameUtilities.audioObject != null && GameUtilities.audioObject.isPlaying, 10), "the level did not start");
        Assert.Equal(GameDifficulty.UserHard, GameUtilities.engine.Difficulty);
        Assert.True(GameUtilities.engine.editButton.activeSelf);
        // The loaded star at 1 s plus the new one at 3 s gives two stars.
        Assert.Equal(2, GameUtilities.engine.progressScript.seqTotalStar);
        // The star placed just before pressing play comes up.
        Assert.True(Headless.RunUntil(() => UnityEngine.Object.FindObjectsOfType<StarScript>().Any(s => s.starTime == 3000), 5));
        Assert.Empty(Headless.Exceptions);
    }

    // ---- rules ----

    [Fact]
    public void ANewTrackGetsItsFilesNamedAndAnEndOneSecondBeforeTheMusicEnds()
    {
        // No "sequence" key is added, so the editor treats this as a new track.
        File.WriteAllBytes(DataPath("cache.mp3"), Wav(8, RisingTone));
        LoadSceneHelper.Instance.Add("title", "Fresh");
        OpenEditor();
        string seq = (string)LoadSceneHelper.Instance.GetData("sequence");
        // The new .seq is named with digits only, under the @DATA@ token.
        Assert.Matches(@"^@DATA@/\d+\.seq$", seq);
        Save();
        var sp = new SequenceParser();
        Assert.True(sp.readSEQ(seq.Replace("@DATA@", Application.persistentDataPath)));
        // A new track starts with a speed event at 0 and an end at 7000 ms, one second before the
        // 8 s music ends.
        Assert.Equal(new[] { "0 SPEED", "7000 END" }, sp.getListOfEvents().Select(e => e.getTime() + " " + e.getType()));
        // The beat file's path is the .seq path with its extension changed to .seb, and that file
        // is created too.
        Assert.Equal(new[] { "Fresh", Path.ChangeExtension(seq, ".seb") }, new[] { sp.getHeaderData()["Title"], sp.getHeaderData()["seb"] });
        Assert.True(File.Exists(Path.ChangeExtension(seq, ".seb").Replace("@DATA@", Application.persistentDataPath)));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AnOldTrackKeepsItsRoadShapeAndItsEndPastTheMusicComesBackInside()
    {
        // The old single "Shape" header and an end at 9000 ms, past the 8 s music, make up this
        // track.
        Open(Seq("\"Shape\":\"5\"\n", "Time:1000 Star:7", "Time:9000 End"));
        Save();
        var sp = new SequenceParser();
        sp.readSEQ(DataPath("run.seq"));
        Assert.False(sp.getHeaderData().ContainsKey("Shape"));
        // Gameplay scales Shape0..Shape10 by 2.5 back to the old shape's heights.
        Assert.Equal(new[] { -1, -0.8, 0, 1 }, new[] { 0, 1, 5, 10 }.Select(i => Math.Round(float.Parse(sp.getHeaderData()["Shape" + i]) * 2.5, 3)));
        // The end at 9000 ms comes back to 7000 ms, the same one-second margin a new track gets.
        Assert.Equal(new[] { "0 SPEED", "1000 STAR", "7000 END" }, sp.getListOfEvents().Select(e => e.getTime() + " " + e.getType()));
    }

    [Fact]
    public void ASaveThatCannotWriteTheBeatFileShowsTheError()
    {
        // Points the beat file at a folder that doesn't exist, so writing the .seb fails.
        Open(Seq(Shapes, SeqEvents).Replace("@DATA@/run.seb", "@DATA@/gone/run.seb"));
        Save();
        Assert.True(ui.errorPopUp.activeSelf);
        Assert.Equal("Failed to save track ! (Error 2)", ui.errorText.text);
        // The .seq is still written in full, with all eight events, even though the beat file
        // fails.
        Assert.Equal(Read("run.seq").Count, SeqEvents.Length);
        Assert.False(File.Exists(DataPath("tmp")));
    }

    // ---- the scene ----

    static GameObject Go(string name, Component parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // The RectTransform is added before parenting, so that SetParent with false keeps the UI's
        // local layout values.
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Image is added ahead of T, so Prefab&lt;Image&gt; returns that same Image through
    /// GetComponent instead of adding a second one.
    /// </summary>
    static T Prefab<T>(string name) where T : Component
    {
        GameObject go = Headless.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    void Build()
    {
        // An overlay canvas: world units are screen pixels.
        RectTransform canvas = Go("Canvas", null, typeof(Canvas)).GetComponent<RectTransform>();
        // On an overlay canvas the world units are pixels, so the canvas is centred on the middle
        // of the screen.
        canvas.position = new Vector3(Screen.width / 2, Screen.height / 2);
        GameObject creator = Go("Creator", canvas, typeof(AudioSource));
        ui = creator.AddComponent<CreatorUI>();
        ui.musicPlayer = creator.GetComponent<AudioSource>();
        ui.loadSave = creator.AddComponent<TrackSave>();
        // TrackSave gets a reference back to the UI it saves for.
        ui.loadSave.ui = ui;

        wave = Go("Waveform", canvas, typeof(Scrollbar), typeof(ScrollRect)).AddComponent<SoundWaveform>();
        ui.soundwaveScript = wave;
        wave.ui = ui;
        wave.rectCanvas = canvas;
        wave.musicPlayer = ui.musicPlayer;
        wave.progressionBar = Go("ProgressionBar", canvas, typeof(Scrollbar)).GetComponent<Scrollbar>();
        wave.data = Go("Data", wave).GetComponent<RectTransform>();
        // The data rect is 100 high. Zones 1 to 5 sit at -40 to +40 around its centre line, and
        // zone 7 lies outside it.
        wave.data.sizeDelta = new Vector2(0, 100);
        // The waveform runs along the upper part of the screen, the painter on it; the stars grid is below.
        ((RectTransform)wave.transform).anchoredPosition = new Vector2(0, 200);
        // The mesh generator sits outside the canvas and is viewed by its own camera, whose x
        // position the waveform test checks.
        gen = new GameObject("WaveformMesh").AddComponent<WaveformGenerator>();
        wave.waveformGenerator = gen;
        gen.source = ui.musicPlayer;
        gen.scroll = wave.GetComponent<Scrollbar>();
        gen.cam = new GameObject("WaveformCamera").AddComponent<Camera>();
        gen.worldSize = 20;
        // A world size of 20 and 2 s chunks give four chunks for the 8 s track, each one world
        // width wide once the aspect ratio is applied.
        gen.chunkDuration = 2;
        gen.chunkHeight = 1;
        gen.chunkPrefab = Headless.CreatePrefab("Chunk");
        gen.chunkPrefab.AddComponent<MeshFilter>();
        gen.chunkPrefab.AddComponent<WaveformChunk>();

        // The timeline layers start at the waveform's left edge, on its centre line.
        GameObject Zone(string name)
        {
            RectTransform z = Go(name, wave.data).GetComponent<RectTransform>();
            // Anchoring each layer at the waveform's left edge and vertical centre makes item
            // positions equal getXPositionByTime and (zone - 3) * 20.
            z.anchorMin = z.anchorMax = new Vector2(0, 0.5f);
            return z.gameObject;
        }
        ui.SEQZone = Zone("SEQZone");
        ui.SEBZone = Zone("SEBZone");
        ui.DustZone = Zone("DustZone");
        StarsCreator stars = Go("StarsGrid", canvas).AddComponent<StarsCreator>();
        ui.starsGrid = stars;
        stars.musicPlayer = ui.musicPlayer;
        stars.soundwaveScript = wave;
        stars.data = wave.data;
        // Stars use the same zone anchoring under the waveform data, so At works for star drops as
        // well as for items.
        stars.starsParent = Zone("Stars");
        stars.prefabStarHereImage = Prefab<StarDrag>("StarHere");

        dust = Go("Skate", canvas, typeof(Image)).AddComponent<CreatorDust>();
        ((RectTransform)dust.transform).anchoredPosition = new Vector2(0, 200);
        ui.skate = dust;
        dust.musicScroll = wave;
        dust.musicPlayer = ui.musicPlayer;
        dust.prefabDustImage = Prefab<Image>("DustImage");
        dust.playBar = Go("PlayBar", canvas, typeof(RawImage)).GetComponent<RawImage>();
        dust.arrowUp = Go("ArrowUp", canvas, typeof(Image)).GetComponent<Image>();
        dust.arrowDown = Go("ArrowDown", canvas, typeof(Image)).GetComponent<Image>();

        ui.placementBar = Go("PlacementBar", canvas);
        ui.savePopUp = Go("SavePopUp", canvas);
        ui.errorPopUp = Go("ErrorPopUp", canvas);
        ui.squareSizePanel = Go("SquareSizes", canvas);
        ui.circleSizePanel = Go("CircleSizes", canvas);
        ui.songTitle = Go("SongTitle", canvas, typeof(Text)).GetComponent<Text>();
        ui.errorText = Go("ErrorText", ui.errorPopUp.transform, typeof(Text)).GetComponent<Text>();
        // Both pop-ups start hidden, so the failed-save test can tell that the error pop-up was
        // opened.
        ui.errorPopUp.SetActive(false);
        ui.savePopUp.SetActive(false);

        // The timeline items, one look per kind.
        DraggableObject Item(string name, bool seb = false)
        {
            DraggableObject d = Prefab<DraggableObject>(name);
            d.customText = Go("Label", d, typeof(Text)).GetComponent<Text>();
            d.isFromSEB = seb;
            return d;
        }
        // Every obstacle kind shares one look and every scenery kind another; the item's kind
        // comes from its event data, not from the prefab.
        DraggableObject obstacle = Item("Obstacle"), command = Item("Command"), scenery = Item("Scenery", true);
        ui.prefabsSeqSquares = new[] { obstacle, obstacle };
        ui.prefabsSeqCircles = new[] { obstacle, obstacle, obstacle };
        ui.prefabTriangleUp = ui.prefabTriangleDown = ui.prefabSquareTwoZonesFast = ui.prefabCircleFast = ui.prefabTriangleUpFast = ui.prefabTriangleDownFast = obstacle;
        ui.prefabCustomCommand = ui.prefabCustomCommandFast = command;
        ui.prefabSEBSquare = ui.prefabSEBCircle = ui.prefabSEBTriangleUp = ui.prefabSEBTriangleDown = scenery;
        ui.prefabSEBCustomCommand = Item("SceneryCommand", true);

        timer = Go("Timer", canvas, typeof(Text)).AddComponent<CreatorTimer>();
        timer.music = ui.musicPlayer;
        // The timer reads the same scrollbar that Scrub sets, so its text follows the scrub time.
        timer.scrollbar = wave.GetComponent<Scrollbar>();
        timer.panel = Go("TimerPanel", canvas);
        timer.panel.SetActive(false);
        playMenu = Go("PlayMenu", canvas).AddComponent<CreatorPlayMenu>();
        // Each call makes fresh toggles under the play menu: three for when to play, two for the
        // mode, and one for recording.
        Toggle[] Toggles(int n) => Enumerable.Range(0, n).Select(i => Go("Toggle", playMenu, typeof(Toggle)).GetComponent<Toggle>()).ToArray();
        playMenu.whenToggles = Toggles(3);
        playMenu.modeToggles = Toggles(2);
        playMenu.record = Toggles(1)[0];
    }
}
