using System.Collections.Generic;
using Spine;
using UnityEngine;

/// <summary>
/// Builds the character's custom skin: each chosen item part becomes a region attachment, cut from the item's
/// atlas region and tinted, under the slot and attachment name it replaces.
/// </summary>
public class SkinCustomization : MonoBehaviour
{
	[System.Serializable]
	public class SkinPair
	{
		public AtlasAsset atlas;
		public Color color = Color.white;
		public string source;
		public string targetSlot;
		public string targetAttachment;
	}

	public SkeletonRenderer skeletonRenderer;
	public Skin skin;

	public void BuildAttachments(List<CustomizationData> dataList)
	{
		List<SkinPair> pairs = new List<SkinPair>();
		foreach (CustomizationData data in dataList)
		{
			CustomizationUtilities.AddCustomizationData(data, pairs);
		}

		Skeleton skeleton = skeletonRenderer.skeleton;
		skin = new Skin("custom");
		foreach (SkinPair pair in pairs)
		{
			int slotIndex = skeleton.FindSlotIndex(pair.targetSlot);
			AtlasRegion region = pair.atlas != null ? pair.atlas.GetAtlas().FindRegion(pair.source) : null;
			if (slotIndex < 0 || region == null)
			{
				Debug.LogWarning("Customization: no slot " + pair.targetSlot + " or region " + pair.source);
				continue;
			}

			RegionAttachment attachment = new RegionAttachment(pair.targetAttachment);
			attachment.RendererObject = region;
			attachment.R = pair.color.r;
			attachment.G = pair.color.g;
			attachment.B = pair.color.b;
			attachment.A = pair.color.a;
			skin.AddAttachment(slotIndex, pair.targetAttachment, attachment);
		}
	}

	public void SetSkin()
	{
		skeletonRenderer.skeleton.SetSkin(skin);
		skeletonRenderer.skeleton.SetSlotsToSetupPose();
	}
}
