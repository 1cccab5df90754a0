// Stand-in for the Spine runtime's asset types and inspector attributes: plain holders, nothing is drawn.
using UnityEngine;

public class AtlasAsset : ScriptableObject
{
    public TextAsset atlasFile;
    public Material[] materials = new Material[0];

    public Spine.Atlas GetAtlas()
    {
        return new Spine.Atlas(atlasFile != null ? atlasFile.text : null);
    }
}

public class SkeletonDataAsset : ScriptableObject
{
    public TextAsset skeletonJSON;

    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        // A missing skeletonJSON gives empty skeleton data here and quiet is ignored, while
        // spine-unity returns null.
        return new Spine.SkeletonData(skeletonJSON != null ? skeletonJSON.text : null);
    }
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

public class SpineAnimation : PropertyAttribute
{
}
