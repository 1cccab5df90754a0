/*
 * Runs a four-category appearance menu that lets the player pick items and preview them. It reuses
 * one pool of row objects to show either the category list or the items of one category, and the
 * `isCategoryMode` flag tells `ClickEvent` which kind of id a click carries. For each category,
 * `choice` holds the selected item index and `price` holds 0 or 1. `ClickEvent` records the
 * previous value in `lastCat`/`lastChoice`/`lastPrice` before it changes a category. `LockPopup`
 * sets `special`, and the unlock coroutines then use that flag and the `last*` fields to run an
 * in-app purchase, keeping the choice on success or undoing it on failure. Every change is pushed
 * to both preview arrays through `ReloadAttachments`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using I2.Loc;
using UnityEngine.UI;

public class CustomizationMenu : MonoBehaviour
{
	public KaitoAdventure menuScript;
	public GameObject categoryContainer;
	public GameObject customizationGrid;
	public GameObject categoryPrefab;
	public GameObject zensavikPreview;
	public PopupLockScript lockPopup;
	public PopupLockScript lockPopupSpecial;
	public CustomizationGlobal global;
    public CustomizationGlobal globalAya;

    /// <summary>
    /// Pool of row components that only grows; entries 0 to displayedRows-1 are active and the rest
    /// are hidden for later reuse.
    /// </summary>
    private List<CustomizationCategory> rows = new List<CustomizationCategory>();

	/// <summary>
	/// True while rows list categories, false while they list the items of categoryId.
	/// </summary>
	bool isCategoryMode;
	int categoryId = 0;
	int displayedRows = 0;

	public ZensavikCustomization[] customMenu;
	public ZensavikCustomization[] customZensavik;

	public GameObject cam;

	GameObject parentGo;
	/// <summary>
	/// Index is the category id (0 to 3); value is the selected item index in that category, and
	/// the same list is handed to every preview.
	/// </summary>
	public List<int> choice;
	/// <summary>
	/// Per category, 0 when the selected item passed CheckPurchase and 1 otherwise, so the sum
	/// counts selected items that still need unlocking.
	/// </summary>
	public List<int> price;

	public Text totalCost;
	public Text categoryName;

	/// <summary>
	/// Snapshot taken before the latest item click, used by UndoLastChoice and UnlockLastChoiceOK.
	/// </summary>
	public int lastCat;
	public int lastChoice;
	public int lastPrice;

	/// <summary>
	/// Set by LockPopup from the item; TryUnlockLastChoice reads it to pick the special or normal
	/// purchase.
	/// </summary>
	public bool special = false;
    public bool aya = false;

    void Awake()
	{
		// The lists must exist here because ReloadCustomization clears and refills them rather
		// than creating them.
		choice = new List<int>{0, 0, 0, 0};
		price = new List<int>{0, 0, 0, 0};

        ReloadCustomization();

		PopulateCategories();

        ResetMaterials();
	}

	void ResetCustomization()
	{
	}
	

    /// <summary>
    /// Collects the distinct non-null materials of every item's in-game atlas across all global
    /// categories; the Contains check means a material shared by several items is collected once
    /// before its _Color is set to white.
    /// </summary>
    void ResetMaterials()
    {
        List<Material> materials = new List<Material>();

        foreach (CustomizationGlobal.CustomizationCategory category in global.categories)
        {
            foreach (CustomizationItem item in category.items)
            {
                if (item.ingameData != null)
                {
                    if (item.ingameData.atlasAsset != null)
                    {
                        if (item.ingameData.atlasAsset.materials.Length > 0)
                        {
                            foreach (Material mat in item.ingameData.atlasAsset.materials)
                            {
                                if(mat != null)
                                {
                                    if(materials.Contains(mat) == false)
                                    {
                                        materials.Add(mat);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        foreach (Material mat in materials)
        {
            mat.SetColor("_Color", Color.white);
        }
        materials = null;
    }

	/// <summary>
	/// The loop starts at rows.Count, so only the missing rows are created; asking for 5 with 3
	/// pooled creates indexes 3 and 4. New rows start inactive and are shown by DisplayRows.
	/// </summary>
	void CreateRows(int number)
	{
		// Check if there is enough available rows already instantiated
		for (int i = rows.Count; i < number; i++)
		{
			// Instantiate the row
			GameObject container = Instantiate(categoryPrefab);
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position.
			container.transform.SetParent(categoryContainer.transform, false);

			CustomizationCategory row = container.GetComponent<CustomizationCategory>();
			rows.Add(row);

			row.menu = this;
			row.GO.SetActive(false);
		}
	}

	/// <summary>
	/// From the category list this calls Show, which toggles the menu's visibility; from an item
	/// list it returns to the category list.
	/// </summary>
	public void Back()
	{
		if (isCategoryMode)
		{
			Show();
		}
		else
		{
			isCategoryMode = true;
			PopulateCategories();
		}
	}

	public void LockPopup(CustomizationItem item)
	{
		if(item.special == true)
		{
			lockPopupSpecial.Init(item, "customization_unlock");
			lockPopupSpecial.Show();
		}
		else
		{
			lockPopup.Init(item, "customization_unlock");
			lockPopup.Show();
		}
		special = item.special;
	}

	/// <summary>
	/// Grows the pool if needed, then shows exactly the first number rows. For example, with 5
	/// shown and number 3, rows 4 and 3 are hidden. With 2 shown and number 6, rows 0 to 5 are
	/// activated. An equal count changes nothing.
	/// </summary>
	void DisplayRows(int number)
	{
		// Check if a row is available
		if (number > rows.Count)
		{
			CreateRows(number);
		}

		// Set rows
		if (displayedRows < number)
		{
			for (int i = 0; i < number; i++)
			{
				rows[i].GO.SetActive(true);
			}

			displayedRows = number;
		}
		else if (displayedRows > number)
		{
			for (int i = displayedRows - 1; i >= number; i--)
			{
				rows[i].GO.SetActive(false);
			}

			displayedRows = number;
		}
	}

	/// <summary>
	/// Row ids are category indexes, so a click in this mode passes a category id to ClickEvent.
	/// </summary>
	void PopulateCategories()
	{
		isCategoryMode = true;

		DisplayRows(global.categories.Count);

		CustomizationCategory categoryRow;
		int index = 0;
		foreach (CustomizationGlobal.CustomizationCategory category in global.categories)
		{
			categoryRow = rows[index];
			categoryRow.id = index++;
			categoryRow.Init(category);
		}
	}

	public void PopulateItems(int categoryId)
	{
		this.categoryId = categoryId;

		// Category 3 is read from globalAya when aya is set; every other case reads from global.
		CustomizationGlobal.CustomizationCategory category = categoryId == 3 && aya ? globalAya.categories[categoryId] :  global.categories[categoryId];
		DisplayRows(category.Items.Count);

		CustomizationCategory itemRow;
		int index = 0;
		// The id comes from the list position, not the display order, so moving special items to
		// the top does not break rows[id] lookups in ClickEvent.
		foreach (CustomizationItem item in category.Items)
		{
			itemRow = rows[index];
			itemRow.Init(item);
			itemRow.id = index++;

            if (item.special)
            {
                itemRow.transform.SetAsFirstSibling();
            }
            else
            {
                itemRow.transform.SetAsLastSibling();
            }
		}
	}

	/// <summary>
	/// In category mode id is a category index and opens that category's items. Otherwise id is an
	/// item index: the old values are kept for undo, and the new pick is stored and priced. For
	/// example, category 2 stores under key zensavik_custom2. All previews are then rebuilt.
	/// </summary>
	public void ClickEvent(int id)
	{
		if (isCategoryMode)
		{
			isCategoryMode = false;
			PopulateItems(id);
			categoryId = id;
		}
		else
		{
			lastCat = categoryId;
			lastChoice = choice[categoryId];
			lastPrice = price[categoryId];

			choice[categoryId] = id;
			price[categoryId] = rows[id].CheckPurchase() ? 0 : 1;

			PlayerPrefs.SetInt("zensavik_custom" + categoryId, id);

			foreach(ZensavikCustomization zensavik in customMenu)
			{
				zensavik.ReloadAttachments(choice);
			}

			foreach (ZensavikCustomization zensavik in customZensavik)
			{
				zensavik.ReloadAttachments(choice);
			}

			UpdateCost();

			menuScript.ValidSound();
		}
	}

	/// <summary>
	/// Each call toggles the parent's visibility. Opening shows category 0's items directly, and
	/// level UI and sounds are touched only when menuScript.fullInit is set. Both ways end in
	/// ReloadCustomization, which restores the saved choices and zeroes the prices.
	/// </summary>
	public void Show()
	{
		if (parentGo == null)
		{
			parentGo = transform.parent.gameObject;
		}

		parentGo.SetActive(!parentGo.activeSelf);

		isCategoryMode = false;
		categoryId = 0;
		
		if (parentGo.activeSelf)
		{
			PopulateItems(0);
			if(menuScript.fullInit == true)
			{
				menuScript.HideLevels(0.3f);
				menuScript.HideLevelInfo(0.3f);
				menuScript.ValidSound();
			}
		}
		else
		{
			if (menuScript.fullInit == true)
			{
				menuScript.ShowLevelInfo(0.3f);
				menuScript.ShowLevels(0.3f);
				menuScript.CancelSound();
			}
		}

		cam.SetActive(parentGo.activeSelf);

		ReloadCustomization();
	}

	public void ForceHide()
	{
		ForceHide(true);
	}

	/// <summary>
	/// Saves preferences, hides the menu and leaves the rows in category mode. It restores the
	/// saved appearance and clears menuScript.PopupShown. Pass sound false when a sound was already
	/// played, as Buy does.
	/// </summary>
	public void ForceHide(bool sound)
	{
		PlayerPrefsSerializer.Save();

		if (parentGo == null)
		{
			parentGo = transform.parent.gameObject;
		}

		parentGo.SetActive(false);
		isCategoryMode = true;

		PopulateCategories();

		cam.SetActive(false);

		if (menuScript.fullInit == true)
		{
			menuScript.ShowLevelInfo(0.3f);
			menuScript.ShowLevels(0.3f);
		}

		ReloadCustomization();

		if(sound == true)
		{
			menuScript.CancelSound();
		}

		menuScript.PopupShown = false;
	}

	/// <summary>
	/// Proceeds only when the price total is 0, meaning every selected item passed CheckPurchase or
	/// was unlocked. It then stores all four choices and closes.
	/// </summary>
	public void Buy()
	{
		int total = 0;

		foreach(int i in price)
		{
			total += i;
		}

		if (total == 0)
		{
			// Get the current items
			for (int i = 0; i < choice.Count; i++)
			{
				PlayerPrefsSerializer.SetInt("zensavik_custom" + i, choice[i]);
			}

			ReloadCustomization();

			menuScript.ValidSound();
			ForceHide(false);
		}
		else
		{
		}
	}

	public void CurrencyWindowCallback()
	{
		ShowPreview();
	}

	public void ShowPreview()
	{
		cam.SetActive(true);
	}

	public void HidePreview()
	{
		cam.SetActive(false);
	}

	public void UpdateCost()
	{
		int price = 0;

		foreach (int n in this.price)
		{
			price += n;
		}

		// The n format with a space group separator and no decimals turns 1234 into 1 234.
		totalCost.text = price.ToString("n", new NumberFormatInfo { NumberGroupSeparator = " ", NumberDecimalDigits = 0 });
	}

	/// <summary>
	/// Reads the four saved indexes, defaulting to 0. Menu previews take this list, while
	/// customZensavik previews read the saved values again themselves and apply the skin. Prices
	/// reset to 0 and the undo snapshot points at category 0.
	/// </summary>
	public void ReloadCustomization()
	{
		choice.Clear();
		choice.Add(PlayerPrefsSerializer.GetInt("zensavik_custom0", 0));
		choice.Add(PlayerPrefsSerializer.GetInt("zensavik_custom1", 0));
		choice.Add(PlayerPrefsSerializer.GetInt("zensavik_custom2", 0));
		choice.Add(PlayerPrefsSerializer.GetInt("zensavik_custom3", 0));
		
		foreach (ZensavikCustomization zensavik in customMenu)
		{
			zensavik.ReloadAttachments(choice);
		}

		foreach (ZensavikCustomization zensavik in customZensavik)
		{
			zensavik.ReloadAttachments(true);
		}

		price.Clear();
		price.Add(0);
		price.Add(0);
		price.Add(0);
		price.Add(0);

		lastCat = 0;
		lastChoice = choice[0];
		lastPrice = 0;

		UpdateCost();
	}

	/// <summary>
	/// Restores only the one category recorded by the last item click, so just one step can be
	/// undone. It then rebuilds both previews.
	/// </summary>
	public void UndoLastChoice()
	{
		choice[lastCat] = lastChoice;
		price[lastCat] = lastPrice;

		foreach (ZensavikCustomization zensavik in customMenu)
		{
			zensavik.ReloadAttachments(choice);
		}

		foreach (ZensavikCustomization zensavik in customZensavik)
		{
			zensavik.ReloadAttachments(choice);
		}
	}

	public void UnlockLastChoice()
	{
		StartCoroutine(TryUnlockLastChoice());
	}

    public void UnlockLastChoice(string iapId)
    {
        StartCoroutine(TryUnlockLastChoice(iapId));
    }

    private void UnlockLastChoiceOK()
    {
        // Unlock flag key is "zensavik_custom" + category + "_" + item, for example category 2 item 5
        // gives "zensavik_custom2_5".
        PlayerPrefsSerializer.SetInt("zensavik_custom" + lastCat + "_" + choice[lastCat], 1);
        PlayerPrefsSerializer.Save();

        // Clearing the price lets Buy's total reach 0, and rebuilding the category's rows reflects
        // the new unlock flag.
        price[lastCat] = 0;
        PopulateItems(lastCat);
    }

	/// <summary>
	/// Waits for the purchase coroutine to finish before reading the manager's success flag, so the
	/// flag belongs to this purchase. On failure it shows a localized error (term EDITOR_ERROR,
	/// fallback Error) and reverts the last choice.
	/// </summary>
	public IEnumerator TryUnlockLastChoice()
	{
		
		if (special)
		{
			yield return StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuyCustoSpecial());
		}
		else
		{
			yield return StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuyCustoNormal());
		}
       

		if (GlobalScript.Instance.inAppPurchaseManager.success == true)
		{
            UnlockLastChoiceOK();
		}
		else
		{
			AndroidMessage.Create(ScriptLocalization.GetOrTerm("EDITOR_ERROR", "Error", true), string.Empty);
			UndoLastChoice();
		}
	}

    /// <summary>
    /// Same flow as the parameterless version, but the caller names the purchase by iapId and the
    /// special flag is not consulted.
    /// </summary>
    public IEnumerator TryUnlockLastChoice(string iapId)
    {
        yield return StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuyCusto(iapId));


        if (GlobalScript.Instance.inAppPurchaseManager.success == true)
        {
            UnlockLastChoiceOK();
        }
        else
        {
            AndroidMessage.Create(ScriptLocalization.GetOrTerm("EDITOR_ERROR", "Error", true), string.Empty);
            UndoLastChoice();
        }
    }
}
