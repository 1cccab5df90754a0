/*
 * Fills seqData, sebData and clip from one asset bundle, choosing each asset by file-name suffix,
 * then starts unloading the bundle. It must run as a coroutine, since it yields each frame until
 * the bundle manager reports the bundle as loaded.
 */
using UnityEngine;
using System.Collections;

public class LevelTrack : MonoBehaviour {

    public string seqData, sebData;
    public AudioClip clip;

    public IEnumerator InitFromAssetBundle(string bundleName)
    {
        StartCoroutine(AssetBundleManager.Instance.LoadBundle(bundleName, true));
        while (!AssetBundleManager.Instance.IsBundleLoaded(bundleName)) yield return null;
        var ab = AssetBundleManager.Instance.loadedBundles[bundleName].bundle;
        foreach (string s in ab.GetAllAssetNames())
        {
            // Names without these suffixes are ignored. If several names share a suffix, the last
            // one enumerated wins.
            if (s.EndsWith(".seq.txt"))
                seqData = ab.LoadAsset<TextAsset>(s).text;
            else if (s.EndsWith(".seb.txt"))
                sebData = ab.LoadAsset<TextAsset>(s).text;
            else if (s.EndsWith(".mp3"))
                clip = ab.LoadAsset<AudioClip>(s);
        }
        // Unloading starts only after every matching asset has been loaded into the fields.
        StartCoroutine(AssetBundleManager.Instance.UnloadBundle(bundleName));
        yield break;
    }
}
