/*
 * Init must be called explicitly; it installs the inspector merge rules, loads the save and
 * subscribes. Each dirty change then restarts a two-second timer, so a burst of edits produces a
 * single Save.
 */
using UnityEngine;

public class SaveHelperScript : MonoBehaviour {

    public PlayerPrefsSerializer.MergePrefsArray[] mergePrefs;
    public void Init()
    {
        PlayerPrefsSerializer.prefs = new PlayerPrefsSerializer.SaveDataMergePreference(mergePrefs);
        PlayerPrefsSerializer.InitData();
        PlayerPrefsSerializer.OnSaveChange += OnSaveChange;
    }
    public void OnDestroy()
    {
        PlayerPrefsSerializer.OnSaveChange -= OnSaveChange;
    }
    public void OnSaveChange(bool dirty)
    {
        if (dirty)
        {
            if(IsInvoking("SavePrefs"))
                CancelInvoke("SavePrefs");
            Invoke("SavePrefs", 2);
        }
    }
    public void SavePrefs()
    {
        // Checked again because a Save made in the meantime clears Dirty.
        if(PlayerPrefsSerializer.Dirty)
            PlayerPrefsSerializer.Save();
    }
}
