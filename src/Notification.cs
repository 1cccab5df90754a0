/*
 * Shows one notification row and removes its entry from notifications.cache in the temporary cache
 * path. Entries are matched by their "date" field, which serves as the row's id. delete also
 * refreshes the owner's notification count, while softDelete does not.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

class Notification : MonoBehaviour
{
    public Button deleteNotifButton;
    public Text notificationText;
    public Button notifButton;
    public TrackLists trackList;

    /// <summary>
    /// Holds the entry's "date" value, the key both delete methods filter the cache file on.
    /// </summary>
    private string notifID;
    private string trackName;
    private string userSrc;
    private string trackID;

    public void setInfos(string msg, string userFrom, string id, string playtrackName, string playtrackID, TrackLists list)
    {
        trackList = list;

        Dictionary<string, string> messageKeys = new Dictionary<string, string>();

        // Keys "0" to "7" map to localization ids; any other msg makes the dictionary lookup throw
        // KeyNotFoundException.
        messageKeys.Add("0", "SOCIAL_MESSAGES_ID_01");
        messageKeys.Add("1", "SOCIAL_MESSAGES_ID_02");
        messageKeys.Add("2", "SOCIAL_MESSAGES_ID_03");
        messageKeys.Add("3", "SOCIAL_MESSAGES_ID_04");
        messageKeys.Add("4", "SOCIAL_MESSAGES_ID_05");
        messageKeys.Add("5", "SOCIAL_MESSAGES_ID_06");
        messageKeys.Add("6", "SOCIAL_MESSAGES_ID_07");
        messageKeys.Add("7", "SOCIAL_MESSAGES_ID_08");

        // Fills the {username} and {TRACKNAME} placeholders in the localized text.
        notificationText.text = ScriptLocalization.Get(messageKeys[msg]).Replace("{username}", userFrom).Replace("{TRACKNAME}", playtrackName);

        notifID = id;
        trackName = playtrackName;
        userSrc = userFrom;
        trackID = playtrackID;

        // With no track id, the Button component is disabled, so the row stops reacting to clicks.
        if (playtrackID != string.Empty)    notifButton.enabled = true;
        else                                notifButton.enabled = false;

        // Removes the listeners added by an earlier call so repeated setInfos calls do not stack
        // delete handlers.
        deleteNotifButton.onClick.RemoveAllListeners();
        deleteNotifButton.onClick.AddListener(() =>
        {
            delete();
        });
    }

    public void setInfo(string id)
    {
        notifID = id;
    }

    /// <summary>
    /// Rewrites the cache without this entry and destroys the row, without updating the
    /// notification count.
    /// </summary>
    public void softDelete()
    {
        JSONNode data = JSON.Parse(File.ReadAllText(UnityEngine.Application.temporaryCachePath + "/notifications.cache"));
        JSONNode newNotifs = JSON.Parse("[]");

        for (int i = 0; i < data.Count; i++)
        {
            // Keeps every entry whose date differs, so entries sharing this date are all removed.
            if ((string)data[i]["date"] != notifID)
            {
                newNotifs.Add(data[i]);
            }
        }
        File.WriteAllText(UnityEngine.Application.temporaryCachePath + "/notifications.cache", newNotifs.ToString());
        Destroy(this.gameObject);
    }

    public void delete()
    {
        JSONNode data = JSON.Parse(File.ReadAllText(UnityEngine.Application.temporaryCachePath + "/notifications.cache"));
        JSONNode newNotifs = JSON.Parse("[]");

        for (int i = 0; i < data.Count; i++)
        {
            if ((string)data[i]["date"] != notifID)
            {
                newNotifs.Add(data[i]);
            }
        }

        File.WriteAllText(UnityEngine.Application.temporaryCachePath + "/notifications.cache", newNotifs.ToString());
        Destroy(this.gameObject);
        // Runs after Destroy has been called, because Destroy takes effect only at the end of the
        // frame.
        trackList.ui.RefreshNotifCount();
    }

    public void GotoTrack()
    {
        // The coroutine runs on the TrackLists object, so it continues after this row is
        // destroyed.
        trackList.StartCoroutine(trackList.GetOneTrack(trackID));
    }

}
