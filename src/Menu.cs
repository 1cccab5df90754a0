using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu of the "Menus" scene: opens the creator library and the story room, shows the
/// notification count, the game-service buttons and the developer panel's fields.
/// </summary>
public class Menu : MonoBehaviour
{
    public static Menu instance;

    // [0] shown when not connected to the game service, [1] when connected.
    public GameObject[] googleServiceButtons;
    public Text notificationCountText;
    public Text countryCodeText;
    public InputField input;
    public Text outputEveryplay;
    public Text reseults;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartCoroutine(RefreshNotificationCount());
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Creator()
    {
        ScreenFade.Instance.FadeIn(2, "CreatorMenus");
    }

    public void IsaosRoom()
    {
        ScreenFade.Instance.FadeIn(2, "KaitoAdventure");
    }

    public void Memories()
    {
        ScreenFade.Instance.FadeIn(2, "Memories");
    }

    // The game-service buttons: sign in, and once signed in the achievements and leaderboards.
    public void ConnectGooglePlay()
    {
        SocialInitialization.ConnectToGplay();
    }

    public void ShowAchievements()
    {
        GlobalScript.Instance.ShowAchievements();
    }

    public void ShowLeaderBoards()
    {
        GlobalScript.Instance.ShowLeaderBoards();
    }

    /// <summary>
    /// Shows the game-service buttons for the sign-in state (the login ends here, signed in or not).
    /// Refreshes the notification cache from the server when it is stale, then shows how many
    /// notifications it holds.
    /// </summary>
    public IEnumerator RefreshNotificationCount()
    {
        googleServiceButtons[0].SetActive(!Social.localUser.authenticated);
        googleServiceButtons[1].SetActive(Social.localUser.authenticated);
        string path = Application.temporaryCachePath + "/notifications.cache";
        string uid = (string)LoadSceneHelper.Instance.GetData("Remote_UID", "0");
        if (uid != "0" && SocialInitialization.isInternet() && LibraryCache.isCacheNeedUpdate(path))
        {
            BelladexServerCommunication.BelladexServerResponse response = new BelladexServerCommunication.BelladexServerResponse();
            yield return StartCoroutine(BelladexServerCommunication.Instance.GetNotifications(uid, response));
        }
        CreatorLibrary.ShowNotificationCount(notificationCountText);
    }
}
