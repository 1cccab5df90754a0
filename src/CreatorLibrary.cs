using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the "CreatorMenus" scene: the community and own track library.
/// </summary>
public class CreatorLibrary : MonoBehaviour
{
    public TrackLists trackLists;
    public GameObject noMatchingSongText;
    public GameObject noNotificationText;
    public Text notificationCountText;
    public GameObject noInternetPopUp;
    public GameObject errorPopUp;
    public Text errorCodeText;

    /// <summary>
    /// Shows the error popup with the code of the step that failed (e.g. "8.1": the catalogue track was not fetched).
    /// </summary>
    public void showErrorPopUp(string code)
    {
        errorCodeText.text = code;
        errorPopUp.SetActive(true);
    }

    public void SearchOneTrack(string id)
    {
        trackLists.StopAllCoroutines();
        trackLists.StartCoroutine(trackLists.GetOneTrack(id));
    }

    /// <summary>
    /// Shows how many notifications notifications.cache holds.
    /// </summary>
    public void RefreshNotifCount()
    {
        string path = Application.temporaryCachePath + "/notifications.cache";
        int count = File.Exists(path) ? JSON.Parse(File.ReadAllText(path)).Count : 0;
        if (notificationCountText != null)
        {
            notificationCountText.text = count.ToString();
            notificationCountText.gameObject.SetActive(count > 0);
        }
    }
}
