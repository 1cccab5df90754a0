/*
 * Applies the skin stored on the global script to a Spine skeleton renderer at start, and again
 * whenever ReloadSkin is called.
 */
using UnityEngine;
using Spine;

public class MinimalSkinCusto : MonoBehaviour
{
	public SkeletonRenderer skeleton;

	public void Start()
	{
		ReloadSkin ();
	}

	public void ReloadSkin()
	{
		if (GlobalScript.Instance != null && GlobalScript.Instance.spineSkin != null)
			SetSkin (GlobalScript.Instance.spineSkin, skeleton);
	}

	public void SetSkin (Skin custom, SkeletonRenderer skeletonRenderer) {
		// A renderer whose skeleton is not built yet only logs a warning and keeps its current
		// skin.
		if (skeletonRenderer.skeleton == null) {
			Debug.LogWarning("invalid skeleton");
			return;
		}

		skeletonRenderer.skeleton.SetSkin(custom);
	}
}
