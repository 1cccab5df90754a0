/*
 * Popup offering a locked customization item for purchase. Init stores the item's in-app id, shows
 * the item's preview and sets a buy label priced by the purchase manager. Buy then hands the
 * stored id to the customization menu to unlock the item.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PopupLockScript : PopupScript
{
    public Image itemPreview;
    public Text BuyNowText;
    public GameObject noInternet;
    public GameObject buyNow;
    public string buyId;
    public CustomizationMenu custoMenu;

    public void Init(CustomizationItem item, string iapId = "customization_unlock") 
    {
        iapId = item.special ? "customization_special" : "customization_unlock";
        iapId = item.inAppId;
        buyId = iapId;

        // Special items skip InitText, so their title and body keep whatever text the popup
        // already had.
        if (!item.special)
            InitText(ScriptLocalization.Get("SHOP_UNLOCK_EXPLAIN"), ScriptLocalization.Get(item.description));
        
        itemPreview.sprite = item.shopSprite;
        
        // If the product info lookup throws, the label falls back to the plain localized buy text
        // with no price.
        try
        {
            BuyNowText.text = ScriptLocalization.Get("POPUP_BUY_NOW") + " - " + GlobalScript.Instance.inAppPurchaseManager.GetProductInfo(iapId);
        }
        catch
        {
            BuyNowText.text = ScriptLocalization.Get("POPUP_BUY_NOW");
        }
    }

    public void NoInternetPopup()
    {
        
    }

    public void PMCFApp ()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSNativeUtility.RedirectToAppStoreRatingPage("YOUR_IOS_APP_ID");
        }
    }

    public void Buy()
    {
        // With no stored id, no unlock is attempted and a localized error message is shown
        // instead.
        if (!string.IsNullOrEmpty(buyId))
            custoMenu.UnlockLastChoice(buyId);
        else
            AndroidMessage.Create(ScriptLocalization.GetOrTerm("EDITOR_ERROR", "Error"), string.Empty);
    }
}
