/*
 * Runs one play session of a rhythm runner. Start reads one-shot parameters from LoadSceneHelper,
 * waits for the sequence, loads each kit from asset bundles in turn, applies the first kit
 * instantly and counts down before playing the music. Update then drives the score, timer and
 * progress from the audio clock, while collision callbacks feed Score and the progress bar.
 * LoadKit queues kit indices that ApplyKit consumes, starting coroutines that blend textures, fog,
 * curvature and road shapes. Game over slows time, then Reset stops every coroutine and rebuilds
 * state, and EmptyAll frees kits on leaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System.Linq;
using UnityEngine.Analytics;
using Kits;
using Analytics_Flurry;

/// <summary>
/// Registers itself in GameUtilities.engine during Start, and other objects reach it through that
/// static field as well as through its public callbacks.
/// </summary>
public class GameplayEngine : MonoBehaviour {

	/// <summary>
	/// Seconds DelayScore waits before playing scoreFX for a dust streak or a powerup.
	/// </summary>
	public float scoreFXDelay = 1;
	/// <summary>
	/// Seconds between scoreFX starting and the bonus actually being added to the score.
	/// </summary>
	public float scoreFXDelay2 = .1f;
	/// <summary>
	/// Wait between the back-side warning and the closing zoom in TrailerEndCoroutine.
	/// </summary>
	public float trailerTiming = .8f;
	public float manualZoomDuration = 1;
	/// <summary>
	/// Overwritten by every ApplyKit call: 1 second on social levels, otherwise the kit's
	/// transitionDuration. Most lerp coroutines read it, so one value times a whole kit change.
	/// </summary>
	public float CrossfadeTextureDuration = 2f;

	/// <summary>
	/// Deactivated once all kits have finished loading in Start.
	/// </summary>
	public GameObject[] tempTexts;

	/// <summary>
	/// When set, Start ignores the difficulty passed by the previous scene and derives it from
	/// storyMode and hardMode.
	/// </summary>
	public bool forceValues;
	public bool hardMode;
	public bool storyMode;

	/// <summary>
	/// Audio time in seconds where play starts; read from scene data in Start and restored on every
	/// Reset.
	/// </summary>
	public float musicOffset;

	public PlayerDust dustScript;
	public BlurOptimized blurScript;
	public CanvasGroup blurShadow;
	public GameObject menuUI;


	public ProgressionBar progressScript;
	public Text gameTimer;
	/// <summary>
	/// Combo count at or above this value is combo mode; reaching exactly this value broadcasts
	/// ComboMessage to the stars.
	/// </summary>
	public int starsComboModeThreshold = 25;

	/// <summary>
	/// Returned by PlayerMaterials when there is no renderer, so the color loops over it run zero
	/// times instead of failing.
	/// </summary>
	Material[] emptyMaterialArray = new Material[0];
	public Color blinkColor;

	public Texture emptyTexture;


	/// <summary>
	/// Looked up by kitNumber in Start to find the bundle name and internal path of each kit the
	/// sequence uses.
	/// </summary>
	public ListKitBundle masterKit;

	public Text[] scoreOutput;
	public Text comboOutput;
	public string baseKit = "A";
	public GameObject gameOver;

	public BorderScript borderL;
	public BorderScript borderR;

	public Score score;

	/// <summary>
	/// Filled in Start in the order of SpawnSystem's kitsList, so an index here is a position in
	/// the sequence, not a kit number.
	/// </summary>
	public Kit [] kits;

	// Sounds
	public AudioSource countdownSound;
	public GameObject countdownAnim;
	public float countDownLength = 1;

	public ParticleSystem skateParticle;
	public ParticleSystem burstParticle;
	public ParticleSystem [] slaveSkateParticles;


	public GameObject starText;

	/// <summary>
	/// Length of the current chain of caught dust whose times are less than 0.12 s apart; a chain
	/// of 30 gives a bonus.
	/// </summary>
	int dustCount = 0;
	/// <summary>
	/// dustTime of the last caught dust; DustCollision uses it to extend chains and DustFade to
	/// stop the skate particles.
	/// </summary>
	float lastDust = 0;

	public PlaneTransform transformLeft;
	public PlaneTransform transformRight;


	// On aurait pu utiliser des tableaux textures, mais il y a pas mal d'exemples quoi ou les tableaux ne marchent pas
	public Material roadCenter;
	/// <summary>
	/// Each road material has _MainTex and _SecondTex blended by _CrossFade; at rest _MainTex holds
	/// the current kit and _CrossFade is 0.
	/// </summary>
	public Material roadLeft;
	public Material roadRight;
	public Material borderLeft;
	public Material borderRight;

	public Material noBorderLeft;
	public Material noBorderRight;

	public Material spriteMaterial;
	public Material propMaterial;

	/// <summary>
	/// Each background array holds two materials, one per AnimationIndex slot, so the outgoing
	/// kit's layer stays drawn while the incoming one fades in.
	/// </summary>
	public Material[] backgroundMaterial;
	public Material[] bgCloseMaterial;
	public Material[] bgFarMaterial;
	public Material[] particleMaterial;

	MeshRenderer playerRenderer;
	List<Material> materialList;
	/// <summary>
	/// Returns sharedMaterials, so the color writes in BlinkCharacter and the curvature writes in
	/// SetCurvature reach every renderer that shares these materials.
	/// </summary>
	public Material[] PlayerMaterials
	{
		get
		{
			return playerRenderer != null ? playerRenderer.sharedMaterials : emptyMaterialArray;
		}
	}

	public Animator[] backgroundAnim;
	public Animator[] bgCloseAnim;
	public Animator[] bgFarAnim;
	public GameObject[] flares;
	/// <summary>
	/// Toggled for each kit after the first; AnimationIndex is 1 while this is false and 0 while it
	/// is true, selecting the background slot of the incoming kit.
	/// </summary>
	protected bool animationIndex = false;
	public int AnimationIndex {
		get {
			return animationIndex ? 0 : 1;
		}
	}

	public GameObject roadCenterObject;
	public GameObject roadLeftObject;
	public GameObject roadRightObject;
	public GameObject borderLeftObject;
	public GameObject borderRightObject;
	public GameObject noBorderLeftObject;
	public GameObject noBorderRightObject;
	public GameObject heartPrefab;

	// Battle
	public GameObject ritual;
	public RawImage ritualImage;
	public GameObject ritualCamera;

	public float ritualFadeTime = 0.5f;

	public float ritualFadeWait = 0.2f;

	/// <summary>
	/// Set by the FadeComplete callback; every coroutine that waits on a fade clears it first, then
	/// polls it each frame.
	/// </summary>
	public bool fadeComplete = false;

	// Misc
	public float OutOfBoundsLeft = 0f;
	public float OutOfBoundsRight = 1f;
	public GameObject BGCamera;
	public float tiltDuration = 5f;

	/// <summary>
	/// While true, ApplyKit writes textures directly and every lerp coroutine uses a zero duration,
	/// so the first kit appears instantly; ApplyKit clears it at the end.
	/// </summary>
	private bool firstKit = true;

	public bool kitsLoaded = false;
	HeartScript [] hearts;

	public int kitIndex = 0;

	public bool fromEditor { get; set; }

	/// <summary>
	/// Indexes by kitIndex, which LoadKit sets; ApplyKit itself reads the queue, so a ritual or
	/// border preset uses the kit last requested.
	/// </summary>
	public Kit CurrentKit {
		get {
			return kits[kitIndex];
		}
	}

	[SerializeField]
	private float difficultyLife;
	private byte life;
	private bool invulnerable;
	private GameOver gameOverScript;

	public float DifficultyLife {
		get {
			return difficultyLife;
		}
		private set {
			difficultyLife = value;
		}
	}

	/// <summary>
	/// Reading this property is what ends invulnerability: once audio time passes lastHit plus
	/// invulnerabilityTime the flag clears. Example: a hit at 10.0 s with invulnerabilityTime 1
	/// stays invulnerable until 11.0 s; PlayerFall pushes lastHit 2.5 s ahead, giving 3.5 s.
	/// </summary>
	public bool Invulnerable {
		get {
			if(invulnerable) {
				invulnerable = GameUtilities.GetCurrentAudioTime() < lastHit + invulnerabilityTime;
			}
			return invulnerable;
		}
	}

	public bool IsFalling {
		get {
			return isFalling;
		}
		private set {
			isFalling = value;
		}
	}

	string levelName;
	string levelShort;

	/// <summary>
	/// Border status false lets OutOfBoundsCheck start a fall on the left side; ShrinkBorder and
	/// GrowBorder switch it.
	/// </summary>
	public bool BorderLStatus {
		get {
			return borderL.Status;
		}
		set {
			borderL.Status = value;
		}
	}

	public bool BorderRStatus {
		get {
			return borderR.Status;
		}
		set {
			borderR.Status = value;
		}
	}

	/// <summary>
	/// Reads the progress bar's value, which hits, falls, dust and stars raise or lower through
	/// ProgressUpdate.
	/// </summary>
	public float Life {
		get {
			return progressScript.Progress;
		}
	}

	public bool Paused {
		get;
		private set;
	}

	/// <summary>
	/// Recomputed from the current combo on each read rather than stored.
	/// </summary>
	public bool ComboMode {
		get {
			return score.Combo >= starsComboModeThreshold;
		}
	}

	[SerializeField]
	private GameDifficulty difficulty = GameDifficulty.UserNormal;
	[SerializeField]
	private float invulnerabilityTime = 1f;

	public GameDifficulty Difficulty {
		get {
			return difficulty;
		}
		private set {
			difficulty = value;
		}
	}

	public Animator cameraAnimator;
	public Animator scoreAnimator;
	public Animator comboAnimator;

	public int specialRitual;
	public bool correctLength;
	public DisplayKit kitDisplay;
	private bool alternative;

	/// <summary>
	/// Removes the Alternative flag so it does not carry into the next scene that reads
	/// LoadSceneHelper.
	/// </summary>
	void OnDestroy() {
		LoadSceneHelper.Instance.Remove("Alternative");
	}

	/// <summary>
	/// While set, pause, jumps, hits and falls are ignored and Update stops advancing the timer and
	/// progress bar.
	/// </summary>
	bool isInRitual = false;
	public List<int> collectedStars;

	public PlayerTracker playerTracker;
	public ColorSwitch colorSwitch;
	public GameObject editButton;

	/// <summary>
	/// The steps must run in this order: synchronous setup before the first yield, then the
	/// sequence, kit loading, track loading and the countdown, each awaited by polling a flag set
	/// elsewhere. The music starts only after the countdown ends.
	/// </summary>
	IEnumerator Start() {
		// Score is created first because the callbacks below and Update depend on it.
		score = new Score(scoreParams.tapThresholds, scoreParams.holdThresholds);

		Debug.Log(string.Format("{0}: Start", Time.timeSinceLevelLoad));

		achievementsToDo = new List<string>();

		Resources.UnloadUnusedAssets();

		blurScript.enabled = false;

		Debug.Log(string.Format("{0}: Freeing resources", Time.timeSinceLevelLoad));

		Aya.AyaYellAnimations.Instance.status = true;

		// uid, score and trackauthor are one-shot keys: read, then removed so a later scene load
		// does not see stale values.
		uid = (string)LoadSceneHelper.Instance.GetData("uid", string.Empty);
		LoadSceneHelper.Instance.Remove("uid");

		LoadSceneHelper.Instance.Remove("score");
		GameUtilities.seqLoaded = false;

		musicOffset = (float)LoadSceneHelper.Instance.GetData("musicoffset", musicOffset);
		// With forceValues, storyMode gives Hard or Normal by hardMode and no storyMode gives
		// UserNormal; without it the value comes from scene data, defaulting to Normal.
		difficulty = (forceValues ? (storyMode ? hardMode ? GameDifficulty.Hard : GameDifficulty.Normal : GameDifficulty.UserNormal) : (GameDifficulty)LoadSceneHelper.Instance.GetData("difficulty", GameDifficulty.Normal));
		DifficultyLife = (difficulty == GameDifficulty.Hard || difficulty == GameDifficulty.UserHard ? 0.5f : 0.5f);
		levelNumberText = (string)LoadSceneHelper.Instance.GetData("fadetext", null);
		levelNameText = (string)LoadSceneHelper.Instance.GetData("trackauthor", string.Empty);
		LoadSceneHelper.Instance.Remove("trackauthor");
		// An empty author falls back to fadesubtext, which may itself be null.
		if(levelNameText == string.Empty) {
			levelNameText = (string)LoadSceneHelper.Instance.GetData("fadesubtext", null);
		}

		specialRitual = (int)LoadSceneHelper.Instance.GetData("specialRitual", 0);
		// This character always forces ritual variant 2, whatever the scene data says.
		if(GameUtilities.playerCharacter == "kaito") {
			specialRitual = 2;
		}
		LoadSceneHelper.Instance.Remove("specialRitual");

		// When set, PlayAnimation and the color switch append "_alt" to every animation name.
		if((bool)LoadSceneHelper.Instance.GetData("Alternative", false)) {
			alternative = true;
		}

		// UserNormal marks a social level: ApplyKit then uses 1-second transitions, creator
		// animation names and animation speeds scaled by kit duration.
		socialLevel = difficulty == GameDifficulty.UserNormal;

		retryCount = 0;
		cheat = false;
		IsFalling = false;
		// Resets time scale because a pause or game over may have left it below 1.
		Time.timeScale = 1;

		GameUtilities.trackLoaded = false;

		gameOverScript = gameOver.GetComponent<GameOver>();

		GameUtilities.engine = this;

		// Score calls these on each score change and each combo change, which drive the bump
		// animations and combo messages.
		score.callbackScoreUpdate = BumpText;
		score.callbackComboChange = ComboUpdate;

		StartCoroutine(DisplayHeart());

		menuUI.SetActive(false);

		GameUtilities.audioObject = GetComponent<AudioSource>();
		GameUtilities.audioObject.enabled = true;

		comboString = I2.Loc.ScriptLocalization.GetOrTerm("GAMEPLAY_COMBO", "Combo", true);
		relaxString = string.Format("- {0} -", I2.Loc.ScriptLocalization.GetOrTerm("GAMEPLAY_RELAX", "Relax", true));

		// Requires GameUtilities.playerObject to be set before this engine starts.
		playerRenderer = GameUtilities.playerObject.GetComponent<MeshRenderer>();

		// The road and background materials are reset to the empty texture, no crossfade and
		// white, so nothing from a previous session shows before the first kit is applied.
		materialList = new List<Material>() { roadCenter, roadLeft, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight };
		foreach(Material m in materialList) {
			m.SetFloat("_CrossFade", 0);
			m.SetTexture("_MainTex", emptyTexture);
			m.SetTexture("_SecondTex", emptyTexture);
			m.SetColor("_Color", Color.white);
		}

		List<Material> backgroundLayers = new List<Material>() { backgroundMaterial[0], bgCloseMaterial[0], bgFarMaterial[0], backgroundMaterial[1], bgCloseMaterial[1], bgFarMaterial[1] };
		foreach(Material m in backgroundLayers) {
			m.SetFloat("_CrossFade", 0);
			m.SetTexture("_MainTex", emptyTexture);
			m.SetTexture("_SecondTex", emptyTexture);
			m.SetColor("_Color", Color.white);
		}
		backgroundLayers = null;

		// DO NOT PUT ANY YIELD RETURN OF ANY KIND BEFORE THIS POINT
		// Everything must be loaded synchronously before the loading screen is done
		Debug.Log(string.Format("{0}: Waiting seq load", Time.timeSinceLevelLoad));
		yield return null;

		// Strips the player customization for these three characters before gameplay.
		if(GameUtilities.playerCharacter == "kaitoaya" || GameUtilities.playerCharacter == "kaito" || GameUtilities.playerCharacter == "aya") {
			GameUtilities.playerObject.GetComponent<ZensavikCustomization>().DestroyCusto();
		}

		// seqLoaded was cleared above and is set by the sequence loader; progress and tracking
		// need its data.
		while(!GameUtilities.seqLoaded) {
			yield return null;
		}

		progressScript.Init(Difficulty);

		Debug.Log(string.Format("{0}: Seq loaded", Time.timeSinceLevelLoad));

		collectedStars = new List<int>();

		// The tracker gets the collectible stars and the span from 0 to musicEnd of the loaded
		// sequence.
		playerTracker.Init(SpawnSystem.Instance.collectibleStars, 0f, SpawnSystem.Instance.musicEnd);

		levelName = LoadSceneHelper.Instance.KeyExists("levelname") ? (string)LoadSceneHelper.Instance.GetData("levelname", null) : "07-Technology";
		levelShort = LoadSceneHelper.Instance.KeyExists("levelshort") ? (string)LoadSceneHelper.Instance.GetData("levelshort", null) : "TECH";

		List<int> kitsList = SpawnSystem.Instance.kitsList;
		List<ListKitBundle.KitBundleInfo> kitList = new List<ListKitBundle.KitBundleInfo>();

		Debug.Log(string.Format("{0}: Starting kit referencing", Time.timeSinceLevelLoad));

		// First throws when no kit in masterKit has the number, so the catch logs it and uses the
		// first master kit, keeping one entry per sequence kit.
		foreach(int kit in kitsList) {
			try {
				kitList.Add(masterKit.kits.First(k => k.kitNumber == kit));
			}
			catch {
				Debug.LogWarning("Invalid kit: " + kit);
				kitList.Add(masterKit.kits[0]);
			}
		}

		int kitCount = kitList.Count;

		ritualImage.texture = emptyTexture;
		kits = new Kit[kitCount];
		Kit loadedKit = null;

		Debug.Log(string.Format("{0}: Starting kit load", Time.timeSinceLevelLoad));

		// Each loaded kit is queued on the kit display as soon as Load returns, so the display can
		// show kits while later ones still load.
		for(int k = 0; k < kitCount; k++) {
			loadedKit = new Kit();
			Debug.Log("Loading Kit" + k);

			// Kits load one at a time; each Load call runs only after its bundle coroutine has
			// finished filling loadedKit.
			yield return StartCoroutine(AssetBundleManager.Instance.LoadKit(kitList[k].bundleName, kitList[k].internalPath, loadedKit));

			kits[k] = loadedKit;
			kits[k].Load();

			kitDisplay.QueueKit(kits[k]);

			Debug.Log(string.Format("{0}: Loaded kit {1}[{2}]", Time.timeSinceLevelLoad, k, kitList[k].kitNumber));
			yield return null;
		}
		// Bundles are unloaded only after every kit's Load has run.
		for(int k = 0; k < kitCount; k++) {
			yield return StartCoroutine(AssetBundleManager.Instance.UnloadBundle(kitList[k].bundleName));
		}
		foreach(GameObject g in tempTexts) {
			g.SetActive(false);
		}
		Resources.UnloadUnusedAssets();

		Debug.Log(string.Format("{0}: Kits loaded", Time.timeSinceLevelLoad));

		// firstKit is still true here, so ApplyKit sets everything at once and firstKitLength only
		// matters for social-level animation speed.
		kitIndex = 0;
		kitsLoaded = true;
		ApplyKit(0, firstKitLength);

		//Début affichage kit
		while(!GameUtilities.trackLoaded) {
			yield return null;
		}
		yield return StartCoroutine(kitDisplay.WaitForFinish());

		kitDisplay.Stop();
		//Fin
		fromEditor = (bool)LoadSceneHelper.Instance.GetData("editor", false);
		editButton.SetActive((bool)LoadSceneHelper.Instance.GetData("editor", false));
		LoadSceneHelper.Instance.Remove("editor");

		fadeComplete = false;
		ScreenFade.Instance.FadeOut(1, FadeComplete);

		// Audio time is set before the countdown so Play at the end starts from musicOffset.
		GameUtilities.audioObject.time = musicOffset;
		isInCountdown = true;

		if(MenuSounds.Instance != null) {
			MenuSounds.Instance.MainMusicStop(2f);
		}
		Debug.Log(string.Format("{0}: Start Countdown", Time.timeSinceLevelLoad));
		StartCoroutine(Countdown());


		// Countdown may finish synchronously inside StartCoroutine when the countdown sound is not
		// playing, in which case this loop does not wait at all.
		while(isInCountdown) {
			yield return null;
		}
		Debug.Log(string.Format("{0}: countdown end", Time.timeSinceLevelLoad));

		if((bool)LoadSceneHelper.Instance.GetData("record", false)) {
			LoadSceneHelper.Instance.Remove("record");
			Debug.Log("Everyplay recording started");
			Everyplay.StartRecording();
		}

		ScreenFade.Instance.SetText(string.Empty, string.Empty);
		// The dezoom waits half a second of scaled time, then eases the camera out while the music
		// starts and the pause state clears without a second countdown.
		StartCoroutine(DezoomCamera(.5f, .5f,1));
		GameUtilities.audioObject.Play();
		StartCoroutine(UnPause(false));
		// Particle systems are found by child name on the player; every nested system of
		// SkateParticle is kept as a slave.
		skateParticle = GameUtilities.playerObject.transform.FindChild("SkateParticle").GetComponent<ParticleSystem>();
		burstParticle = GameUtilities.playerObject.transform.FindChild("BurstParticle").GetComponent<ParticleSystem>();
		slaveSkateParticles = skateParticle.GetComponentsInChildren<ParticleSystem>();
		skateParticle.Stop();
		burstParticle.Stop();

		// Relax mode never checks bounds, so the player cannot fall.
		if(difficulty != GameDifficulty.Relax) {
			StartCoroutine(OutOfBoundsCheck());
		}

		StartCoroutine(DustFade());

		BorderLStatus = true;
		BorderRStatus = true;

		// The back button only pauses; ForcePause never unpauses.
		GlobalScript.Instance.backButton.Add(ForcePause);
	}

	/// <summary>
	/// Pauses if not already paused and returns true in every case.
	/// </summary>
	public bool ForcePause() {
		if(!Paused) {
			PauseButton();
		}

		return true;
	}

	/// <summary>
	/// Text is rewritten every frame; Relax shows a fixed label and no combo.
	/// </summary>
	void Update() {
		if(GameUtilities.trackLoaded) {
			if(Difficulty == GameDifficulty.Relax) {
				foreach(Text t in scoreOutput) {
					t.text = relaxString;
				}
				comboOutput.text = string.Empty;
			} else {
				foreach(Text t in scoreOutput) {
					t.text = "- " + score.ScoreValue.ToString() + " -";
				}
				// Combo text is written only above 1; ComboUpdate clears it when the combo returns
				// to zero.
				if(score.Combo > 1) {
					comboOutput.text = score.Combo.ToString() + " HITS!";
				}
			}

			// Jumping and falling move the player vertically, so height snapping is skipped then.
			if(!IsFalling && !isJumping) {
				FixPosition();
			}
			if(!isInRitual) {
				float timeElapsed = GameUtilities.GetCurrentAudioTime();

				float timer = SpawnSystem.Instance.musicEnd - timeElapsed;
				// Remaining seconds are rounded by adding 0.5 before truncating. Example: 75.6 s
				// left gives 76.1, so minutes (int)(76.1/60)=1 and seconds (int)(76.1%60)=16,
				// shown as 01:16.
				gameTimer.text = string.Format("{0}:{1}", ((int)((timer + .5f) / 60)).ToString("D2"), ((int)((timer + .5f) % 60)).ToString("D2"));

				progressScript.UpdateBar(timeElapsed);
				score.UpdateTime(timeElapsed);
			}
		}
	}

	/// <summary>
	/// Snaps the player's height to the track height at its normalized position plus 0.06.
	/// </summary>
	void FixPosition() { // Vieille merde qui m'empêche de dormir
		Vector3 position = GameUtilities.playerObject.transform.position;
		position.y = GameUtilities.GetTrackHeightAtPosition(GameUtilities.GetNormalizedPlayerTrackPosition(), false) + 0.06f;
		GameUtilities.playerObject.transform.position = position;
	}

	/// <summary>
	/// Toggles pause: blur in over 0.25 s when pausing, out over 0.1 s when resuming; ignored
	/// during the ritual.
	/// </summary>
	public void PauseButton() {
		if(!isInRitual) {
			if(!Paused) {
				StartCoroutine(BlurScreen(true, 0.25f));
				Pause();
			} else {
				StartCoroutine(BlurScreen(false, 0.1f));
				StartCoroutine(UnPause(false));
			}
		}
	}

	/// <summary>
	/// Time scale 0 freezes scaled-time coroutines such as lerps and WaitForSeconds, while
	/// BlurScreen runs on unscaled time.
	/// </summary>
	private void Pause() {
		menuUI.SetActive(true);
		Time.timeScale = 0;

		GameUtilities.audioObject.Pause();
		Paused = true;
	}

	/// <summary>
	/// With CountDown true, time and audio stay frozen until the countdown ends; every call in this
	/// class passes false.
	/// </summary>
	IEnumerator UnPause(bool CountDown = true) {
		menuUI.SetActive(false);

		if(CountDown) {
			isInCountdown = true;
			StartCoroutine(Countdown(true));

			while(isInCountdown) {
				yield return null;
			}
		}
		Time.timeScale = 1;

		GameUtilities.audioObject.UnPause();
		Paused = false;

		yield return null;
	}

	/// <summary>
	/// StopAllCoroutines also ends the endless OutOfBoundsCheck and DustFade loops, which
	/// ResetCoroutine restarts.
	/// </summary>
	public void Reset() {
		StopAllCoroutines();
		StartCoroutine(ResetCoroutine(this));
	}

	/// <summary>
	/// gameOverFade is false when GameOverRewind has already faded in with Reset as its callback,
	/// so the extra fade here runs only for other resets.
	/// </summary>
	public IEnumerator ResetCoroutine(GameplayEngine _this) {
		ToggleShake(false);
		if(gameOverFade) {
			fadeComplete = false;
			ScreenFade.Instance.FadeIn(0.5f, string.Empty, FadeComplete, false);
			while(!fadeComplete) {
				yield return null;
			}
		}

		GameUtilities.roadContainer.SetActive(true);
		blurScript.enabled = false;
		gameOverFade = true;
		GameUtilities.stopped = false;

		PlayerMove.Instance.LockMovement = false;
		PlayerMove.Instance.Freeze();

		LoadSceneHelper.Instance.Remove("musicoffset");
		LoadSceneHelper.Instance.Remove("title");
		GameUtilities.audioObject.Stop();
		// Clearing the queue makes ApplyKit fall back to kitIndex, which is set to 0 below.
		nextKitQueue.Clear();
		nextKit = null;

		// Only crossfade values are reset here; textures are overwritten by ApplyKit because
		// firstKit is set back to true first.
		materialList = new List<Material>() { roadCenter, roadLeft, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight };
		foreach(Material m in materialList) {
			m.SetFloat("_CrossFade", 0);
		}

		List<Material> backgroundLayers = new List<Material>() { backgroundMaterial[0], bgCloseMaterial[0], bgFarMaterial[0], backgroundMaterial[1], bgCloseMaterial[1], bgFarMaterial[1] };
		foreach(Material m in backgroundLayers) {
			m.SetFloat("_CrossFade", 0);
			m.SetTexture("_MainTex", emptyTexture);
			m.SetTexture("_SecondTex", emptyTexture);
			m.SetColor("_Color", Color.white);
		}
		backgroundLayers = null;

		ritual.SetActive(false);
		ritualCamera.SetActive(false);

		cameraAnimator.Play("Empty", 1, 0f);

		DestroyAllElements();

		// This position equals ZoomCamera's fixed close view, so the dezoom below starts from a
		// zoomed shot.
		GameUtilities.mainCamera.transform.position = new Vector3(-.21f, 1.97f, -1.55f);

		GameUtilities.audioObject.time = musicOffset;
		if(ScoreDisplay.Instance != null) {
			ScoreDisplay.Instance.ResetValues();
		}

		kitIndex = 0;
		firstKit = true;
		ApplyKit(0, firstKitLength);

		playerTracker.Reset();

		// ResetVariables also increments retryCount, so each reset counts as a retry.
		ResetVariables();
		SpawnSystem.Instance.Reset();
		SpawnSystem.Instance.StartSpawnCoroutine();

		PlayerMove.Instance.SetPosition(0.5f);
		PlayerMove.Instance.Unfreeze();
		PlayerMove.Instance.enabled = true;

		StartCoroutine(DezoomCamera(.5f, .5f, 1));

		fadeComplete = false;
		ScreenFade.Instance.FadeOut(1, FadeComplete);

		isInCountdown = true;
		StartCoroutine(Countdown(false));

		while(isInCountdown) {
			yield return null;
		}

		// The game over panel is hidden only once the countdown has ended.
		gameOverScript.disabled = true;
		gameOver.SetActive(false);
		if(difficulty != GameDifficulty.Relax) {
			StartCoroutine(OutOfBoundsCheck());
		}

		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}

		StartCoroutine(DezoomCamera(.5f, .5f, 1));
		GameUtilities.audioObject.Play();
		StartCoroutine(UnPause(false));

		StartCoroutine(DustFade());

		GameUtilities.playerObject.SetActive(true);
	}

	/// <summary>
	/// Destroys all spawned obstacles, stars, warnings and links; SpawnSystem's reset then spawns
	/// them again.
	/// </summary>
	public void DestroyAllElements() {
		GameUtilities.fixedObstacleContainer.DestroyChildren();
		GameUtilities.movingObstacleContainer.DestroyChildren();
		GameUtilities.starsContainer.DestroyChildren();
		SpawnSystem.Instance.warningContainer.DestroyChildren();
		SpawnSystem.Instance.linkContainer.DestroyChildren();
	}

	/// <summary>
	/// lastHit at -5 makes Invulnerable read false immediately, and progressScript.Init restores
	/// full starting progress for the difficulty.
	/// </summary>
	public void ResetVariables() {
		Aya.AyaYellAnimations.Instance.status = true;
		Aya.AyaYellAnimations.Instance.Reset();

		kitTransition = false;
		collectedStars.Clear();
		KitPrep = 0;
		BorderLStatus = true;
		BorderRStatus = true;

		isInRitual = false;

		GameUtilities.characterAnimator.Reset();

		jumpHit = false;

		isJumping = false;
		isCrouching = false;
		lastDust = 0;
		dustCount = 0;

		lastHit = -5;
		inGameOver = false;

		progressScript.Init(Difficulty);
		score.ResetScore();
		foreach(Material m in materialList) {
			m.SetFloat("_CrossFade", 0);
		}
		IsFalling = false;
		retryCount++;

		GameUtilities.loopCount = 0;
	}

	/// <summary>
	/// Queued achievements are completed before leaving; the fade loads the ending cutscene and
	/// calls EmptyAll when done.
	/// </summary>
	public void MainMenuSpecial() {
		foreach(string s in achievementsToDo) {
			SaveUtilities.CompleteAchievement(s, false);
		}
		achievementsToDo.Clear();

		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}

		LoadSceneHelper.Instance.Remove("CanShare");
		LoadSceneHelper.Instance.Remove("musicoffset");
		LoadSceneHelper.Instance.Remove("title");
		GameUtilities.stopped = false;
		PlayerMove.Instance.LockMovement = false;
		GameUtilities.audioObject.Stop();

		LoadSceneHelper.Instance.Remove("zensavik");

		ScreenFade.Instance.FadeIn(0.5f, "Ending_Cutscene", EmptyAll, false);
	}

	/// <summary>
	/// Like MainMenuSpecial but the zensavik key is kept and read to choose the destination scene.
	/// </summary>
	public void MainMenu() {
		foreach(string s in achievementsToDo) {
			SaveUtilities.CompleteAchievement(s, false);
		}
		achievementsToDo.Clear();

		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}

		LoadSceneHelper.Instance.Remove("CanShare");
		LoadSceneHelper.Instance.Remove("musicoffset");
		LoadSceneHelper.Instance.Remove("title");
		GameUtilities.stopped = false;
		PlayerMove.Instance.LockMovement = false;
		GameUtilities.audioObject.Stop();

		// Destination: the adventure scene if the zensavik flag is set, the creator if the level came
		// from the editor, otherwise the creator menus.
		ScreenFade.Instance.FadeIn(0.5f, (bool)LoadSceneHelper.Instance.GetData("zensavik", false)?"KaitoAdventure":(fromEditor?"Creator":"CreatorMenus"), EmptyAll, false);
	}

	/// <summary>
	/// Stores the current audio time under EditOffset for the creator scene and stops spawning
	/// before the fade.
	/// </summary>
	public void Edit() {
		LoadSceneHelper.Instance.Remove("musicoffset");
		GameUtilities.stopped = false;
		PlayerMove.Instance.LockMovement = false;
		LoadSceneHelper.Instance.Add("EditOffset", GameUtilities.GetCurrentAudioTime());
		GameUtilities.audioObject.Stop();
		ScreenFade.Instance.FadeIn(0.5f, "Creator", EmptyAll, false);
		SpawnSystem.Instance.end = true;
	}

	public string localLevelServer = @"http://203.0.113.3/leveldata/";
	/// <summary>
	/// local picks the localLevelServer field, otherwise a fixed public address; the upload sends
	/// the last sequence data.
	/// </summary>
	public void Upload(bool local) {
		string levelServer = local ? localLevelServer : @"http://www.levels.example/leveldata/";
		StartCoroutine(SeqUpload.UploadLevel(GameUtilities.lastSeq, GameUtilities.lastSeb, levelServer));
	}

	public float jumpHeightFactor = 1.0f;

	/// <summary>
	/// Ends when the countdown sound stops or reaches countDownLength; if it is not playing at the
	/// start, the coroutine ends before its first yield.
	/// </summary>
	IEnumerator Countdown(bool anim = false) {
		anim = false;
		countdownAnim.SetActive(1 == 1 && anim);

		isInCountdown = true;
		while(countdownSound.isPlaying && countdownSound.time < countDownLength) {
			yield return null;
		}

		countdownAnim.SetActive(false);

		isInCountdown = false;
	}

	IEnumerator DisplayHeart() {
		yield break;
	}

	void UpdateLife() {
		for(int i = 0; i < DifficultyLife; i++) {
		}

	}

	int debugEndCheatTap = 0;
	float lastTapCheat;

	/// <summary>
	/// The tap counter only resets when the cheat fires, so any third or later tap within 2 s of
	/// the previous tap jumps to the score transition, speeds the progress duration by 500 and sets
	/// cheat.
	/// </summary>
	public void DebugScoreTransition() {
		if(++debugEndCheatTap > 2 && lastTapCheat > Time.unscaledTime - 2) {
			LaunchScoreTransition();
			progressScript.CurrentSettings.durationFactor = 500;
			cheat = true;
			debugEndCheatTap = 0;
		}

		lastTapCheat = Time.unscaledTime;
	}

	/// <summary>
	/// Fades the music out, shows the current kit's ritual image, zooms in and starts
	/// ScoreTransition; unpauses the time scale and completes queued achievements.
	/// </summary>
	public void LaunchScoreTransition() {
		StartCoroutine(SoundEffects.FadeAudioSource(Audio, SoundEffects.FadeDirection.FadeOut, 4));
		ritualImage.texture = CurrentKit.Ritual;
		isInRitual = true;
		StartCoroutine(ZoomCamera(0.8f, 0F, 1F));
		StartCoroutine(ScoreTransition());

		menuUI.SetActive(false);
		Time.timeScale = 1;

		foreach(string s in achievementsToDo) {
			SaveUtilities.CompleteAchievement(s, false);
		}
		achievementsToDo.Clear();
	}

	private AudioSource Audio {
		get {
			return GameUtilities.audioObject;
		}
	}

	public float jumpLength;
	public bool jumpHit = false;
	public bool isJumping = false, isCrouching = false;

	/// <summary>
	/// Returns whether a jump started; a jump already in progress, pause or ritual rejects it.
	/// </summary>
	public bool Jump() {
		if(!Paused && !isInRitual && !isJumping) {
			GameUtilities.soundFX.PlaySound("Jump",0,0);
			StartCoroutine(PlayerJump());
			return true;
		}
		return false;
	}

	public bool isInCountdown = true;

	public void Crouch() {
		if(!isJumping && !isCrouching) {
			StartCoroutine(PlayerCrouch());
		}
	}

	public float crouchDuration = 0.4f;

	/// <summary>
	/// Used only by PlayerFall's downward acceleration.
	/// </summary>
	private float gravity = 9.807f;

	public float health = 50;
	public float maxHealth = 100;

	/// <summary>
	/// Audio time of the last hit; starts at -5 so the first Invulnerable check is false.
	/// </summary>
	private float lastHit = -5;
	string comboString = string.Empty;
	string relaxString = string.Empty;


	/// <summary>
	/// False while GameOverRewind runs so ResetCoroutine skips its own fade; restored to true
	/// inside ResetCoroutine.
	/// </summary>
	bool gameOverFade = true;

	public string levelNumberText = string.Empty;
	public string levelNameText = string.Empty;

	/// <summary>
	/// Lane passed to GameUtilities.GetLaneCoord when the player respawns after a fall or continue.
	/// </summary>
	public float defaultLane = 3;
	public string uid = string.Empty;

	/// <summary>
	/// In Relax mode a hit costs no progress and plays no sound, but the combo still resets, the
	/// character blinks and the camera shakes.
	/// </summary>
	public void ObstacleCollision(ObstacleScript obstacle) {
		if(!Invulnerable && !isInRitual) {
			LogObstacle(obstacle);
			lastHit = GameUtilities.GetCurrentAudioTime();
			invulnerable = true;

			if(Difficulty != GameDifficulty.Relax) {
				progressScript.ProgressUpdate(obstacle.front ? ProgressEventType.HitFront : ProgressEventType.HitBack, 1f);
				// The sound is picked by obstacle type, CIRCLE for Front and anything else for
				// Back, while the progress event and shake use obstacle.front.
				GameUtilities.soundFX.PlaySound("Hit" + (obstacle.type == ObstacleType.CIRCLE ? "Front" : "Back"), 0, 0);
			}
			score.ResetCombo();


			GameUtilities.characterAnimator.Hit(obstacle.front);
			StartCoroutine(BlinkCharacter(invulnerabilityTime, true, obstacle.front));
			cameraAnimator.Play(obstacle.front ? "ShakeHitFront" : "ShakeHitBack", -1, 0f);
		}

	}

	/// <summary>
	/// Chains reset to 1 when dust times are 0.12 s or more apart. The 30th dust in a chain plays a
	/// burst and queues a 1500 bonus; the next chained dust sets the count back to 1, so bonuses
	/// come every 30 chained dust.
	/// </summary>
	public void DustCollision(DustScript dust, bool catched) {
		if(catched) {
			if(!skateParticle.isPlaying) {
				skateParticle.Play();
			}
			if(dust.dustTime - lastDust < 0.12f) {
				dustCount++;
				if(dustCount == 30) {
					dustUIScript[0].Init(GameUtilities.playerObject.transform.position);
					burstParticle.Play();
					StartCoroutine(DelayScore(scoreFXDelay, 1500, true, scoreFXDelay2));
				}
				if(dustCount > 30) {
					dustCount = 1;
				}
			} else {
				dustCount = 1;
			}
			// ratio is 1 at the dust center, 0 at dustSize away and negative beyond. Example:
			// distance 0.1 with dustSize 0.4 gives 1 - 0.25 = 0.75.
			float dist = Math.Abs(GameUtilities.GetPlayerTrackPosition() - dust.trackPosition);

			float ratio = dist / dust.dustSize;
			ratio = 1 - ratio;
			progressScript.ProgressUpdate(ProgressEventType.Dust, progressScript.DustFactor(ratio));

			score.AddDustScore(ratio);
			lastDust = dust.dustTime;
		} else {
			// A missed dust still reports to Score, with ratio 0.
			score.AddDustScore(0);
		}
	}

	/// <summary>
	/// Tap thresholds and hold fractions given to the Score constructor in Start.
	/// </summary>
	[Serializable]
	public class ScoreParams {
		public int [] tapThresholds = new int[] { 75, 200 };
		public float [] holdThresholds = new float[] { 0.95f, 0.75f, 0.5f };
	}

	public ScoreParams scoreParams;

	/// <summary>
	/// Hold stars are judged by held fraction only when judgeHold is set; otherwise tapTime in
	/// seconds is converted to milliseconds and judged against starTime. A floating grade text is
	/// spawned, and a Miss sends StarMiss instead of Star to the progress bar.
	/// </summary>
	public ScoreGrade StarTap(StarScript star, bool isTapped, float tapTime, float heldPercent = 0, bool judgeHold = false) {
		ScoreGrade result;

		if(star.isHoldStar && judgeHold) {
			result = score.JudgeHold(heldPercent);
		} else {
			result = score.JudgeTap(tapTime * 1000, star.starTime, isTapped);
		}

		GameObject go = Instantiate(starText);
		StarText stxt = go.GetComponent<StarText>();
		stxt.Init(result, star);

		// ScoreGrade.Miss malus
		progressScript.ProgressUpdate(result == ScoreGrade.Miss?ProgressEventType.StarMiss:ProgressEventType.Star, progressScript.StarFactor(result));

		return result;
	}

	/// <summary>
	/// Only Bonus records the id with the tracker and collectedStars; every type plays the pickup
	/// sound, queues a 5000 bonus and shows the orb effect.
	/// </summary>
	public void PowerupCollision(Powerup powerup) {
		switch(powerup.type) {
			case PowerupType.Bonus:
				playerTracker.Collect(powerup.powerupId);
				collectedStars.Add(powerup.powerupId);
				progressScript.ProgressUpdate(ProgressEventType.PowerupBonus, 1f);
				GameUtilities.characterAnimator.RewardAnimation();
				break;
			case PowerupType.Life:
				break;
		}
		PlaySound("MegastarGet");
		StartCoroutine(DelayScore(scoreFXDelay, 5000, true, scoreFXDelay2));
		OrbCollectFX();
	}

	public void ObstacleJump(float objectsize) {
		score.JumpObstacle(objectsize);
	}

	public ParticleSystem scoreFX;

	bool isFalling = false;

	/// <summary>
	/// IsFalling makes this run once per fall even though OutOfBoundsCheck calls it every frame
	/// while out of bounds. The fall side is left when the position is below 0.5; the first-fall
	/// achievement is only queued on Normal or Hard.
	/// </summary>
	void OutOfBounds() {
		try {
			if(!IsFalling && !isInRitual) {
				PlayerMove.Instance.LockMovement = true;
				bool left = GameUtilities.GetNormalizedPlayerTrackPosition() < .5f;
				GameUtilities.characterAnimator.Fall(left);

				StartCoroutine(PlayerFall());
				IsFalling = true;
				GameUtilities.soundFX.PlaySound(left ? "FallLeft" : "FallRight",0,0);
				if(SaveUtilities.FirstFall) {
					if(Difficulty == GameDifficulty.Normal || Difficulty == GameDifficulty.Hard) {
						if(!achievementsToDo.Contains("first_falling"))
							achievementsToDo.Add("first_falling");
					}
				}
			}
		} catch {
			UnityEngine.Debug.LogWarning("Out of bounds error!");
		}
	}

	/// <summary>
	/// Runs every frame until StopAllCoroutines; &amp;&amp; binds tighter than ||, so each side
	/// pairs its own bound with its own border status.
	/// </summary>
	IEnumerator OutOfBoundsCheck() {
		while(true) {
			float playerPosition = GameUtilities.GetNormalizedPlayerTrackPosition();

			if(playerPosition < OutOfBoundsLeft && !BorderLStatus || playerPosition > OutOfBoundsRight && !BorderRStatus) {
				OutOfBounds();
			}

			// Loop only every yield return of loop  {code};wait;
			yield return null;
		}
	}

	/// <summary>
	/// Stops the skate particles once no dust has been caught for 0.16 s of audio time, checked
	/// every 0.1 s.
	/// </summary>
	IEnumerator DustFade() {
		while(true) {
			if(skateParticle.isPlaying && GameUtilities.GetCurrentAudioTime() > lastDust + 0.16f) {
				skateParticle.Stop();
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	// Transition de fin de kit vers battle
	IEnumerator ScoreTransition() {
		fadeComplete = false;
		yield return new WaitForSeconds(ritualFadeWait);
		ScreenFade.Instance.FadeIn(ritualFadeTime, string.Empty, FadeComplete, false);
		while(!fadeComplete) {
			yield return null;
		}

		foreach(Animator a in backgroundAnim) {
			a.Play("Empty", -1, 0f);
		}

		ritualCamera.SetActive(true);


		// On affiche le battle
		ritual.SetActive(true);

		// On fadeOut
		fadeComplete = false;
		ScreenFade.Instance.FadeOut(ritualFadeTime * 2, FadeComplete);
		GameUtilities.stopped = true;
		
		while(!fadeComplete) {
			yield return null;
		}

		// On fige le jeu
		Time.timeScale = 0;

		// On despawn tout

		GameUtilities.fixedObstacleContainer.DestroyChildren();
		GameUtilities.movingObstacleContainer.DestroyChildren();

		// On désactive la road
		GameUtilities.roadContainer.SetActive(false);
	}

	/// <summary>
	/// Reactivates the player, which a fall may have hidden, before the full reset.
	/// </summary>
	public void GameOverReset() {
		GameUtilities.playerObject.SetActive(true);
		Reset();
	}
	/// <summary>
	/// Resumes in place: centers the camera, stops GameOverMusic's slowdown, hides the game over
	/// panel, applies the continue score and respawns with double-length invulnerability blinking.
	/// </summary>
	public void GameOverContinue() {
		GameUtilities.playerObject.SetActive(true);
		Vector3 cameraPosition = GameUtilities.mainCamera.transform.position;
		cameraPosition.x = 0;
		GameUtilities.mainCamera.transform.position = cameraPosition;
		StartCoroutine(DezoomCamera(.5f, 0, 1));
		stopGameOverPitch = true;
		IsFalling = false;
		StartCoroutine(UnPause(false));
		gameOverScript.disabled = true;
		gameOver.SetActive(false);
		score.GameOverContinueScore();
		StartCoroutine(BlinkCharacter(invulnerabilityTime * 2, false));
		GameUtilities.playerObject.transform.position = new Vector3(GameUtilities.GetLaneCoord(defaultLane), 0, 0);
		PlayerMove.Instance.Goal = .5f;
		PlayerMove.Instance.goalSet = false;
		PlayerMove.Instance.LockMovement = false;
	}

	public void GameOverSkip() {
		gameOverScript.disabled = true;
		gameOver.SetActive(false);
		LaunchScoreTransition();
	}

	/// <summary>
	/// inGameOver blocks repeated calls until ResetVariables clears it.
	/// </summary>
	public void GameOver() {
		if(!inGameOver) {
			inGameOver = true;
			StartCoroutine(GameOverRewind());
		}
	}
	bool inGameOver = false;

	/// <summary>
	/// Over two unscaled seconds pitch and time scale fall from 1 to 0 since t = i/2 goes from 0 to
	/// 1. At one second, with both at 0.5, the fade starts and calls Reset when finished.
	/// </summary>
	IEnumerator GameOverRewind() {
		gameOverFade = false;
		StartCoroutine(ZoomCamera(2, 0f, 0.75f));
		GameUtilities.audioObject.UnPause();
		for(float i = 0; i <= 1f; i += Time.unscaledDeltaTime) {
			float t = i / 2;
			GameUtilities.audioObject.pitch = (1 - t);
			Time.timeScale = (1 - t);
			yield return null;
		}
		ScreenFade.Instance.FadeIn(1.1f, string.Empty, Reset, false);
		for(float i = 1f; i <= 2; i += Time.unscaledDeltaTime) {
			float t = i / 2;
			GameUtilities.audioObject.pitch = 1 - t;
			Time.timeScale = (1 - t);
			yield return null;
		}
		GameUtilities.audioObject.Pause();
		GameUtilities.audioObject.pitch = 1f;
		GameUtilities.characterAnimator.Reset();
		yield return null;
	}

	/// <summary>
	/// Pitch and time scale drop from 1 toward 0 over about half an unscaled second, unless
	/// GameOverContinue sets stopGameOverPitch. The game is then paused, the game over panel shown,
	/// and pitch and audio time restored to their starting values.
	/// </summary>
	IEnumerator GameOverMusic() {
		StartCoroutine(ZoomCamera(.5f, 0f, 0.75f));
		stopGameOverPitch = false;

		var musicTime = GameUtilities.audioObject.time;

		GameUtilities.audioObject.UnPause();

		for(float i = 1f; i > 0; i -= Time.unscaledDeltaTime * 2) {
			if(stopGameOverPitch) {
				break;
			}
			GameUtilities.audioObject.pitch = i;
			Time.timeScale = i;
			yield return null;
		}

		if(!stopGameOverPitch) {
			GameUtilities.audioObject.Pause();
		}
		Pause();
		menuUI.SetActive(false);
		gameOver.SetActive(true);
		gameOverScript.Init();
		GameUtilities.audioObject.pitch = 1f;
		GameUtilities.audioObject.time = musicTime;

		GameUtilities.characterAnimator.Reset();
	}

	private bool stopGameOverPitch = false;
	public int retryCount;

	public bool cheat = false;
	/// <summary>
	/// Duration passed to the first ApplyKit; it only affects social-level animation speeds, where
	/// values under 1 count as 60.
	/// </summary>
	public float firstKitLength = 0;

	/// <summary>
	/// An index past the end of kits falls back to 0. Each call queues one index for ApplyKit and
	/// raises KitPrep, which ApplyKit lowers.
	/// </summary>
	public void LoadKit(int kit) {
		if(kit < kits.Length) {
			kitIndex = kit;
		} else {
			kitIndex = 0;
		}
		nextKitQueue.Enqueue(kitIndex);
		KitPrep++;
	}

	Queue<int> nextKitQueue = new Queue<int>();
	public Kit nextKit = null;


	bool kitTransition = false;
	int kitPrep = 0;
	public List<string> achievementsToDo = null;
	public int KitPrep {
		get {
			return kitPrep;
		}
		set {
			kitPrep = value;
		}
	}

	/// <summary>
	/// time is forwarded to every obstacle through FadeMessage; duration only sets social-level
	/// animation speeds. Every visual change starts here as a separate coroutine timed by
	/// CrossfadeTextureDuration.
	/// </summary>
	public void ApplyKit(long time = 0, float duration = 60) {
		// The oldest queued index wins; with an empty queue the kit at kitIndex is reapplied.
		nextKit = nextKitQueue.Count > 0 ? kits[nextKitQueue.Dequeue()]: kits[kitIndex];

		if(KitPrep > 0) {
			KitPrep--;
		}

		Kit currentKit = nextKit;
		CrossfadeTextureDuration = socialLevel?1f: currentKit.asset.transitionDuration;
		if(dustScript != null) {
			dustScript.UpdateColor(currentKit.asset.dustColor);
			dustScript.UpdateSize(currentKit.asset.dustSize);
		}

		// Both texture slots get the same textures, so any crossfade value shows the new kit.
		if(firstKit) {
			RenderSettings.fogColor = currentKit.asset.fogColor;
			RenderSettings.fogStartDistance = currentKit.asset.fogStart;
			RenderSettings.fogEndDistance = currentKit.asset.fogEnd;

			roadCenter.SetTexture("_MainTex", currentKit.RoadCenter);
			roadLeft.SetTexture("_MainTex", currentKit.RoadLeft);
			roadRight.SetTexture("_MainTex", currentKit.RoadRight);
			borderLeft.SetTexture("_MainTex", currentKit.BorderLeft);
			borderRight.SetTexture("_MainTex", currentKit.BorderRight);
			noBorderLeft.SetTexture("_MainTex", currentKit.NoBorderLeft);
			noBorderRight.SetTexture("_MainTex", currentKit.NoBorderRight);
			backgroundMaterial[AnimationIndex].SetTexture("_MainTex", currentKit.BgMattePaint);
			bgCloseMaterial[AnimationIndex].SetTexture("_MainTex", currentKit.BgClose);
			bgFarMaterial[AnimationIndex].SetTexture("_MainTex", currentKit.BgFar);

			roadCenter.SetTexture("_SecondTex", currentKit.RoadCenter);
			roadLeft.SetTexture("_SecondTex", currentKit.RoadLeft);
			roadRight.SetTexture("_SecondTex", currentKit.RoadRight);
			borderLeft.SetTexture("_SecondTex", currentKit.BorderLeft);
			borderRight.SetTexture("_SecondTex", currentKit.BorderRight);
			noBorderLeft.SetTexture("_SecondTex", currentKit.NoBorderLeft);
			noBorderRight.SetTexture("_SecondTex", currentKit.NoBorderRight);


		} else {
			// The slot flips before the crossfade starts, so the incoming kit fills the other
			// background slot while the outgoing one stays visible.
			animationIndex = !animationIndex;
			StartCoroutine(CrossfadeTexture(CrossfadeTextureDuration));
			GameUtilities.movingObstacleContainer.BroadcastMessage("FadeMessage", time, SendMessageOptions.DontRequireReceiver);
			GameUtilities.fixedObstacleContainer.BroadcastMessage("FadeMessage", time, SendMessageOptions.DontRequireReceiver);
		}

		// The new slot's flare turns on now and the other one turns off after half a second.
		flares[AnimationIndex].SetActive(true);
		StartCoroutine(Extensions.WaitThenActive(flares[1 - AnimationIndex], false, .5f, false));


		string colorAnimName;
		if(socialLevel) {
			colorAnimName = currentKit.asset.colorAnimCreator;
			if(colorAnimName == null || colorAnimName == string.Empty) {
				colorAnimName = currentKit.asset.colorAnimation;
			}
			// Animations run at 60/duration speed: a 30 s kit plays them twice as fast as a 60 s
			// kit. Durations under one second are taken as 60, as for the background below.
			colorSwitch.animator.speed = 60f/(duration < 1 ? 60 : duration);
		} else {
			colorAnimName = currentKit.asset.colorAnimation;
		}

		colorSwitch.PlayAnim(colorAnimName + (alternative?"_alt":string.Empty));


		TiltBorders(currentKit.asset.roadLeftConf.tilt, currentKit.asset.roadRightConf.tilt);

		// Presets are copied into fresh arrays because LerpTransformSides ends by assigning its
		// arrays to the transforms, which would otherwise share and later overwrite the kit's own
		// data.
		float[] leftCurve = new float[10];
		float[] rightCurve = new float[10];
		currentKit.asset.roadLeftConf.curvePresets[0].curve.CopyTo(leftCurve, 0);
		currentKit.asset.roadRightConf.curvePresets[0].curve.CopyTo(rightCurve, 0);

		StartCoroutine(LerpTransformSides(leftCurve, rightCurve, CrossfadeTextureDuration));

		string backgroundAnimationName;
		string BgCloseAnimationName;
		string BgFarAnimationName;
		if(socialLevel) {
			backgroundAnimationName = currentKit.asset.animatorBackgroundCreator;
			BgCloseAnimationName = currentKit.asset.animatorCloseCreator;
			BgFarAnimationName = currentKit.asset.animatorFarCreator;

			// Durations under one second count as 60, giving normal speed 1.
			if(duration < 1) {
				duration = 60;
			}

			if(backgroundAnimationName == null || backgroundAnimationName == string.Empty) {
				backgroundAnimationName = currentKit.asset.animatorBackground;
			}
			if(BgCloseAnimationName == null || BgCloseAnimationName == string.Empty) {
				BgCloseAnimationName = currentKit.asset.animatorClose;
			}
			if(BgFarAnimationName == null || BgFarAnimationName == string.Empty) {
				BgFarAnimationName = currentKit.asset.animatorFar;
			}
		} else {
			backgroundAnimationName = currentKit.asset.animatorBackground;
			BgCloseAnimationName = currentKit.asset.animatorClose;
			BgFarAnimationName = currentKit.asset.animatorFar;
		}

		// Empty names fall back to a default scrolling animation for the main background and Empty
		// for the close and far layers.
		PlayAnimation(backgroundAnim[AnimationIndex], backgroundAnimationName != string.Empty ? backgroundAnimationName : "Scrolling_fond_2048x2048");
		PlayAnimation(bgCloseAnim[AnimationIndex], BgCloseAnimationName != string.Empty ? BgCloseAnimationName : "Empty");
		PlayAnimation(bgFarAnim[AnimationIndex], BgFarAnimationName != string.Empty ? BgFarAnimationName : "Empty");

		// Example: a 30-second kit gives speed 60/30 = 2 on each layer.
		if(socialLevel) {
			backgroundAnim[AnimationIndex].speed = 60/duration;
			bgCloseAnim[AnimationIndex].speed = 60/duration;
			bgFarAnim[AnimationIndex].speed = 60/duration;
		}

		// SetCurvature chooses its own duration, so the 2 passed here does not set its timing.
		StartCoroutine(SetCurvature(2f, currentKit.asset.curvature.x, currentKit.asset.curvature.y, currentKit.asset.curvature.z));

		RoadConfig roadConfig = currentKit.asset.roadCenterConf;
		// Center
		StartCoroutine(LerpMaterialScale(roadCenter, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		roadCenterObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;

		// Road Left
		roadConfig = currentKit.asset.roadLeftConf;
		StartCoroutine(LerpMaterialScale(roadLeft, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		roadLeftObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;
		StartCoroutine(LerpTransformScale(roadLeftObject.transform, roadConfig.scale, CrossfadeTextureDuration));
		// The side roads sit 3.75 units either side of center and 67 ahead, plus the kit's offset.
		StartCoroutine(LerpTransformPosition(roadLeftObject.transform, roadConfig.offset + new Vector3(-3.75f, 0f, 67), CrossfadeTextureDuration));

		// Road Right
		roadConfig = currentKit.asset.roadRightConf;
		StartCoroutine(LerpMaterialScale(roadRight, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		roadRightObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;
		StartCoroutine(LerpTransformScale(roadRightObject.transform, roadConfig.scale, CrossfadeTextureDuration));
		StartCoroutine(LerpTransformPosition(roadRightObject.transform, roadConfig.offset + new Vector3(3.75f, 0f, 67), CrossfadeTextureDuration));

		// Border Left
		roadConfig = currentKit.asset.borderLeftConf;
		StartCoroutine(LerpMaterialScale(borderLeft, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		borderLeftObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;
		// Borders swap texture at the midpoint of a shrink and regrow rather than crossfading,
		// which is why the crossfade loops skip them.
		StartCoroutine(TransitionBorder(borderLeftObject.transform, borderLeft, currentKit.BorderLeft, CrossfadeTextureDuration, roadConfig.scale));
		
		StartCoroutine(LerpTransformPosition(borderLeftObject.transform, roadConfig.offset + new Vector3(0f, 0f, 0f), CrossfadeTextureDuration));

		// Border Right
		roadConfig = currentKit.asset.borderRightConf;
		StartCoroutine(LerpMaterialScale(borderRight, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		borderRightObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;
		StartCoroutine(TransitionBorder(borderRightObject.transform, borderRight, currentKit.BorderRight, CrossfadeTextureDuration, roadConfig.scale));
		StartCoroutine(LerpTransformPosition(borderRightObject.transform, roadConfig.offset + new Vector3(0f, 0f, 0f), CrossfadeTextureDuration));

		// No Border Left
		roadConfig = currentKit.asset.noBorderLeftConf;
		StartCoroutine(LerpMaterialScale(noBorderLeft, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		noBorderLeftObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;
		StartCoroutine(LerpTransformScale(noBorderLeftObject.transform, roadConfig.scale, CrossfadeTextureDuration));
		// The no-border strips sit 5 units out and 0.01 higher, plus the kit's offset.
		StartCoroutine(LerpTransformPosition(noBorderLeftObject.transform, roadConfig.offset + new Vector3(5, 0.01f, 0f), CrossfadeTextureDuration));

		// No Border Right
		roadConfig = currentKit.asset.noBorderRightConf;
		StartCoroutine(LerpMaterialScale(noBorderRight, "_MainTex", roadConfig.tiling, CrossfadeTextureDuration));
		noBorderRightObject.GetComponent<TextureScroll>().speedFactor = roadConfig.speedFactor;
		StartCoroutine(LerpTransformScale(noBorderRightObject.transform, roadConfig.scale, CrossfadeTextureDuration));
		StartCoroutine(LerpTransformPosition(noBorderRightObject.transform, roadConfig.offset + new Vector3(-5, 0.01f, 0f), CrossfadeTextureDuration));

		if(firstKit) {
			firstKit = false;
		}
	}
	public bool socialLevel;

	/// <summary>
	/// The outgoing slot's _CrossFade rises from 0 to 1 while the incoming slot's falls from 1 to
	/// 0. Example: duration 2 at t = 0.5 gives 0.25 and 0.75; the final values are set exactly
	/// after the loop.
	/// </summary>
	IEnumerator CrossfadeTextureLayer(float duration) {
		Kit currentKit = nextKit;

		backgroundMaterial[AnimationIndex].SetTexture("_MainTex", currentKit.BgMattePaint);
		bgCloseMaterial[AnimationIndex].SetTexture("_MainTex", currentKit.BgClose);
		bgFarMaterial[AnimationIndex].SetTexture("_MainTex", currentKit.BgFar);

		List<Material> firstList = new List<Material> { backgroundMaterial[1 - AnimationIndex], bgCloseMaterial[1 - AnimationIndex], bgFarMaterial[1 - AnimationIndex] };
		List<Material> secondList = new List<Material> { backgroundMaterial[AnimationIndex], bgCloseMaterial[AnimationIndex], bgFarMaterial[AnimationIndex] };
		for(float t = 0; t <= duration; t += Time.deltaTime) {
			foreach(Material m in firstList) {
				m.SetFloat("_CrossFade", t / duration);
			}
			foreach(Material m in secondList) {
				m.SetFloat("_CrossFade", 1 - t / duration);
			}
			yield return null;
		}
		foreach(Material m in firstList) {
			m.SetFloat("_CrossFade", 1);
		}
		foreach(Material m in secondList) {
			m.SetFloat("_CrossFade", 0);
		}
		yield break;
	}

	/// <summary>
	/// Fog color and distances blend linearly from the current render settings to the kit's values,
	/// then are set exactly.
	/// </summary>
	IEnumerator CrossfadeFog(float duration) {
		Kit currentKit = nextKit;

		Color cStart = RenderSettings.fogColor;
		Color cEnd = currentKit.asset.fogColor;
		float fsStart = RenderSettings.fogStartDistance;
		float fsEnd = currentKit.asset.fogStart;
		float feStart = RenderSettings.fogEndDistance;
		float feEnd = currentKit.asset.fogEnd;

		for(float t = 0; t <= duration; t += Time.deltaTime) {
			RenderSettings.fogColor = Color.Lerp(cStart, cEnd, t / duration);
			RenderSettings.fogStartDistance = Mathf.Lerp(fsStart, fsEnd, t / duration);
			RenderSettings.fogEndDistance = Mathf.Lerp(feStart, feEnd, t / duration);
			yield return null;
		}
		RenderSettings.fogColor = cEnd;
		RenderSettings.fogStartDistance = fsEnd;
		RenderSettings.fogEndDistance = feEnd;
	}

	/// <summary>
	/// Waits for any running transition. New textures go into _SecondTex while _CrossFade ramps
	/// from 0 to 1, then are copied to _MainTex with _CrossFade back at 0, so the rest state
	/// matches the first kit's. Borders are skipped.
	/// </summary>
	IEnumerator CrossfadeTexture(float duration) {
		Kit currentKit = nextKit;

		if(kitTransition) {
			UnityEngine.Debug.LogWarning("Already in transition!");
			while(kitTransition) {
				yield return null;
			}
		}
		kitTransition = true;

		StartCoroutine(CrossfadeTextureLayer(duration));
		StartCoroutine(CrossfadeFog(duration));

		roadCenter.SetTexture("_SecondTex", currentKit.RoadCenter);
		roadLeft.SetTexture("_SecondTex", currentKit.RoadLeft);
		roadRight.SetTexture("_SecondTex", currentKit.RoadRight);
		noBorderLeft.SetTexture("_SecondTex", currentKit.NoBorderLeft);
		noBorderRight.SetTexture("_SecondTex", currentKit.NoBorderRight);

		for(float t = 0; t <= duration; t += Time.deltaTime) {
			foreach(Material m in materialList) {
				if(m != borderLeft && m != borderRight)
					m.SetFloat("_CrossFade", t / duration);
			}
			yield return null;
		}

		foreach(Material m in materialList) {
			if(m != borderLeft && m != borderRight)
				m.SetFloat("_CrossFade", 0);
		}

		roadCenter.SetTexture("_MainTex", currentKit.RoadCenter);
		roadLeft.SetTexture("_MainTex", currentKit.RoadLeft);
		roadRight.SetTexture("_MainTex", currentKit.RoadRight);
		noBorderLeft.SetTexture("_MainTex", currentKit.NoBorderLeft);
		noBorderRight.SetTexture("_MainTex", currentKit.NoBorderRight);

		kitTransition = false;

		yield break;
	}

	/// <summary>
	/// The color alternates between the tinted base and blinkColor every 0.14 s of scaled time
	/// until duration passes, then the tinted base is restored.
	/// </summary>
	IEnumerator BlinkCharacter(float duration, bool animation = true, bool front = true) {
		float startTime = Time.time;

		bool step = true;

		Color other = Color.Lerp(Color.white, colorSwitch.c, colorSwitch.zensavikFactor);

		while(Time.time < startTime + duration) {
			step = !step;

			foreach(Material m in PlayerMaterials) {
				m.SetColor("_Color", step ? other : blinkColor);
			}
			yield return new WaitForSeconds(0.14f);
		}

		foreach(Material m in PlayerMaterials) {
			m.SetColor("_Color", Color.Lerp(Color.white, colorSwitch.c, colorSwitch.zensavikFactor));
		}
		yield break;
	}

	IEnumerator ColorWarning() {
		foreach(Material m in PlayerMaterials) {
			m.SetColor("_Color", blinkColor);
		}
		yield break;
	}

	/// <summary>
	/// Invulnerability is extended to 2.5 s ahead. The player drops for 0.3 s under gravity, about
	/// 0.5 × 9.807 × 0.09 ≈ 0.44 units, then loses progress, zooms in, respawns hidden at the
	/// default lane aimed at the center, and dezooms.
	/// </summary>
	IEnumerator PlayerFall() {
		lastHit = GameUtilities.GetCurrentAudioTime() + 2.5f;
		invulnerable = true;
		float t = Time.time + 0.3f;
		float speed = 0;
		while(Time.time < t) {
			speed -= gravity * Time.deltaTime;

			GameUtilities.playerObject.transform.Translate(new Vector3(0, speed * Time.deltaTime, 0));
			yield return null;
		}
		progressScript.ProgressUpdate(ProgressEventType.Fall, 1);
		yield return StartCoroutine(ZoomCamera(.5f, 0f, 0.75f));

		GameUtilities.playerObject.SetActive(false);
		StartCoroutine(BlinkCharacter(invulnerabilityTime * 2, false));
		IsFalling = false;
		GameUtilities.characterAnimator.Reset();
		GameUtilities.playerObject.transform.position = new Vector3(GameUtilities.GetLaneCoord(defaultLane), 0, 0);
		PlayerMove.Instance.Goal = .5f;
		PlayerMove.Instance.goalSet = false;
		PlayerMove.Instance.LockMovement = false;
		GameUtilities.playerObject.SetActive(true);
		yield return StartCoroutine(DezoomCamera(.5f, 0, 1));
		GameUtilities.characterAnimator.Faster();
		yield break;
	}

	/// <summary>
	/// Ends the jump after a fixed delay; PlayerJump polls the flag.
	/// </summary>
	IEnumerator StopJump(float duration) {
		yield return new WaitForSeconds(duration);
		isJumping = false;
	}

	/// <summary>
	/// The jump lasts jumpLength seconds of scaled time; player movement is stopped when it ends.
	/// </summary>
	IEnumerator PlayerJump() {
		isJumping = true;
		GameUtilities.characterAnimator.Jump();
		StartCoroutine(StopJump(jumpLength));
		while(isJumping) {
			yield return null;
		}

		PlayerMove.Instance.StopMovement();
	}

	/// <summary>
	/// Halves the player's y scale over the first half of crouchDuration and restores it over the
	/// second. Example: 0.4 gives 0.2 s down and 0.2 s up, ending exactly at 1.
	/// </summary>
	IEnumerator PlayerCrouch() {
		isCrouching = true;
		Vector3 scale = GameUtilities.playerObject.transform.localScale;
		for(float t = 0; t < crouchDuration / 2; t += Time.deltaTime) {
			scale.y = Mathf.Lerp(1, 0.5f, t / (crouchDuration / 2));
			GameUtilities.playerObject.transform.localScale = scale;
			yield return null;
		}

		for(float t = 0; t < crouchDuration / 2; t += Time.deltaTime) {
			scale.y = Mathf.Lerp(0.5f, 1, t / (crouchDuration / 2));
			GameUtilities.playerObject.transform.localScale = scale;
			yield return null;
		}
		scale.y = 1;
		GameUtilities.playerObject.transform.localScale = scale;
		isCrouching = false;
	}

	public void ShakeCamera(){
		cameraAnimator.Play("ShakeSmall", -1, 0f);
	}

	public void ToggleShake(bool status) {
		// Uses layer 0 of the camera animator, while the hit and small shakes pass -1.
		cameraAnimator.Play(status ? "ShakeEarthquake" : "Empty", 0, 0);
	}

	public void PlayShake(string shake) {
		cameraAnimator.Play(shake, -1, 0f);
	}

	public void PlaySound(string bankName) {
		GameUtilities.soundFX.PlaySound(bankName,0,0);
	}

	/// <summary>
	/// The camera eases in quadratically (t squared) from where it is to a fixed wide view, on
	/// unscaled time so it still moves when time is slowed. factor scales the interpolation, but
	/// the end position is set exactly regardless.
	/// </summary>
	public IEnumerator DezoomCamera(float duration = 0.5f, float wait = 0.5f, float factor = 1) {
		yield return new WaitForSeconds(wait);
		Vector3 start = GameUtilities.mainCamera.transform.position;
		Vector3 end = new Vector3(0, 2.81f, -6);
		float t;
		for(float i = 0; i < duration; i += Time.unscaledDeltaTime) {
			t = i / duration;

			t *= t;

			GameUtilities.mainCamera.transform.position = Vector3.Lerp(start, end, t * factor);
			yield return null;
		}
		GameUtilities.mainCamera.transform.position = end;
		GameUtilities.characterAnimator.StartGameplay();
	}

	/// <summary>
	/// Eases out along a sine curve from the fixed wide view toward a close view whose x follows
	/// the player: a track position of 3 gives x = 0.75. The last step also applies factor, so 0.75
	/// stops three quarters of the way.
	/// </summary>
	public IEnumerator ZoomCamera(float duration = 0.5f, float wait = 0f, float factor = 1f) {
		yield return new WaitForSeconds(wait);
		Vector3 end = new Vector3(-0.21f, 1.97f, -0.5f);
		Vector3 start = new Vector3(0, 2.81f, -6);
		float t;
		for(float i = 0; i < duration; i += Time.unscaledDeltaTime) {
			end.x = (GameUtilities.GetPlayerTrackPosition() - 2.5f) * 1.5f;
			t = i / duration;

			t = Mathf.Sin(t * Mathf.PI * .5f);

			GameUtilities.mainCamera.transform.position = Vector3.Lerp(start, end, t * factor);
			yield return null;
		}
		GameUtilities.mainCamera.transform.position = Vector3.Lerp(start, end, 1f * factor);
	}

	void BumpText() {
		scoreAnimator.Play("ScoreBump", -1, 0f);
	}

	void BumpCombo() {
		comboAnimator.Play("ScoreBump", -1, 0f);
	}

	/// <summary>
	/// A combo of zero clears the text and turns off combo mode on the stars; reaching the
	/// threshold turns it on. Achievements are only queued here and completed when the run ends or
	/// the menu is left.
	/// </summary>
	void ComboUpdate(int combo) {
		if(combo == 0) {
			comboOutput.text = string.Empty;
			GameUtilities.starsContainer.BroadcastMessage("ComboMessage", false, SendMessageOptions.DontRequireReceiver);
		} else {
			BumpCombo();
		}
		if(combo == starsComboModeThreshold) {
			GameUtilities.starsContainer.BroadcastMessage("ComboMessage", true, SendMessageOptions.DontRequireReceiver);
			if(!achievementsToDo.Contains("first_combo_mode"))
				achievementsToDo.Add("first_combo_mode");
		}
		if(combo == 100) {
			if(!achievementsToDo.Contains("first_100combo"))
				achievementsToDo.Add("first_100combo");
		}
	}

	/// <summary>
	/// Both branches add the same bonus; fx only adds the particle effect and the extra delay
	/// before it.
	/// </summary>
	IEnumerator DelayScore(float delay, int value, bool fx, float delayFx = 0.1f) {
		yield return new WaitForSeconds(delay);
		if(fx) {
			scoreFX.Play();
			yield return new WaitForSeconds(delayFx);
			score.AddScoreBonus(value);
		} else {
			score.AddScoreBonus(value);
		}
	}

	public void FadeComplete() {
		fadeComplete = true;
	}

	/// <summary>
	/// Does nothing if layer 0 lacks the state, so with the alternative flag a missing "_alt" state
	/// leaves the previous animation playing.
	/// </summary>
	public void PlayAnimation(Animator animator, string animationName) {
		if(alternative) {
			animationName += "_alt";
		}
		if(!animator.HasState(0, Animator.StringToHash(animationName))) {
			return;
		}
		animator.Play(animationName, -1, 0f);
	}

	/// <summary>
	/// The background camera tilts around x with y at 180; the player gets the same tilt plus 4.1
	/// degrees.
	/// </summary>
	public void Tilt(float degree) {
		StartCoroutine(TiltLerp(BGCamera.transform, degree, 180, tiltDuration));
		degree += 4.1f;
		StartCoroutine(TiltLerp(GameUtilities.playerObject.transform, degree, 0, tiltDuration));
	}

	/// <summary>
	/// Sides tilt around z, the left one negated. The road factors are the tangent of each angle
	/// within 0 to 80 degrees and 0 outside: 45 degrees gives 1.
	/// </summary>
	public void TiltBorders(float degreeL, float degreeR) {
		StartCoroutine(TiltLerp(GameUtilities.roadLeft, 0f, 0f, CrossfadeTextureDuration, -degreeL ));
		StartCoroutine(TiltLerp(GameUtilities.roadRight, 0f, 0f, CrossfadeTextureDuration, degreeR));
		GameUtilities.roadFactorL = ( degreeL < 0f || degreeL > 80f ? 0f : Mathf.Tan ( degreeL * Mathf.Deg2Rad ) );
		GameUtilities.roadFactorR = ( degreeR < 0f || degreeR > 80f ? 0f : Mathf.Tan ( degreeR * Mathf.Deg2Rad ) );
	}

	/// <summary>
	/// The duration argument is replaced: zero for the first kit, otherwise
	/// CrossfadeTextureDuration. Start values are read from roadCenter alone and applied to every
	/// material, including the player and particles.
	/// </summary>
	public IEnumerator SetCurvature(float duration = 2f, float curvatureZ = 0.0015f, float curvatureX = 0f, float curvatureBorder = 0.002f) {
		duration = firstKit ? 0 : CrossfadeTextureDuration;
		List<Material> materialList = new List<Material> { roadCenter, roadLeft, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight, spriteMaterial, propMaterial };
		materialList.AddRange(PlayerMaterials);
		materialList.AddRange(particleMaterial);
		float baseCurvatureZ = materialList[0].GetFloat("_CurvatureZ");
		float baseCurvatureX = materialList[0].GetFloat("_CurvatureX");
		float baseCurvatureBorder = materialList[0].GetFloat("_CurvatureBorder");
		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			// Quintic smootherstep 6t^5 - 15t^4 + 10t^3: t = 0.5 stays 0.5, t = 0.25 becomes about
			// 0.104.
			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			foreach(Material m in materialList) {
				m.SetFloat("_CurvatureZ", Mathf.Lerp(baseCurvatureZ, curvatureZ, t));
				m.SetFloat("_CurvatureX", Mathf.Lerp(baseCurvatureX, curvatureX, t));
				// Sprite and prop materials only take Z and X curvature, not border curvature.
				if(m != spriteMaterial && m != propMaterial) {
					m.SetFloat("_CurvatureBorder", Mathf.Lerp(baseCurvatureBorder, curvatureBorder, t));
				}
			}
			yield return null;
		}
		foreach(Material m in materialList) {
			m.SetFloat("_CurvatureZ", curvatureZ);
			m.SetFloat("_CurvatureX", curvatureX);
			if(m != spriteMaterial && m != propMaterial) {
				m.SetFloat("_CurvatureBorder", curvatureBorder);
			}
		}

		yield break;
	}

	/// <summary>
	/// Rotates to Euler(degree, y, z) with smootherstep easing; the first kit applies it at once.
	/// </summary>
	IEnumerator TiltLerp(Transform transformObject, float degree, float y, float duration, float z = 0) {
		if(firstKit) {
			duration = 0f;
		}

		Quaternion from = transformObject.transform.rotation;
		Quaternion to = Quaternion.Euler(degree, y, z);

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			transformObject.transform.rotation = Quaternion.Lerp(from, to, t);
			yield return null;
		}
		transformObject.transform.rotation = Quaternion.Lerp(from, to, 1f);
		yield break;
	}

	IEnumerator LerpTransformPosition(Transform transformObject, Vector3 end, float duration, bool special = false) {
		if(firstKit) {
			duration = 0f;
		}

		Vector3 start = transformObject.localPosition;

		//Gros bidouillage pour la modif du kit 17, rien a voir avec le reste ça fait bateau hérité
		if(special) {
			//Snap à gauche, sort de terre
			Vector3 position = transformObject.localPosition;
			position.x = -end.x * .25f;
			transformObject.localPosition = position;

			duration = duration / 2;

			Vector3 firstEnd = end;
			firstEnd.y = transformObject.localPosition.y - 0.1f;
			firstEnd.x = -end.x * .25f;

			//Un léger pic
			yield return StartCoroutine(LerpTransformPosition(transformObject, firstEnd, duration));

			start = firstEnd;

			//puis arrivée
		}

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			transformObject.transform.localPosition = Vector3.Lerp(start, end, t);
			yield return null;
		}
		transformObject.transform.localPosition = Vector3.Lerp(start, end, 1f);
	}

	/// <summary>
	/// Scale counterpart of LerpTransformPosition, with the same easing and instant first kit.
	/// </summary>
	IEnumerator LerpTransformScale(Transform transformObject, Vector3 end, float duration) {
		if(firstKit) {
			duration = 0f;
		}

		Vector3 start = transformObject.localScale;

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			transformObject.transform.localScale = Vector3.Lerp(start, end, t);
			yield return null;
		}
		transformObject.transform.localScale = Vector3.Lerp(start, end, 1f);
	}


	/// <summary>
	/// Shrinks x and y to zero over half the duration, swaps both texture slots, then grows to the
	/// target over the other half. A zero duration skips both loops and swaps at once.
	/// </summary>
	IEnumerator TransitionBorder(Transform transformObject, Material m, Texture newTexture, float duration, Vector3 end) {
		if(firstKit) {
			duration = 0f;
		}
		duration = duration / 2;
		Vector3 start = transformObject.transform.localScale;

		Vector3 firstEnd = new Vector3(0, 0, 1f);

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			transformObject.transform.localScale = Vector3.Lerp(start, firstEnd, t);
			yield return null;
		}
		transformObject.transform.localScale = firstEnd;
		m.SetTexture("_MainTex", newTexture);
		m.SetTexture("_SecondTex", newTexture);
		yield return null;

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			transformObject.transform.localScale = Vector3.Lerp(firstEnd, end, t);
			yield return null;
		}
		transformObject.transform.localScale = end;
	}

	/// <summary>
	/// Linear shrink after the wait; the border status goes false only once fully shrunk, enabling
	/// falls on that side.
	/// </summary>
	IEnumerator ShrinkBorder(bool left, float duration, float wait = 0) {
		yield return new WaitForSeconds(wait);
		Transform transf = left ? borderLeftObject.transform : borderRightObject.transform;
		Vector3 baseScale = transf.localScale;
		Vector3 end = new Vector3(0, 0f, 1);
		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;
			transf.localScale = Vector3.Lerp(baseScale, end, t);
			yield return null;
		}
		transf.localScale = end;
		if(left) {
			borderL.Status = false;
		} else {
			borderR.Status = false;
		}
	}

	/// <summary>
	/// Status turns true before growing, so the side cannot cause a fall during the animation. The
	/// final scale comes from the current kit's road metadata when present, else (1, 1, 1).
	/// </summary>
	IEnumerator GrowBorder(bool left, float duration, float wait = 0) {
		yield return new WaitForSeconds(wait);
		Transform transf;
		if(left) {
			borderL.Status = true;
			transf = borderLeftObject.transform;
		} else {
			borderR.Status = true;
			transf = borderRightObject.transform;
		}

		Vector3 baseScale = new Vector3(0, 0f, 1);
		Vector3 end = new Vector3(1, 1f, 1);

		//Kits pour les valeurs de fin
		if(CurrentKit != null && CurrentKit.kitMetadata.node != null) {
			end = new MetadataElement(CurrentKit.kitMetadata[KitObjectType.Road][left ? "Left" : "Right"]).Scale;
		}

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;
			transf.localScale = Vector3.Lerp(baseScale, end, t);
			yield return null;
		}
		transf.localScale = end;
	}

	IEnumerator LerpMaterialFloat(Material m, string param, float value, float duration) {
		if(firstKit) {
			duration = 0f;
		}

		float first = m.GetFloat(param);

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			m.SetFloat(param, Mathf.Lerp(first, value, t));
			yield return null;
		}
		m.SetFloat(param, value);
	}

	/// <summary>
	/// Halving happens before the first-kit check. Example: a 2-second crossfade changes tiling
	/// over 1 second.
	/// </summary>
	IEnumerator LerpMaterialScale(Material m, string param, Vector2 value, float duration) {
		duration = duration / 2f;
		if(firstKit) {
			duration = 0f;
		}

		Vector2 first = m.GetTextureScale(param);

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			m.SetTextureScale(param, Vector2.Lerp(first, value, t));
			yield return null;
		}
		m.SetTextureScale(param, value);
	}

	/// <summary>
	/// The duration argument is replaced like in SetCurvature. Ten derivative values per side blend
	/// with smootherstep, and ProcessValues runs each frame so the road shape follows.
	/// </summary>
	IEnumerator LerpTransformSides(float[] left, float[] right, float duration) {
		duration = firstKit ? 0f : CrossfadeTextureDuration;
		float[] initLeft = new float[10];
		transformLeft.derivative.CopyTo(initLeft, 0);
		float[] initRight = new float[10];
		transformRight.derivative.CopyTo(initRight, 0);

		for(float i = 0; i < duration; i += Time.deltaTime) {
			float t = i / duration;

			t = (t * t * t) * (t * (6f * t - 15f) + 10f);

			for(int j = 0; j < 10; j++) {
				transformLeft.derivative[j] = Mathf.Lerp(initLeft[j], left[j], t);

				transformRight.derivative[j] = Mathf.Lerp(-initRight[9 - j], right[j], t);
			}

			transformLeft.ProcessValues();
			transformRight.ProcessValues();

			yield return null;
		}

		// The transforms keep the passed arrays themselves, which is why callers pass copies.
		transformLeft.derivative = left;
		transformRight.derivative = right;
		transformLeft.ProcessValues();
		transformRight.ProcessValues();

		yield return null;
	}

	public void TrailerEnd() {
		StartCoroutine(TrailerEndCoroutine());
	}

	IEnumerator TrailerEndCoroutine() {
		GameUtilities.characterAnimator.WarnSide(WarningSide.Back);
		yield return new WaitForSeconds(trailerTiming);
		StartCoroutine(ZoomCamera(manualZoomDuration,0f,1f));
	}

	/// <summary>
	/// Passed as the callback of the leaving fades. Resets shared materials, clears and drops every
	/// kit, destroys obstacles, clears the SpawnSystem and ScoreDisplay singletons and
	/// GameUtilities, then unloads assets.
	/// </summary>
	public void EmptyAll() {
		materialList = new List<Material>() { roadCenter, roadLeft, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight };
		foreach(Material m in materialList) {
			m.SetFloat("_CrossFade", 0);
			m.SetTexture("_MainTex", emptyTexture);
			m.SetTexture("_SecondTex", emptyTexture);
			m.SetColor("_Color", Color.white);
		}

		List<Material> backgroundLayers = new List<Material>() { backgroundMaterial[0], bgCloseMaterial[0], bgFarMaterial[0], backgroundMaterial[1], bgCloseMaterial[1], bgFarMaterial[1] };
		foreach(Material m in backgroundLayers) {
			m.SetFloat("_CrossFade", 0);
			m.SetTexture("_MainTex", emptyTexture);
			m.SetTexture("_SecondTex", emptyTexture);
			m.SetColor("_Color", Color.white);
		}
		for(int i = 0; i < kits.Length; i++) {
			kits[i].Clear();
			kits[i] = null;
		}
		GameUtilities.fixedObstacleContainer.DestroyChildren();
		GameUtilities.movingObstacleContainer.DestroyChildren();
		SpawnSystem.Instance = null;
		ScoreDisplay.Instance = null;

		GameUtilities.ClearAll();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Uses unscaled time so it runs while paused. Fading in raises shadow alpha and blur size from
	/// 0 to 4; fading out only lowers alpha and leaves the blur size.
	/// </summary>
	public IEnumerator BlurScreen(bool fadeIn, float duration) {
		float from = 0f;
		float to = 4f;
		if(fadeIn) {
			for(float f = 0; f < duration; f += Time.unscaledDeltaTime) {
				blurShadow.alpha = f / duration;
				blurScript.blurSize = Mathf.Lerp(from, to, f / duration);
				yield return null;
			}
			blurShadow.alpha = 1f;
		} else {
			for(float f = duration; f > 0; f -= Time.unscaledDeltaTime) {
				blurShadow.alpha = f / duration;
				yield return null;
			}
			blurShadow.alpha = 0f;
		}
	}

	/// <summary>
	/// Forwards take-off and landing to the dust effect when one is assigned.
	/// </summary>
	public void JumpHit(bool value) {
		jumpHit = value;
		if(dustScript != null) {
			if(value) {
				dustScript.Jump();
			} else {
				dustScript.LandEffect();
			}
		}
	}

	/// <summary>
	/// A preset missing on either side falls back to 0. Scale presets apply only when the left road
	/// has any, and every other config is then indexed with the same preset.
	/// </summary>
	public void ChangeBorderPreset(int preset = 0) {
		float[] leftCurve = new float[10];
		float[] rightCurve = new float[10];
		if(CurrentKit.asset.roadLeftConf.curvePresets.Length <= preset || CurrentKit.asset.roadRightConf.curvePresets.Length <= preset) {
			preset = 0;
		}
		CurrentKit.asset.roadLeftConf.curvePresets[preset].curve.CopyTo(leftCurve, 0);
		CurrentKit.asset.roadRightConf.curvePresets[preset].curve.CopyTo(rightCurve, 0);

		StartCoroutine(LerpTransformSides(leftCurve, rightCurve, 1));
		RoadConfig roadConf = CurrentKit.asset.roadLeftConf;

		if(roadConf.scalePreset.Length > 0) {
			StartCoroutine(LerpTransformScale(roadLeftObject.transform, roadConf.scalePreset[preset], 1));
			roadConf = CurrentKit.asset.roadRightConf;
			StartCoroutine(LerpTransformScale(roadRightObject.transform, roadConf.scalePreset[preset], 1));
			roadConf = CurrentKit.asset.borderLeftConf;
			StartCoroutine(TransitionBorder(borderLeftObject.transform, borderLeft, CurrentKit.BorderLeft, 1f, roadConf.scalePreset[preset]));
			roadConf = CurrentKit.asset.borderRightConf;
			StartCoroutine(TransitionBorder(borderRightObject.transform, borderRight, CurrentKit.BorderRight, 1f, roadConf.scalePreset[preset]));
			roadConf = CurrentKit.asset.noBorderLeftConf;
			StartCoroutine(LerpTransformScale(noBorderLeftObject.transform, roadConf.scalePreset[preset], 1));
			roadConf = CurrentKit.asset.noBorderRightConf;
			StartCoroutine(LerpTransformScale(noBorderRightObject.transform, roadConf.scalePreset[preset], 1));
		}
	}

	/// <summary>
	/// Queued for the end of the run and also completed immediately.
	/// </summary>
	public void PowerupJump() {
		if(SaveUtilities.FirstJumpOrb) {
			if(Difficulty == GameDifficulty.Normal || Difficulty == GameDifficulty.Hard) {
				if(!achievementsToDo.Contains("jump_over_orb"))
					achievementsToDo.Add("jump_over_orb");
				SaveUtilities.CompleteAchievement("jump_over_orb");
			}
		}
	}

	/// <summary>
	/// Only story levels 1 to 13 on Normal or Hard are logged; D2 formatting turns level 5 into
	/// "Gameplay_Retry_05". Any exception is swallowed.
	/// </summary>
	public void SendRetryEvent() {
		try {
			if(Difficulty == GameDifficulty.Normal || Difficulty == GameDifficulty.Hard) {
				int storyLevel = (int)LoadSceneHelper.Instance.GetData("Story_level", 0);
				if(storyLevel > 0 && storyLevel < 14) {
					if(Flurry.Instance != null)
						Flurry.Instance.LogEvent("Gameplay_Retry_" + storyLevel.ToString("D2"), new Dictionary<string, string> { { "Hard", Difficulty == GameDifficulty.Hard ? "1" : "0" }, { "RetryTime", GameUtilities.GetCurrentAudioTime().ToString() }, { "Progress", progressScript.ProgressPercent(GameUtilities.GetCurrentAudioTime()).ToString() } });
				}
			}
		} catch { }
	}

	public void SendExitEvent() {
		try {
			if(Difficulty == GameDifficulty.Normal || Difficulty == GameDifficulty.Hard) {
				int storyLevel = (int)LoadSceneHelper.Instance.GetData("Story_level", 0);
				if(storyLevel > 0 && storyLevel < 14) {
					if(Flurry.Instance != null)
						Flurry.Instance.LogEvent("Gameplay_Exit_" + storyLevel.ToString("D2"), new Dictionary<string, string> { { "StoryLevel", storyLevel.ToString() }, { "Hard", Difficulty == GameDifficulty.Hard ? "1" : "0" }, { "ExitTime", GameUtilities.GetCurrentAudioTime().ToString() }, { "Progress", progressScript.ProgressPercent(GameUtilities.GetCurrentAudioTime()).ToString() } }
						);
				}
			}
		} catch { }
	}

	/// <summary>
	/// Size is objectSize × 2 rounded: 1.2 gives (int)2.9 = 2. Triangles report side "Side" and a
	/// fixed size of "3".
	/// </summary>
	public void LogObstacle(ObstacleScript obstacle) {
		try {
			if(Difficulty == GameDifficulty.Normal || Difficulty == GameDifficulty.Hard) {
				string side = string.Empty;
				string size = string.Empty;
				size = ((int)(obstacle.objectSize * 2f + 0.5f)).ToString();
				switch(obstacle.type) {
					case ObstacleType.SQUARE:
						side = "Back";
						break;
					case ObstacleType.CIRCLE:
						side = "Front";
						break;
					case ObstacleType.TRIANGLE_UP:
					case ObstacleType.TRIANGLE_DOWN:
						side = "Side";
						size = "3";
						break;
					case ObstacleType.NO_OBSTACLE:
					default:
						side = "Undefined";
						break;
				}
				int storyLevel = (int)LoadSceneHelper.Instance.GetData("Story_level", 0);
				if(storyLevel > 0 && storyLevel < 14) {
					if(Flurry.Instance != null)
						Flurry.Instance.LogEvent("Obstacle_Hit_" + storyLevel.ToString("D2"), new Dictionary<string, string> { { "Hard", Difficulty == GameDifficulty.Hard ? "1" : "0" }, { "HitTime", GameUtilities.GetCurrentAudioTime().ToString() }, { "ObstacleType", side }, { "ObstacleSize", size } });
				}
			}
		} catch { }
	}

	public float speedLineMin;
	public float speedLineMax;
	public ParticleSystem speedLines;

	/// <summary>
	/// factor maps speed from the min to max range into 0 to 1. Example: min 10, max 20, speed 15
	/// gives 0.5, so alpha 0.695 and emission 60; 0 or below stops the lines.
	/// </summary>
	public void ChangeSpeed(float speed) {
		float factor = Mathf.Clamp01((speed - speedLineMin) / (speedLineMax - speedLineMin));
		if(factor > 0f) {
			if(speedLines.isStopped) {
				speedLines.Play();
			}

			Color c = Color.white;
			c.a = Mathf.Lerp(0.39f, 1, factor);
			speedLines.emissionRate = Mathf.Lerp(45, 75, factor);
			speedLines.startColor = c;
		} else {
			if(!speedLines.isStopped) {
				speedLines.Stop();
			}
		}
	}

	public Sprite[] powerUp;
	public Sprite[] scoreGrade;

	/// <summary>
	/// Start and end sizes, emission and colors for the skate particles.
	/// </summary>
	[Serializable]
	public class SkateParticleParams {
		public float sizeFirst = 1;
		public float sizeStart = .5f;
		public float sizeEnd = 1f;
		public float sizeLast = 1.3f;
		public float emissionFirst = 10;
		public float emissionStart = 10;
		public float emissionEnd = 20;
		public float emissionLast = 20;
		public Color colorFirst = new Color(0.7803f, 1f, 1f);
		public Color colorStart = new Color(0.4803f, 0.7f, 0.7f);
		public Color colorEnd = new Color(0.6275f, 0.85f, 0.85f);
		public Color colorLast = new Color(0.7803f, 1f, 1f);
	}

	public SkateParticleParams skateParticleParams;

	/// <summary>
	/// Elements 1 and 2 play the orb effect just above the player; element 0 is the dust streak
	/// effect.
	/// </summary>
	public void OrbCollectFX() {
		dustUIScript[1].Init(GameUtilities.playerObject.transform.position + new Vector3(0, .55f, 0));
		dustUIScript[2].Init(GameUtilities.playerObject.transform.position + new Vector3(0, .55f, 0));
	}

	public DustUI[] dustUIScript;
}
