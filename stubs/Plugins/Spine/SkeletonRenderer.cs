// Stand-in for spine-unity's SkeletonRenderer and SkeletonAnimation: they build the skeleton (and animation state)
// from the skeleton data asset on Awake; nothing is drawn.
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public Spine.Skeleton skeleton;
    public Spine.Skeleton Skeleton { get { return skeleton; } }

    public virtual void Awake()
    {
        Initialize(false);
    }

    public virtual void Initialize(bool overwrite)
    {
        if ((skeleton != null && !overwrite) || skeletonDataAsset == null) return;
        skeleton = new Spine.Skeleton(skeletonDataAsset.GetSkeletonData(false));
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    public Spine.AnimationState state;

    public override void Initialize(bool overwrite)
    {
        base.Initialize(overwrite);
        if (skeleton != null && (state == null || overwrite)) state = new Spine.AnimationState();
    }
}
