/*
 * Status display for asset bundles and settings. Start waits until the AssetBundleManager
 * singleton exists, then creates a Kit and reads the saved swipe distance. Update then writes
 * LoadSceneHelper info, frame settings, the bundle lists and the download and queue status into a
 * text every frame. The public methods read the input field to load bundles, store PlayerPrefs or
 * LoadSceneHelper entries, unload or download bundles, and save the swipe distance.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class dummyScript : MonoBehaviour {
	public Text t;
	public InputField input;
	public Kit k_;
	float swipe; 
	
	// Use this for initialization
	IEnumerator Start () {
		// Yields one frame at a time until the manager exists, then waits one more frame before
		// setting k_ and swipe.
		while (AssetBundleManager.Instance == null) {
			yield return null;
		}
		yield return null;
		k_ = new Kit ();
		// Uses 30 when no swipeMinDistance has been saved.
		swipe = PlayerPrefs.GetFloat ("swipeMinDistance", 30f);
	}
	
	public void Load(bool dependencies){
		string assetBundleName = input.text;
		// With true, the bundle's dependencies are loaded through LoadBundleDependencies;
		// otherwise only the named bundle is loaded.
		if (dependencies) {
			StartCoroutine (AssetBundleManager.Instance.LoadBundleDependencies (assetBundleName, false));
		} else {
			StartCoroutine (AssetBundleManager.Instance.LoadBundle (assetBundleName, false));
		}
	}
	
	public void LoadKit_(string kit){
		StartCoroutine (LoadKit (kit, k_));
	}
	
	public IEnumerator LoadKit(string kit, Kit k){
		yield return StartCoroutine (AssetBundleManager.Instance.LoadKit ("kit01b", "Assets/00_Graph/_External/Kits/01B_CitySunset/_01B_KIT.asset", k));
	}
	
	public void UpdatePlayerPrefs(){
		// Input such as "lives:5" splits into the key lives and the value 5; pieces after the
		// second are dropped, so "a:b:c" stores b under a.
		string[] chunks = input.text.Split (':');
		if (chunks.Length < 2) return;
		int i;
		// Integer text is stored with SetInt, and any other text with SetString under the same
		// key.
		if (int.TryParse (chunks [1], out i)) {
			PlayerPrefs.SetInt (chunks [0], i);
		} else {
			PlayerPrefs.SetString(chunks [0], chunks [1]);
		}
	}
	
	/// <summary>
	/// Uses the same key:value parsing as UpdatePlayerPrefs, but adds the entry to LoadSceneHelper
	/// as either an int or a string.
	/// </summary>
	public void UpdateLSH(){
		string[] chunks = input.text.Split (':');
		if (chunks.Length < 2) return;
		int i;
		if (int.TryParse (chunks [1], out i)) {
			LoadSceneHelper.Instance.Add (chunks [0], i);
		} else {
			LoadSceneHelper.Instance.Add (chunks [0], chunks [1]);
		}
	}

	// Update is called once per frame
	void Update () {
		// Until the manager exists, the text is left unchanged.
		if (AssetBundleManager.Instance == null) return;
		// Each bundle list is joined with commas inside rich-text color tags, and loadedBundles is
		// shown by its keys.
		t.text = LoadSceneHelper.Instance.FullInfo () +
			"\ntarget fps:" + Application.targetFrameRate +
			"\nvsync" + QualitySettings.vSyncCount +
			"\n<color=lime><b>Local:</b>\n" +
			string.Join (", ", AssetBundleManager.Instance.localBundles.ToArray ()) +
			"</color>\n" +
			"\n<color=lime><b>Shipped:</b>\n" +
			string.Join (", ", AssetBundleManager.Instance.shippedBundles.ToArray ()) +
			"</color>\n" +
			"\n<color=yellow><b>Outdated:</b>\n" +
			string.Join (", ", AssetBundleManager.Instance.outDatedBundles.ToArray ()) +
			"</color>\n" +
			"\n<color=red><b>Missing:</b>\n" +
			string.Join (", ", AssetBundleManager.Instance.missingBundles.ToArray()) +
			"</color>\n" +
			"\n<color=white><b>Loaded:</b>\n" +
			string.Join (", ", AssetBundleManager.Instance.loadedBundles.Keys.ToArray ()) +
			"</color>\n" +
			"\n<color=yellow><b>DL:</b>\n" +
			AssetBundleManager.Instance.DownloadStatus +
			"</color>\n" +
			"\n<color=white><b>Pending:</b>\n" +
			AssetBundleManager.Instance.QueueStatus +
			"</color>";
	}
	
	public void Exit(){
		Application.LoadLevel ("Menus");
	}
	
	public void UnloadAll(){
		AssetBundleManager.Instance.UnloadAll (true);
	}
	
	public void DownloadMissings(){
		AssetBundleManager.Instance.DownloadAllMissingBundles ();
	}
	
	public void UpdateSwipe(){
		// Unparsable input saves nothing, although TryParse has already reset swipe to 0 in that
		// case.
		if (float.TryParse (input.text, out swipe)) {
			PlayerPrefs.SetFloat ("swipeMinDistance", swipe);
			PlayerPrefs.Save ();
		}
	}
}
