// Job 8: play a level made by the test (its .seq, .seb and a generated WAV), in the Gameplay scene as it holds the
// game's objects, with the frame loop and touch input.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Transition = UnityEngine.RuntimeAnimatorController.Transition;

/// <summary>
/// Each test writes a level named run into the data folder, opens it through the boot scene and a
/// fade into Gameplay, then drives frames and touches against the game clock. Gameplay is not read
/// from disk: the loader registered in the constructor calls Build on every load, which also
/// refills the engine and button fields.
/// </summary>
public class GameplayTests : GameTest
{
    /// <summary>
    /// Build sets this each time Gameplay loads, so after a reload it refers to the new scene's
    /// engine; the border test compares it with an earlier copy to wait for that reload.
    /// </summary>
    GameplayEngine engine;
    RectTransform pauseButton, menuButton, editButton, uploadButton;

    static string Levels => Path.Combine(Application.persistentDataPath, "Levels");
    /// <summary>
    /// This is the game's own level clock, read through GameUtilities; tests wait on it rather than
    /// on Time.time. In the fake-time test it equals the scene time plus the saved sync offset.
    /// </summary>
    static float Now => GameUtilities.GetCurrentAudioTime();
    Score Score => engine.score;

    public GameplayTests()
    {
        // A level imported from the device library keeps its music as a WAV, as on iOS.
        Headless.Platform = RuntimePlatform.IPhonePlayer;
        // This runs after GameTest's constructor, so the iPhone platform overrides the Android one
        // set there, and the statics are already reset when the scene loader is registered.
        UseScene(this);
    }

    // The Gameplay scene, built into the holder's fields, and the kit bundle its levels use. Other tests that load
    // "Gameplay" take a holder made without this class's set-up, so theirs stays.
    static void UseScene(GameplayTests holder)
    {
        // The loader is a lambda over the holder, so every load of Gameplay runs holder.Build
        // afresh. Fading into Gameplay a second time therefore gives a new scene, a new engine and
        // new button fields.
        Headless.SceneLoaders["Gameplay"] = () => Headless.BuildScene(holder.Build);
        // The bundle files are rewritten on every call, into an AssetBundles folder next to
        // Application.dataPath.
        WriteKitBundle();
    }

