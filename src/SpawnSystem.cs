/*
 * Loads a level's sequence and beat event data, turns it into a time-sorted queue, and fires each
 * event when playback reaches it. InitSeqFile reads the data from an asset-bundle track or from
 * file paths. It then sets up music, track shape, starting lane and progress totals, preprocesses
 * the list (difficulty filtering, star link data, generated CUSTOM events, kit renumbering), waits
 * for kits, builds the queue and starts SpawnCoroutine. SpawnCoroutine checks audio time against
 * the head of the queue every frame and hands due events to ProcessEvent, which spawns obstacles,
 * stars, dust, props and warnings or changes engine state. Timed events are queued earlier than
 * their beat by eventTimeOffset or starTimeOffset; GetTime restores the beat time, and
 * GetAdjustedSpeed averages the scroll speed over that lead window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aya;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SpawnSystem : MonoBehaviour
{
    /// <summary>
    /// Parent for the star link objects made in AddStar. Links are inserted as first sibling, so in
    /// UI draw order they sit behind siblings added later.
    /// </summary>
    public Transform linkContainer;

    /// <summary>
    /// Sprite swapped onto the single link created for link type 2 in AddStar, the case reached by
    /// a close star pair found in ProcessStarEvents.
    /// </summary>
    public Sprite starLinkDouble;

    /// <summary>
    /// Events still to fire, sorted by shifted time. BuildQueue creates it, SpawnCoroutine consumes
    /// it from the front, and CheckAudioLength and Reset replace it. The spawn helpers test it for
    /// null and fall back to the current speed while it does not exist yet.
    /// </summary>
    private Queue<Event> eventQueue;

    /// <summary>
    /// Second queue, filled only when debugEvent is set; it holds the processed events with
    /// unshifted times, and its entries are printed by DebugEvent rather than spawned.
    /// </summary>
    private Queue<Event> debugQueue;

    /// <summary>
    /// Shared UI parent for lane warnings from both AddWarning overloads and for tutorial instances
    /// from TUTO events; children are attached with worldPositionStays false so they keep the
    /// prefab's local layout.
    /// </summary>
    public GameObject warningContainer;

    public GameObject warningSimple;

    public GameObject warningPowerup;

    public GameObject warningDouble;

    public GameObject warningMoveLeft;

    public GameObject warningMoveRight;

    public GameObject powerupPrefab;

    public GameObject starLinkPrefab;

    public GameObject tutorialPrefab;

    public string[] tutorialAnimations;

    public float starLinkSpeed = 0.3f;

    /// <summary>
    /// Upper bound on distinct kit ids kept by GetKitsList; KIT events for ids beyond the first
    /// maxKitCount distinct ones, in order of first appearance, are deleted from the list.
    /// </summary>
    public int maxKitCount = 3;

    /// <summary>
    /// Lead time in seconds: BuildQueue subtracts it from every timed non-star event so the object
    /// spawns before its beat. GetTime adds it back, and GetAdjustedSpeed uses it as the length of
    /// its averaging window. Start copies it into GameUtilities.eventOffset.
    /// </summary>
    [Range(0f, 5f)]
    public float eventTimeOffset = 2f;

    /// <summary>
    /// Same lead time as eventTimeOffset but applied to STAR events only; with 1 s, a star at 5000
    /// ms is queued at 4000 ms. Start copies it into GameUtilities.starOffset.
    /// </summary>
    public float starTimeOffset = 1f;

    /// <summary>
    /// Window in seconds within which ProcessStarEvents links a star to the next one. With 2 s,
    /// stars 1.5 s apart get link data, while stars 2.5 s apart break the chain.
    /// </summary>
    public float starPeek = 2f;

    /// <summary>
    /// Gap in milliseconds below which two consecutive stars form a close pair in ProcessStarEvents
    /// and get a double or multi link instead of a simple one. With 100, stars 60 ms apart pair up;
    /// stars 150 ms apart only get a simple link.
    /// </summary>
    public long starMultiLinkSync = 100L;

    public string seqPath = string.Empty;

    public string sebPath = string.Empty;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the component starts and after
    /// it is destroyed.
    /// </summary>
    public static SpawnSystem Instance { get; set; }

    /// <summary>
    /// Once true, SpawnCoroutine stops dispatching from eventQueue. It is set when the queue
    /// empties or processing throws, and only Reset clears it.
    /// </summary>
    public bool end;

    public Color powerupWarningColor = new Color(0.4196f, 0.9686f, 0.9764f);

    public Color warningColor = new Color(1f, 0f, 0f);

    /// <summary>
    /// Cached head of eventQueue, compared each frame against audio time so the queue is only
    /// dequeued when that head event is due.
    /// </summary>
    private Event nextEvent;

    private Event nextEventDebug;

    public GameObject debugPrefab;

    public GameObject obstacleSmallPrefab;

    public GameObject obstacleBigPrefab;

    public GameObject obstacleMovePrefab;

    public GameObject starPrefab;

    public GameObject starHoldPrefab;

    public GameObject dustPrefab;

    public GameObject elementPrefab;

    public GameObject bigElementPrefab;

    public bool debugStar;

    public bool debugObstacle;

    public bool debugEvent;

    /// <summary>
    /// Times in seconds of obstacle events with ids 11, 12 or 13, taken before BuildQueue shifts
    /// anything, so these are beat times.
    /// </summary>
    public List<float> collectibleStars;

    /// <summary>
    /// Distinct kit ids in first-appearance order, capped at maxKitCount; a kit's position here
    /// plus one is the number written back into its KIT events.
    /// </summary>
    public List<int> kitsList;

    /// <summary>
    /// SPEED events from the built queue, sorted by time. SPEED is not a timed type, so these keep
    /// their original times; GetAdjustedSpeed scans this list.
    /// </summary>
    private List<Event> speedChanges;

    /// <summary>
    /// Time in seconds of the first END event found by FindEnd. GetKitsList uses it to size the
    /// last kit, and CheckAudioLength compares it with the clip length.
    /// </summary>
    public float musicEnd;

    /// <summary>
    /// Read through GameUtilities.audioObject on every access, so the null checks in SpawnCoroutine
    /// see the current object each frame rather than a cached one.
    /// </summary>
    private AudioSource audioSource { get { return GameUtilities.audioObject; } }

    // Special prefabs (boss, etc...)
    private Dictionary<int, GameObject> specialPrefabs;

    /// <summary>
    /// Set only when a track bundle was requested. Afterwards InitSeqFile and Reset read seq, seb
    /// and clip data from it instead of from the file paths.
    /// </summary>
    private LevelTrack track;

    /// <summary>
    /// Cached from Input in Start; a TUTO event with index 11 plays its animation only when this is
    /// true.
    /// </summary>
    private bool touchPressureSupport;

    public void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Instance is set before loading starts so other components can reach it. StartCoroutine runs
    /// InitSeqFile up to its first yield before the offsets below are copied into GameUtilities.
    /// </summary>
    private void Start()
    {
        Instance = this;
        GameUtilities.debugTextPrefab = debugPrefab;
        StartCoroutine(InitSeqFile());
        GameUtilities.eventOffset = eventTimeOffset;
        GameUtilities.starOffset = starTimeOffset;
        touchPressureSupport = Input.touchPressureSupported;
    }

    /// <summary>
    /// InitSeqFile calls this once the queue exists. Reset stops every coroutine on this component,
    /// so after a Reset this must be called again for events to fire.
    /// </summary>
    public void StartSpawnCoroutine()
    {
        StartCoroutine(SpawnCoroutine());
    }

    /// <summary>
    /// Trims the queue when the audio clip is shorter than the END time from the data. Queued
    /// events later than the clip length are removed, and a new END event goes 500 ms before the
    /// clip end, so the score transition still happens. It works on already-shifted queue times and
    /// sets engine.correctLength to record which case applied.
    /// </summary>
    public void CheckAudioLength()
    {
        float length = audioSource.clip.length;
        if (length < this.musicEnd)
        {
            // Music is shorter than XML info, adjust track end
            GameUtilities.engine.correctLength = false;

            // Build list from queue
            List<Event> l = eventQueue.ToList();

            //Cut events that are too far (sorted list)
            l.RemoveAll(ev => ev.getTime() > audioSource.clip.length * 1000);

            // Add end event at last second
            Event end = new Event();
            end.setType(EventType.END);
            // Example: a 120.0 s clip with musicEnd 125 drops events after 120000 ms and appends
            // END at 119500 ms.
            end.setTime((long)(length * 1000f) - 500L);
            l.Add(end);

            // From list to queue
            eventQueue.Clear();
            eventQueue = new Queue<Event>(l);
        }
        else
        {
            GameUtilities.engine.correctLength = true;
        }
    }

    /// <summary>
    /// Rebuilds the queue from the stored track data or saved paths, repeating the list processing
    /// of InitSeqFile. FindCollectibleStars, FindEnd and ProcessSpecialEvents are not run here, so
    /// collectibleStars, musicEnd and specialPrefabs keep their values from the first load.
    /// StopAllCoroutines also ends any LoadMusic or camera coroutine started on this component.
    /// </summary>
    public void Reset()
    {
        SequenceParser parser = new SequenceParser();
        SequenceParser sebParser = new SequenceParser();

        // Stop currently running spawn coroutine
        StopAllCoroutines();

        // Reload from saved path
        if (track != null)
        {
            // The bundle track keeps the seq and seb data in memory, so a reset rereads the same
            // data instead of going back to the file paths.
            parser.ReadSeqFromMemory(track.seqData);
            sebParser.ReadSebFromMemory(track.sebData);
        }
        else
        {
            parser.readSEQ(seqPath);
            sebParser.readSEB(sebPath);
        }

        // Get event list from both files
        List<Event> list = parser.getListOfEvents();

        // Remove unwanted events
        ProcessHardMode(list);
        // Here CUSTOM events are generated before star processing, the reverse of InitSeqFile.
        // ProcessStarEvents only touches STAR events, so the resulting star links are the same.
        GenerateAyaEvent(list);
        ProcessStarEvents(list);
        // Beat events are appended after processing, so star linking and generated CUSTOM events
        // only consider sequence events. Timed events whose unshifted time is before musicOffset
        // seconds are then dropped; untimed ones such as SPEED, KIT or BORDER stay, so their state
        // changes still reach the engine.
        list.AddRange(sebParser.getListOfEvents());

        // Write the header in a dictionary3
        Dictionary<string, string> header = parser.getHeaderData();

        // Get the list of the kits used
        kitsList = GetKitsList(list);

        // Remove events before music offset
        if (GameUtilities.engine.musicOffset > 0f)
            list.RemoveAll(e => e.getTime() < GameUtilities.engine.musicOffset * 1000 && IsTimedEvent(e));

        // Create and sort the queue of events
        eventQueue = BuildQueue(CloneList(list));

        // Update event queue processing
        nextEvent = eventQueue.Peek();
        // BuildQueue has already run any event whose shifted time is at or below zero; Peek needs
        // at least one event left. Clearing end lets a restarted SpawnCoroutine dispatch again.
        end = false;
    }

    /// <summary>
    /// Loads the level in a fixed order: bundle or paths, header, music, track shape, progress
    /// totals, event processing, starting lane, kit wait, queue build, then the spawn loop.
    /// seqLoaded is false until the event list and lane are ready; trackLoaded is set by this
    /// method for bundles, or later by LoadMusic for file paths.
    /// </summary>
    private IEnumerator InitSeqFile()
    {
        // Reinit loading state
        GameUtilities.seqLoaded = false;

        SequenceParser parser = new SequenceParser();
        SequenceParser sebParser = new SequenceParser();
        bool fromMemory = false;

        specialPrefabs = new Dictionary<int, GameObject>();

        // GetData returns the given default "error" when the key is missing, so that string acts
        // as the "no bundle" marker here and as the "no sequence path" marker below.
        string bundleName = (string)LoadSceneHelper.Instance.GetData("trackBundle", "error");
        if (bundleName != "error")
        {
            if (track == null)
            {
                track = gameObject.AddComponent<LevelTrack>();
                // Yields until the bundle has loaded. The LevelTrack component is only added when
                // track is still null.
                yield return StartCoroutine(track.InitFromAssetBundle(bundleName));
            }
            fromMemory = true;
        }

        // Loading sequence
        this.seqPath = (string)LoadSceneHelper.Instance.GetData("sequence", "error");

        if (!fromMemory && this.seqPath == "error")
        {
            Debug.Log("Error loading sequence");

            Debug.LogWarning("Failed to load seq");
            if (ScreenFade.Instance != null)
            {
                ScreenFade.Instance.FadeIn(0.5f, "Menus");
                ScreenFade.Instance.SetText("Error", "Failed to load sequence");
            }
            else
            {
                SceneManager.LoadScene("LoadingScene");
            }
        }

        // @DATA@ in stored paths stands for the app's persistent data folder, letting the same
        // sequence path work across devices.
        this.seqPath = this.seqPath.Replace("@DATA@", Application.persistentDataPath);

        // Reading the sequence file
        if (fromMemory ? parser.ReadSeqFromMemory(track.seqData) : parser.readSEQ(this.seqPath))
        {
            // Very good, saving following this sequence
            LoadSceneHelper.Instance.Add("sequence", this.seqPath);

            // Write the header data in a dictionary
            Dictionary<string, string> header = parser.getHeaderData();

            // Get the separated beat file from the header
            this.sebPath = header["seb"];
            // The header must contain a seb key; the dictionary indexer throws
            // KeyNotFoundException otherwise.
            this.sebPath = this.sebPath.Replace("@DATA@", Application.persistentDataPath);

            // With a bundle, the clip is assigned right away, loopTime becomes clip length minus
            // one second, and trackLoaded is set. The file branch leaves both to LoadMusic, which
            // finishes later.
            if (fromMemory)
            {
                sebParser.ReadSebFromMemory(track.sebData);
                audioSource.clip = track.clip;
                GameUtilities.loopTime = audioSource.clip.length - 1f;
                GameUtilities.trackLoaded = true;
            }
            else
            {
                sebParser.readSEB(this.sebPath);

                // Get the audio file
                string musicPath = header["mp3Path"].Replace("file://@", "file:///@").Replace("@DATA@", Application.persistentDataPath);

                // Temp: use mp3 files instead of wav if they don't exist
                if (Application.platform == RuntimePlatform.Android)
                    musicPath = musicPath.Replace(".wav", ".mp3");
                // On Android a .wav name is always swapped for .mp3; elsewhere the swap only
                // happens when the .wav does not exist and an .mp3 with the same name does.
                if (!File.Exists(musicPath) && File.Exists(musicPath.Replace(".wav", ".mp3")))
                    musicPath = musicPath.Replace(".wav", ".mp3");

                // Loading the music from the path (async)
                StartCoroutine(LoadMusic(musicPath, audioSource));
            }

            // Get the track shape
            GameUtilities.trackShapeDerivative = new float[11];
            // A Shape key picks a fixed preset; an unknown or unparsable value leaves trackIndex
            // at 0 and falls to the default all-zero array. Without a Shape key, the per-point
            // keys below are used instead.
            if (header.ContainsKey("Shape"))
            {
                int trackIndex;
                Int32.TryParse(header["Shape"], out trackIndex);
                switch (trackIndex)
                {
                    case 2:
                        GameUtilities.trackShapeDerivative = new[] { 0.5f, 0.32029268f, 0.18029277f, 0.08017082f, 0.02004881f, 0f, 0.02004881f, 0.08017082f, 0.18029277f, 0.32029268f, 0.5f };
                        break;
                    case 3:
                        GameUtilities.trackShapeDerivative = new[] { -0.5f, -0.32029268f, -0.18029277f, -0.08017082f, -0.02004881f, 0f, -0.02004881f, -0.08017082f, -0.18029277f, -0.32029268f, -0.5f };
                        break;
                    case 4:
                        GameUtilities.trackShapeDerivative = new[] { 1f, 0.490635f, 0.16034164f, 0.010025169f, 0.04009762f, 0.25047657f, 0.04009762f, 0.010025169f, 0.16034164f, 0.490635f, 1f };
                        break;
                    case 5:
                        GameUtilities.trackShapeDerivative = new[] { -1f, -0.8f, -0.6f, -0.4f, -0.2f, 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };
                        break;
                    case 6:
                        GameUtilities.trackShapeDerivative = new[] { 1f, 0.8f, 0.6f, 0.4f, 0.2f, 0f, -0.2f, -0.4f, -0.6f, -0.8f, -1f };
                        break;
                    case 7:
                        GameUtilities.trackShapeDerivative = new[] { 0f, 0.58778524f, 0.95105654f, 0.95105654f, 0.58778524f, 0f, -0.58778524f, -0.95105654f, -0.95105654f, -0.58778524f, 0f };
                        break;
                    default:
                        GameUtilities.trackShapeDerivative = new float[11];
                        break;
                }
            }
            else
            {
                // Reads eleven keys, Shape0 to Shape10. Commas are turned into dots, and each
                // value is multiplied by 2.5; missing or unparsable values give 0. Example: Shape3
                // = "0,4" becomes 0.4 and then 1.0.
                for (int i = 0; i < 11; ++i)
                {
                    float curve = 0f;
                    string data = header.ContainsKey("Shape" + i) ? header["Shape" + i].Replace(',', '.') : "0";
                    GameUtilities.trackShapeDerivative[i] = (Single.TryParse(data, out curve) ? curve : 0f) * 2.5f;
                }
            }

            // The eleven-point array is passed through HeightToDerivative before TransformShape.
            // The two road containers are then raised by the first and last entries of
            // trackShapeValues, the outer ends of the profile.
            GameUtilities.trackShapeDerivative = GameUtilities.HeightToDerivative(GameUtilities.trackShapeDerivative);
            GameUtilities.planeTransform.TransformShape();
            GameObject.Find("RoadContainerLeft").transform.Translate(
                new Vector3(0f, GameUtilities.trackShapeValues[0], 0f));
            GameObject.Find("RoadContainerRight").transform.Translate(
                new Vector3(0f, GameUtilities.trackShapeValues[10], 0f));

            // Get sequence info
            SequenceInfo seqInfo = parser.GetInfo();
            GameUtilities.engine.progressScript.seqTotalDust = seqInfo.totalDust;
            // Hold stars count toward the star total together with normal stars.
            GameUtilities.engine.progressScript.seqTotalStar = seqInfo.totalStar + seqInfo.totalStarHold;

            // Hard mode adds the hard-only obstacle counts to the regular ones but counts only
            // hard powerups. This matches ProcessHardMode, which removes regular powerups and
            // promotes hard-only ids in that mode.
            bool hard = GameUtilities.engine.Difficulty == GameDifficulty.Hard;
            GameUtilities.engine.progressScript.totalObstFront = hard ? seqInfo.obstacleFrontHard + seqInfo.obstacleFront : seqInfo.obstacleFront;
            GameUtilities.engine.progressScript.totalObstBack = hard ? seqInfo.obstacleBackHard + seqInfo.obstacleBack : seqInfo.obstacleBack;
            GameUtilities.engine.progressScript.totalObstSide = hard ? seqInfo.obstacleSideHard + seqInfo.obstacleSide : seqInfo.obstacleSide;
            GameUtilities.engine.progressScript.totalOrbs = hard ? seqInfo.powerUpHard : seqInfo.powerUp;

            // Get the list of the sequence events and merge it with the seg events
            List<Event> list = parser.getListOfEvents();

            // Order matters: ProcessHardMode runs first, so collectibleStars sees promoted ids.
            // For example, in hard mode obstacle 111 becomes 11 and counts, while the original 11
            // is gone; in other modes 111 is removed.
            ProcessHardMode(list);

            // Loading collectible star positions
            collectibleStars = FindCollectibleStars(list);

            // Make star positions relative
            ProcessStarEvents(list);

            // Generate Aya events
            GenerateAyaEvent(list);

            // Find track end
            musicEnd = FindEnd(list);

            // Beat events join after FindEnd and GenerateAyaEvent, so an END among them does not
            // set musicEnd and they do not affect the generated CUSTOM spacing.
            list.AddRange(sebParser.getListOfEvents());

            // ProcessSpecialEvents must run before the queue fires animation 320, because
            // ProcessAnimation instantiates specialPrefabs[320] without checking for it.
            ProcessSpecialEvents(list);

            // Get the list of the kits used
            kitsList = GetKitsList(list);

            int lane = 3;
            if (header.ContainsKey("InitialLane"))
            {
                if (!Int32.TryParse(header["InitialLane"], out lane))
                {
                    lane = 3;
                }

                // The header lane is clamped to 1..5, and a parse failure falls back to 3. For
                // example, "7" becomes 5 and "abc" becomes 3.
                lane = lane < 1 ? 1 : (lane > 5 ? 5 : lane);
            }
            // Lanes are stored minus 0.5, the same convention the spawn helpers use for
            // trackPosition, so lane 3 gives a default lane of 2.5.
            GameUtilities.engine.defaultLane = lane - 0.5f;
            GameUtilities.playerObject.transform.position = new Vector3(GameUtilities.GetLaneCoord(lane - 0.5f), 0, 0);

            // Seq loading done
            GameUtilities.seqLoaded = true;

            // Remove events before music offset
            if (GameUtilities.engine.musicOffset > 0f)
                list.RemoveAll(e => e.getTime() < GameUtilities.engine.musicOffset * 1000 && IsTimedEvent(e));

            // With debugEvent on, debugQueue receives clones of the processed list, so its times
            // stay unshifted after BuildQueue mutates the other clones.
            if (debugEvent)
            {
                eventQueue = new Queue<Event>(parser.getListOfEvents());
                debugQueue = new Queue<Event>(CloneList(list));
                nextEventDebug = debugQueue.Peek();
            }

            // Wait for kit loading
            while (!GameUtilities.engine.kitsLoaded)
            {
                // Waits one frame at a time until the engine reports kitsLoaded. BuildQueue below
                // runs events at or before time zero right away, and the obstacle and element
                // handlers return early without a current kit.
                yield return null;
            }

            // Create and sort the queue of events
            eventQueue = BuildQueue(CloneList(list));

            // Update event queue processing
            nextEvent = eventQueue.Peek();

            // Records which sequence and beat files are now loaded in GameUtilities.
            GameUtilities.lastSeb = sebPath;
            GameUtilities.lastSeq = seqPath;

            // Launch spawn system coroutine (needed after reset events)
            StartSpawnCoroutine();

            // Removing trackBundle means a later load without a new bundle key goes through the
            // file paths.
            LoadSceneHelper.Instance.Remove("trackBundle");
        }
        else
        {
            // The path is not valid! Back to level selection
            Debug.LogWarning("Failed to load seq");
            // A failed read fades back to the Menus scene with an error text when ScreenFade
            // exists, and otherwise loads LoadingScene directly.
            if (ScreenFade.Instance != null)
            {
                ScreenFade.Instance.FadeIn(0.5f, "Menus");
                ScreenFade.Instance.SetText("Error", "Failed to load sequence");
            }
            else
            {
                SceneManager.LoadScene("LoadingScene");
            }
        }
    }

    /// <summary>
    /// Downloads the clip at the given URL with WWW, waits until the download finishes, and assigns
    /// the clip to the source. A clip shorter than 3 s shows a message for 5 unscaled seconds, so
    /// the wait also runs at timeScale 0, then fades to Menus. Otherwise loopTime is the clip
    /// length minus one second. trackLoaded is set in both cases.
    /// </summary>
    private IEnumerator LoadMusic(string path, AudioSource source)
    {
        // Start a download of the given URL
        WWW file = new WWW(path);
        yield return file;

        // assign the downloaded AudioClip to the audioSource and play it
        source.clip = file.GetAudioClip(false, true);

        if (source.clip.length < 3)
        {
            Debug.LogWarning("AudioClip is too short");
            ScreenFade.Instance.SetText("AudioClip is too short!", "");
            float wait = 0f;
            while (wait < 5f)
            {
                yield return null;
                wait += Time.unscaledDeltaTime;
            }
            ScreenFade.Instance.FadeIn(0.5f, "Menus");
        }
        else
        {
            GameUtilities.loopTime = source.clip.length - 1f;
        }
        file.Dispose();
        GameUtilities.trackLoaded = true;
    }

    /// <summary>
    /// Per-frame loop that runs until GameUtilities.stopped is set. It first wraps the audio around
    /// loopTime, then dispatches every due event, then the debug queue. Events are compared against
    /// GetCurrentAudioTime, while the wrap check uses the time without looping.
    /// </summary>
    private IEnumerator SpawnCoroutine()
    {
        for (; ; )
        {
            float audioTime = GameUtilities.GetCurrentAudioTime();
            float rawAudioTime = GameUtilities.GetCurrentAudioTimeWithoutLoop();

            // Loop the music once it passes the loop point
            if (rawAudioTime > GameUtilities.loopTime)
            {
                // Example: with loopTime 179 and a raw time of 179.02, playback jumps to 0.02 and
                // loopCount goes up by one.
                GameUtilities.audioObject.time = rawAudioTime - GameUtilities.loopTime;
                GameUtilities.loopCount++;
            }

            // Adding ~immediate events before the following step
            if (!end && nextEvent != null)
            {
                try
                {
                    // Runs every event whose shifted time has passed this frame. If an exception
                    // occurs during processing, the catch logs it and ends spawning for the rest of
                    // the level.
                    while (!end && audioSource != null && (nextEvent.getTime() / 1000f) < audioTime)
                    {
                        // Each due event is dequeued before the next head is peeked. When the last
                        // one goes, end becomes true and later frames skip dispatch.
                        ProcessEvent(eventQueue.Dequeue());
                        if (eventQueue.Count > 0)
                            nextEvent = eventQueue.Peek();
                        else
                            end = true;
                        if (audioSource == null)
                            end = true;
                        if (nextEvent == null)
                            end = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    end = true;
                }
            }

            // Adding debug events
            if (debugEvent && debugQueue.Count > 0)
            {
                // Debug events use unshifted times and are compared with audioSource.time
                // directly, so they print at the beat itself rather than at spawn time.
                while (debugQueue.Count > 0 && nextEventDebug.getTime() / 1000f < audioSource.time)
                {
                    DebugEvent(debugQueue.Dequeue());
                    if (debugQueue.Count > 0)
                        nextEventDebug = debugQueue.Peek();
                    else
                        end = true;
                }
            }

            // End coroutine
            if (GameUtilities.stopped)
            {
                // Checked after dispatch, so events that are due in the same frame as the stop are
                // still processed.
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Prints type, zone and raw time in green. GetTime with adjustTime false returns the stored
    /// time unchanged.
    /// </summary>
    private void DebugEvent(Event e)
    {
        string s = "Event{";
        s += "Type: ";
        s += e.getType().ToString();
        s += " | Param: ";
        s += e.getZone().ToString();
        s += " | Time: ";
        s += GetTime(e, false).ToString();
        s += "}";
        GameUtilities.DebugText(s, Color.green, new Vector3());
    }

    /// <summary>
    /// Every event is first passed to AyaYellAnimations, whatever its type, and then dispatched.
    /// Events arrive at their shifted time; spawn helpers call GetTime to restore the beat time for
    /// the object they create.
    /// </summary>
    private void ProcessEvent(Event e)
    {
        AyaYellAnimations.Instance.ProcessEvent(e);

        switch (e.getType())
        {
            case EventType.ANGLE:
                GameUtilities.engine.Tilt(e.getAngle());
                break;

            case EventType.BIG_ELEMENT:
                AddGiantElement(e);
                break;

            case EventType.BORDER:
                // LEFT or RIGHT enable one border, NONE disables both, and any other value enables
                // both. Each case that enables a border calls PlayerMove.CheckGoal.
                switch (e.getBorderType())
                {
                    case BorderType.LEFT:
                        GameUtilities.engine.BorderLStatus = true;
                        PlayerMove.Instance.CheckGoal();
                        break;
                    case BorderType.RIGHT:
                        GameUtilities.engine.BorderRStatus = true;
                        PlayerMove.Instance.CheckGoal();
                        break;
                    case BorderType.NONE:
                        GameUtilities.engine.BorderLStatus = false;
                        GameUtilities.engine.BorderRStatus = false;
                        break;
                    default:
                        GameUtilities.engine.BorderLStatus = true;
                        GameUtilities.engine.BorderRStatus = true;
                        PlayerMove.Instance.CheckGoal();
                        break;
                }
                break;

            case EventType.NO_BORDER:
                // Mirror of BORDER: LEFT or RIGHT disable one side, and other values disable both.
                // NONE here enables both borders and calls CheckGoal.
                switch (e.getBorderType())
                {
                    case BorderType.LEFT:
                        GameUtilities.engine.BorderLStatus = false;
                        break;
                    case BorderType.RIGHT:
                        GameUtilities.engine.BorderRStatus = false;
                        break;
                    case BorderType.NONE:
                        GameUtilities.engine.BorderLStatus = true;
                        GameUtilities.engine.BorderRStatus = true;
                        PlayerMove.Instance.CheckGoal();
                        break;
                    default:
                        GameUtilities.engine.BorderLStatus = false;
                        GameUtilities.engine.BorderRStatus = false;
                        break;
                }
                break;

            case EventType.DUST:
                AddDust(e);
                break;

            case EventType.ELEMENT:
                AddElement(e);
                break;

            case EventType.END:
                GameUtilities.engine.LaunchScoreTransition();
                break;

            case EventType.KIT:
                // Only kits with a positive time are applied. The speed field holds the kit's
                // duration in seconds, written by GetKitsList.
                if (e.getTime() > 0)
                    GameUtilities.engine.ApplyKit(e.getTime(), e.getSpeed());
                break;

            case EventType.PREKIT:
                // GetKitsList renumbers kits from 1, so subtracting one gives the zero-based index
                // into kitsList.
                GameUtilities.engine.LoadKit(e.getKit() - 1);
                break;

            case EventType.NO_EVENT:
            default:
                break;

            case EventType.OBSTACLE:
                // Obstacle ids 20 and 21 are control ids that never spawn an obstacle: 20 turns
                // the yell status off and 21 calls TrailerEnd.
                if (e.getID() == 20)
                {
                    AyaYellAnimations.Instance.status = false;
                    break;
                }

                if (e.getID() == 21)
                {
                    GameUtilities.engine.TrailerEnd();
                    break;
                }

                AddObstacle(e);
                break;

            case EventType.SPEED:
                float speed = e.getSpeed();
                GameUtilities.moveScript.speed = speed;
                // Texture scrolling runs at one twentieth of the move speed, so speed 10 scrolls
                // at 0.5.
                TextureScroll.speed = speed / 20f;

                if(GameUtilities.engine != null)
                GameUtilities.engine.ChangeSpeed(e.getSpeed());
                break;

            case EventType.STAR:
                AddStar(e);
                break;

            case EventType.TILT:
                GameUtilities.engine.TiltBorders(e.getTilt(), e.getTilt());
                break;

            case EventType.CURVE:
                // A curve of 0 restores the current kit's road curves, and 1 sets a fixed profile
                // on both sides. Any other value keeps the current arrays, but both transforms
                // still call ProcessValues.
                if (e.getCurve() == 0f)
                {
                    GameUtilities.engine.transformLeft.derivative = GameUtilities.engine.CurrentKit.kitMetadata.GetRoadCurve(true);
                    GameUtilities.engine.transformRight.derivative = GameUtilities.engine.CurrentKit.kitMetadata.GetRoadCurve(false);
                }
                else if (e.getCurve() == 1f)
                {
                    GameUtilities.engine.transformLeft.derivative = new[] { 10.5f, 0.46f, -2.8f, -4.79f, -6f, -6.58f, -6.61f, -6.09f, -4.96f, -3.07f, 0f };
                    GameUtilities.engine.transformRight.derivative = new[] { 10.5f, 0.46f, -2.8f, -4.79f, -6f, -6.58f, -6.61f, -6.09f, -4.96f, -3.07f, 0f };
                }
                GameUtilities.engine.transformLeft.ProcessValues();
                GameUtilities.engine.transformRight.ProcessValues();
                break;

            case EventType.SHAKE:
                GameUtilities.engine.ToggleShake(e.isStartShake());

                break;

            case EventType.TUTO:
                // Tutorial animation
                int index = e.getID();
                // Indexes outside tutorialAnimations are ignored. For valid ones, the prefab is
                // always instantiated, but index 11 only plays its animation when touch pressure
                // is supported.
                if (index >= 0 && tutorialAnimations.Length > index)
                {
                    GameObject tuto = Instantiate(tutorialPrefab);
                    tuto.transform.SetParent(warningContainer.transform, false);

                    if (index != 11 || touchPressureSupport)
                    {
                        tuto.GetComponent<Animator>().Play(tutorialAnimations[index], -1, 0f);
                    }
                }

                break;

            case EventType.ANIMATION:
                ProcessAnimation(e);
                break;

            case EventType.PRESET:
                GameUtilities.engine.ChangeBorderPreset(e.getID());
                break;
        }
    }

    /// <summary>
    /// Filters obstacles by difficulty, editing the list in place. Hard mode removes ids 11 to 13
    /// and moves ids 100 to 199 down by 100, so 105 becomes 5 and 111 becomes 11. Other modes
    /// delete ids 100 to 199 and keep everything else.
    /// </summary>
    private void ProcessHardMode(List<Event> l)
    {
        if (GameUtilities.engine.Difficulty == GameDifficulty.Hard)
        {
            // Removes powerups in hard mode
            l.RemoveAll(e => e.getType() == EventType.OBSTACLE && (e.getID() == 11
                                                                   || e.getID() == 12
                                                                   || e.getID() == 13));

            l.FindAll(e => e.getType() == EventType.OBSTACLE && e.getID() > 99 && e.getID() < 200)
                    .ForEach(e => e.setID(e.getID() - 100));
        }
        else
        {
            l.RemoveAll(e => e.getType() == EventType.OBSTACLE && e.getID() > 99 && e.getID() < 200);
        }
    }

    /// <summary>
    /// The new list holds the same Event objects as l, so the time shifts below change the caller's
    /// events. Callers therefore pass CloneList output. Before sorting, any event whose shifted
    /// time is at or below zero is processed immediately and removed. List.OrderBy is stable, so
    /// events with equal times keep their list order.
    /// </summary>
    private Queue<Event> BuildQueue(List<Event> l)
    {
        List<Event> clone = new List<Event>(l);
        // Example with the default offsets: an obstacle at 5000 ms moves to 3000 ms and a star at
        // 5000 ms moves to 4000 ms. SPEED, KIT and other untimed events keep their time.
        clone.FindAll(e => IsTimedEvent(e)).ForEach(e =>
        {
            if (e.getType() == EventType.STAR)
                e.setTime(e.getTime() - (long)(this.starTimeOffset * 1000f));
            else
                e.setTime(e.getTime() - (long)(this.eventTimeOffset * 1000f));
        });

        // Directly execute events at time 0
        foreach (Event e in clone)
        {
            // These run in list order, not time order, while eventQueue is still the previous
            // queue or null. For example, an obstacle at 1500 ms with a 2 s offset lands at -500
            // ms and spawns here.
            if (e.getTime() <= 0)
                ProcessEvent(e);
        }

        //cut event that will never be executed
        clone.RemoveAll(e => e.getTime() <= 0);

        // Create sorted list of speed change
        speedChanges = clone.FindAll(e => e.getType() == EventType.SPEED).OrderBy(e => e.getTime()).ToList();

        // Sort the events for the queue

        return new Queue<Event>(
                clone.OrderBy(e => e.getTime()).ToList());
    }

    /// <summary>
    /// Fills long silences with CUSTOM events, which ProcessEvent only forwards to
    /// AyaYellAnimations. Events are walked in list order. Whenever the time since the previous
    /// point exceeds the current gap (starting at 4000 ms), a CUSTOM event goes a random step ahead
    /// and the allowed gap grows by 4000 ms. New events are appended unsorted; BuildQueue sorts
    /// them later.
    /// </summary>
    private void GenerateAyaEvent(List<Event> l)
    {
        List<Event> ayaEvents = new List<Event>();

        if (l.Count > 0)
        {
            int previousTime = (int)l[0].getTime();

            foreach (Event e in l)
            {
                int time = (int)e.getTime();
                int gap = 4000;

                while (time - previousTime > gap)
                {
                    // Random.Range with ints excludes the maximum. The first step is 2000 to 3499
                    // ms, the second 6000 to 7499, and the third 7000 to 11499. For example,
                    // events at 0 and 10000 with a first step of 3000 add one CUSTOM at 3000; 7000
                    // is then not above 8000, so the walk stops.
                    previousTime = previousTime + UnityEngine.Random.Range(Mathf.Min(7000, gap - 2000), gap - 500);

                    Event ayaEvent = new Event();
                    ayaEvent.setType(EventType.CUSTOM);
                    ayaEvent.setTime(previousTime);
                    gap += 4000;

                    ayaEvents.Add(ayaEvent);
                }

                previousTime = time;
            }
        }

        l.AddRange(ayaEvents);
    }

    /// <summary>
    /// Creates a new Event from each entry through the Event(Event) constructor, so the returned
    /// list holds different objects from l and list-level changes to one do not affect the other.
    /// </summary>
    private List<Event> CloneList(List<Event> l)
    {
        List<Event> clone = new List<Event>();
        foreach (Event e in l)
        {
            clone.Add(new Event(e));
        }
        return clone;
    }

    /// <summary>
    /// Only these types get the lead-time shift and the musicOffset cut. Since &amp;&amp; binds
    /// tighter than ||, the even-value test applies only to ANIMATION: animation 200 is timed, 201
    /// is not.
    /// </summary>
    private bool IsTimedEvent(EventType type, int anim = 0)
    {
        return type == EventType.OBSTACLE
               || type == EventType.STAR
               || type == EventType.DUST
               || type == EventType.ELEMENT
               || type == EventType.BIG_ELEMENT
               || type == EventType.ANIMATION && anim % 2 == 0;
    }

    private bool IsTimedEvent(Event e)
    {
        return this.IsTimedEvent(e.getType(), e.getAnimation());
    }

    /// <summary>
    /// Undoes the BuildQueue shift for timed events to get the beat time in milliseconds; untimed
    /// events and adjustTime false return the stored time. Example: an obstacle queued at 3000 ms
    /// with a 2 s offset returns 5000.
    /// </summary>
    private long GetTime(Event e, bool adjustTime = true)
    {
        return (long)(adjustTime
                   ? IsTimedEvent(e)
                         ? e.getTime() + 1000f * (e.getType() == EventType.STAR ? starTimeOffset : eventTimeOffset)
                         : e.getTime()
                   : e.getTime());
    }

    /// <summary>
    /// Runs animation events by id. Ids 100 to 108 go to the character animator, 150 and 152 set
    /// the yell status, 200 to 216 control camera zoom and shake, 320 spawns the special prefab,
    /// and 322 to 334 drive BearAnimator, acting only when BearAnimator.Instance exists.
    /// </summary>
    private void ProcessAnimation(Event e)
    {
        int animID = (int)(e.getAnimation() + 0.5f);
        float zone = e.getZone();

        // Odd ids map onto the even id below them, so 201 runs case 200. Odd ANIMATION events are
        // untimed and fire at their stored time, while even ones fire eventTimeOffset earlier.
        animID -= animID % 2; // ignore out in/out event

        switch (animID)
        {
            // Character Animation
            case 100:
                // Aya Walk Back
                GameUtilities.characterAnimator.WarnSide(WarningSide.Back);
                break;
            case 102:
                // Aya Walk Left
                GameUtilities.characterAnimator.WarnSide(WarningSide.Left);
                break;
            case 104:
                // Aya Walk Right
                GameUtilities.characterAnimator.WarnSide(WarningSide.Right);
                break;
            case 106:
                // Aya Walk Front
                GameUtilities.characterAnimator.WarnSide(WarningSide.Front);
                break;
            case 108:
                GameUtilities.characterAnimator.LookEachOther();
                break;

            // Yell status
            case 150:
                AyaYellAnimations.Instance.status = false;
                break;
            case 152:
                AyaYellAnimations.Instance.status = true;
                break;

            // Cammanager
            case 200:
                // Camera coroutines run on this component, so Reset's StopAllCoroutines also cuts
                // them short.
                StartCoroutine(GameUtilities.engine.ZoomCamera(1f, 2f, 0.8f));
                break;
            case 202:
                StartCoroutine(GameUtilities.engine.DezoomCamera(1f, 2f, 1f));
                break;
            case 210:
                GameUtilities.engine.ToggleShake(false);
                break;
            case 212:
                GameUtilities.engine.PlayShake("ShakeEarthquake");
                break;
            case 214:
                GameUtilities.engine.PlayShake("ShakeCamNuclearExplosion");
                break;
            case 216:
                GameUtilities.engine.PlayShake("ShakeCamDizzy");
                break;

            // Special
            case 320:
                // specialPrefabs[320] exists only if ProcessSpecialEvents found animation 320 or
                // 321 while loading.
                GameObject bear = Instantiate(specialPrefabs[320]);
                bear.transform.SetParent(GameUtilities.fixedObstacleContainer.transform, false);
                break;

            // Obstacles
            case 322: // Bear sleep
                if (BearAnimator.Instance != null)
                {
                    BearAnimator.Instance.StopBear();
                }
                break;
            case 324:
                if (BearAnimator.Instance != null)
                {
                    // Places a small circle obstacle at the player's current track position with a
                    // 3 s timed lifespan. It cannot be jumped and checks collisions through its
                    // own coroutine, timed to this event's beat.
                    zone = GameUtilities.GetPlayerTrackPosition();

                    // Add small obstacle
                    GameObject g = Instantiate(obstacleSmallPrefab);
                    g.transform.SetParent(GameUtilities.fixedObstacleContainer.transform, false);
                    ObstacleScript os = g.GetComponent<ObstacleScript>();

                    // trigger the autodestroy
                    DestroyElement d = g.GetComponent<DestroyElement>();
                    d.mode = ElementDestroyMode.DestroyModeTime;
                    d.lifespan = 3f;
                    d.Init();
                    os.objectTime = GetTime(e) / 1000f;
                    os.type = ObstacleType.CIRCLE;
                    os.objectSize = 1f;
                    os.trackPosition = zone;
                    os.jumpable = false;
                    os.obstacle = true;
                    os.StartCoroutine(os.CheckCollision(fadeAfterCollision: true));

                    BearAnimator.Instance.Bite(GameUtilities.GetTrackPosition(zone));
                }
                break;
            case 326:
                if (BearAnimator.Instance != null)
                {
                    // Same setup as the previous case, but the obstacle is larger (1.5) and sits
                    // at fixed track position 1.5; the next case uses 3.5.
                    zone = GameUtilities.GetPlayerTrackPosition();

                    // Add small obstacle
                    GameObject g = Instantiate(obstacleSmallPrefab);
                    g.transform.SetParent(GameUtilities.fixedObstacleContainer.transform, false);
                    ObstacleScript os = g.GetComponent<ObstacleScript>();

                    // trigger the autodestroy
                    DestroyElement d = g.GetComponent<DestroyElement>();
                    d.mode = ElementDestroyMode.DestroyModeTime;
                    d.lifespan = 3f;
                    d.Init();
                    os.objectTime = GetTime(e) / 1000f;
                    os.type = ObstacleType.CIRCLE;
                    os.objectSize = 1.5f;
                    os.trackPosition = 1.5f;
                    os.jumpable = false;
                    os.obstacle = true;
                    os.StartCoroutine(os.CheckCollision(fadeAfterCollision: true));

                    BearAnimator.Instance.Strike(true, GameUtilities.GetTrackPosition(1.5f));
                }
                break;
            case 328:
                if (BearAnimator.Instance != null)
                {
                    zone = GameUtilities.GetPlayerTrackPosition();

                    // Add small obstacle
                    GameObject g = Instantiate(obstacleSmallPrefab);
                    g.transform.SetParent(GameUtilities.fixedObstacleContainer.transform, false);
                    ObstacleScript os = g.GetComponent<ObstacleScript>();

                    // trigger the autodestroy
                    DestroyElement d = g.GetComponent<DestroyElement>();
                    d.mode = ElementDestroyMode.DestroyModeTime;
                    d.lifespan = 3f;
                    d.Init();
                    os.objectTime = GetTime(e) / 1000f;
                    os.type = ObstacleType.CIRCLE;
                    os.objectSize = 1.5f;
                    os.trackPosition = 3.5f;
                    os.jumpable = false;
                    os.obstacle = true;
                    os.StartCoroutine(os.CheckCollision(fadeAfterCollision: true));

                    BearAnimator.Instance.Strike(false, GameUtilities.GetTrackPosition(3.5f));
                }
                break;
            case 330:
                if (BearAnimator.Instance != null)
                {
                    BearAnimator.Instance.Smash(GameUtilities.GetTrackPosition(zone));
                }
                break;
            case 332:
                if (BearAnimator.Instance != null)
                {
                    BearAnimator.Instance.Growl();
                }
                break;
            case 334:
                if (BearAnimator.Instance != null)
                {
                    BearAnimator.Instance.Tired();
                }
                break;
            default:
                break;
        }
    }

    // Add obstacle at song time position and zone position
    private void AddObstacle(Event e)
    {
        // Obstacles need a current kit; without one the event is dropped with a warning.
        if (GameUtilities.engine.CurrentKit == null)
        {
            Debug.LogWarning("Invalid kit");
            return;
        }

        // Circles go to SpawnSimple, which reports front spawns itself. Squares go to SpawnDouble
        // and report a back spawn here, and both triangle types go to SpawnMoving and report a
        // side spawn. Every spawn receives the beat time from GetTime.
        switch (e.getObstacleType())
        {
            case ObstacleType.CIRCLE:
                this.SpawnSimple(e.getZone(), GetTime(e), e.getScale(),
                                new Vector3(e.getOffsetX(), e.getOffsetY(), 0f), e.getID(), e.getSize());
                break;
            case ObstacleType.NO_OBSTACLE:
                break;
            case ObstacleType.SQUARE:
                this.SpawnDouble(e.getZone(), GetTime(e), e.getScale(), new Vector3(e.getOffsetX(), e.getOffsetY(), 0f), e.getID(), e.getSize());
                if (GameUtilities.engine != null && GameUtilities.engine.progressScript != null)
                    GameUtilities.engine.progressScript.ProgressUpdate(ProgressEventType.ObstacleBackSpawn);
                break;
            case ObstacleType.TRIANGLE_DOWN:
                this.SpawnMoving(e.getZone(), GetTime(e),
                                false, e.getScale(), new Vector3(e.getOffsetX(), e.getOffsetY(), 0f), e.getID());
                if (GameUtilities.engine != null && GameUtilities.engine.progressScript != null)
                    GameUtilities.engine.progressScript.ProgressUpdate(ProgressEventType.ObstacleSideSpawn);
                break;
            case ObstacleType.TRIANGLE_UP:
                this.SpawnMoving(e.getZone(), GetTime(e),
                                true, e.getScale(), new Vector3(e.getOffsetX(), e.getOffsetY(), 0f), e.getID());
                if (GameUtilities.engine != null && GameUtilities.engine.progressScript != null)
                    GameUtilities.engine.progressScript.ProgressUpdate(ProgressEventType.ObstacleSideSpawn);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ids below 9 spawn a regular obstacle with a lane warning. Ids 11, 12, 13 and 22 spawn a
    /// powerup placed by GetSpawnCoordinates, with a sound and a wider warning. Any other id spawns
    /// nothing.
    /// </summary>
    private void SpawnSimple(float lane, float time, float scale, Vector3 offset, int id = 0, int size = 1)
    {
        if (id < 9)
        {
            float adjustPos = 0f;

            // Size 5 is moved to lane 3, size 2 is shifted half a lane, and any other size is
            // forced to 1.
            switch (size)
            {
                // Centered large square
                case (5):
                    lane = 3f;
                    break;
                // Half large square
                case (2):
                    adjustPos = 0.5f;
                    break;
                // Small square
                default:
                    size = 1;
                    break;
            }

            GameObject g = Instantiate(this.obstacleSmallPrefab);
            ObstacleScript script = g.GetComponent<ObstacleScript>();
            script.seqScale = scale;
            script.seqOffset = offset;
            script.type = ObstacleType.CIRCLE;
            script.size = size;
            // Example: lane 2 with size 2 gives trackPosition 2.0 and objectSize 1.0; lane 4 with
            // size 1 gives 3.5 and 0.5.
            script.trackPosition = lane - 0.5f + adjustPos;
            script.objectTime = time / 1000;
            script.objectSize = 0.5f * size;
            script.jumpable = true;
            // While eventQueue is null, as during the first BuildQueue, the plain current speed is
            // used instead of the speed averaged over the lead window.
            script.adjustedSpeed = eventQueue == null ? GameUtilities.GetCurrentSpeed() : GetAdjustedSpeed((long)time, speedChanges);
            script.initId(id);
            AddWarning(warningSimple, lane, false, size);
            if (GameUtilities.engine != null && GameUtilities.engine.progressScript != null)
                GameUtilities.engine.progressScript.ProgressUpdate(ProgressEventType.ObstacleFrontSpawn);
        }
        else if (id == 11 || id == 12 || id == 13 || id == 22)
        {
            float adjustedSpeed = eventQueue == null ? GameUtilities.GetCurrentSpeed() : GetAdjustedSpeed((long)time, speedChanges);
            GameObject g = Instantiate(this.powerupPrefab);
            g.transform.SetParent(GameUtilities.movingObstacleContainer.transform, false);
            g.transform.Translate(GameUtilities.GetSpawnCoordinates(time / 1000f, lane - 0.5f, 0f, 1f, adjustedSpeed));
            Powerup script = g.GetComponent<Powerup>();
            script.powerupId = id - 11;
            script.seqScale = scale;
            script.seqOffset = offset;
            // Integer division: ids 11, 12 and 13 give type 0 and id 22 gives type 1; powerupId
            // becomes 0, 1, 2 or 11.
            script.type = (PowerupType)(id / 11 - 1);
            script.trackPosition = lane - 0.5f;
            script.objectTime = time / 1000f;
            script.objectSize = 0.5f;
            script.jumpable = true;
            script.adjustedSpeed = adjustedSpeed;
            AddWarning(warningPowerup, lane, true);
            GameUtilities.engine.PlaySound("MegastarIncoming");
        }
    }

    /// <summary>
    /// Spawns a square obstacle. No lane warning or progress update happens here; AddObstacle
    /// reports the back spawn.
    /// </summary>
    private void SpawnDouble(float lane, float time, float scale, Vector3 offset, int id = 0, int size = 2)
    {
        GameObject g = Instantiate(this.obstacleBigPrefab);
        g.transform.SetParent(GameUtilities.movingObstacleContainer.transform, false);

        float adjustPos;
        // Size 1 stays in place; any other size is forced to 2 and shifted half a lane.
        switch (size)
        {
            // Small square
            case (1):
                adjustPos = 0f;
                break;
            // Large square
            default:
                size = 2;
                adjustPos = 0.5f;
                break;
        }

        ObstacleScript script = g.GetComponent<ObstacleScript>();
        script.seqScale = scale;
        script.seqOffset = offset;
        script.type = ObstacleType.SQUARE;
        script.trackPosition = lane + adjustPos - 0.5f;
        script.objectTime = time / 1000;
        script.objectSize = size / 2f;
        script.size = size;
        // Example: lane 3 with size 2 gives position 3.0, and 5.0 > 3.1 and 1.0 < 1.9, so fadeWait
        // becomes 0. Lane 1 with size 1 gives 0.5, 1.5 is not above 3.1, and the prefab's fadeWait
        // is kept.
        if (script.trackPosition + size > 3.1f && script.trackPosition - size < 1.9f)
            script.fadeWait = 0f; // Overlapping current pos, no wait

        script.fadeTime = 0.25f; // Fade faster than normal
        script.adjustedSpeed = eventQueue == null ? GameUtilities.GetCurrentSpeed() : GetAdjustedSpeed((long)time, speedChanges);
        script.initId(id);
    }

    private void SpawnMoving(float lane, float time, bool goingUp, float scale, Vector3 offset, int id = 0)
    {
        // The lane argument is ignored: upward obstacles use track position 2 and downward ones 4.
        // No adjustedSpeed is set here.
        lane = goingUp ? 2 : 4;
        GameObject g = Instantiate(this.obstacleMovePrefab);
        g.transform.SetParent(GameUtilities.movingObstacleContainer.transform, false);
        g.transform.position = new Vector3(0f, -20f, 0f);
        MovingObstacle script = g.GetComponent<MovingObstacle>();
        script.seqScale = scale;
        script.seqOffset = offset;
        script.type = goingUp ? ObstacleType.TRIANGLE_UP : ObstacleType.TRIANGLE_DOWN;
        script.trackPosition = lane;
        script.objectTime = time / 1000;
        script.objectSize = 1.5f;
        script.travelTime = 1f;
        script.movingUp = goingUp;
        script.initId(id);
        // goingUp selects warningMoveRight, otherwise warningMoveLeft.
        AddWarning(goingUp);
    }

    // Add Element piece event at selected time
    private void AddElement(Event e)
    {
        if (GameUtilities.engine.CurrentKit == null)
        {
            Debug.LogWarning("Invalid kit");
            return;
        }

        // Adding 0.5 then truncating rounds the zone to the nearest lane. Lanes 1, 2, 4 and 5
        // become track positions -5, -1, 6 and 10, and anything else, including 3, becomes 2.5.
        // Example: zone 3.6 becomes lane 4 and position 6.
        int lane = (int)(e.getZone() + 0.5f);
        float trackPos = 2.5f;
        switch (lane)
        {
            case (1):
                trackPos = -5f;
                break;
            case (2):
                trackPos = -1f;
                break;
            case (4):
                trackPos = 6f;
                break;
            case (5):
                trackPos = 10f;
                break;
            default:
                trackPos = 2.5f;
                break;
        }
        SpawnElement(trackPos, GetTime(e), e.getScale(), e.getID(),
            new Vector3(e.getOffsetX(), e.getOffsetY(), 0f), e.getObstacleType());
    }

    /// <summary>
    /// lane is already a track position here. The obstacle type only selects the prop kind, with
    /// anything other than square or triangle becoming a small prop.
    /// </summary>
    private void SpawnElement(float lane, float time, float scale, int id, Vector3 offset, ObstacleType type)
    {
        GameObject g = Instantiate(this.elementPrefab);
        ElementScript script = g.GetComponent<ElementScript>();
        script.seqScale = scale;
        script.seqOffset = offset;
        script.adjustedSpeed = eventQueue == null ? GameUtilities.GetCurrentSpeed() : GetAdjustedSpeed((long)time, speedChanges);

        switch (type)
        {
            case ObstacleType.SQUARE:
                script.type = PropType.PropLarge;
                break;
            case ObstacleType.TRIANGLE_UP:
                script.type = PropType.PropMoving;
                script.movingUp = true;
                break;
            case ObstacleType.TRIANGLE_DOWN:
                script.type = PropType.PropMoving;
                script.movingUp = false;
                break;
            case ObstacleType.NO_OBSTACLE:
            default:
                script.type = PropType.PropSmall;
                break;
        }
        script.trackPosition = lane;
        script.objectTime = time / 1000f;
        script.objectSize = 0.5f;
        script.InitId(id);
    }

    // Add Element piece event at selected time
    private void AddGiantElement(Event e)
    {
        if (GameUtilities.engine.CurrentKit == null)
        {
            Debug.LogWarning("Invalid kit");
            return;
        }

        Vector3 adjustPos = new Vector3(e.getOffsetX(), e.getOffsetY(), 0f);
        // Adding 0.1 before truncating only rounds values just below a whole number: 1.95 becomes
        // 2, but 1.85 stays 1. Lane 2 maps to 0 here, not -1 as in AddElement.
        int lane = (int)(e.getZone() + 0.1f);
        float trackPos;

        switch (lane)
        {
            case (1):
                trackPos = -5f;
                break;
            case (2):
                trackPos = 0f;
                break;
            case (4):
                trackPos = 5f;
                break;
            case (5):
                trackPos = 10f;
                break;
            default:
                trackPos = 2.5f;
                break;
        }

        SpawnGiantElement(GetTime(e), e.getScale(), (int)e.getBigElement(), adjustPos, trackPos);
    }

    private void SpawnGiantElement(float time, float scale, int index, Vector3 offset, float trackPosition)
    {
        GameObject g = Instantiate(this.bigElementPrefab);
        ElementBigScript script = g.GetComponent<ElementBigScript>();
        script.trackPosition = trackPosition;
        script.seqScale = scale;
        script.seqOffset = offset;
        script.objectTime = time / 1000f;
        script.adjustedSpeed = eventQueue == null ? GameUtilities.GetCurrentSpeed() : GetAdjustedSpeed((long)time, speedChanges);
        script.InitId(index);
    }

    /// <summary>
    /// Sets only the horizontal anchors of a warning so it covers size lanes from the given lane;
    /// the vertical anchors stay as in the prefab.
    /// </summary>
    private void AddWarning(GameObject warningPrefab, float lane, bool powerUp = false, float size = 1)
    {
        // The width of one lane as a fraction of the screen. At 1920x1080 the ratio is 1.778,
        // times 3.75 gives 6.667, so laneSize is 0.15. Lane 3 then spans 0.425 to 0.575, centred
        // on the screen.
        float laneSize = (1f / ((float)Screen.width / Screen.height * 3.75f));

        // With size 5 the lane becomes 1, so the warning spans 0.125 to 0.875 at laneSize 0.15,
        // centred like lane 3.
        if (size == 5f)
            lane = 1f; // Centered warning

        GameObject go = Instantiate(warningPrefab);
        go.transform.SetParent(warningContainer.transform, false);
        RectTransform rT = go.GetComponent<RectTransform>();
        Vector2 anchor = rT.anchorMin;

        // Powerup warnings spread outward by 20 percent around lane 3, so lane 5 is drawn at 5.4
        // and lane 1 at 0.6.
        if (powerUp)
            lane = 3f + (lane - 3f) * 1.2f;

        float leftSide = 0.5f + (lane - 3.5f) * laneSize;
        anchor.x = leftSide;
        rT.anchorMin = anchor;

        anchor = rT.anchorMax;
        anchor.x = leftSide + laneSize * size;
        rT.anchorMax = anchor;
    }

    // Add warning left/right moving obstacle (row of squares)
    private void AddWarning(bool leftToRight)
    {
        // Full-width warning tinted with warningColor; unlike the lane version, it sets no
        // anchors.
        GameObject go = Instantiate(leftToRight ? this.warningMoveRight : this.warningMoveLeft);
        go.transform.SetParent(warningContainer.transform, false);
        go.GetComponent<Image>().color = this.warningColor;
    }

    // Add star at selected time and position
    private void AddStar(Event e)
    {
        // Spawns a star or hold star, then draws links using the fields ProcessStarEvents filled
        // in. speed holds the gap in seconds to the next star, animation that star's zone, and kit
        // and tilt the zone and gap of the star after it. In combo mode, combo colours replace all
        // others.
        StarScript s;
        GameObject go;

        // Init star position
        Vector2 intpos = StarPosition((int)e.getZone());

        // Detect startype
        int holdTime = e.getID();
        // A positive id is the hold duration, and scale holds the end position index passed to the
        // container.
        if (holdTime > 0) // Long star
        {
            go = Instantiate(starHoldPrefab);
            StarHoldContainer c = go.GetComponent<StarHoldContainer>();

            // Child star script
            s = c.starScript;
            s.isHoldStar = true;
            s.starHoldTime = holdTime;
            s.SetColorNormal();
            s.isMulti = false;
            s.starTime = GetTime(e);

            // Container script
            go.transform.SetParent(GameUtilities.starsContainer.transform, false);
            go.transform.SetAsFirstSibling();
            c.SetPosition(intpos, StarPosition((int)e.getScale()));
        }
        else // Normal star
        {
            go = Instantiate(starPrefab);
            go.transform.SetParent(GameUtilities.starsContainer.transform, false);
            go.transform.SetAsFirstSibling();
            s = go.GetComponent<StarScript>();
            s.isMulti = false;
            s.SetPosition(intpos);
            s.starTime = GetTime(e);
        }

        // Add stars links
        int linkType = e.getSize();

        // Remaps the size written by ProcessStarEvents: 7 becomes 2, 4 becomes 0, and 5 and 6
        // become 3. A star with size 6 therefore gets multi colours but no link object.
        if (linkType == 7)
            linkType = 2;

        if (linkType == 4)
            linkType = 0;

        if (linkType == 5)
            linkType = 3;

        if (linkType == 6)
            linkType = 3;

        StarLink link1 = null;
        StarLink link2 = null;

        // Type 1 draws one link to the next star with goalTime equal to the gap. Types 2 and 3
        // mark the star as multi, and type 2 also adds a double-sprite link animated by SetMulti
        // that is not put into s.links.
        switch (linkType)
        {
            // 1 = normal link left
            case 1:
                GameObject ls = Instantiate(starLinkPrefab);
                ls.transform.SetParent(linkContainer, false);
                ls.transform.SetAsFirstSibling();
                link1 = ls.GetComponent<StarLink>();
                link1.SetPosition(intpos, StarPosition(e.getAnimation()));
                link1.goalTime = e.getSpeed();
                s.links.Add(link1);
                break;
            // 2 = new sprite + anim link left
            case 2:
                s.isMulti = true;
                s.SetColorMultitap();
                GameObject lls = Instantiate(starLinkPrefab);
                lls.transform.SetParent(linkContainer, false);
                lls.transform.SetAsFirstSibling();
                link1 = lls.GetComponent<StarLink>();
                link1.image.sprite = starLinkDouble;
                link1.SetPosition(intpos, StarPosition(e.getAnimation()));
                StartCoroutine(link1.SetMulti());
                break;
            // 3 = multi link
            case 3:
                s.isMulti = true;
                s.SetColorMultitap();
                break;
            // 4 = normal double link
            case 4:
                GameObject l1s = Instantiate(starLinkPrefab);
                l1s.transform.SetParent(linkContainer, false);
                l1s.transform.SetAsFirstSibling();
                link1 = l1s.GetComponent<StarLink>();
                link1.SetPosition(intpos, StarPosition(e.getAnimation()));
                link1.goalTime = e.getSpeed();
                s.links.Add(link1);

                GameObject l2s = Instantiate(starLinkPrefab);
                l2s.transform.SetParent(linkContainer, false);
                l2s.transform.SetAsFirstSibling();
                link2 = l2s.GetComponent<StarLink>();
                link2.SetPosition(intpos, StarPosition(e.getKit()));
                link2.goalTime = e.getTilt();
                s.links.Add(link2);

                link1.SetMultiColor();
                link2.SetMultiColor();
                break;
            // 5 = new sprite + anim link left + multi link
            case 5:
                s.isMulti = true;
                s.SetColorMultitap();
                GameObject l3s = Instantiate(starLinkPrefab);
                l3s.transform.SetParent(linkContainer, false);
                l3s.transform.SetAsFirstSibling();
                link1 = l3s.GetComponent<StarLink>();
                link1.SetPosition(intpos, StarPosition(e.getAnimation()));
                link1.goalTime = e.getSpeed();
                s.links.Add(link1);

                GameObject l4s = Instantiate(starLinkPrefab);
                l4s.transform.SetParent(linkContainer, false);
                l4s.transform.SetAsFirstSibling();
                link2 = l4s.GetComponent<StarLink>();
                link2.SetPosition(intpos, StarPosition(e.getKit()));
                link2.goalTime = e.getTilt();
                s.links.Add(link2);

                link1.SetMultiColor();
                link2.SetMultiColor();
                break;
            // 6 = normal link left + multi link
            case 6:
                s.isMulti = true;
                s.SetColorMultitap();
                GameObject l5s = Instantiate(starLinkPrefab);
                l5s.transform.SetParent(linkContainer, false);
                l5s.transform.SetAsFirstSibling();
                link1 = l5s.GetComponent<StarLink>();
                link1.SetPosition(intpos, StarPosition(e.getAnimation()));
                link1.goalTime = e.getSpeed();
                s.links.Add(link1);
                break;
            // 7 = multi link - new sprite link
            case 7:
                s.isMulti = true;
                s.SetColorMultitap();
                break;

            // 0 = no link
            default:
                break;
        }

        // In combo mode, all colors are ignored
        if (GameUtilities.engine.ComboMode)
        {
            s.SetColorCombo();
            if (link1 != null)
                link1.SetColorCombo();
            if (link2 != null)
                link2.SetColorCombo();
        }
    }

    /// <summary>
    /// Maps a zone index to grid coordinates. Indexes 0 to 2 keep their x and 3 to 5 shift right by
    /// one, all in row 0. Indexes above 5 wrap on a 7-wide grid using index plus one. Examples: 4
    /// gives (5,0), 6 gives (0,1) and 9 gives (3,1).
    /// </summary>
    private Vector2 StarPosition(int position)
    {
        return position > 5
                   ? new Vector2((position + 1) % 7, (position + 1) / 7)
                   : new Vector2(position > 2 ? position + 1 : position, 0f);
    }

    // Add dust at selected time and position
    private void AddDust(Event e)
    {
        // The zone is used directly as track position, with no half-lane offset. The spawn point
        // from GetSpawnCoordinates is lifted by 0.5.
        float adjustedSpeed = eventQueue == null ? GameUtilities.GetCurrentSpeed() : GetAdjustedSpeed(GetTime(e), speedChanges);
        GameObject g = Instantiate(this.dustPrefab);
        float z = e.getZone();
        Vector3 vector = GameUtilities.GetSpawnCoordinates(GetTime(e) / 1000f, z, 0f,
            DustScript.speedFactor, adjustedSpeed);
        vector.y += 0.5f;
        g.transform.Translate(vector);
        // SetParent keeps the world position here, since worldPositionStays defaults to true, so
        // the translated spot survives parenting.
        g.transform.SetParent(GameUtilities.fixedObstacleContainer.transform);
        DustScript script = g.GetComponent<DustScript>();
        script.trackPosition = z;
        script.adjustedSpeed = adjustedSpeed;
        script.dustTime = GetTime(e) / 1000f;
    }

    /// <summary>
    /// Returns the raw times in seconds of obstacles with ids 11, 12 and 13 in list order; it runs
    /// before any offset shift.
    /// </summary>
    private List<float> FindCollectibleStars(List<Event> l)
    {
        return l.FindAll(e => e.getType() == EventType.OBSTACLE
                                    && (e.getID() == 11
                                        || e.getID() == 12
                                        || e.getID() == 13))
            .ConvertAll(e => e.getTime() / 1000f);
    }

    /// <summary>
    /// Returns the time in seconds of the first END event in list order.
    /// </summary>
    private float FindEnd(List<Event> l)
    {
        return l.FirstOrDefault(e => e.getType() == EventType.END).getTime() / 1000f;
    }

    // Get the next star event occuring in startPeek time
    private Event NextStar(Event e)
    {
        long limit = e.getTime() + (long)starPeek * 1000;
        Queue<Event> c = new Queue<Event>(eventQueue);

        Event next = c.Dequeue();

        while (!(next.getTime() > limit || next.getType() == EventType.STAR || c.Count <= 0))
        {
            next = c.Dequeue();
        }
        if (next.getTime() <= limit && next.getType() == EventType.STAR)
        {
            Event c1 = c.Dequeue();

            long max = next.getTime() + starMultiLinkSync;
            while (!(c1.getTime() > limit || c1.getType() == EventType.STAR || c.Count <= 0))
            {
                c1 = c.Dequeue();
            }
        }
        return (next.getTime() <= limit && next.getType() == EventType.STAR) ? next : null;
    }

    /// <summary>
    /// Collects distinct animation values mapped to their even id. If 320 appears, for example from
    /// a 321 event, the Prefabs/Bear resource is loaded once into specialPrefabs for
    /// ProcessAnimation.
    /// </summary>
    private void ProcessSpecialEvents(List<Event> list)
    {
        List<int> animationIds = list.Where(e => e.getType() == EventType.ANIMATION).GroupBy(e => e.getAnimation()).Select(g => g.First()).ToList().ConvertAll(e => e.getAnimation() - e.getAnimation() % 2);

        if (animationIds.Contains(320) && !this.specialPrefabs.ContainsKey(320))
        {
            this.specialPrefabs[320] = Resources.Load<GameObject>("Prefabs/Bear");
        }
    }

    // make all events pair for track links
    private void ProcessStarEvents(List<Event> l)
    {
        // Walks STAR events in list order, tracking the previous star (firstInQueue) and the one
        // before it (secondInqueue), and stores link data in spare fields: size is the link type,
        // speed the gap in seconds, animation the next star's zone, and kit and tilt a second
        // target. A gap of starPeek or more breaks the chain.
        long peek = (long)(starPeek * 1000);
        long dif = 0;
        Event firstInQueue = null;
        Event secondInqueue = null;

        List<Event> starList = l.Where(x => x.getType() == EventType.STAR).ToList();
        foreach (Event e in starList)
        {
            // Each star starts with no link. When it forms a close pair, it is set to 3 in the
            // same iteration.
            e.setSize(0);
            if (firstInQueue != null)
            {
                dif = e.getTime() - firstInQueue.getTime();

                // Is in range
                if (dif < peek)
                {
                    // Example with peek 2000 and sync 100: stars A at 1000, B at 1050 and C at
                    // 2000. A gets size 2 and speed 0.05. B gets size 3, then 6 with speed 0.95
                    // when C arrives. C keeps 0.
                    firstInQueue.setSpeed(dif / 1000f);

                    // For double links
                    if (dif < this.starMultiLinkSync)
                    {
                        // With three close stars in a row, the star two back gets a second target:
                        // kit becomes the newest zone, and tilt becomes its own gap plus this gap.
                        if (secondInqueue != null)
                        {
                            secondInqueue.setAnimation((int)firstInQueue.getZone());
                            secondInqueue.setKit((int)e.getZone());
                            secondInqueue.setTilt(secondInqueue.getSpeed() + (dif / 1000f));
                        }

                        // The previous star gets type 2 unless the star before it already had a
                        // link type other than 3, in which case it gets type 7.
                        if (secondInqueue == null || secondInqueue.getSize() == 0 || secondInqueue.getSize() == 3) // normal double link
                            firstInQueue.setSize(2);
                        else // new sprite + simple link
                            firstInQueue.setSize(7);

                        firstInQueue.setAnimation((int)e.getZone());
                        e.setSize(3);
                    }
                    else
                    {
                        // multi link
                        if (firstInQueue.getSize() == 3)
                        {
                            firstInQueue.setSize(6);
                        }
                        else // normal simple link
                        {
                            firstInQueue.setSize(1);
                        }

                        firstInQueue.setAnimation((int)e.getZone());
                    }
                }
                else
                {
                    // Out of range: clearing firstInQueue also clears secondInqueue on the next
                    // line, so the following star starts a fresh chain.
                    firstInQueue = null;
                }
            }

            secondInqueue = firstInQueue;
            firstInQueue = e;
        }
    }

    /// <summary>
    /// Returns SPEED events that fall before the end of the lead window (eventTime plus the offset)
    /// and after the current audio time, keeping the order of l.
    /// </summary>
    private List<Event> FindNextSpeedChanges(long eventTime, List<Event> l)
    {
        return l.FindAll(e => e.getType() == EventType.SPEED
            && e.getTime() < eventTime + this.eventTimeOffset * 1000
            && e.getTime() > GameUtilities.GetCurrentAudioTime() * 1000);
    }

    /// <summary>
    /// Receives a beat time and averages the speed over the lead window that ends at that beat.
    /// Speed changes inside the window each count from their time to the window end or to the next
    /// change. The current speed covers the remainder, so objects spawned early can travel at the
    /// speed they will actually meet.
    /// </summary>
    private float GetAdjustedSpeed(long eventTime, List<Event> l)
    {
        eventTime -= (long)(this.eventTimeOffset * 1000);
        float currentSpeed = GameUtilities.GetCurrentSpeed();

        float windowEnd = eventTime + this.eventTimeOffset * 1000;
        List<Event> nextSpeed = FindNextSpeedChanges(eventTime, l);
        float averageSpeed = 0;

        // Walks backward from the latest change, so l must be sorted ascending, as speedChanges
        // is. Example: offset 2 s, beat 10000, window 8000 to 10000, speed 12 at 9000 with current
        // speed 10: 12×1000/2000 = 6 plus 10×1000/2000 = 5, giving 11.
        for (int i = nextSpeed.Count - 1; i >= 0; i--)
        {
            averageSpeed += ((windowEnd - nextSpeed[i].getTime()) * nextSpeed[i].getSpeed()) / (eventTimeOffset * 1000);
            windowEnd = nextSpeed[i].getTime();
        }

        averageSpeed += currentSpeed * ((windowEnd - eventTime) / (eventTimeOffset * 1000));

        return averageSpeed;
    }

    private List<int> GetKitsList(List<Event> l)
    {
        // Distinct kit ids in first-appearance order. For example, kits 5, 2, 5, 9, 7 with a
        // maximum of 3 keep [5, 2, 9], and every KIT event for 7 is removed from l.
        List<int> kitsListEvents = l.FindAll(e => e.getType() == EventType.KIT).GroupBy(e => e.getKit()).Select(y => y.First()).ToList().ConvertAll(e => e.getKit());

        if (kitsListEvents.Count > this.maxKitCount)
        {
            for (int i = this.maxKitCount; i < kitsListEvents.Count; ++i)
            {
                l.RemoveAll(e => e.getType() == EventType.KIT &&
                                 e.getKit() == kitsListEvents[i]);
            }

            kitsListEvents = kitsListEvents.GetRange(0, this.maxKitCount);
        }

        List<Event> prekits = new List<Event>();
        Event previous = null;
        bool reachingLastKit = false;

        // Create PreKit events and change spkit nb to real kit list
        foreach (Event e in l.Where(e => e.getType() == EventType.KIT))
        {
            // Each kit's speed field becomes the seconds until the next KIT in list order. The
            // first such gap is also stored as engine.firstKitLength.
            if (previous != null)
            {
                if (!reachingLastKit)
                {
                    reachingLastKit = true;
                    GameUtilities.engine.firstKitLength = (e.getTime() - previous.getTime()) / 1000f;
                }

                // Remove unused kits + link speed from kit to kit
                previous.setSpeed((e.getTime() - previous.getTime()) / 1000f);
            }

            // Renumbers kits to their 1-based position in the kept list, so 5, 2, 9 become 1, 2,
            // 3.
            int index = kitsListEvents.IndexOf(e.getKit());
            if (index >= 0)
                e.setKit(index + 1);

            // The PREKIT copy is made after renumbering and moved 2000 ms earlier. It is untimed,
            // so a kit at 1000 ms gives a PREKIT at -1000 ms, which BuildQueue runs immediately.
            Event prekit = new Event(e);
            prekit.setType(EventType.PREKIT);
            prekit.setTime(e.getTime() - 2000L);
            prekits.Add(prekit);
            previous = e;
        }

        if (!reachingLastKit)
        {
            GameUtilities.engine.firstKitLength = this.musicEnd - previous.getTime() / 1000f;
        }

        // The last kit runs until musicEnd. When there is only one kit, firstKitLength is set to
        // the same length just above.
        previous.setSpeed(this.musicEnd - previous.getTime() / 1000f);

        l.AddRange(prekits);

        // First kit is initialized at spwn system
        if (kitsListEvents.Count > 0)
        {
            // Drops the first KIT and the first PREKIT in list order, not necessarily the earliest
            // by time.
            l.Remove(l.First(e => e.getType() == EventType.KIT));
            l.Remove(l.First(e => e.getType() == EventType.PREKIT));
        }

        return kitsListEvents;
    }

    private int[] VisualKitsId(string visual)
    {
        switch (visual.ToLower())
        {
            case "city":
                return new int[] { 1, 14 };

            case "ocean":
                return new int[] { 2, 15, 16 };

            case "country":
                return new int[] { 3, 17, 18 };

            case "war":
                return new int[] { 4, 19, 20 };

            case "sunrise":
                return new int[] { 5, 21 };

            case "earth":
                return new int[] { 6, 22, 23 };

            case "tech":
                return new int[] { 7, 24, 25 };

            case "sky":
                return new int[] { 8, 26, 27 };

            case "eruption":
                return new int[] { 9, 28 };

            case "desert":
                return new int[] { 10, 29 };

            case "pollution":
                return new int[] { 11, 30, 31 };

            case "space":
                return new int[] { 12 };

            case "final":
                return new int[] { 13, 32 };

            default:
                return new int[] { 1 };
        }
    }
}
