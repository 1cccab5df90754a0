// Job 13: the main menu, story mode, the memories room, popups and currency, sounds and settings; job 16: developer tools.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Handles to the objects of the scenes built below; every build assigns them again, so after a
    /// load they point at the new scene's objects.
    /// </summary>
    KaitoAdventure adventure;
    LevelPanel panel;
    GoldPopup gold;
    PopupLockScript lockPopup;
    CustomizationMenu outfits;
    CurrencyDisplay currency;
    MemoriesRoom room;
    MemoriesLevelPanel memoriesPanel;
    ZensavikRoomAnim kaito;

    public MenuTests()
    {
        // Maps scene names to builders so that any load of these scenes, including one made by
        // game code, creates them headlessly.
        Headless.SceneLoaders["Menus"] = () => BuildMenus();
        Headless.SceneLoaders["KaitoAdventure"] = () => Headless.BuildScene(BuildAdventure);
        Headless.SceneLoaders["Memories"] = () => Headless.BuildScene(BuildMemories);
    }

    /// <summary>
    /// Creates a named object, parents it without changing its local transform when a parent is
    /// given, and returns the added component.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // The "Menus" scene: the menu with its two game-service buttons and the notification count.
    public static Menu BuildMenus()
    {
        Menu menu = null;
        Headless.BuildScene(() =>
        {
            menu = Make<Menu>("Menu");
            // Index 0 is the sign-in button and index 1 the achievements button; the main menu
            // test expects only the first to be active before sign-in and only the second after
            // it.
            menu.googleServiceButtons = new[] { new GameObject("SignIn"), new GameObject("Achievements") };
            menu.notificationCountText = Make<Text>("Count", menu.gameObject);
        });
        return menu;
    }

    // A popup whose close button hides it, also pressed by the back key.
    static T Popup<T>(string name) where T : PopupScript
    {
        // The popup is wired while inactive so PopupScript sees its group and text on activation;
        // the close button hides it, and the CommonBackButton lets Escape press that same button.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T popup = go.AddComponent<T>();
        popup.group = go.AddComponent<CanvasGroup>();
        popup.mainText = Make<Text>("Text", go);
        Button close = Make<Button>("Close", go);
        close.onClick.AddListener(popup.Hide);
        go.AddComponent<CommonBackButton>().baseButton = close;
        return popup;
    }

    // The "KaitoAdventure" scene: the level select, a level's panel, the full version's offer, the outfit screen.
    void BuildAdventure()
    {
        adventure = Make<KaitoAdventure>("KaitoAdventure");
        adventure.levelsCanvasGroup = Make<CanvasGroup>("Levels");
        adventure.levelInfoCanvasGroup = Make<CanvasGroup>("LevelInfo");
        // The level panel lives under the level-info canvas group, so hiding that group hides the
        // panel.
        panel = Make<LevelPanel>("LevelPanel", adventure.levelInfoCanvasGroup.gameObject);
        adventure.levelPanel = panel.gameObject;
        adventure.levelPanelScript = panel;
        panel.menu = adventure;
        panel.levelNumber = Make<Text>("Number", panel.gameObject);
        panel.levelName = Make<Text>("Name", panel.gameObject);
        panel.normalScore = Make<Text>("Normal", panel.gameObject);
        panel.hardScore = Make<Text>("Hard", panel.gameObject);
        panel.normalStar1 = Make<Image>("N1", panel.gameObject);
        panel.normalStar2 = Make<Image>("N2", panel.gameObject);
        panel.normalStar3 = Make<Image>("N3", panel.gameObject);
        panel.hardStar1 = Make<Image>("H1", panel.gameObject);
        panel.hardStar2 = Make<Image>("H2", panel.gameObject);
        panel.hardStar3 = Make<Image>("H3", panel.gameObject);
        gold = Popup<GoldPopup>("GoldPopup");
        gold.buyText = Make<Text>("Buy", gold.gameObject);
        adventure.lockPopUp = gold;
        currency = Make<CurrencyDisplay>("Currency");
        currency.currencyText = currency.gameObject.AddComponent<Text>();

        // A catalogue with a single empty "Hats" category, enough for the outfit menu to build one
        // row from the prefab below.
        CustomizationGlobal catalogue = ScriptableObject.CreateInstance<CustomizationGlobal>();
        catalogue.categories = new List<CustomizationGlobal.CustomizationCategory> { new CustomizationGlobal.CustomizationCategory { name = "Hats", items = new List<CustomizationItem>() } };
        // The row is made with Headless.CreatePrefab and used only as the template the outfit menu
        // instantiates.
        GameObject row = Headless.CreatePrefab("Row");
        CustomizationCategory rowScript = row.AddComponent<CustomizationCategory>();
        rowScript.label = Make<Text>("Label", row);
        rowScript.picture = Make<Image>("Picture", row);
        rowScript.lockIcon = new GameObject("Lock");
        // The outfit panel starts inactive; tests read
        // outfits.transform.parent.gameObject.activeSelf to tell whether the outfit screen is
        // open.
        GameObject outfitPanel = new GameObject("CustomizationPanel");
        outfitPanel.SetActive(false);
        outfits = Make<CustomizationMenu>("Menu", outfitPanel);
        outfits.menuScript = adventure;
        adventure.customizationMenu = outfits;
        // Both characters share one catalogue, and both lock popups below are the same object, so
        // either path opens the same popup.
        outfits.global = outfits.globalAya = catalogue;
        outfits.categoryContainer = new GameObject("Rows");
        outfits.categoryPrefab = row;
        // Both customization arrays are empty, so no character preview component exists in this
        // scene.
        outfits.customMenu = outfits.customZensavik = new ZensavikCustomization[0];
        outfits.cam = new GameObject("PreviewCamera");
        outfits.totalCost = Make<Text>("Cost", outfitPanel);
        lockPopup = Popup<PopupLockScript>("LockPopup");
        lockPopup.itemPreview = Make<Image>("Preview", lockPopup.gameObject);
        lockPopup.BuyNowText = Make<Text>("BuyNow", lockPopup.gameObject);
        lockPopup.custoMenu = outfits;
        outfits.lockPopup = outfits.lockPopupSpecial = lockPopup;
    }

    /// <summary>
    /// Adds a SoundEffects with one bank per tuple; a bank with n clips gets clips named name1 to
    /// namen, each ten seconds of 44100 Hz mono, so ("kaito_music", 2, true) yields kaito_music1
    /// and kaito_music2, both played at half volume.
    /// </summary>
    static SoundEffects Sounds(GameObject go, params (string name, int clips, bool loop)[] banks)
    {
        SoundEffects sfx = go.AddComponent<SoundEffects>();
        sfx.soundClips = banks.Select(b => new SoundBank
        {
            soundbankName = b.name, loop = b.loop, volumeFactor = .5f,
            clips = Enumerable.Range(1, b.clips).Select(i => AudioClip.Create(b.name + i, 44100 * 10, 1, 44100, false)).ToArray()
        }).ToArray();
        return sfx;
    }

    // The "Memories" scene: the room, its level panel, the character in bed, the phone and the menu sounds.
    void BuildMemories()
    {
        room = Make<MemoriesRoom>("MemoriesRoom");
        room.starsCanvasGroup = Make<CanvasGroup>("Stars");
        room.levelInfoCanvasGroup = Make<CanvasGroup>("LevelInfo");
        room.buttonsCanvasGroup = Make<CanvasGroup>("Buttons");
        room.levelsCanvasGroup = Make<CanvasGroup>("Levels");
        // The cheat panel is the only object the room is given to enable.
        room.objectsToEnable = new List<GameObject> { new GameObject("CheatPanel") };
        room.forceBlock = new List<int>();
        room.menuAnimator = Make<Animator>("Room");
        room.everyplayRecord = Make<Toggle>("Record");
        room.levelVisual = new Sprite[0];
        memoriesPanel = Make<MemoriesLevelPanel>("LevelPanel");
        // The room uses one object both as its level panel and as its level info.
        room.levelPanel = room.levelInfo = memoriesPanel.gameObject;
        room.levelPanelScript = memoriesPanel;
        memoriesPanel.menu = room;
        memoriesPanel.levelNumber = Make<Text>("Number", room.levelPanel);
        memoriesPanel.levelName = Make<Text>("Name", room.levelPanel);
        memoriesPanel.normalScore = Make<Text>("Normal", room.levelPanel);
        memoriesPanel.hardScore = Make<Text>("Hard", room.levelPanel);

        SkeletonAnimation skeleton = Make<SkeletonAnimation>("Kaito");
        skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // The skeleton data is a minimal JSON with no slots; it only needs to load so the
        // animation state can record what is queued on each track.
        skeleton.skeletonDataAsset.skeletonJSON = new TextAsset("{\"slots\":[]}");
        kaito = skeleton.gameObject.AddComponent<ZensavikRoomAnim>();
        kaito.skeletonAnimation = skeleton;
        (kaito.idleAnimationUp, kaito.idleAnimationDown, kaito.sleepAnimation, kaito.blinkAnimation) = ("idle_up", "idle_down", "sleep", "blink");
        (kaito.wakeAnimation, kaito.layDownAnimation, kaito.armUpAnimation, kaito.armDownAnimation) = ("wake", "lay_down", "arm_up", "arm_down");
        room.zensavikAnimator = kaito;

        ChatManager chat = Make<ChatManager>("Phone");
        chat.room = room;
        chat.title = Make<Text>("Title", chat.gameObject);
        chat.content = new GameObject("Messages").transform;
        chat.otherBubble = Make<Text>("Other", chat.gameObject);
        chat.ownBubble = Make<Text>("Own", chat.gameObject);
        chat.otherBubble.gameObject.SetActive(false);
        chat.ownBubble.gameObject.SetActive(false);
        room.chatManager = chat;
        StoryAsset story = ScriptableObject.CreateInstance<StoryAsset>();
        story.titleLocId = "STORY_1";
        // One story with two messages, the second from the player's side; the phone test expects
        // their texts in this order.
        story.elements = new List<StoryAsset.StoryElement> { new StoryAsset.StoryElement { elementLocId = "HELLO" }, new StoryAsset.StoryElement { elementLocId = "HI", senderSide = true } };
        room.storyList = new[] { story };
        // The room starts with story 1 pending; after the room opens, the memories test expects
        // the "pendingstory" preference to be 0.
        room.pendingStory = 1;

        MenuSounds sounds = Make<MenuSounds>("MenuSounds");
        sounds.source = sounds.gameObject.AddComponent<AudioSource>();
        sounds.music = sounds.gameObject.AddComponent<AudioSource>();
        // Banks for the room ambience, two music clips and the level entry sound, on a separate
        // object.
        sounds.sfx = Sounds(new GameObject("Sfx"), ("Amb_Kaito_Room", 1, true), ("kaito_music", 2, true), ("level_enter", 1, false));
    }

    static void SaveScore(int level, int score, string suffix = "")
    {
        // Builds the normal-score key, for example level 5 with suffix "a" gives
        // "level_zensavikL5a_scoreNormal", the save that level 0, the alternative of level 5,
        // shows.
        PlayerPrefsSerializer.SetInt("level_zensavikL" + level + suffix + "_scoreNormal", score);
    }

    static T Get<T>(string key)
    {
        // Unboxes the stored value, so asking for a type other than the one stored throws
        // InvalidCastException.
        return (T)LoadSceneHelper.Instance.GetData(key);
    }

    /// <summary>
    /// Loads a scene and runs half a second so its objects have started before the test uses them.
    /// </summary>
    static void Open(string scene)
    {
        Headless.LoadScene(scene);
        Headless.Run(.5f);
    }

    static List<string> Track(ZensavikRoomAnim anim, int track)
    {
        // Lists the animation names the skeleton state holds on one track, oldest first, or an
        // empty list when the track was never used.
        return anim.skeletonAnimation.state.tracks.TryGetValue(track, out var entries) ? entries.Select(e => e.animationName).ToList() : new List<string>();
    }

    [Fact]
    public void MainMenuOpensTheLibraryAndTheRoomShowsNotificationsAndTheGameServiceButtons()
    {
        // The cache holds two notifications, so the count text must read "2" once the menu has
        // booted.
        File.WriteAllText(Path.Combine(Application.temporaryCachePath, "notifications.cache"), "[{\"id_type\":1,\"values\":[\"ann\",\"song\",\"7\"],\"date\":\"d1\"},{\"id_type\":5,\"values\":[\"bob\",\"tune\",\"8\"],\"date\":\"d2\"}]");
        Boot();
        Menu menu = Menu.instance;
        Assert.Equal("2", menu.notificationCountText.text);
        Assert.True(menu.googleServiceButtons[0].activeSelf);
        Assert.False(menu.googleServiceButtons[1].activeSelf);

        // Signs a test player in before connecting; RunUntil waits up to three seconds for the
        // achievements button to appear.
        GooglePlayGames.PlayGamesPlatform.TestSignIn("g1", "Kaito");
        menu.ConnectGooglePlay();
        Assert.True(Headless.RunUntil(() => menu.googleServiceButtons[1].activeSelf, 3));
        Assert.False(menu.googleServiceButtons[0].activeSelf);
        menu.ShowAchievements();
        menu.ShowLeaderBoards();
        // Each service screen must have been opened exactly once.
        Assert.Equal((1, 1), (GooglePlayGames.PlayGamesPlatform.AchievementsUIShown, GooglePlayGames.PlayGamesPlatform.LeaderboardUIShown));

        // The room button leads to the story scene; the test waits for its fullInit before
        // pressing Escape, which must return to "Menus".
        menu.IsaosRoom();
        Assert.True(Headless.RunUntil(() => ActiveScene == "KaitoAdventure", 5));
        Assert.True(Headless.RunUntil(() => adventure.fullInit, 1));
        Headless.PressKey(KeyCode.Escape);
        Assert.True(Headless.RunUntil(() => ActiveScene == "Menus", 5));
        Menu.instance.Creator();
        Assert.True(Headless.RunUntil(() => ActiveScene == "CreatorMenus", 5));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void StoryPanelShowsBestScoreAndStarsAndPlaysTheLevelWhileTheFifthNeedsTheFullVersion()
    {
        Boot();
        // Levels 1 to 4 get 100 points, then level 2 is overwritten with 1234567, which the panel
        // must show with space separators as "1 234 567".
        for (int level = 1; level <= 4; level++) SaveScore(level, 100);
        SaveScore(2, 1234567);
        // Star keys count from 0 and end in N or H, so star0N, star2N and star1H should colour
        // normal stars 1 and 3 and hard star 2.
        PlayerPrefsSerializer.SetInt("level_zensavikL2_star0N", 1);
        PlayerPrefsSerializer.SetInt("level_zensavikL2_star2N", 1);
        PlayerPrefsSerializer.SetInt("level_zensavikL2_star1H", 1);
        Open("KaitoAdventure");

        adventure.LevelInfo(2);
        Assert.Equal(("KAITO_TITLE_MAP_02", "1 234 567", "0"), (panel.levelName.text, panel.normalScore.text, panel.hardScore.text));
        Image[] stars = { panel.normalStar1, panel.normalStar2, panel.normalStar3, panel.hardStar1, panel.hardStar2, panel.hardStar3 };
        Assert.Equal(new[] { true, false, true, false, true, false }, stars.Select(s => s.color == adventure.starWon));

        // Level 5 is unlocked by the progress but needs the full version: the unpaid player gets its offer.
        adventure.LevelInfo(5);
        // Level 5 is open through progress, but without the full version the play button only
        // shows the gold offer and the scene stays.
        panel.PlayNormal();
        Headless.Run(1);
        Assert.True(gold.gameObject.activeSelf);
        Assert.Equal("KaitoAdventure", ActiveScene);

        // An owner plays it in hard.
        PlayerPrefsSerializer.SetInt("full_version", 1);
        panel.PlayHard();
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 5));
        // Hard mode with the same level writes the level data the gameplay scene reads: uid
        // "zensavikL5", story level 5, not the alternative, and the zensavik flag set.
        Assert.Equal((GameDifficulty.Hard, "zensavikL5", 5, false, true), (Get<GameDifficulty>("difficulty"), Get<string>("uid"), Get<int>("Story_level"), Get<bool>("Alternative"), Get<bool>("zensavik")));
        Assert.Equal((Application.persistentDataPath + "/Levels/Level5.seq", "level/5"), (Get<string>("sequence"), Get<string>("trackBundle")));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void LevelsOpenInOrderUnlessForcedWhileTheCheatOpensAllButTheFullVersionsOnes()
    {
        Boot();
        // Levels 1 and 2 have scores, normal and hard respectively, so level 3 opens; level 3 has
        // none, so the score on level 4 does not move the last unlocked level past 3.
        SaveScore(1, 10);
        PlayerPrefsSerializer.SetInt("level_zensavikL2_scoreHard", 10);
        SaveScore(4, 10);
        Open("KaitoAdventure");
        Assert.Equal(3, SaveUtilities.LastUnlockedLevel);
        // Forcing level 2 shut shows the red Locked title even though progress opened it, while
        // level 4 shows the panel's own lockString; neither PlayNormal leaves the scene.
        adventure.forceBlock.Add(2);

        adventure.LevelInfo(2);
        Assert.Equal("<b><color=red>Locked</color></b>", panel.levelName.text);
        panel.PlayNormal();
        adventure.LevelInfo(4);
        Assert.Equal(panel.lockString, panel.levelName.text);
        panel.PlayNormal();
        Headless.Run(2);
        Assert.Equal("KaitoAdventure", ActiveScene);

        // Level 0 is level 5's alternative: its save, and under the cheat its alternative track.
        adventure.unlockAll = true;
        SaveScore(5, 77, "a");
        adventure.LevelInfo(0);
        Assert.Equal(("KAITO_TITLE_MAP_05_ALT", "77"), (panel.levelName.text, panel.normalScore.text));
        adventure.LevelInfo(6);
        panel.PlayNormal();
        Headless.Run(2);
        Assert.Equal("KaitoAdventure", ActiveScene);
        adventure.LevelInfo(0);
        panel.PlayNormal();
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 5));
        Assert.Equal(("zensavikL5a", "level/5alt", true), (Get<string>("uid"), Get<string>("trackBundle"), Get<bool>("Alternative")));
    }

    [Fact]
    public void CharacterScreenOpensTheOutfitsOfItsCharacter()
    {
        Boot();
        // Both flags are set before loading, so the scene opens straight on the second character's
        // outfits, consumes the ShowCusto flag and hides the level list by setting its alpha to 0.
        LoadSceneHelper.Instance.Add("ForceAya", true);
        LoadSceneHelper.Instance.Add("ShowCusto", true);
        Open("KaitoAdventure");
        Assert.True(outfits.transform.parent.gameObject.activeSelf);
        Assert.True(outfits.aya);
        Assert.False(LoadSceneHelper.Instance.KeyExists("ShowCusto"));
        Assert.Equal(0f, adventure.levelsCanvasGroup.alpha);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void MemoriesPanelPlaysItsLevelAndTheRoomsAnimationsFollow()
    {
        Boot();
        // Levels 1 to 4 scored and an alternative level 5 score, so the room's panel shows the
        // alternative level with 4321 written as "4 321".
        for (int level = 1; level <= 4; level++) SaveScore(level, 100);
        SaveScore(5, 4321, "a");
        Menu.instance.Memories();
        Assert.True(Headless.RunUntil(() => room != null && room.fullInit, 5));
        Assert.Equal(("KAITO_TITLE_MAP_05_ALT", "4 321"), (memoriesPanel.levelName.text, memoriesPanel.normalScore.text));
        // Entering the room queues lay_down and then idle_down on track 0.
        Assert.Equal(new[] { "lay_down", "idle_down" }, Track(kaito, 0));
        Assert.Equal(0, PlayerPrefsSerializer.GetInt("pendingstory", -1));

        // The phone lists the story's messages by text, and closing it records story 1 as the last
        // one seen.
        room.ShowPhone();
        Assert.Equal(new[] { "HELLO", "HI" }, room.chatManager.content.GetComponentsInChildren<Text>().Select(t => t.text));
        room.EndPhone();
        Assert.Equal(1, SaveUtilities.LastStorySeen);
        room.PlayAnimation("stretch");
        Assert.Equal(new[] { "stretch" }, Track(kaito, 0));

        // Relax mode first puts the character to sleep, then the room plays Level_Enter and the
        // level data names character 4 and the alternative track and sequence.
        memoriesPanel.PlayRelax();
        Headless.Frame();
        Assert.Equal(new[] { "sleep" }, Track(kaito, 0));
        Animator roomAnimator = room.menuAnimator;
        Assert.True(Headless.RunUntil(() => ActiveScene == "Gameplay", 5));
        Assert.Contains("Level_Enter", roomAnimator.playHistory);
        Assert.Equal((GameDifficulty.Relax, 4, "level/5alt"), (Get<GameDifficulty>("difficulty"), Get<int>("forcecharacter"), Get<string>("trackBundle")));
        Assert.Equal(Application.persistentDataPath + "/Levels/Level5_alt.seq", Get<string>("sequence"));

        // Back from the level, the room plays its exit and the character wakes, raises then lowers its arm.
        ScreenFade.Instance.FadeIn(0, "Memories");
        Assert.True(Headless.RunUntil(() => room != null && room.fullInit, 5));
        Assert.Equal("wake", Track(kaito, 0)[0]);
        Headless.Run(3);
        Assert.Equal(new[] { "wake", "idle_up", "arm_down" }, Track(kaito, 0));
        Assert.Contains("Level_Exit", room.menuAnimator.playHistory);
        Assert.False(LoadSceneHelper.Instance.KeyExists("zensavik"));

        memoriesPanel.PlayHard();
        Assert.Equal(GameDifficulty.Hard, Get<GameDifficulty>("difficulty"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void PopupsCloseWithTheBackKeyCurrencyShowsAndOffersStartPurchases()
    {
        Boot();
        // The currency is shown with the same space grouping as scores.
        PlayerPrefsSerializer.SetInt("currency", 1234567);
        Open("KaitoAdventure");
        Assert.Equal("1 234 567", currency.currencyText.text);

        // The gold offer shows its price; after the purchase attempt, Escape closes the offer and
        // the player stays in the story scene.
        adventure.ShowLockPopUp();
        Headless.Run(1);
        Assert.Equal("Get the Gold Edition\n$0.99", gold.buyText.text);
        adventure.BuyFullVersion();
        Headless.Run(1);
        Headless.PressKey(KeyCode.Escape);
        Headless.Run(1);
        Assert.False(gold.gameObject.activeSelf);
        Assert.Equal("KaitoAdventure", ActiveScene);

        outfits.Show();
        // A non-special item whose purchase id and description the lock popup must show.
        CustomizationItem hat = ScriptableObject.CreateInstance<CustomizationItem>();
        (hat.special, hat.inAppId, hat.description) = (false, "customization_special", "HAT_TEXT");
        outfits.LockPopup(hat);
        Assert.Equal(("POPUP_BUY_NOW - $0.99", "HAT_TEXT"), (lockPopup.BuyNowText.text, lockPopup.mainText.text));
        // The recorded purchase requests include the earlier full version request; the store
        // request fails here, so no full version is granted and an "Error" message is shown.
        lockPopup.Buy();
        Headless.Run(1);
        Assert.Equal(new[] { "lih_premium", "customization_special" }, StoreStandIn.PurchaseRequests);
        Assert.False(SaveUtilities.HasFullVersion);
        Assert.Equal("Error", AndroidMessage.Shown.Last().title);
        // Escape closes the newest popup only, so the outfit screen behind it stays open.
        Headless.PressKey(KeyCode.Escape);
        Headless.Run(1);
        Assert.False(lockPopup.gameObject.activeSelf);
        Assert.True(outfits.transform.parent.gameObject.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void MenuSoundsPlayBanksAndSoundEventsAndObjectsFollowLanguageAndPlatform()
    {
        MenuSounds sounds = null;
        GameObject notArabic = null, notJapanese = null, notOnIos = null, notOnAndroid = null;
        // The language is set before the scene is built so the language filters see it.
        I2.Loc.LocalizationManager.CurrentLanguageCode = "ar";
        Headless.BuildScene(() =>
        {
            sounds = Make<MenuSounds>("MenuSounds");
            sounds.music = sounds.gameObject.AddComponent<AudioSource>();
            sounds.sfx = Sounds(sounds.gameObject, ("kaito_music", 2, true), ("level_enter", 1, false));
            sounds.music.clip = AudioClip.Create("menu", 44100 * 10, 1, 44100, false);
            notArabic = Make<DisableForLanguage>("NotArabic").gameObject;
            notArabic.GetComponent<DisableForLanguage>().languagesToDisable = new[] { "ar" };
            notJapanese = Make<DisableForLanguage>("NotJapanese").gameObject;
            notJapanese.GetComponent<DisableForLanguage>().languagesToDisable = new[] { "ja" };
            notOnIos = Make<DisableForPlatform>("NotOnIos").gameObject;
            notOnIos.GetComponent<DisableForPlatform>().platformToDisable = RuntimePlatform.IPhonePlayer;
            notOnAndroid = Make<DisableForPlatform>("NotOnAndroid").gameObject;
            notOnAndroid.GetComponent<DisableForPlatform>().platformToDisable = RuntimePlatform.Android;
        });
        sounds.music.Play();
        Headless.Frame();
        // Only the Arabic filter and the Android filter hide their objects, so this run counts as
        // Android.
        Assert.Equal((false, true, true, false), (notArabic.activeSelf, notJapanese.activeSelf, notOnIos.activeSelf, notOnAndroid.activeSelf));

        // Skips the first AudioSource, the music source added in the builder, leaving the ones
        // SoundEffects uses.
        AudioSource[] sources = sounds.GetComponents<AudioSource>().Skip(1).ToArray();
        // After 1.2 seconds exactly one of those sources plays kaito_music2, looping at the bank's
        // half volume.
        sounds.PlaySfx("kaito_music", 1, 2);
        Headless.Run(1.2f);
        AudioSource music = sources.Single(s => s.isPlaying);
        Assert.Equal(("kaito_music2", .5f, true), (music.clip.name, music.volume, music.loop));

        // The event names the bank in capitals and still finds level_enter; for one frame only the
        // music plays, and after 0.6 seconds level_enter1 has started.
        sounds.sfx.PlaySoundEvent(new SoundEvent { soundBankName = "LEVEL_ENTER", delay = .5f });
        Headless.Frame();
        Assert.Single(sources, s => s.isPlaying);
        Headless.Run(.6f);
        Assert.Equal("level_enter1", sources.Single(s => s.isPlaying && s != music).clip.name);

        // Both stops take one second, so after 1.2 seconds the menu music and the looping bank are
        // silent.
        sounds.MainMusicStop(1);
        sounds.sfx.StopAllLoops(1);
        Headless.Run(1.2f);
        Assert.False(sounds.music.isPlaying || music.isPlaying);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void SoundEffectsKeepThePriorityLockOfATagAndStopAllSparesTheNextSound()
    {
        SoundEffects sfx = null;
        // Story and Hello share the Voice tag and only Story has priority, so while Story plays,
        // playing Hello returns null.
        SoundBank Bank(string name, string tag, bool priority) => new SoundBank { soundbankName = name, tag = tag, priority = priority, loop = true, clips = new[] { AudioClip.Create(name, 44100 * 10, 1, 44100, false) } };
        Headless.BuildScene(() => (sfx = Make<SoundEffects>("Sfx")).soundClips = new[] { Bank("Story", "Voice", true), Bank("Hello", "Voice", false), Bank("Click", "", false) });
        AudioSource story = sfx.PlaySound("Story");
        Assert.Null(sfx.PlaySound("Hello"));

        // The playing source fades out; a sound played meanwhile on an idle one keeps playing.
        sfx.StopAll();
        Headless.Frame();
        AudioSource click = sfx.PlaySound("Click");
        Headless.Run(.5f);
        Assert.Equal((false, true), (story.isPlaying, click.isPlaying));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void DeveloperToolsDoWhatTheySay()
    {
        // Writes a local bundle archive whose manifest lists kit01; with no server to fetch from,
        // the debug panel must report kit01 as missing.
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "..", "AssetBundles"));
        using (ZipArchive zip = ZipFile.Open(Path.Combine(Application.dataPath, "..", "AssetBundles", "AssetBundles"), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry("assetbundlemanifest").Open()))
            w.Write("{\"bundles\":{\"kit01\":{\"hash\":\"1\",\"dependencies\":[]}}}");
        CheatComponent cheat = null;
        dummyScript panel = null;
        Text debug = null;
        Headless.BuildScene(() =>
        {
            AssetBundleManager bundles = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
            (bundles.baseBundles, bundles.serverUrl) = (new string[0], NoServer + "/");
            cheat = Make<CheatComponent>("Cheat");
            cheat.objectToEnable = new[] { new GameObject("DevPanel") };
            panel = Make<dummyScript>("DebugPanel");
            panel.t = Make<Text>("Text", panel.gameObject);
            panel.input = Make<InputField>("Input", panel.gameObject);
            debug = Make<DebugText>("Path").gameObject.AddComponent<Text>();
            Make<ScreenshotScript>("Screenshots").screenshotSizeFactor = 2;
        });
        // Two taps within 0.2 seconds show the developer panel, and one more tap a second later
        // switches on unlockAll.
        Headless.Run(1);
        Assert.False(cheat.objectToEnable[0].activeSelf);
        cheat.CheatTap();
        Headless.Run(.2f);
        cheat.CheatTap();
        Assert.True(cheat.objectToEnable[0].activeSelf);
        Headless.Run(1);
        cheat.CheatTap();
        Assert.True(cheat.unlockAll);

        Assert.Equal(Application.persistentDataPath, debug.text);
        // Each input line goes to a different store: "fps:60" becomes an int preference, "lvl:x" a
        // level data entry listed as "lvl : x", and "45" the swipe distance as a float.
        panel.input.text = "fps:60";
        panel.UpdatePlayerPrefs();
        panel.input.text = "lvl:x";
        panel.UpdateLSH();
        panel.input.text = "45";
        panel.UpdateSwipe();
        Headless.Frame();
        Assert.Equal((60, 45f), (PlayerPrefs.GetInt("fps"), PlayerPrefs.GetFloat("swipeMinDistance")));
        Assert.StartsWith("lvl : x\n", panel.t.text);
        Assert.Contains("<b>Missing:</b>\nkit01", panel.t.text);

        // Two F3 presses write two screenshots numbered from 001.
        Headless.PressKey(KeyCode.F3);
        Headless.Frame();
        Headless.PressKey(KeyCode.F3);
        Headless.Frame();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Screenshot_001.png")));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Screenshot_002.png")));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void MusicSyncMarksTheBeatAtTheOffsetAndKeepsTheSetting()
    {
        // The offset is set before the object activates, so it shows "0.20" at once.
        GameUtilities.globalSyncOffset = 0.2f;
        GameObject go = new GameObject("MusicSync");
        go.SetActive(false);
        MusicSync sync = go.AddComponent<MusicSync>();
        sync.source = go.AddComponent<AudioSource>();
        // A four-second clip at 8000 Hz; after 1.1 seconds the mark must sit at 1.2 / 4 = 0.3 of
        // the bar, and the beat triggers only 0.2 seconds later.
        sync.source.clip = AudioClip.Create("beat", 4 * 8000, 1, 8000, false);
        sync.timeBar = new GameObject("Bar").AddComponent<RectTransform>();
        sync.playerSync = new GameObject("Mark").AddComponent<RectTransform>();
        sync.beatAnim = go.AddComponent<Animator>();
        sync.outputText = go.AddComponent<Text>();
        sync.slider = go.AddComponent<Slider>();
        go.SetActive(true);

        Assert.Equal("0.20", sync.outputText.text);
        Headless.Run(1.1f);
        Assert.Equal(1.2f / 4, sync.playerSync.anchorMin.x, 3);
        Assert.Empty(sync.beatAnim.triggerHistory);
        Headless.Run(0.2f);
        Assert.Equal(new[] { "Beat" }, sync.beatAnim.triggerHistory);

        // Eighty decrements stop at "-0.50", and a slider value of 0.55 reads "1.00".
        for (int i = 0; i < 80; i++) sync.ChangeValue(false);
        Assert.Equal("-0.50", sync.outputText.text);
        sync.slider.value = 0.55f;
        sync.OnDragSlider();
        Assert.Equal("1.00", sync.outputText.text);
        sync.slider.value = 0.3f;
        sync.OnDragSlider();
        // Deactivating the object stores the last slider value, which maps to 0.2, both in
        // preferences and in the shared offset.
        go.SetActive(false);
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("globalSyncOffset"), 3);
        Assert.Equal(0.2f, GameUtilities.globalSyncOffset, 3);
        Assert.Empty(Headless.Exceptions);
    }
}
