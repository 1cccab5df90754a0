using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class GoldPopup : PopupScript {
	public Text buyText;

	void OnEnable(){
		#if UNITY_ANDROID || UNITY_WSA || UNITY_IOS
		if (GlobalScript.Instance.inAppPurchaseManager.IsInitialized()) {
			buyText.text = ScriptLocalization.GetOrTerm("POPUP_GOLD_ANDROID_TITLE", "Get the Gold Edition", false) + "\n" + GlobalScript.Instance.inAppPurchaseManager.GetProductInfo ("lih_premium");
		} else {
			buyText.text = ScriptLocalization.GetOrTerm("POPUP_GOLD_ANDROID_TITLE", "Get the Gold Edition", false);
		}
		#endif
	}
}
