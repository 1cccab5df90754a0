/*
 * Drives a Spine character in a room on three tracks: main body, arm and blink. Start registers
 * the instance, hooks the state's start and end events and begins a blink loop; OnDestroy clears
 * the instance. armStatus records whether the arm is up and chooses between the up and down idle
 * loops. StartEvent updates armStatus whenever an arm up or arm down animation begins and queues
 * the matching idle after it. SetAnimation, QueueAnimation and LayDown retry through coroutines
 * that wait each frame until the skeleton's state exists.
 */
using System.Collections;
using Spine;
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(SkeletonAnimation))]
public class ZensavikRoomAnim : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;

    /// <summary>
    /// Values are Spine track indexes; blinking uses its own track so it plays over the main
    /// animation.
    /// </summary>
    public enum AnimationTrack
    {
        MainAnimation = 0,
        Arm = 1,
        Blink = 2
    }

    [SpineAnimation]
    public string idleAnimationUp;

    [SpineAnimation]
    public string idleAnimationDown;

    [SpineAnimation]
    public string sleepAnimation;

    [SpineAnimation]
    public string blinkAnimation;

    [SpineAnimation]
    public string wakeAnimation;

    [SpineAnimation]
    public string layDownAnimation;

    [SpineAnimation]
    public string armUpAnimation;

    [SpineAnimation]
    public string armDownAnimation;

    [SpineAnimation]
    public string bedAnimation;

    [SpineAnimation]
    public string handMoveAnimation;

    /// <summary>
    /// True means arm up, selecting idleAnimationUp in IdleAnimation.
    /// </summary>
    private bool armStatus;

    public bool canAnimate = true;

    public static ZensavikRoomAnim Instance { get; private set; }

    public void  OnDestroy ()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        Instance = this;

        skeletonAnimation.state.End += EndEvent;
        skeletonAnimation.state.Start += StartEvent;

        StartCoroutine(BlinkCoroutine());
    }

    private void EndEvent(Spine.AnimationState state, int trackIndex)
    {
        string animName = state.GetCurrent(trackIndex).animation.Name;
    }

    /// <summary>
    /// Starting armUpAnimation sets armStatus true and queues the up idle loop behind it; starting
    /// armDownAnimation does the reverse.
    /// </summary>
    private void StartEvent(Spine.AnimationState state, int trackIndex)
    {
        string animName = state.GetCurrent(trackIndex).animation.Name;

        if (animName == armUpAnimation)
        {
            armStatus = true;

            IdleAnimation();
        }

        if (animName == armDownAnimation)
        {
            armStatus = false;

            IdleAnimation();
        }
    }

    /// <summary>
    /// When state is not yet created, the coroutine polls each frame and then calls this method
    /// again, which now takes the direct path.
    /// </summary>
    public void SetAnimation(AnimationTrack track, string anim, bool loop)
    {
        if (skeletonAnimation.state != null)
        {
            skeletonAnimation.state.SetAnimation((int)track, anim, loop);
        }
        else
        {
            StartCoroutine(SetAnimationCoroutine(track, anim, loop));
        }
    }

    private IEnumerator SetAnimationCoroutine(AnimationTrack track, string anim, bool loop)
    {
        while (skeletonAnimation.state == null)
        {
            yield return null;
        }

        SetAnimation(track, anim, loop);
    }

    /// <summary>
    /// AddAnimation plays anim after the track's current entry, with delay passed through; the
    /// missing-state case is deferred as in SetAnimation.
    /// </summary>
    public void QueueAnimation(AnimationTrack track, string anim, bool loop, float delay = 0)
    {
        if (skeletonAnimation.state != null)
        {
            skeletonAnimation.state.AddAnimation((int)track, anim, loop, delay);
        }
        else
        {
            StartCoroutine(QueueAnimationCoroutine(track, anim, loop, delay));
        }
    }

    private IEnumerator QueueAnimationCoroutine(AnimationTrack track, string anim, bool loop, float delay = 0)
    {
        while (skeletonAnimation.state == null)
        {
            yield return null;
        }

        QueueAnimation(track, anim, loop, delay);
    }

    public void Blink()
    {
        SetAnimation(AnimationTrack.Blink, blinkAnimation, false);
    }

    public void HandTap()
    {
        QueueAnimation(AnimationTrack.MainAnimation, handMoveAnimation, false);
    }

    /// <summary>
    /// StopAllCoroutines ends the blink loop and any pending deferred calls, and clearing the blink
    /// track stops a blink in progress. Only Start starts BlinkCoroutine, so blinking stays off
    /// after this.
    /// </summary>
    public void Sleep()
    {
        Debug.Log("Sleep");

        StopAllCoroutines();

        skeletonAnimation.state.ClearTrack((int)AnimationTrack.Blink);

        SetAnimation(AnimationTrack.MainAnimation, sleepAnimation, false);
    }

	/// <summary>
	/// Plays the wake animation and waits one frame, then runs Spine at quarter speed for 2 seconds
	/// of game time, which is half a second of animation. After that it restores normal speed and
	/// queues the arm-up idle. Unless full is set, it also queues arm down, whose start event
	/// switches to the down idle.
	/// </summary>
	public IEnumerator LevelExit(bool full = false)
    {
        Wake();

        yield return null;

        skeletonAnimation.state.TimeScale = 0.25f;

		yield return new WaitForSeconds(2.0f);

		skeletonAnimation.state.TimeScale = 1f;

        armStatus = true;

        IdleAnimation();

        if (full == true)
		{
		}
		else
		{
			QueueAnimation(AnimationTrack.MainAnimation, armDownAnimation, false);
		}

		yield return null;
    }

    public void Wake()
    {
        SetAnimation(AnimationTrack.MainAnimation, wakeAnimation, false);
    }

    public void ArmUp()
    {
        SetAnimation(AnimationTrack.MainAnimation, armUpAnimation, false);
    }

    public void IdleAnimation()
    {
        // Looping idle queued behind the current main animation, chosen by armStatus.
        QueueAnimation(AnimationTrack.MainAnimation, armStatus ? idleAnimationUp : idleAnimationDown, true);
    }

    /// <summary>
    /// With state ready, the lay-down animation replaces the main track, and if queueIdle is set an
    /// idle loop follows it.
    /// </summary>
    public void LayDown(bool queueIdle = true)
    {
        if (skeletonAnimation.state != null)
        {
            SetAnimation(AnimationTrack.MainAnimation, layDownAnimation, false);

            if (queueIdle)
            {
                IdleAnimation();
            }
        }
        else
        {
            StartCoroutine(LayDownCoroutine());
        }
    }

    private IEnumerator LayDownCoroutine()
    {
        while (skeletonAnimation.state == null)
        {
            yield return null;
        }

        LayDown(true);
    }

    /// <summary>
    /// Blinks once every 4 to 8 seconds, picked at random each time, until coroutines are stopped.
    /// </summary>
    IEnumerator BlinkCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(4f, 8f));

            Blink();
        }
    }

    /// <summary>
    /// Every 7 to 12 seconds, plays a hand tap only while the arm is down.
    /// </summary>
    IEnumerator HandTapCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(7f, 12f));

            if (!armStatus)
            {
                HandTap();
            }
        }
    }

    /// <summary>
    /// Returns bones and slots to the skeleton's setup pose.
    /// </summary>
    public void ResetSetup()
    {
        skeletonAnimation.Skeleton.SetToSetupPose();
    }
}
