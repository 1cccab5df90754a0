// Job 4: deep links, quick actions and the back-button stack.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LinkTests : GameTest
{
    /// <summary>
    /// Registers scene builders so that loading "Menus" or "CreatorMenus" during a link test
    /// creates the objects a link can reach, with no scene files.
    /// </summary>
    public LinkTests()
    {
        // The objects these scenes hold that the links reach.
        Headless.SceneLoaders["Menus"] = () => MenuTests.BuildMenus();
        Headless.SceneLoaders["CreatorMenus"] = () =>
        {
            // The object stays inactive while its references are wired, so the TrackLists
            // component's Awake and OnEnable run only after noInternet, loadingGO and dataZone are
            // set.
            GameObject lists = new GameObject("TrackLists");
            lists.SetActive(false);
            TrackLists trackLists = lists.AddComponent<TrackLists>();
            trackLists.noInternet = new GameObject("NoInternet");
            trackLists.loadingGO = new GameObject("Loading");
            trackLists.dataZone = new GameObject("Data");
            lists.SetActive(true);
            CreatorLibrary library = new GameObject("CreatorLibrary").AddComponent<CreatorLibrary>();
            // The library and its track lists point at each other, so either side can reach the
            // other once the scene is live.
            library.trackLists = trackLists;
            trackLists.ui = library;
        };
    }

    /// <summary>
    /// Switches scene with a zero-length fade, runs one simulated second and asserts the switch
    /// happened, so a test can start from a known scene.
    /// </summary>
    void GoTo(string scene)
    {
        ScreenFade.Instance.FadeIn(0, scene);
        Headless.Run(1);
        Assert.Equal(scene, ActiveScene);
    }

    [Fact]
    public void TrackLinkOpensTheLibraryOnlyWithTheFullVersion()
    {
        Boot();
        // Without the full version the link leaves the player on "Menus" and stores no TrackSearch
        // entry.
        GlobalScript.Instance.ProcessUrl("lihgame://track?id=42");
        Headless.Run(4);
        Assert.Equal("Menus", ActiveScene);
        Assert.False(LoadSceneHelper.Instance.KeyExists("TrackSearch"));

        SaveUtilities.UnlockFull();
        // After unlocking, an http link with the same path and query is routed the same way as the
        // custom scheme.
        GlobalScript.Instance.ProcessUrl("http://www.rhythmrunner.example/track?id=42");
        Headless.Run(4);
        Assert.Equal("CreatorMenus", ActiveScene);
        // The library took the link's track to show.
        Assert.False(LoadSceneHelper.Instance.KeyExists("TrackSearch"));

        // Within the library the search runs at once.
        GlobalScript.Instance.ProcessUrl("lihgame://track?id=7");
        // Inside the library one second is enough, and the id reaches TrackSearch as the string
        // "7".
        Headless.Run(1);
        Assert.Equal("CreatorMenus", ActiveScene);
        Assert.Equal("7", LoadSceneHelper.Instance.GetData("TrackSearch"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void LinkRelayedBeforeBootIsHandledByTheFirstGlobalScript()
    {
        SaveUtilities.UnlockFull();
        // The link is queued under "relayUrl" before Boot, so the GlobalScript created by Boot
        // must pick it up and store "5" as the search.
        LoadSceneHelper.Instance.Add("relayUrl", "lihgame://track?id=5");
        Boot();
        Assert.Equal("5", LoadSceneHelper.Instance.GetData("TrackSearch"));
    }

    [Fact]
    public void QuickActionsOpenTheStoryRoomAndTheCommunityFromEachScene()
    {
        Boot();
        // Each quick action is fired from a different starting scene, including from the scene it
        // already opened for the other action.
        GlobalScript.Instance.ProcessQuickAction("kaito-adventure");
        Headless.Run(4);
        Assert.Equal("KaitoAdventure", ActiveScene);

        GlobalScript.Instance.ProcessQuickAction("community");
        Headless.Run(4);
        Assert.Equal("CreatorMenus", ActiveScene);

        GlobalScript.Instance.ProcessQuickAction("kaito-adventure");
        Headless.Run(4);
        Assert.Equal("KaitoAdventure", ActiveScene);

        GoTo("Menus");
        GlobalScript.Instance.ProcessQuickAction("community");
        Headless.Run(4);
        Assert.Equal("CreatorMenus", ActiveScene);
    }

    [Fact]
    public void BackKeyGoesToTheNewestVisibleHandler()
    {
        Boot();
        int clicks = 0;
        // The popup starts inactive so its CommonBackButton has its button before it activates.
        GameObject popup = new GameObject("Popup");
        popup.SetActive(false);
        CommonBackButton back = popup.AddComponent<CommonBackButton>();
        back.baseButton = new GameObject("Close").AddComponent<Button>();
        back.baseButton.onClick.AddListener(() => clicks++);
        popup.SetActive(true);
        // Panel gets a handler with no button and is created last, so it is the newest; the first
        // Escape deactivates it and leaves the popup's click count at 0.
        GameObject panel = new GameObject("Panel");
        panel.AddComponent<CommonBackButton>();

        Headless.PressKey(KeyCode.Escape);
        Headless.Frame();
        Assert.False(panel.activeSelf);
        Assert.Equal(0, clicks);

        // With the panel hidden, the next Escape reaches the popup and clicks its close button
        // once.
        Headless.PressKey(KeyCode.Escape);
        Headless.Frame();
        Assert.Equal(1, clicks);

        // A blocking screen swallows the key; a scene change clears the stack.
        GameObject blocker = new GameObject("Blocker");
        // While a DisableBackButton exists the key reaches no handler, and after the scene change
        // the popup's handler no longer receives it either.
        blocker.AddComponent<DisableBackButton>();
        Headless.PressKey(KeyCode.Escape);
        Headless.Frame();
        Assert.Equal(1, clicks);
        GoTo("Menus");
        Headless.PressKey(KeyCode.Escape);
        Headless.Frame();
        Assert.Equal(1, clicks);
    }
}
