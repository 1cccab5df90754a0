/*
 * Turns a CustomizationData asset into SkinPair entries appended to the caller's list. Each slot
 * data entry is paired with the slot attachment at the same index and takes that asset's atlas.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SlotRegionPair
{
	public string slotName;
	public List<string> regionName;
}

public class CustomizationUtilities {

	public static void AddCustomizationData(CustomizationData data, List<SlotRegionPair> list)
	{
		if(null == data || null == list)
		{		
			return;
		}
		
		CustomizationSlot slot = data.slot;
		if(null == slot)
		{		
			return;
		}
	}

	public static void AddCustomizationData(CustomizationData data, List<SkinCustomization.SkinPair> list)
	{
		if(null == data || null == list || null == data.slot)
		{		
			return;
		}

		SkinCustomization.SkinPair skinPair;

		// slotIndex advances for every entry, skipped ones included, so entries stay aligned with
		// attachments by position.
		int slotIndex = 0;
		foreach(CustomizationData.SlotData skin in data.slotData)
		{
			// Entries past the attachment count or with an empty region are skipped. For example,
			// three entries against two attachments add at most two pairs.
			if(data.slot.attachments.Length > slotIndex && skin.region != string.Empty)
			{
				skinPair = new SkinCustomization.SkinPair();
				skinPair.atlas = data.atlasAsset;
				skinPair.color = skin.color;
				skinPair.source = skin.region;
				skinPair.targetSlot = data.slot.attachments[slotIndex].slot;
				skinPair.targetAttachment = data.slot.attachments[slotIndex].attachment;
				list.Add(skinPair);
			}
			slotIndex++;
		}
	}

}
