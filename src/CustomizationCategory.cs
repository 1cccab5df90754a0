using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the outfit menu: a category (its name and picture) or an item (its shop picture, with a lock
/// while it is not owned). Its button previews the row on the character and, for a locked item, asks for a
/// purchase.
/// </summary>
public class CustomizationCategory : MonoBehaviour
{
	public CustomizationMenu menu;
	public int id;
	public Text label;
	public Image picture;
	public GameObject lockIcon;

	CustomizationItem item;

	public GameObject GO
	{
		get { return gameObject; }
	}

	public void Init(CustomizationGlobal.CustomizationCategory category)
	{
		item = null;
		label.text = category.name;
		picture.sprite = category.sprite;
		lockIcon.SetActive(false);
	}

	public void Init(CustomizationItem item)
	{
		this.item = item;
		label.text = item.itemName;
		picture.sprite = item.shopSprite;
		lockIcon.SetActive(!item.CheckPurchase());
	}

	public bool CheckPurchase()
	{
		return item == null || item.CheckPurchase();
	}

	public void Click()
	{
		// Read before the click: a category click refills this row with an item.
		CustomizationItem locked = CheckPurchase() ? null : item;
		menu.ClickEvent(id);
		if (locked != null)
		{
			menu.LockPopup(locked);
		}
	}
}
