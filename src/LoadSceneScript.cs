/*
 * Runs as an in-between loading scene: it resets time scale, saves prefs, frees unused assets,
 * takes and clears the requested scene name (falling back to Menus), merges iCloud prefs, then
 * loads that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadSceneScript : MonoBehaviour
{
    public static float nextSave=0;

    void Start()
    {
        Time.timeScale = 1;
        PlayerPrefsSerializer.Save();
        Resources.UnloadUnusedAssets();
        string scene = (string)LoadSceneHelper.Instance.GetData ("scenetoload", "Menus");
        LoadSceneHelper.Instance.Remove("scenetoload");
        PlayerPrefsSerializer.MergeICloud ();
		Application.LoadLevel(scene);

        GlobalScript.Instance.backButton.Clear();
        if(Application.platform == RuntimePlatform.Android) {
            Application.targetFrameRate = 30;
            // nextSave is static, so it survives scene loads: the first Android pass loads the
            // game and sets 5, and later passes save at most every 120 seconds of unscaled time.
            if(nextSave < 1) {
                LoadSave();
                nextSave = 5;
            } else if(Time.unscaledTime > nextSave) {
                GlobalScript.Instance.SaveGame();
                nextSave = Time.unscaledTime + 120;
            }
        }
    }

    private void LoadSave()
    {
        GlobalScript.Instance.LoadGame();
    }
}
