/*
 * Congratulation popup showing a localized unlock message and the unlocked item's shop sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PopupItemScript : PopupScript
{
    public Image itemPreview;

    public void Init(CustomizationItem item)
    {
        InitText(ScriptLocalization.Get("SHOP_UNLOCK_CONGRATS"), ScriptLocalization.Get("SHOP_UNLOCK_WIN"));
        itemPreview.sprite = item.shopSprite;
    }
}
