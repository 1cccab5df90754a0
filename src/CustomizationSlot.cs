/*
 * Lists the Spine slot and attachment names that a customization replaces. The filter strings and
 * skeletonData feed the inspector pickers.
 */
using UnityEngine;

[System.Serializable]
public class CustomizationSlot : ScriptableObject {

	[System.Serializable]
	public class SlotAttachmentPair 
	{
		[SpineSlot("", "skeletonData", false, "filter")] 
		public string slot;
		[SpineAttachment(currentSkinOnly:true, slotField: "slotFilter", dataField:"skeletonData")]	
		public string attachment;
	}

	public string filter;
	public string slotFilter;

	public SkeletonDataAsset skeletonData;

	public SlotAttachmentPair[] attachments;
}
