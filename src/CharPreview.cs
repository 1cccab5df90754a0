/*
 * Plays Spine animations on the attached SkeletonAnimation. Start gives each array entry its own
 * track and loops it, and the other methods replace or queue an animation on a given track.
 */
using UnityEngine;

public class CharPreview : MonoBehaviour {

	[SpineAnimation]
	public string[] anims;
	protected SkeletonAnimation skeletonAnimation;

	public void Start()
	{        
		skeletonAnimation = GetComponent<SkeletonAnimation>();
		// The array index is the track number, so all entries play at the same time.
		for(int i = 0; i < anims.Length; i++)
			SetAnimation(i, anims[i], true);
	}
	
	public void SetAnimation(int track, string anim, bool loop){
		skeletonAnimation.state.SetAnimation(track, anim, loop);
	}
	
	public void QueueAnimation(int track, string anim, bool loop, float delay = 0){
		skeletonAnimation.state.AddAnimation(track, anim, loop,delay);
	}
}
