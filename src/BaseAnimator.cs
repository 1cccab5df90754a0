/*
 * Wraps a Spine SkeletonAnimation for characters. Start builds a lookup of animation banks keyed
 * by lowercase name, starts the idle loop, and falls back to the shared sound effects. PlayBank
 * picks a random animation from a named bank and either loops it, recording its sound events for
 * subclasses, or plays it once with its sounds. Start must run before any PlayBank or SetAnimation
 * call, because it creates the dictionaries and fetches skeletonAnimation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseAnimator : MonoBehaviour
{

    protected SkeletonAnimation skeletonAnimation;
    public SoundBankAsset soundBank;
    public SoundEffects effects;
    /// <summary>
    /// Filled only for looping animations, keyed by animation name, so a subclass can play those
    /// sounds when the track starts.
    /// </summary>
    protected Dictionary<string, SoundEvent[]> soundEventList;

    [SpineAnimation]
    public string idle;

    [Serializable]
    public class AnimationBank
    {
        public string bankName;
        public AnimationElement[] animations;
    }

    [Serializable]
    public class AnimationElement
    {
        [SpineAnimation]
        public string animName;
        public bool loop;
        public SoundEvent[] soundEvents;
    }

    public AnimationBank[] animBanks;
    protected Dictionary<string, AnimationBank> dicBanks;
    public void Start()
    {

        soundEventList = new Dictionary<string, SoundEvent[]>();
        dicBanks = new Dictionary<string, AnimationBank>();
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        if(idle != String.Empty)   
            SetAnimation(0, idle, true);
        foreach (AnimationBank bank in animBanks)
        {
            // Keys are lowercased to match PlayBank's lowercasing. A repeated bank name keeps the
            // last bank listed.
            dicBanks[bank.bankName.ToLower()] = bank;
        }
        if (effects == null)
            effects = GameUtilities.soundFX;
    }

    public void SetAnimation(int track, string anim, bool loop)
    {
        skeletonAnimation.state.SetAnimation(track, anim, loop);
    }

    public void QueueAnimation(int track, string anim, bool loop, float delay = 0)
    {
 
        skeletonAnimation.state.AddAnimation(track, anim, loop, delay);

    }

    /// <summary>
    /// Always uses track 0. A looping pick replaces the current animation indefinitely, while a
    /// one-shot pick plays its sounds immediately and then falls back to idle.
    /// </summary>
    public void PlayBank(string bankName, bool warn = true)
    {
        bankName = bankName.ToLower();
        if (!dicBanks.ContainsKey(bankName))
        {
            if (warn)
                Debug.LogWarning("Animation Bank not found " + bankName);
            return;
        }
        var anims = dicBanks[bankName];
        var anim = anims.animations.RandomElement();
        if (anim.loop)
        {
            soundEventList[anim.animName] = anim.soundEvents;
            SetAnimation(0, anim.animName, true);
        }
        else
        {
            SetAnimation(0, anim.animName, false);
            // After the one-shot animation finishes, track 0 returns to the looping idle.
            QueueAnimation(0, idle, true);
            if (effects != null)
            {
                foreach (var se in anim.soundEvents)
                {
                    effects.PlaySoundEvent(se);
                }
            }
        }
    }

    /// <summary>
    /// When setAnimation is false, the pick is queued behind the track's current animation, with no
    /// sounds registered or played. When it is true, the pick replaces the current animation.
    /// Unlike the other overload, no idle is queued afterwards and warn defaults to false.
    /// </summary>
    public void PlayBank(string bankName, bool setAnimation, int track, bool warn = false)
    {
        bankName = bankName.ToLower();
        if (!dicBanks.ContainsKey(bankName))
        {
            if (warn)
                Debug.LogWarning("Animation Bank not found " + bankName);
            return;
        }
        var anims = dicBanks[bankName];
        var anim = anims.animations.RandomElement();
        if (anim.loop)
        {
            if (!setAnimation)
            {
                QueueAnimation(track, anim.animName, true);
            }
            else
            {
                soundEventList[anim.animName] = anim.soundEvents;
                SetAnimation(track, anim.animName, true);
            }

        }
        else
        {
            if (!setAnimation)
            {
                QueueAnimation(track, anim.animName, false);
            }
            else
            {
                SetAnimation(track, anim.animName, false);
                if (effects != null)
                {
                    foreach (var se in anim.soundEvents)
                    {
                        effects.PlaySoundEvent(se);
                    }
                }
            }
        }
    }

    public void ResetSetup()
    {
        skeletonAnimation.Skeleton.SetToSetupPose();
    }

}
