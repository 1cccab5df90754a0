/*
 * Popup that shows an image with a localized info text; its button handler fades the screen, with
 * loading text, into the CreatorMenus scene.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PopupEditorScript : PopupScript
{
    public Image image;

    public void Init(Sprite img)
    {
        InitText(string.Empty, ScriptLocalization.Get("POPUP_INFO_SOCIAL"));
        image.sprite = img;
    }

    public void GotoEditor()
    {
        ScreenFade.Instance.SetText(ScriptLocalization.Get("MAIN_SOCIAL_TITLE"), ScriptLocalization.Get("GAMEPLAY_LOADING"));
        ScreenFade.Instance.FadeIn(0.5f, "CreatorMenus");
    }
}
