/*
 * Drives the bear on top of BaseAnimator. Start places it at initialDistance, hooks Spine start,
 * end and event callbacks, loads its sound bank, and fades it in through StartBear. Strike, Smash
 * and Bite run MoveThenStrike, which lunges toward a lane, plays an attack bank and returns. Growl
 * and the Jump_End animation event shake the camera, and StopBear fades the bear out and destroys
 * it. The static Instance refers to the live bear from Start until StopBearCoroutine or OnDestroy
 * clears it.
 */
using Spine;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BearAnimator : BaseAnimator
{

    public float initialDistance;
    public float range;
    public float rangeSmash;
    public bool stopBear = false;
    public float delayGrowl = 0.8f;
    public Queue<BearCheckpoint> checkpointList;

    public Material bearMaterial;
    public static BearAnimator Instance { get; private set; }
    /// <summary>
    /// StartEvent plays a looping animation's sounds only when soundDelay seconds of unscaled time
    /// have passed since the last play. For example, with a delay of 5 and a last play at 10 s, a
    /// start at 13 s is silent.
    /// </summary>
    public float lastTiredSound = 0;
    public float soundDelay = 5f;
    public float tiredZ;
    public float endZ;

    public void OnDestroy()
    {
        Instance = null;
    }

    public void Start()
    {
        
        // Runs first because it creates skeletonAnimation and soundEventList, which the
        // subscriptions and callbacks below rely on.
        base.Start();
        Instance = this;
        var pos = transform.position;
        pos.z = initialDistance;
        transform.position = pos;
        skeletonAnimation.state.End += EndEvent;
        skeletonAnimation.state.Start += StartEvent;
        skeletonAnimation.state.Event += HandleEvent;
        checkpointList = new Queue<BearCheckpoint>();
        if(effects != null)
            effects.LoadBankAsset(soundBank);
        StartCoroutine(StartBear());


    }

    public void Growl()
    {
        PlayBank("Scream", true);
        // The camera shake follows the Scream bank by delayGrowl seconds.
        StartCoroutine(GrowlCoroutine());
    }

    public IEnumerator GrowlCoroutine()
    {
        yield return new WaitForSeconds(delayGrowl);
        GameUtilities.engine.PlayShake("ShakeCamBearBattleCry");
    }

    public void Tired()
    {
        PlayBank("Walk", true);
        // Loops the walk animation while moving to tiredZ over 2 seconds.
        StartCoroutine(Move(2, tiredZ));
    }

    private void EndEvent(Spine.AnimationState state, int trackIndex)
    {
        var trackEntry = state.GetCurrent(trackIndex);

        string animName = trackEntry.animation.Name;
        // Any animation ending on any track resets the skeleton to its setup pose.
        ResetSetup();

    }

    private void StartEvent(Spine.AnimationState state, int trackIndex)
    {
        var trackEntry = state.GetCurrent(trackIndex);

        string animName = trackEntry.animation.Name;
        
        // Only animations registered by a looping PlayBank have entries here.
        if (soundEventList.ContainsKey(animName) && effects != null)
        {
            if (Time.unscaledTime>lastTiredSound+soundDelay)
            {
                foreach (var se in soundEventList[animName])
                {
                    effects.PlaySoundEvent(se);
                }
                lastTiredSound = Time.unscaledTime;
            }

        }
    }

    private void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        var trackEntry = state.GetCurrent(trackIndex);

        string animName = trackEntry.animation.Name;
        string eventName = e.Data.Name;
        if (eventName == "Jump_End")
        {
            GameUtilities.engine.PlayShake("ShakeCamBearSmash");
        }
    }

    public void Strike(bool left, float x = 0)
    {
        // Strike and Bite attack at z = range, while Smash uses a fixed z of 5.
        StartCoroutine(MoveThenStrike("Strike" + (left ? "L" : "R"), 1.17f, 0.85f, 1f, x, range));
    }

    public void Smash(float x = 0)
    {
        StartCoroutine(MoveThenStrike("Smash", 1.0f, 0.85f, 1.0f, x, 5));
    }

    public void Bite(float x = 0)
    {
        StartCoroutine(MoveThenStrike("Bite", 1.2f, 0.85f, 1.0f, x, range));
    }

    public IEnumerator Move(float time, float z)
    {

        var start = transform.position;
        var endPos = start;
        endPos.z = z;
        // t advances by deltaTime/time, so the loop lasts about time seconds. The assignment after
        // it snaps exactly to z, because t never equals 1 inside the loop.
        for (float t = 0; t < 1; t += Time.deltaTime / time)
        {
            transform.position = Vector3.Lerp(start, endPos, t);
            yield return null;

        }
        transform.position = endPos;
    }

    /// <summary>
    /// The bear approaches 80% of the way at 1.25x animation speed over time, plays the bank while
    /// covering the rest over strikeTime, then returns over returnTime at 0.75x speed. Each phase snaps
    /// to its end.
    /// </summary>
    public IEnumerator MoveThenStrike(string bank, float time, float strikeTime, float returnTime, float x, float attackRange)
    {
        var start = transform.position;
        var endPos = start;
        endPos.x = x;
        endPos.z = attackRange;
        // For example, with a start z of 10 and an attackRange of 2, mid lies at z = 10 + 0.8 × (2
        // − 10) = 3.6.
        var mid = Vector3.Lerp(start, endPos, 0.8f);
        skeletonAnimation.state.TimeScale = 1.25f;
        for (float t = 0; t < 1; t += Time.deltaTime / time)
        {
            transform.position = Vector3.Lerp(start, mid, t);
            yield return null;
        }
        skeletonAnimation.state.TimeScale = 1f;
        transform.position = mid;
        PlayBank(bank);
        time = strikeTime;
        for (float t = 0; t < 1; t += Time.deltaTime / time)
        {
            transform.position = Vector3.Lerp(mid, endPos, t);
            yield return null;
        }
        transform.position = endPos;
        // The return keeps the starting x and y but goes to initialDistance in z, so the bear ends
        // at its resting depth wherever it began.
        start.z = initialDistance;
        time = returnTime;
        skeletonAnimation.state.TimeScale = 0.75f;
        for (float t = 0; t < 1; t += Time.deltaTime / time)
        {

            transform.position = Vector3.Lerp(endPos, start, t);
            yield return null;
        }
        transform.position = start;
        skeletonAnimation.state.TimeScale = 1f;

    }

    public IEnumerator MoveBear(Vector3 newPosition)
    {

        BearCheckpoint currentCheckpoint = null;
        while (!stopBear)
        {
            if (currentCheckpoint == null && checkpointList.Count > 0)
                currentCheckpoint = checkpointList.Dequeue();

            yield return null;       
        }
    }

    /// <summary>
    /// The bear starts at four times its current z (for example, initialDistance 5 gives 20) and
    /// reaches initialDistance over 2 seconds. In the first second, black fades in by alpha; in the
    /// next half second, it blends to white.
    /// </summary>
    public IEnumerator StartBear()
    {
        var start = transform.position;
        start.z *= 4;
        var endPos = start;
        endPos.z = initialDistance;
        Color color = Color.black;
        Color white = Color.white;
        white.a = 1;
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            color.a = t;
            bearMaterial.SetColor("_Color", color);
            transform.position = Vector3.Lerp(start, endPos, t / 2);
            yield return null;
        }
        color.a = 1;
        for (float t = 1; t < 2; t += Time.deltaTime)
        {
            bearMaterial.SetColor("_Color", Color.Lerp(color, white, Mathf.Clamp01((t - 1) * 2)));
            transform.position = Vector3.Lerp(start, endPos, t / 2);
            yield return null;
        }
        bearMaterial.SetColor("_Color", white);
        transform.position = endPos;
    }

    public void StopBear()
    {
        StartCoroutine(StopBearCoroutine());

    }

    /// <summary>
    /// Reverses StartBear. As t counts down from 2 to 0, the bear moves from its current z toward
    /// endZ. Its colour stays white until t = 1.5, blends to black by t = 1, then fades its alpha
    /// to 0, while the animation slows to 0.75 and then 0.5 speed.
    /// </summary>
    public IEnumerator StopBearCoroutine()
    {
        skeletonAnimation.state.TimeScale = 0.75f;
        var start = transform.position;
        start.z = endZ;
        var endPos = start;
        endPos.z = transform.position.z;
        Color color = Color.black;
        Color white = Color.white;
        white.a = 1;
        for (float t = 2; t > 1; t -= Time.deltaTime)
        {
            bearMaterial.SetColor("_Color", Color.Lerp(color, white, Mathf.Clamp01((t - 1) * 2)));
            transform.position = Vector3.Lerp(start, endPos, t / 2);
            yield return null;
        }
        color = Color.black;
        color.a = 1;
        skeletonAnimation.state.TimeScale = 0.5f;
        for (float t = 1; t > 0; t -= Time.deltaTime)
        {
            color.a = t;
            bearMaterial.SetColor("_Color", color);
            transform.position = Vector3.Lerp(start, endPos, t / 2);
            yield return null;
        }
        color.a = 0;
        bearMaterial.SetColor("_Color", color);
        transform.position = endPos;
        // Cleared before Destroy so Instance reads null from here on.
        Instance = null;
        Destroy(gameObject);
        yield return null;

    }

    public class BearCheckpoint
    {
        public float time;
        public float duration;
        public Vector3 position;
        public bool important;

    }
}
