/*
 * Builds the notification list inside a TrackLists view from notifications.cache, refreshing it
 * from the server when the cache is stale or a refresh is forced. Each known entry type becomes a
 * Notification row with its own message key and track data; entries of any other type are removed
 * from the cache. It then toggles the empty-state text and resets the iOS badge to zero.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.IO;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

class NotificationList : MonoBehaviour
{
    public TrackLists tl;
    public Notification prefabNotification;

    public IEnumerator getTrackListNotification(bool forceRefresh)
    {
        if (!SocialInitialization.isInternet())
        {
            tl.noInternet.SetActive(true);
            tl.loadingGO.SetActive(false);
        }
        else
        {
            // A cache written in an earlier hour, or a forced refresh, triggers a server fetch;
            // after that the file at this path is read either way.
            if (LibraryCache.isCacheNeedUpdate(UnityEngine.Application.temporaryCachePath + "/notifications.cache") || forceRefresh)
            {
                BelladexServerCommunication.BelladexServerResponse response = new BelladexServerCommunication.BelladexServerResponse();
                yield return StartCoroutine(BelladexServerCommunication.Instance.GetNotifications((string)LoadSceneHelper.Instance.GetData("Remote_UID", string.Empty), response));
            }
            JSONNode notifs = JSON.Parse(File.ReadAllText(UnityEngine.Application.temporaryCachePath + "/notifications.cache"));

            // Iterates backwards, so the last entry in the array becomes the first row in
            // dataZone.
            for (int i = notifs.Count - 1; i >= 0; i--)
            {
                Notification newNotif = Instantiate(prefabNotification);
                newNotif.transform.SetParent(tl.dataZone.transform, false);
                newNotif.transform.name = "Notification " + i;
                int notifType = notifs[i]["id_type"].AsInt;
                switch (notifType)
                {
                    case 1:
                        // Type 1 maps to message "0" with no track, so its button is disabled;
                        // types 5, 6 and 7 map to "3", "4" and "1" and take the track name from
                        // values[1] and the track id from values[2].
                        newNotif.setInfos("0", (string)notifs[i]["values"][0], (string)notifs[i]["date"], string.Empty, string.Empty, tl);
                        break;
                    case 5:
                        newNotif.setInfos("3", (string)notifs[i]["values"][0], (string)notifs[i]["date"], (string)notifs[i]["values"][1], (string)notifs[i]["values"][2], tl);
                        break;
                    case 6:
                        newNotif.setInfos("4", (string)notifs[i]["values"][0], (string)notifs[i]["date"], (string)notifs[i]["values"][1], (string)notifs[i]["values"][2], tl);
                        break;
                    case 7:
                        newNotif.setInfos("1", (string)notifs[i]["values"][0], (string)notifs[i]["date"], (string)notifs[i]["values"][1], (string)notifs[i]["values"][2], tl);
                        break;
                    default:
                        // Entries of any other type are removed from the cache file instead of
                        // being shown.
                        newNotif.setInfo((string)notifs[i]["date"]);
                        newNotif.softDelete();
                        // Its Destroy waits for the frame's end: hidden now so the check below does not count it.
                        newNotif.gameObject.SetActive(false);
                        break;
                }
            }
            tl.setDataRectSize(notifs.Count);
            // GetComponentsInChildren skips inactive objects, so a count of zero means no visible
            // row is left and the no-notification text is shown.
            if (tl.dataZone.transform.GetComponentsInChildren<Image>().Length == 0)
            {
                tl.ui.noMatchingSongText.SetActive(false);
                tl.ui.noNotificationText.SetActive(true);
            }
            else
            {
                tl.ui.noMatchingSongText.SetActive(false);
                tl.ui.noNotificationText.SetActive(false);
            }
            // Resets the iOS app icon badge to zero once the list has been shown.
            ISN_Singleton<IOSNotificationController>.Instance.ApplicationIconBadgeNumber(0);
            tl.loadingGO.SetActive(false);
        }
    }

    public void refreshNotifications(bool forceRefresh)
    {
        // Stops tl's running loads and this list's own so they cannot add rows after the clear.
        tl.StopAllCoroutines();
        StopAllCoroutines();
        // Clears the existing rows so the reload does not add to them.
        tl.emptyScrollRectData();
        StartCoroutine(getTrackListNotification(forceRefresh));
    }

    public static IEnumerator refreshNotificationCache()
    {
        yield return null;
    }
}
