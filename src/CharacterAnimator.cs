using System.Collections;
using UnityEngine;

/// <summary>
/// The player character's animations (the rider and the companion who warns of what comes), played from banks
/// named after each action; GameUtilities.characterAnimator holds it during a level.
/// </summary>
public class CharacterAnimator : BaseAnimator
{
    void Awake()
    {
        GameUtilities.characterAnimator = this;
    }

    public void Reset()
    {
        SetAnimation(0, idle, true);
    }

    public void StartGameplay()
    {
        PlayBank("Ride");
    }

    public void Faster()
    {
        PlayBank("Faster");
    }

    public void Hit(bool front)
    {
        PlayBank(front ? "HitFront" : "HitBack");
    }

    public void Fall(bool left)
    {
        PlayBank(left ? "FallLeft" : "FallRight");
    }

    public void RewardAnimation()
    {
        PlayBank("Reward");
    }

    // The rider is off the ground for the engine's jump length: obstacles passing then count as jumped.
    public void Jump()
    {
        PlayBank("Jump");
        StartCoroutine(Airborne());
    }

    IEnumerator Airborne()
    {
        GameUtilities.engine.JumpHit(true);
        yield return new WaitForSeconds(GameUtilities.engine.jumpLength);
        GameUtilities.engine.JumpHit(false);
    }

    public void WarnSide(WarningSide side)
    {
        PlayBank("Warn" + side);
    }

    public void ShowStar(WarningSide side)
    {
        PlayBank("Star" + side);
    }

    public void AyaIdleAnimation()
    {
        PlayBank("AyaIdle", false);
    }

    public void LookEachOther()
    {
        PlayBank("LookEachOther");
    }
}
