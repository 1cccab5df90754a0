using UnityEngine;

/// <summary>
/// iOS save sync through the iCloud key-value store: the stored save is handed to
/// PlayerPrefsSerializer for merging, and every local save is sent back.
/// </summary>
public class ICloudSync : MonoBehaviour
{
    public void Init()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return;
        }
        iCloudManager.Instance.RequestDataForKey("savedata", data => PlayerPrefsSerializer.PrepareICloudMerge(data));
        PlayerPrefsSerializer.OnSaveChange += OnSaveChange;
    }

    void OnDestroy()
    {
        PlayerPrefsSerializer.OnSaveChange -= OnSaveChange;
    }

    // A change to "not dirty" means the save was just written to PlayerPrefs.
    void OnSaveChange(bool dirty)
    {
        if (!dirty)
        {
            iCloudManager.Instance.SetString("savedata", PlayerPrefs.GetString("savedata"));
        }
    }
}
