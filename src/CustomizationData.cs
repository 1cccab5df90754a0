/*
 * Pairs a customization slot layout with an atlas and a list of region and tint entries. The
 * entries match the slot's attachments by list position.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

[System.Serializable]
public class CustomizationData : ScriptableObject {

	public CustomizationSlot slot;
	public AtlasAsset atlasAsset;

    [System.Serializable]
    public class SlotData
    {
		[SpineAtlasRegion]
		public string region;
		public Color color = Color.white;
    }

    public List<SlotData> slotData;
}
