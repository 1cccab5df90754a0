/*
 * Sets GameUtilities.fakeTime in Awake, ahead of any Update, then shows the audio time minus
 * globalSyncOffset in debugTime each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestScene : MonoBehaviour {

    public Text debugTime;

    private void Awake() {
        GameUtilities.fakeTime = true;
    }

    // Update is called once per frame
    void Update () {
        debugTime.text = (GameUtilities.GetCurrentAudioTime() - GameUtilities.globalSyncOffset).ToString();
    }
}