    /// <summary>
    /// GetUninitializedObject makes the holder without running any constructor, GameTest's
    /// included. No statics are reset, extras stays null so Build adds nothing extra, and the
    /// fields Build fills on this holder are never read.
    /// </summary>
    internal static void UseScene() => UseScene((GameplayTests)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(GameplayTests)));

    // ---- the level ----

    // A level as the editor saves it: the sequence and beat files under Levels, the music beside the data.
    static void WriteLevel(float musicSeconds, params string[] events)
    {
        // The header names its beat file and music with the @DATA@ placeholder, which resolves to
        // the persistent data folder, as the first test's lastSeq check shows. The tests find the
        // player at track position 2.5 on InitialLane 3.
        Directory.CreateDirectory(Levels);
        File.WriteAllText(Path.Combine(Levels, "run.seq"), "Header:{\n\t\"Title\":\"Night Run\"\n\t\"Author\":\"Me\"\n\t\"seb\":\"@DATA@/Levels/run.seb\"\n" +
            "\t\"mp3Path\":\"file://@DATA@/run.wav\"\n\t\"InitialLane\":\"3\"\n}\n" + Events(events));
        // The beat file holds a single kit change, to kit 3 at time 0, the only kit in Build's
        // master kit list; one test overwrites this file afterwards.
        File.WriteAllText(Path.Combine(Levels, "run.seb"), "Header:{\n\t\"Title\":\"Night Run\"\n}\n" + Events("Time:0 Kit:3"));
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "run.wav"), Wav(musicSeconds));
    }

    // "Time:3000 Star:1" is the event block with one key per line.
    static string Events(params string[] events) => string.Concat(events.Select(e => "Event:{\n\t" + e.Replace(" ", "\n\t") + "\n}\n"));

    /// <summary>
    /// Size is always 1 and Id defaults to 0. The first test expects its obstacle with id 12 at 5 s
    /// to appear as an orb and as the 5 in collectibleStars.
    /// </summary>
    static string Obstacle(int time, string type, int lane, int id = 0) => "Time:" + time + " Obstacle:{ Type:" + type + " Position:" + lane + " Size:1 Id:" + id + " }";

    // The kit bundle shipped with the game: kit 3, its road art, obstacles, props and giant.
    static void WriteKitBundle()
    {
        // Every texture the kit names points at the same night.png, so any road art read back is
        // named night, as the first test checks; each road config is an empty object.
        string[] textures = { "ritual", "roadLeft", "roadCenter", "roadRight", "borderLeft", "borderRight", "noBorderLeft", "noBorderRight", "layerClose", "layerFar", "background" };
        string[] confs = { "roadCenterConf", "roadLeftConf", "roadRightConf", "borderLeftConf", "borderRightConf", "noBorderLeftConf", "noBorderRightConf" };
        string kit = "{" + string.Join(",", textures.Select(t => "\"" + t + "\":\"night.png\"")) + "," + string.Join(",", confs.Select(c => "\"" + c + "\":{}")) +
            ",\"obstaclesFrontSmall\":[\"rock\"],\"obstaclesFrontMedium\":[\"rock\"],\"obstaclesFrontLarge\":[\"rock\"],\"obstaclesBackSmall\":[\"crate\"]" +
            ",\"obstaclesBackMedium\":[\"crate\"],\"obstaclesMoving\":[\"bird\"],\"scenerySmall\":[\"tree\"],\"sceneryLarge\":[\"tree\"],\"sceneryMoving\":[\"tree\"]" +
            ",\"giantElement\":[\"whale\"],\"colorAnimation\":\"Night\",\"dustSize\":0.3}";
        // The element types are: rock CIRCLE, crate SQUARE, bird TRIANGLE_UP, and tree and whale
        // NO_OBSTACLE. None can be flipped, and each has the one sprite.
        string Element(string type) => "{\"type\":\"" + type + "\",\"flippable\":false,\"baseVisual\":{\"sprites\":[\"night.png\"]}}";
        string folder = Path.Combine(Application.dataPath, "..", "AssetBundles");
        Directory.CreateDirectory(folder);
        // The manifest is stored under the folder's own name and lists one bundle, kit03, with no
        // dependencies.
        File.WriteAllBytes(Path.Combine(folder, "AssetBundles"), Zip(("assetbundlemanifest", "{\"bundles\":{\"kit03\":{\"hash\":\"1\",\"dependencies\":[]}}}")));
        // The kit asset's entry path equals the internalPath Build's master kit list gives for kit
        // 3; the PNG comes from a fresh 2 by 2 texture.
        File.WriteAllBytes(Path.Combine(folder, "kit03"), Zip(("Assets/Kits/Night/_KIT.asset", kit), ("night.png", new Texture2D(2, 2).EncodeToPNG()),
            ("rock.asset", Element("CIRCLE")), ("crate.asset", Element("SQUARE")), ("bird.asset", Element("TRIANGLE_UP")),
            ("tree.asset", Element("NO_OBSTACLE")), ("whale.asset", Element("NO_OBSTACLE"))));
    }

    // ---- playing ----

    // Boots the game, then opens the level with the keys the level menus hand on, as they do through the fade.
    void Open(GameDifficulty difficulty = GameDifficulty.UserNormal, bool editor = false, string uid = "", float musicOffset = 0)
    {
        // The keys are added after Boot and before the fade. The first error-path test shows that
        // fading into Gameplay without the sequence key sends the game back to the menus with an
        // error.
        Boot();
        LoadSceneHelper.Instance.Add("sequence", "@DATA@/Levels/run.seq");
        LoadSceneHelper.Instance.Add("difficulty", difficulty);
        LoadSceneHelper.Instance.Add("musicoffset", musicOffset);
        LoadSceneHelper.Instance.Add("trackauthor", "Me");
        LoadSceneHelper.Instance.Add("editor", editor);
        LoadSceneHelper.Instance.Add("uid", uid);
        ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
        // The level counts as started once the game's audio object exists and plays; up to ten
        // seconds of frames are allowed for that.
        Assert.True(Headless.RunUntil(() => GameUtilities.audioObject != null && GameUtilities.audioObject.isPlaying, 10), "the level did not start");
    }

    /// <summary>
    /// Frames run until the game clock reaches audioTime, giving up after 20 seconds with the stuck
    /// time in the failure message.
    /// </summary>
    static void Until(float audioTime) => Assert.True(Headless.RunUntil(() => Now >= audioTime, 20), "audio time stuck at " + Now);

    // Where the player sees an interface object: the centre of its rect, in screen pixels.
    static Vector2 OnScreen(Component c)
    {
        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so corners 0
        // and 2 are opposite and their midpoint is the centre. World (0, 0) is taken as the middle
        // of the screen: on a 1920 by 1080 screen, a rect centred there gives the touch point
        // (960, 540).
        var corners = new Vector3[4];
        ((RectTransform)c.transform).GetWorldCorners(corners);
        return (Vector2)(corners[0] + corners[2]) / 2 + new Vector2(Screen.width, Screen.height) / 2;
    }

    static void Touch(Vector2 at, TouchPhase phase, float pressure = 1)
    {
        // The maximum pressure of 6 is the scale the pressure settings use: a sensitivity of 0.5
        // puts the threshold at 1 + 0.5 * (6 - 1) = 3.5.
        Touch t = new Touch { fingerId = 1, position = at, phase = phase, pressure = pressure, maximumPossiblePressure = 6 };
        Headless.Touches.Clear();
        Headless.Touches.Add(t);
        Headless.Frame();
        // The finger stays down, still, until it moves or lifts.
        Headless.Touches.Clear();
        t.phase = TouchPhase.Stationary;
        // Unless the finger lifted, a Stationary copy stays in the list, so frames run later by
        // Until or Run still see it held; an Ended touch leaves the list empty.
        if (phase != TouchPhase.Ended) Headless.Touches.Add(t);
    }

    static void Tap(Vector2 at)
    {
        // The finger goes down and up in two consecutive frames, with no wait between them.
        Touch(at, TouchPhase.Began);
        Touch(at, TouchPhase.Ended);
    }

    /// <summary>
    /// Stars carry their time in milliseconds, so Star(3) finds the one with starTime 3000. It
    /// returns null before that star appears and after it is gone, which several asserts rely on.
    /// </summary>
    static StarScript Star(float time) => Object.FindObjectsOfType<StarScript>().FirstOrDefault(s => s.starTime == time * 1000);

    static void Swipe(float dy)
    {
        // The swipe starts centred horizontally, a quarter of the way up, and moves by dy of the
        // screen height, upward for positive dy since screen y grows upward: Swipe(0.2f) on a
        // 1080-pixel-high screen moves 216 pixels.
        Vector2 from = new Vector2(Screen.width / 2, Screen.height / 4);
        Touch(from, TouchPhase.Began);
        Touch(from + new Vector2(0, dy * Screen.height), TouchPhase.Moved);
        Touch(from + new Vector2(0, dy * Screen.height), TouchPhase.Ended);
    }

    // ---- jobs ----

    [Fact]
    public void UserLevelOpensFromItsKeysLoadsMusicAndKitAndStarts()
    {
        WriteLevel(10, "Time:0 Speed:20", "Time:1000 Star:1", "Time:4000 Star:4", Obstacle(5000, "Circle", 2, 12), "Time:9000 End");
        // Offset 2 starts the music two seconds in, so the star event at 1 s lies before the
        // start.
        Open(musicOffset: 2);

        Assert.Equal("Gameplay", ActiveScene);
        Assert.True(GameUtilities.seqLoaded && GameUtilities.trackLoaded);
        // The music, from the offset on; it loops one second before its end.
        Assert.Equal(10f, GameUtilities.audioObject.clip.length, 2);
        Assert.Equal(9f, GameUtilities.loopTime, 2);
        // Open waits only until playback starts, so the clock sits just past the offset.
        Assert.InRange(Now, 2f, 2.2f);
        // The kit of the beat file, from its bundle, is on the road.
        Assert.Equal("night", engine.CurrentKit.RoadCenter.name);
        Assert.Equal("night", engine.roadCenter.GetTexture("_MainTex").name);
        Assert.Equal(new[] { 3 }, SpawnSystem.Instance.kitsList);
        Assert.Equal(9f, SpawnSystem.Instance.musicEnd);
        Assert.Equal(new[] { 5f }, SpawnSystem.Instance.collectibleStars);
        // seqTotalStar counts both star events in the file, 2, even though the offset skips the
        // one at 1 s.
        Assert.Equal(2, engine.progressScript.seqTotalStar);
        Assert.Equal(0f, GameUtilities.GetPlayerTrackPosition() - 2.5f, 3);
        Assert.Equal(Path.Combine(Levels, "run.seq"), GameUtilities.lastSeq);
        Assert.Equal(GameDifficulty.UserNormal, engine.Difficulty);
        Assert.False(engine.isInCountdown);

        // The star before the offset was dropped; the one at 4 s comes up a second ahead, the orb two seconds ahead.
        Until(2.9f);
        Assert.Empty(Object.FindObjectsOfType<StarScript>());
        // The star shows at 4 - 1 = 3 s and the orb at 5 - 2 = 3 s, so at 3.1 both have just
        // appeared and nothing else has.
        Until(3.1f);
        Assert.NotNull(Star(4));
        Assert.Single(Object.FindObjectsOfType<StarScript>());
        Assert.Single(Object.FindObjectsOfType<Powerup>());
        Assert.Equal(1f, engine.Life);
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>
    /// scoreGrades counts judgments in the order perfect, great, good, miss, the same order as the
    /// grade labels Build gives the score screen.
    /// </summary>
    [Fact]
    public void StarsAreGradedByTheirTapTimeAndHoldStarsOnRelease()
    {
        // The level has stars at 3, 4, 5 and 6 s, a hold star at 7 s with id 1000 and scale 5,
        // dust at 6.5 s and an obstacle at 5.5 s in lane 1.
        WriteLevel(12, "Time:0 Speed:20", "Time:3000 Star:1", "Time:4000 Star:4", "Time:5000 Star:7", "Time:6000 Star:2",
            "Time:7000 Star:5 Id:1000 Scale:5", "Time:6500 Dust:2.5", Obstacle(5500, "Circle", 1), "Time:10000 End");
        Open();

        // Stars come up a second before their time, dust and obstacles two.
        Until(1.9f);
        Assert.Null(Star(3));
        Until(2.1f);
        Assert.NotNull(Star(3));
        // The obstacle at 5.5 s shows two seconds ahead, at 3.5 s, so there is none at 2.1 and one
        // at 3.6.
        Assert.Empty(Object.FindObjectsOfType<ObstacleScript>());

        Until(2.98f);
        // Taps about 0.02 s before, 0.15 s after and 0.4 s after their stars' times give one
        // perfect, one great and one good, in that order.
        Tap(OnScreen(Star(3)));
        Assert.Equal(new[] { 1, 0, 0, 0 }, Score.scoreGrades);
        Until(3.6f);
        Assert.Single(Object.FindObjectsOfType<ObstacleScript>());
        Until(4.15f);
        Tap(OnScreen(Star(4)));
        Assert.Equal(new[] { 1, 1, 0, 0 }, Score.scoreGrades);
        // The dust at 6.5 s shows two seconds ahead, at 4.5 s: absent at 4.15, present at 5.4.
        Assert.Empty(Object.FindObjectsOfType<DustScript>());
        Until(5.4f);
        Tap(OnScreen(Star(5)));
        Assert.Equal(new[] { 1, 1, 1, 0 }, Score.scoreGrades);
        Assert.Single(Object.FindObjectsOfType<DustScript>());
        Assert.Equal(3, Score.Combo);
        Assert.Equal("3 HITS!", engine.comboOutput.text);
        // The star at 6 s is never tapped: a miss ends the combo.
        Until(6.9f);
        Assert.Equal(new[] { 1, 1, 1, 1 }, Score.scoreGrades);
        Assert.Equal(0, Score.Combo);
        Assert.Null(Star(6));

        // The hold star is pressed on time (a tap) and let go halfway: judged on the share held when its time is up.
        Until(6.98f);
        // The position is taken before pressing because Star looks the star up by time, and the
        // release needs the same point.
        Vector2 hold = OnScreen(Star(7));
        Touch(hold, TouchPhase.Began);
        Until(7.65f);
        Touch(hold, TouchPhase.Ended);
        Until(7.9f);
        // The press at 6.98 adds a second perfect; the release is judged only when the hold time
        // is up, between 7.9 and 8.1, and scores good.
        Assert.Equal(new[] { 2, 1, 1, 1 }, Score.scoreGrades);
        Until(8.1f);
        Assert.Equal(new[] { 2, 1, 2, 1 }, Score.scoreGrades);

        // 250 + 100 + 25 for the first three, 250 + 25 for the hold star; dust caught in the middle adds 25.
        Assert.Equal(650f / 1500, Score.StarPrecision, 4);
        Assert.Equal(3, Score.MaxCombo);
        Assert.Equal(1f, Score.DustCatched);
        Assert.InRange(Score.ScoreValue - 6750, 14, 17);
        // The first score label shows the value between dashes; the Relax test shows that mode
        // puts its name there instead.
        Assert.Equal("- " + Score.ScoreValue + " -", engine.scoreOutput[0].text);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void UnpressedHoldStarIsMissedOnceAndDustIsWarnedFromTheFront()
    {
        WriteLevel(10, "Time:0 Speed:20", "Time:3000 Star:5 Id:1000 Scale:5", "Time:6500 Dust:2.5", "Time:9000 End");
        Open();
        Until(3.6f);
        // By 3.6 the unpressed hold star at 3 s has been counted as one miss, in the fourth slot.
        Assert.Equal(new[] { 0, 0, 0, 1 }, Score.scoreGrades);
        // Its hold time ends: no second grade, and it is gone.
        Until(5f);
        Assert.Equal(new[] { 0, 0, 0, 1 }, Score.scoreGrades);
        Assert.Null(Star(3));
        // The companion warns of the dust ahead (the scene's character has no such animation).
        Assert.Contains("Warning: Animation Bank not found warnfront", Headless.Logs);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TrackSpeedObstaclesRideTheRoadAndDebugEventsKeepSpawning()
    {
        // extras runs at the end of Build, so it must be set before Open loads Gameplay. Here it
        // switches on the spawner's debug events, which appear as text labels describing each
        // event.
        extras = spawn => spawn.debugEvent = true;
        WriteLevel(12, "Time:0 Speed:20", Obstacle(3000, "Circle", 2), "Time:5000 Star:1", "Time:9000 End");
        // The only kit starts with the end of the music: a zero-length first kit.
        File.WriteAllText(Path.Combine(Levels, "run.seb"), "Header:{\n}\n" + Events("Time:9000 Kit:3"));
        Open();
        Assert.Equal(1f, engine.colorSwitch.animator.speed);
        Until(1.1f);
        // The obstacle at 3 s is up by 1.1 and sits under the container that Build gives the
        // MoveChilds script.
        Assert.Same(GameUtilities.movingObstacleContainer.transform, Object.FindObjectOfType<ObstacleScript>().transform.parent);
        Until(4.1f);
        Assert.NotNull(Star(5));
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text.StartsWith("Event{Type: OBSTACLE"));
        // Running to 9.5 takes the level past the end event at 9 s and the kit change that only
        // starts there.
        Until(9.5f);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ObstaclesCostLifeJumpsCountOrbsRestoreAndGameOverPlaysAgain()
    {
        // Six obstacles sit in lane 3, the starting lane, at 3, 4, 5 (id 22, the life orb), 6, 7.2
        // and 8.4 s, plus dust of size 2.5 at 5.5 s and of size 0.5 at 5.7 s.
        WriteLevel(14, "Time:0 Speed:20", Obstacle(3000, "Circle", 3), Obstacle(4000, "Circle", 3), Obstacle(5000, "Circle", 3, 22),
            "Time:5500 Dust:2.5", "Time:5700 Dust:0.5", Obstacle(6000, "Circle", 3), Obstacle(7200, "Circle", 3), Obstacle(8400, "Circle", 3), "Time:12000 End");
        Open();

        Until(3.1f);
        // One hit costs the 0.34 hitDamage of Build's UserNormal settings: 1 - 0.34 = 0.66.
        Assert.Equal(0.66f, engine.Life, 3);
        // A swipe up jumps the next obstacle: jumped points, no life lost.
        Until(3.6f);
        Swipe(0.2f);
        Until(4.1f);
        Assert.Equal(0.66f, engine.Life, 3);
        Assert.InRange(Score.ScoreValue, 5000, 5010);
        // The life orb fills the bar; the dust in the lane is caught, the other missed.
        Until(5.1f);
        Assert.Equal(1f, engine.Life);
        Until(5.8f);
        Assert.Equal(0.5f, Score.DustCatched);

        // Three more hits: game over, the time slows down and the level plays again from its start.
        Until(8.5f);
        // Three hits from a full bar go 1, 0.66, 0.32, then -0.02, and the bar reads 0.
        Assert.Equal(0f, engine.Life);
        Headless.Run(0.5f);
        Assert.True(Time.timeScale < 1);
        // Up to six seconds of frames are allowed for the slow-down and the restart before the
        // clock is back under 1 s with the music playing.
        Assert.True(Headless.RunUntil(() => Now < 1 && GameUtilities.audioObject.isPlaying, 6));
        Assert.Equal(1, engine.retryCount);
        Assert.Equal(1f, engine.Life);
        Assert.Equal(0, Score.MaxCombo);
        Assert.Equal(1f, Score.DustCatched);
        Assert.True(Score.ScoreValue < 10);
        Until(1.1f);
        Assert.Equal(1f, Time.timeScale);
        // After the restart, the obstacle at 3 s shows again at 1 s and hits again at 3 s,
        // bringing the bar back to 0.66.
        Assert.Single(Object.FindObjectsOfType<ObstacleScript>());
        Until(3.1f);
        Assert.Equal(0.66f, engine.Life, 3);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void LevelEndShowsTheScoreScreenAndSavesTheBestScoreAndStars()
    {
        // A stored hard score of 100 for uid run1; the best label must equal the run's score, so
        // the run is expected to beat it.
        PlayerPrefsSerializer.SetInt("level_run1_scoreHard", 100);
        PlayerPrefsSerializer.Save();
        WriteLevel(10, "Time:0 Speed:20", "Time:3000 Star:1", Obstacle(4000, "Circle", 3, 11), Obstacle(4500, "Circle", 1, 12), "Time:6000 End");
        // UserHard with uid run1 makes the results land in scoreHard and in the star flags ending
        // in H of the run1 record.
        Open(GameDifficulty.UserHard, uid: "run1");

        Until(2.98f);
        Tap(OnScreen(Star(3)));
        Until(6.1f);
        // After the end event at 6 s, the ritual object carrying the score screen becomes active
        // within three seconds; another 1.5 s of frames runs before the checks.
        Assert.True(Headless.RunUntil(() => engine.ritual.activeSelf, 3));
        Headless.Run(1.5f);

        Assert.Equal(0f, Time.timeScale);
        Assert.False(GameUtilities.roadContainer.activeSelf);
        int score = Score.ScoreValue;
        ScoreDisplay screen = engine.ritual.GetComponent<ScoreDisplay>();
        Assert.Equal((score.ToString(), score.ToString(), "1"), (screen.scoreText.text, screen.bestText.text, screen.comboText.text));
        // Only the first of the three stars is lit, and the saved record matches: star1H is set,
        // star2H and star3H are not.
        Assert.Equal(new[] { true, false, false }, screen.stars.Select(s => s.activeSelf));
        LevelSaveData saved = new LevelSaveData("run1");
        Assert.Equal((score, 0), (saved.scoreHard, saved.scoreNormal));
        Assert.Equal((true, false, false, false), (saved.star1H, saved.star2H, saved.star3H, saved.star1N));
        // A lower score saved later through the same record keeps the best.
        saved.SaveScore(score + 2, false);
        saved.SaveScore(score + 1, false);
        Assert.Equal(score + 2, new LevelSaveData("run1").scoreHard);
        // The one perfect tap of this run is added to the saved total of perfect stars.
        Assert.Equal(1, SaveUtilities.TotalPerfectStarsTapped);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void PauseStopsTheMusicClockAndTheMenuButtonLeavesTheLevel()
    {
        WriteLevel(10, "Time:0 Speed:20", "Time:3000 Star:1", "Time:9000 End");
        Open();
        Until(1f);

        // The first tap pauses the game: time scale 0 and a clock that stays frozen through a
        // whole second of frames.
        Tap(OnScreen(pauseButton));
        float paused = Now;
        Headless.Run(1);
        Assert.True(engine.Paused);
        Assert.Equal((0f, paused), (Time.timeScale, Now));
        Assert.True(engine.menuUI.activeSelf);
        // The back button pauses too: still paused.
        Headless.PressKey(KeyCode.Escape);
        Headless.Frame();
        Assert.True(engine.Paused);

        // A second tap on the pause button resumes; after 0.5 s of frames the clock has moved 0.4
        // to 0.6 s from where it stopped.
        Tap(OnScreen(pauseButton));
        Headless.Run(0.5f);
        Assert.False(engine.Paused);
        Assert.InRange(Now, paused + 0.4f, paused + 0.6f);

        Tap(OnScreen(pauseButton));
        // Pausing again opens the menu, whose Menu button ends the level. The next scene is
        // CreatorMenus, the engine reference is cleared, time scale is back to 1 and the music
        // offset key is removed.
        Tap(OnScreen(menuButton));
        Assert.True(Headless.RunUntil(() => ActiveScene == "CreatorMenus", 6));
        Assert.Null(GameUtilities.engine);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(LoadSceneHelper.Instance.KeyExists("musicoffset"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void EditLeavesForTheEditorWithTheLevelAndThePlayedTime()
    {
        WriteLevel(10, "Time:0 Speed:20", "Time:3000 Star:1", "Time:9000 End");
        // editor: true is the key that shows the Edit button in the pause menu.
        Open(editor: true);
        Assert.True(editButton.gameObject.activeSelf);
        Until(2.5f);

        Tap(OnScreen(pauseButton));
        Tap(OnScreen(editButton));
        Assert.True(Headless.RunUntil(() => ActiveScene == "Creator", 6));
        // EditOffset is the clock when Edit was pressed: 2.5 s plus the frames taken by the two
        // taps.
        Assert.InRange((float)LoadSceneHelper.Instance.GetData("EditOffset"), 2.5f, 2.6f);
        Assert.Equal(Path.Combine(Levels, "run.seq"), LoadSceneHelper.Instance.GetData("sequence"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void UploadSendsTheLevelFilesToTheLevelServer()
    {
        WriteLevel(10, "Time:0 Speed:20", "Time:3000 Star:1", "Time:9000 End");
        // The StandInServer keeps what it receives as files under its folder, in leveldata.
        using (StandInServer server = new StandInServer(Path.Combine(DataFolder, "server")))
        {
            Open();
            // The upload address is set after Open, on the engine Build created, replacing the one
            // it had.
            engine.localLevelServer = server.Url + "/leveldata/";
            Tap(OnScreen(pauseButton));
            Tap(OnScreen(uploadButton));
            Headless.Run(0.5f);

            // OrderBy on EndsWith(".seb") puts false before true, so the .seq file comes first.
            string[] files = Directory.GetFiles(Path.Combine(server.Folder, "leveldata")).Select(Path.GetFileName).OrderBy(f => f.EndsWith(".seb")).ToArray();
            Assert.Equal(2, files.Length);
            // Both names share a random prefix of four lower-case letters or digits plus an
            // underscore, such as ab12_run.seq and ab12_run.seb.
            Assert.Matches("^[a-z0-9]{4}_run.seq$", files[0]);
            Assert.Equal(files[0].Substring(0, 5) + "run.seb", files[1]);
            Assert.Equal(File.ReadAllText(Path.Combine(Levels, "run.seq")), File.ReadAllText(Path.Combine(server.Folder, "leveldata", files[0])));
            Assert.Equal(File.ReadAllText(Path.Combine(Levels, "run.seb")), File.ReadAllText(Path.Combine(server.Folder, "leveldata", files[1])));
            Assert.Contains("Upload OK!", Headless.Logs);
        }
    }

    [Fact]
    public void PressureSettingsTryTheSensitivityAndAHardPressJumpsInTheLevel()
    {
        // The settings screen stays inactive while its fields are wired and is switched on only
        // afterwards, with touch pressure reported as supported.
        Input.touchPressureSupported = true;
        GameObject screen = Go("PressureSettings");
        screen.SetActive(false);
        PressureSettings settings = screen.AddComponent<PressureSettings>();
        settings.main3DTouchObjects = new[] { Go("3DTouchOnly") };
        settings.main3DTouchObjects[0].SetActive(false);
        Canvas canvas = Go("Canvas", null, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        // The try zone spans 0.6 to 0.9 of the width and 0.2 to 0.5 of the height; inZone below is
        // its centre, at (0.75, 0.35) of the screen.
        settings.pressureTest = Ui("TryZone", canvas, new Vector2(0.6f, 0.2f), new Vector2(0.9f, 0.5f)).gameObject.AddComponent<PressureTouchTest>();
        PressureTouchTest zone = settings.pressureTest;
        zone.rect = (RectTransform)zone.transform;
        zone.sprite = zone.gameObject.AddComponent<Image>();
        zone.t = Label("TryText");
        (zone.baseText, zone.okText) = ("Press hard", "OK!");
        settings.sensitivitySlider = Go("Sensitivity", null, typeof(Slider)).GetComponent<Slider>();
        // The slider and the toggle call the settings' change methods on every value change.
        settings.sensitivitySlider.onValueChanged.AddListener(v => settings.SliderChange());
        settings.sensitivityToggle = Go("Enabled", null, typeof(Toggle)).GetComponent<Toggle>();
        settings.sensitivityToggle.onValueChanged.AddListener(v => settings.ToggleChange());

        screen.SetActive(true);
        Headless.Frame();
        // One frame after opening, the screen shows GameTest's defaults: sensitivity 0.8, pressure
        // on, and the 3D-touch-only objects shown.
        Assert.Equal((0.8f, true, true), (settings.sensitivitySlider.value, settings.sensitivityToggle.isOn, settings.main3DTouchObjects[0].activeSelf));
        // Softer: the zone answers from 1 + 0.5 * (6 - 1) = 3.5.
        settings.sensitivitySlider.value = 0.5f;
        Vector2 inZone = new Vector2(0.75f * Screen.width, 0.35f * Screen.height);
        // Pressure 3 stays under the 3.5 threshold and 3.6 passes it; lifting the finger at
        // pressure 1 returns the label to its base text.
        Touch(inZone, TouchPhase.Began, 3);
        Assert.NotEqual("OK!", zone.t.text);
        Touch(inZone, TouchPhase.Moved, 3.6f);
        Assert.Equal("OK!", zone.t.text);
        Touch(inZone, TouchPhase.Ended, 1);
        Assert.Equal("Press hard", zone.t.text);
        // Closing the screen stores the sensitivity and the enabled flag in PlayerPrefs, where the
        // level then finds 0.5.
        screen.SetActive(false);
        Assert.Equal((0.5f, 1), (PlayerPrefs.GetFloat("pressureSensitivity"), PlayerPrefs.GetInt("pressureEnabled")));

        WriteLevel(10, "Time:0 Speed:20", "Time:9000 End");
        Open();
        Assert.Equal(0.5f, GameUtilities.pressureSensitivity);
        // Inside the level, a touch at 3.6, over the 3.5 threshold, starts a jump.
        Touch(inZone, TouchPhase.Began, 3.6f);
        Assert.True(engine.isJumping);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TestSceneRunsOnFakeTimeAndThePreviewerSpawnsWhatItsKeysSay()
    {
        // A sync offset of 0.25 s is saved before the level opens; the clock then reads the scene
        // time plus 0.25.
        PlayerPrefs.SetFloat("globalSyncOffset", 0.25f);
        Text time = null;
        // This runs at the end of Build. It adds a TestScene with a label for its time and a
        // SpawnPreviewer given the spawner's prefabs and the two obstacle containers, which exist
        // by then and are found by name.
        extras = spawn =>
        {
            time = Go("Time", null, typeof(Text)).GetComponent<Text>();
            Go("TestScene").AddComponent<TestScene>().debugTime = time;
            SpawnPreviewer p = Go("SpawnPreviewer").AddComponent<SpawnPreviewer>();
            (p.obstacleSmallPrefab, p.obstacleBigPrefab, p.obstacleMovePrefab) = (spawn.obstacleSmallPrefab, spawn.obstacleBigPrefab, spawn.obstacleMovePrefab);
            (p.elementPrefab, p.bigElementPrefab) = (spawn.elementPrefab, spawn.bigElementPrefab);
            (p.movingObstacleContainer, p.fixedObstacleContainer) = (GameObject.Find("MovingObstacles"), GameObject.Find("FixedObstacles"));
        };
        WriteLevel(10, "Time:0 Speed:20", "Time:9000 End");
        Open();
        Headless.Run(1);

        // The clock is the scene's time, not the music's; the label shows it without the sync offset.
        Assert.Equal(Time.timeSinceLevelLoad + 0.25f, Now, 3);
        // The label lags one frame and leaves out the offset: it shows the scene time minus the
        // last frame's delta.
        Assert.Equal(Time.timeSinceLevelLoad - Time.deltaTime, float.Parse(time.text), 2);
        // Each key is pressed for one frame. Together they spawn two fixed obstacles, a moving
        // one, a prop and a giant, which are checked by their element names from the kit.
        foreach (KeyCode key in new[] { KeyCode.Q, KeyCode.A, KeyCode.W, KeyCode.T, KeyCode.I })
        {
            Headless.PressKey(key);
            Headless.Frame();
        }
        string Elem(SpawnObject o) => o.elem.name;
        Assert.Equal(new[] { "crate", "rock" }, Object.FindObjectsOfType<ObstacleScript>().Where(o => !(o is MovingObstacle)).Select(Elem).OrderBy(n => n));
        Assert.Equal("bird", Elem(Object.FindObjectOfType<MovingObstacle>()));
        Assert.Equal("tree", Elem(Object.FindObjectOfType<ElementScript>()));
        Assert.Equal("whale", Elem(Object.FindObjectOfType<ElementBigScript>()));
        Assert.Empty(Headless.Exceptions);
    }

    // ---- rules and error paths ----

    [Fact]
    public void LevelWithoutSequenceOrWithTooShortMusicGoesBackToTheMenus()
    {
        // Boot and fade run without Open, so no sequence key exists: Gameplay starts, gives up,
        // and returns to the menus with an error fade text.
        Boot();
        ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 5));
        Assert.True(Headless.RunUntil(() => ActiveScene == "Menus", 5));
        Assert.Equal(("Error", "Failed to load sequence"), (LoadSceneHelper.Instance.GetData("fadetext"), LoadSceneHelper.Instance.GetData("fadesubtext")));

        // Music of 2 s with the end event at 1.5 s: the level loads, but the clip is rejected as
        // too short and the game goes back to the menus.
        WriteLevel(2, "Time:0 Speed:20", "Time:1500 End");
        LoadSceneHelper.Instance.Add("sequence", "@DATA@/Levels/run.seq");
        ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 5));
        Assert.True(Headless.RunUntil(() => ScreenFade.Instance.textObject.text == "AudioClip is too short!", 3));
        Assert.True(Headless.RunUntil(() => ActiveScene == "Menus", 8));
    }

    [Fact]
    public void BorderDownLetsThePlayerFallOffExceptInRelax()
    {
        // NoBorder:Left at 1 s lowers the left border, so by 1.1 BorderLStatus is false.
        WriteLevel(10, "Time:0 Speed:20", "Time:1000 NoBorder:Left", Obstacle(4000, "Circle", 3), "Time:9000 End");
        Open();
        Until(1.1f);
        Assert.False(engine.BorderLStatus);
        Vector2 from = new Vector2(Screen.width / 2, Screen.height / 3);
        Touch(from, TouchPhase.Began);
        // Holding the finger and moving it 600 pixels left steers the player off the open side;
        // the fall brings the bar to 0.66, the same as one hit.
        Touch(from - new Vector2(600, 0), TouchPhase.Moved);
        Assert.True(Headless.RunUntil(() => engine.IsFalling, 1));
        Assert.True(Headless.RunUntil(() => engine.Life < 1, 1));
        Assert.Equal(0.66f, engine.Life, 3);
        // Back on the road at its lane once the fall is over.
        Touch(from, TouchPhase.Ended);
        Assert.True(Headless.RunUntil(() => !engine.IsFalling, 3));
        Assert.Equal(2.5f, GameUtilities.GetPlayerTrackPosition(), 3);

        // Only the difficulty key is set again before the second fade; the wait is for an engine
        // other than the first, which Build assigns on the reload.
        GameplayEngine first = engine;
        LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.Relax);
        ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
        Assert.True(Headless.RunUntil(() => engine != first && GameUtilities.audioObject != null && GameUtilities.audioObject.isPlaying, 8));
        Until(1.1f);
        Touch(from, TouchPhase.Began);
        Touch(from - new Vector2(600, 0), TouchPhase.Moved);
        Until(4.1f);
        // In Relax the same move leaves the player beside the road, at a normalized position under
        // 0, without falling or losing life, and the score label shows the mode's name.
        Assert.True(GameUtilities.GetNormalizedPlayerTrackPosition() < 0);
        Assert.False(engine.IsFalling);
        Assert.Equal(1f, engine.Life);
        Assert.Equal("- Relax -", engine.scoreOutput[0].text);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void HardLevelsPlayTheHardObstaclesInsteadOfTheOrbs()
    {
        // Two obstacles come at 3 s, in lanes 2 and 4 with ids 11 and 101. On Hard no orb appears,
        // the obstacle found uses the rock element, and no collectible star times are kept.
        WriteLevel(10, "Time:0 Speed:20", Obstacle(3000, "Circle", 2, 11), Obstacle(3000, "Circle", 4, 101), "Time:9000 End");
        Open(GameDifficulty.Hard);
        Until(1.1f);
        Assert.Empty(Object.FindObjectsOfType<Powerup>());
        Assert.Equal("rock", Object.FindObjectOfType<ObstacleScript>().elem.name);
        Assert.Empty(SpawnSystem.Instance.collectibleStars);
        Assert.Empty(Headless.Exceptions);
    }

    // ---- the Gameplay scene ----

    // Objects some tests add to the scene, given its spawner.
    Action<SpawnSystem> extras;

    static Text Label(string name) => Go(name, null, typeof(Text)).GetComponent<Text>();

    static GameObject Go(string name, Component parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // AddComponent<RectTransform> replaces the object's Transform, so it goes on before
        // parenting and before the other components; SetParent and any UI component needing a
        // RectTransform then act on it.
        if (components.Contains(typeof(RectTransform))) go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components.Where(t => t != typeof(RectTransform))) go.AddComponent(t);
        return go;
    }

    static RectTransform Ui(string name, Component parent, Vector2 min, Vector2 max)
    {
        RectTransform r = Go(name, parent, typeof(RectTransform)).GetComponent<RectTransform>();
        // With sizeDelta zero, the rect is exactly the box between the anchors: a Button at (0.9,
        // 0.9) covers 0.9 to 0.98 of its parent each way.
        r.anchorMin = min;
        r.anchorMax = max;
        r.sizeDelta = Vector2.zero;
        return r;
    }

    static Sprite Sprite(string name) => UnityEngine.Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), Vector2.zero);
    static Material Mat() => new Material(Shader.Find("Road"));
    static T Prefab<T>(string name, params Type[] more) where T : Component
    {
        GameObject go = Headless.CreatePrefab(name);
        // The extra components go on first, so T is added last to an object that already has them.
        foreach (Type t in more) go.AddComponent(t);
        return go.AddComponent<T>();
    }

    // A spawned object's prefab: its script, a sprite and the element destroyer.
    static GameObject Spawned<T>(string name) where T : SpawnObject
    {
        // Each spawned prefab's script gets its sprite renderer, with a Road-shader material, and
        // its element destroyer wired in.
        T s = Prefab<T>(name, typeof(SpriteRenderer), typeof(DestroyElement));
        s.spriteRenderer = s.GetComponent<SpriteRenderer>();
        s.spriteRenderer.sharedMaterial = Mat();
        s.destroyElement = s.GetComponent<DestroyElement>();
        return s.gameObject;
    }

    // The star's animations: it appears (and dies unless tapped), holds, or plays its tapped end.
    static RuntimeAnimatorController StarAnimations()
    {
        var c = new RuntimeAnimatorController();
        c.states.Add("StarAppear");
        c.transitions.Add(new Transition { from = "StarAppear", to = "Base Layer.StarDead", exitTime = 3.2f });
        c.transitions.Add(new Transition { trigger = "Hold", to = "Base Layer.StarHoldLoop" });
        c.transitions.Add(new Transition { trigger = "Tapped", to = "StarTapped" });
        c.transitions.Add(new Transition { from = "StarTapped", to = "Base Layer.StarDead", exitTime = 0.5f });
        return c;
    }

    static StarScript StarObject(GameObject go)
    {
        go.AddComponent<Image>();
        StarScript s = go.AddComponent<StarScript>();
        s.canvasGroup = go.AddComponent<CanvasGroup>();
        go.AddComponent<Animator>().runtimeAnimatorController = StarAnimations();
        s.image = go.GetComponent<Image>();
        // Pointer down and up on the star reach its handlers through an EventTrigger, so touches
        // sent by Touch pass through the event system to the star under the finger.
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        foreach (var (id, call) in new[] { (EventTriggerType.PointerDown, (UnityEngine.Events.UnityAction)s.OnPointerDown), (EventTriggerType.PointerUp, s.OnPointerUp) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddPersistentListener(call);
            trigger.triggers.Add(entry);
        }
        return s;
    }

    static Button Button(string name, Component parent, float x, float y, UnityEngine.Events.UnityAction onClick)
    {
        RectTransform r = Ui(name, parent, new Vector2(x, y), new Vector2(x + 0.08f, y + 0.08f));
        r.gameObject.AddComponent<Image>();
        Button b = r.gameObject.AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    void Build()
    {
        Canvas canvas = Go("Canvas", null, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        // The event system turns the Headless touch list into pointer events for the buttons and
        // for the stars' triggers.
        Go("EventSystem", null, typeof(EventSystem));
        // If a manager instance already exists, as from an earlier load, it is reused; a new one
        // gets no base bundles and the NoServer address.
        if (AssetBundleManager.Instance == null)
        {
            AssetBundleManager manager = Go("AssetBundleManager").AddComponent<AssetBundleManager>();
            manager.baseBundles = new string[0];
            manager.serverUrl = NoServer;
        }

        // The road: centre plane shaped by the level, side planes by the kit, strips with scrolling materials.
        PlaneTransform Plane(string name, RoadPlane side, Material m)
        {
            GameObject go = Go(name, null, typeof(MeshRenderer), typeof(MeshFilter), typeof(TextureScroll));
            go.GetComponent<MeshRenderer>().sharedMaterial = m;
            PlaneTransform p = go.AddComponent<PlaneTransform>();
            p.mesh = go.GetComponent<MeshFilter>();
            // The plane's mesh is 11 vertices along x, from -5 to 5.
            p.mesh.mesh = new Mesh { vertices = Enumerable.Range(-5, 11).Select(x => new Vector3(x, 0, 0)).ToArray() };
            p.roadPosition = side;
            return p;
        }
        GameObject Strip(string name, Material m)
        {
            GameObject go = Go(name, null, typeof(MeshRenderer), typeof(TextureScroll));
            go.GetComponent<MeshRenderer>().sharedMaterial = m;
            return go;
        }
        BorderScript Border(string name)
        {
            GameObject go = Go(name);
            Go("Border", go.transform);
            Go("NoBorder", go.transform);
            return go.AddComponent<BorderScript>();
        }
        Animator[] Anims() => new[] { Go("Layer", null, typeof(Animator)).GetComponent<Animator>(), Go("Layer", null, typeof(Animator)).GetComponent<Animator>() };

        GameObject road = Go("RoadContainer");
        Transform roadLeft = Go("RoadContainerLeft", road.transform).transform, roadRight = Go("RoadContainerRight", road.transform).transform;
        Material playerMaterial = Mat();

        // The character list and the character, loaded from Resources.
        GameObject player = Headless.CreatePrefab("Zensavik");
        GameObject body = Go("PlayerCharacter", player.transform);
        Go("SkateParticle", body.transform, typeof(ParticleSystem));
        Go("BurstParticle", body.transform, typeof(ParticleSystem));
        Go("Smoke", body.transform, typeof(ParticleSystem));
        body.AddComponent<MeshRenderer>().sharedMaterial = playerMaterial;
        SkeletonAnimation skeleton = body.AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        skeleton.skeletonDataAsset.skeletonJSON = new TextAsset("{}");
        CharacterAnimator animator = body.AddComponent<CharacterAnimator>();
        animator.idle = "Idle";
        // The character has only three banks, Jump, HitFront and Ride, each holding one animation
        // of the same name with no sound events.
        animator.animBanks = new[] { "Jump", "HitFront", "Ride" }.Select(n => new BaseAnimator.AnimationBank { bankName = n, animations = new[] { new BaseAnimator.AnimationElement { animName = n, soundEvents = new SoundEvent[0] } } }).ToArray();
        PlayerDust dust = body.AddComponent<PlayerDust>();
        dust.smokeRide = new[] { body.transform.Find("Smoke").GetComponent<ParticleSystem>() };
        dust.smokeJump = dust.smokeRide[0];
        Headless.ResourceObjects["Characters/Zensavik"] = player;
        Headless.ResourceObjects["Rituals/Zensavik"] = Headless.CreatePrefab("Ritual");
        CharacterListAsset characters = ScriptableObject.CreateInstance<CharacterListAsset>();
        characters.charList = new[] { new CharacterAsset { internalName = "zensavik", assetPath = "Characters/Zensavik", ritualAssetPath = "Rituals/Zensavik", customizationPrefix = string.Empty } };

        GameObject cameraRig = Go("CameraRig");
        // Tagged MainCamera so that Camera.main finds it; its blur effect is handed to the engine
        // below.
        GameObject camera = Go("MainCamera", cameraRig.transform, typeof(Camera), typeof(UnityStandardAssets.ImageEffects.BlurOptimized));
        camera.tag = "MainCamera";

        GameplayLoader loader = Go("GameplayLoader").AddComponent<GameplayLoader>();
        loader.customizationHandler = loader.gameObject.AddComponent<GameplayCustomization>();
        loader.customizationSettings = new System.Collections.Generic.List<int>();
        loader.roadContainer = road;
        loader.roadLeft = roadLeft;
        loader.roadRight = roadRight;
        // The MoveChilds object is both the loader's move script and its moving obstacle
        // container.
        loader.moveScript = Go("MovingObstacles", null, typeof(MoveChilds)).GetComponent<MoveChilds>();
        loader.movingObstacleContainer = loader.moveScript.gameObject;
        loader.fixedObstacleContainer = Go("FixedObstacles");
        loader.mainCamera = camera;
        loader.ritualContainer = Go("RitualContainer").transform;
        loader.charList = characters;

        // The interface: star links under the stars, warnings, the pause button and the pause menu.
        RectTransform links = Ui("Links", canvas, Vector2.zero, Vector2.one);
        loader.starsContainer = Ui("Stars", canvas, Vector2.zero, Vector2.one).gameObject;
        RectTransform warnings = Ui("Warnings", canvas, Vector2.zero, Vector2.one);

        // One material serves both the centre plane and the engine's roadCenter field, so the kit
        // texture set on it is what the first test reads.
        Material roadCenter = Mat();
        PlaneTransform center = Plane("RoadCenter", RoadPlane.Center, roadCenter);

        Go("SoundEffects").AddComponent<SoundEffects>().soundClips = new SoundBank[0];
        Go("Aya").AddComponent<Aya.AyaYellAnimations>();
        Go("PlayerMove").AddComponent<PlayerMove>();

        GameObject gameplay = Go("Gameplay", null, typeof(AudioSource));
        engine = gameplay.AddComponent<GameplayEngine>();
        GameplayEngine e = engine;
        e.scoreParams = new GameplayEngine.ScoreParams();
        e.skateParticleParams = new GameplayEngine.SkateParticleParams();
        e.jumpLength = 0.6f;
        e.tempTexts = new GameObject[0];
        e.blurScript = camera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        e.blurShadow = Go("BlurShadow", null, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        e.progressScript = Go("LifeBar").AddComponent<ProgressionBar>();
        e.progressScript.lifeFill = Go("Life", null, typeof(Image)).GetComponent<Image>();
        e.progressScript.progressFill = Go("Progress", null, typeof(Image)).GetComponent<Image>();
        // Only UserNormal has settings here; its hitDamage of 0.34 takes the bar from 1 to 0.66
        // per hit in the tests.
        e.progressScript.settings = new[] { new ProgressionBar.Settings { difficulty = GameDifficulty.UserNormal, hitDamage = 0.34f } };
        e.gameTimer = Label("Timer");
        e.masterKit = ScriptableObject.CreateInstance<ListKitBundle>();
        // Kit 3 maps to the kit03 bundle and to the asset path WriteKitBundle stores in it.
        e.masterKit.kits = new[] { new ListKitBundle.KitBundleInfo { kitNumber = 3, bundleName = "kit03", internalPath = "Assets/Kits/Night/_KIT.asset" } };
        e.scoreOutput = new[] { Label("Score") };
        e.comboOutput = Label("Combo");
        e.gameOver = Go("GameOver");
        GameOver gameOver = e.gameOver.AddComponent<GameOver>();
        gameOver.group = e.gameOver.AddComponent<CanvasGroup>();
        gameOver.scoreText = Label("GameOverScore");
        e.gameOver.SetActive(false);
        e.borderL = Border("BorderLeft");
        e.borderR = Border("BorderRight");
        e.countdownSound = Go("Countdown", null, typeof(AudioSource)).GetComponent<AudioSource>();
        e.countdownAnim = Go("CountdownAnim");
        e.starText = Prefab<StarText>("StarText", typeof(RectTransform), typeof(Image)).gameObject;
        // raycastTarget off keeps this image from receiving pointer events; the warnings, the star
        // link and the comet below are set the same way.
        e.starText.GetComponent<Image>().raycastTarget = false;
        e.transformLeft = Plane("RoadLeftShape", RoadPlane.Left, Mat());
        e.transformRight = Plane("RoadRightShape", RoadPlane.Right, Mat());
        e.roadCenter = roadCenter; e.roadLeft = Mat(); e.roadRight = Mat(); e.borderLeft = Mat(); e.borderRight = Mat(); e.noBorderLeft = Mat(); e.noBorderRight = Mat();
        e.spriteMaterial = Mat(); e.propMaterial = Mat();
        e.backgroundMaterial = new[] { Mat(), Mat() }; e.bgCloseMaterial = new[] { Mat(), Mat() }; e.bgFarMaterial = new[] { Mat(), Mat() };
        e.particleMaterial = new[] { Mat() };
        e.backgroundAnim = Anims(); e.bgCloseAnim = Anims(); e.bgFarAnim = Anims();
        e.flares = new[] { Go("Flare"), Go("Flare") };
        e.roadCenterObject = center.gameObject;
        e.roadLeftObject = Strip("RoadLeft", e.roadLeft); e.roadRightObject = Strip("RoadRight", e.roadRight);
        e.borderLeftObject = Strip("BorderLeftStrip", e.borderLeft); e.borderRightObject = Strip("BorderRightStrip", e.borderRight);
        e.noBorderLeftObject = Strip("NoBorderLeft", e.noBorderLeft); e.noBorderRightObject = Strip("NoBorderRight", e.noBorderRight);
        // The score screen shows with the ritual.
        e.ritual = Go("Ritual");
        e.ritual.SetActive(false);
        ScoreDisplay screen = e.ritual.AddComponent<ScoreDisplay>();
        screen.scoreText = Label("FinalScore"); screen.bestText = Label("Best"); screen.comboText = Label("MaxCombo");
        // The grade labels run perfect, great, good, miss, the order of Score.scoreGrades.
        screen.gradeTexts = new[] { Label("Perfect"), Label("Great"), Label("Good"), Label("Miss") };
        screen.stars = new[] { Go("Star1"), Go("Star2"), Go("Star3") };
        e.ritualImage = Go("RitualImage", null, typeof(RawImage)).GetComponent<RawImage>();
        e.ritualCamera = Go("RitualCamera");
        e.ritualCamera.SetActive(false);
        e.BGCamera = Go("BGCamera");
        e.cameraAnimator = Go("CameraAnimator", null, typeof(Animator)).GetComponent<Animator>();
        e.scoreAnimator = Go("ScoreAnimator", null, typeof(Animator)).GetComponent<Animator>();
        e.comboAnimator = Go("ComboAnimator", null, typeof(Animator)).GetComponent<Animator>();
        e.kitDisplay = Go("KitDisplay").AddComponent<DisplayKit>();
        e.kitDisplay.image = Go("KitImage", null, typeof(RawImage)).GetComponent<RawImage>();
        e.kitDisplay.displayTime = 0.2f;
        e.playerTracker = Go("Tracker").AddComponent<PlayerTracker>();
        e.playerTracker.slider = Go("TrackerSlider", null, typeof(Slider)).GetComponent<Slider>();
        e.playerTracker.stars = Enumerable.Range(0, 3).Select(i => Go("TrackerStar", null, typeof(RectTransform), typeof(Image)).GetComponent<Image>()).ToArray();
        e.colorSwitch = Go("ColorSwitch", null, typeof(Animator)).AddComponent<ColorSwitch>();
        e.colorSwitch.animator = e.colorSwitch.GetComponent<Animator>();
        e.scoreFX = Go("ScoreFX", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        e.speedLines = Go("SpeedLines", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        e.speedLineMin = 15;
        e.speedLineMax = 30;
        e.dustUIScript = Enumerable.Range(0, 3).Select(i => Go("DustUI", null, typeof(Animator)).AddComponent<DustUI>()).ToArray();
        foreach (DustUI d in e.dustUIScript) d.animator = d.GetComponent<Animator>();
        e.powerUp = new[] { Sprite("orb"), Sprite("life") };
        e.scoreGrade = new[] { Sprite("perfect"), Sprite("great"), Sprite("good"), Sprite("miss") };
        e.emptyTexture = new Texture2D(1, 1) { name = "empty" };

        // The pause button sits at the top right, at 0.9 to 0.98 of the canvas; Menu, Edit and
        // Upload are stacked inside the pause menu at heights 0.6, 0.45 and 0.3.
        pauseButton = (RectTransform)Button("Pause", canvas, 0.9f, 0.9f, e.PauseButton).transform;
        e.menuUI = Ui("PauseMenu", canvas, Vector2.zero, Vector2.one).gameObject;
        menuButton = (RectTransform)Button("Menu", e.menuUI.transform, 0.45f, 0.6f, e.MainMenu).transform;
        uploadButton = (RectTransform)Button("Upload", e.menuUI.transform, 0.45f, 0.3f, () => e.Upload(true)).transform;
        // The Edit button's object goes to the engine, and its rect is also kept here so the tests
        // can tap it.
        e.editButton = Button("Edit", e.menuUI.transform, 0.45f, 0.45f, e.Edit).gameObject;
        editButton = (RectTransform)e.editButton.transform;

        // The spawner and its prefabs.
        SpawnSystem spawn = Go("SpawnSystem").AddComponent<SpawnSystem>();
        spawn.linkContainer = links;
        spawn.warningContainer = warnings.gameObject;
        spawn.starLinkDouble = Sprite("double");
        GameObject Warning(string name) => Prefab<Image>(name, typeof(RectTransform)).gameObject;
        spawn.warningSimple = Warning("WarningSimple"); spawn.warningPowerup = Warning("WarningPowerup"); spawn.warningDouble = Warning("WarningDouble");
        spawn.warningMoveLeft = Warning("WarningLeft"); spawn.warningMoveRight = Warning("WarningRight");
        foreach (GameObject w in new[] { spawn.warningSimple, spawn.warningPowerup, spawn.warningDouble, spawn.warningMoveLeft, spawn.warningMoveRight }) w.GetComponent<Image>().raycastTarget = false;
        spawn.tutorialPrefab = Prefab<Animator>("Tutorial").gameObject;
        spawn.tutorialAnimations = new string[0];
        spawn.debugPrefab = Prefab<Text>("DebugText").gameObject;
        spawn.obstacleSmallPrefab = Spawned<ObstacleScript>("ObstacleSmall");
        spawn.obstacleBigPrefab = Spawned<ObstacleScript>("ObstacleBig");
        spawn.obstacleMovePrefab = Spawned<MovingObstacle>("ObstacleMoving");
        spawn.powerupPrefab = Spawned<Powerup>("Powerup");
        spawn.elementPrefab = Spawned<ElementScript>("Element");
        spawn.bigElementPrefab = Spawned<ElementBigScript>("BigElement");
        spawn.dustPrefab = Prefab<DustScript>("Dust").gameObject;
        StarLink link = Prefab<StarLink>("StarLink", typeof(RectTransform), typeof(Image), typeof(CanvasGroup), typeof(Animator));
        link.rect = (RectTransform)link.transform; link.image = link.GetComponent<Image>(); link.group = link.GetComponent<CanvasGroup>(); link.anim = link.GetComponent<Animator>();
        link.image.raycastTarget = false;
        spawn.starLinkPrefab = link.gameObject;

        GameObject star = Headless.CreatePrefab("Star");
        // The star prefab's rect has zero size, so OnScreen gives the exact point where the star
        // is placed.
        star.AddComponent<RectTransform>().sizeDelta = Vector2.zero;
        StarObject(star);
        spawn.starPrefab = star;

        GameObject holdRoot = Headless.CreatePrefab("StarHold");
        RectTransform holdRect = holdRoot.AddComponent<RectTransform>();
        GameObject holdStar = Go("Star", holdRoot.transform, typeof(RectTransform));
        GameObject comet = Go("Comet", holdStar.transform, typeof(RectTransform));
        StarHoldContainer hold = holdRoot.AddComponent<StarHoldContainer>();
        hold.rect = holdRect;
        // The hold container pivots at its left middle, and its star is anchored there at 100 by
        // 100, so the star stays at the container's left end.
        hold.rect.pivot = new Vector2(0, 0.5f);
        hold.starTransform = (RectTransform)holdStar.transform;
        hold.starTransform.anchorMin = hold.starTransform.anchorMax = new Vector2(0, 0.5f);
        hold.starTransform.sizeDelta = new Vector2(100, 100);
        hold.particle = holdRoot.AddComponent<ParticleSystemRenderer>();
        // The hold star is a full star object, and its comet carries an image that takes no
        // pointer events and an animator.
        hold.starScript = StarObject(holdStar);
        hold.starScript.starComet = comet.AddComponent<Image>();
        hold.starScript.starComet.raycastTarget = false;
        hold.starScript.holdAnimator = comet.AddComponent<Animator>();
        spawn.starHoldPrefab = holdRoot;
        // extras runs last, when the spawner, its prefabs and the obstacle containers all exist;
        // it is null unless a test set it, as on the holder from UseScene().
        extras?.Invoke(spawn);
    }
}
