// Stand-in for the Spine runtime's asset types and inspector attributes: plain holders, nothing is drawn.
using System;
using UnityEngine;

public class AtlasAsset : ScriptableObject
{
}

public class SkeletonDataAsset : ScriptableObject
{
}

public class SpineSlot : PropertyAttribute
{
    public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false, string slotFilterField = "")
    {
    }
}

public class SpineAttachment : PropertyAttribute
{
    public SpineAttachment(bool currentSkinOnly = true, bool returnAttachmentPath = false, bool placeholdersOnly = false, string slotField = "", string dataField = "")
    {
    }
}

public class SpineAtlasRegion : PropertyAttribute
{
}
