/*
 * Turns four category item indexes into character attachments. In menu mode it takes each item's
 * menuData; otherwise it takes ingameSoloData or ingameData depending on solo.
 * SkinCustomization.BuildAttachments builds the attachments and SetSkin applies them. Start loads
 * the saved selection and applies it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZensavikCustomization : MonoBehaviour
{
	public List<int> customizationSettings;

	public SkinCustomization skinCustomization;

	public CustomizationGlobal globalCustomization;

	public bool solo;
    public bool menu = true;

	// Use this for initialization
	void Start()
	{
		ReloadAttachments(true);
	}

	void ApplyAttachments()
	{
		skinCustomization.SetSkin();
	}

	/// <summary>
	/// Entries 0 to 3 of list are item indexes for categories 0 to 3, and customData keeps that
	/// category order.
	/// </summary>
	public void CreateAttachments(List<int> list = null)
	{
		List<CustomizationData> customData = new List<CustomizationData>();

        if(menu == true)
        {
            customData.Add(globalCustomization.categories[0].Items[list[0]].menuData);
            customData.Add(globalCustomization.categories[1].Items[list[1]].menuData);
            customData.Add(globalCustomization.categories[2].Items[list[2]].menuData);
            customData.Add(globalCustomization.categories[3].Items[list[3]].menuData);
        }
        else
        {
            customData.Add(solo ? globalCustomization.categories[0].Items[list[0]].ingameSoloData : globalCustomization.categories[0].Items[list[0]].ingameData);
            customData.Add(solo ? globalCustomization.categories[1].Items[list[1]].ingameSoloData : globalCustomization.categories[1].Items[list[1]].ingameData);
            customData.Add(solo ? globalCustomization.categories[2].Items[list[2]].ingameSoloData : globalCustomization.categories[2].Items[list[2]].ingameData);
            customData.Add(solo ? globalCustomization.categories[3].Items[list[3]].ingameSoloData : globalCustomization.categories[3].Items[list[3]].ingameData);
        }
		

		skinCustomization.BuildAttachments(customData);
	}

	/// <summary>
	/// Always builds and applies.
	/// </summary>
	public void ReloadAttachments(List<int> list)
	{
		CreateAttachments(list);
		ApplyAttachments();
	}

	/// <summary>
	/// Reads the four saved indexes (default 0). It always builds, but applies the skin only when
	/// apply is true.
	/// </summary>
	public void ReloadAttachments(bool apply = false)
	{
		List<int> list = new List<int>();

		list.Add(PlayerPrefsSerializer.GetInt("zensavik_custom0", 0));
		list.Add(PlayerPrefsSerializer.GetInt("zensavik_custom1", 0));
		list.Add(PlayerPrefsSerializer.GetInt("zensavik_custom2", 0));
		list.Add(PlayerPrefsSerializer.GetInt("zensavik_custom3", 0));

		CreateAttachments(list);

		if (apply)
		{
			ApplyAttachments();
		}
	}

	/// <summary>
	/// Unloads the customization asset and drops the reference; building attachments afterwards
	/// needs globalCustomization assigned again.
	/// </summary>
	public void DestroyCusto()
	{
		Resources.UnloadAsset(globalCustomization);
		globalCustomization = null;
		Resources.UnloadUnusedAssets();
	}
}
