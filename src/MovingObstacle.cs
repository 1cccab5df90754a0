/*
 * An obstacle that slides sideways across the track, timed against the audio clock. initId marks
 * it as a moving side element, runs the base setup, and starts MoveObstacle, which interpolates x
 * across the track and sets z from the time left until objectTime. CheckCollision, started on
 * enable, waits until objectTime passes, then tests the player's track position against the
 * direction of travel. Once its travel ends, the obstacle fades its sprite and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class MovingObstacle : ObstacleScript {

    public float travelTime = 0.25f;
    
    float scale = 2;

    void OnEnable()
    {
        crouchable = true;
        StartCoroutine(CheckCollision());
        // Multiplies the current scale, so every enable flips x and doubles each axis.
        transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-scale, scale, scale));
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator CheckCollision()
    {
        // Sleeps until 0.2 s before objectTime, then polls every frame. If that moment has already
        // passed, polling begins at once.
        yield return new WaitForSeconds(objectTime - GameUtilities.GetCurrentAudioTime() - 0.2f);
        while (true)
        {
            float time = GameUtilities.GetCurrentAudioTime();
            if (objectTime < time)
            {
                afterHit = true;
                // Hits a player below position 3 when moving up, or above position 2 when moving
                // down. For example, a player at position 2 is hit only by an upward obstacle.
                // Crouching avoids the hit only while crouchable is true.
                if ((movingUp && GameUtilities.GetPlayerTrackPosition() < 3
                    || !movingUp && GameUtilities.GetPlayerTrackPosition() > 2))
                {
                    if (!crouchable || !GameUtilities.engine.isCrouching)
                        GameUtilities.ObstacleCollisionHandler(this);
                }
                if (elem!=null && elem.shakeOnHit)
                {
                    GameUtilities.engine.ShakeCamera();
                }
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator MoveObstacle()
    {
        // For example, with horizontalFactor 1 an upward obstacle starts at 1.25 - 3.75 = -2.5,
        // and a downward one starts at 3.75 + 3.75 = 7.5.
        float start = (movingUp ? 1.25f : 3.75f) + (movingUp ? -1 : 1)*elem.horizontalFactor * 3.75f;
        if (objectTime > 6000)
        {
            Debug.LogWarning("Moving obstacle error");
            yield break;
        }
        float hitPos = 0.5f;
        float startTime = objectTime - travelTime * hitPos;
        float adjustPosition = movingUp ? 0.3f : -0.3f;
        float hitX = movingUp ? 1.25f : 3.75f;
        // Since startTime is objectTime - 0.5 * travelTime, t reaches 0.5 at objectTime, where x =
        // start + 0.5 * factor = hitX. For example, with start -2.5, factor is 7.5, and x reaches
        // 1.25 exactly at the hit.
        float factor = (hitX - start) / hitPos;
        float end = movingUp ? factor : -factor;
        float endTime = startTime + travelTime;
        bool faded = false;
        transform.position = new Vector3(GameUtilities.GetTrackPosition(start), GameUtilities.GetTrackHeightAtPosition(start/5f,true),transform.position.z);
        while (true)
        {
            if (Time.timeScale > 0)
            {
                float t = (GameUtilities.GetCurrentAudioTime() - startTime) / travelTime;
                float x = start + t * factor;
                // Skipped while timeScale is 0. Depth shrinks as objectTime approaches at 20 *
                // speedFactor units per second, offset by speed, speedDelta and seqOffset.
                transform.position = new Vector3(GameUtilities.GetTrackPosition(x), GameUtilities.GetTrackHeightAtPosition(x/5f + adjustPosition, true), (objectTime - GameUtilities.GetCurrentAudioTime())* 20 * speedFactor + speed + elem.speedDelta) + seqOffset;
            }
            // endTime is objectTime + 0.5 * travelTime, so the fade begins 1.5 * travelTime after
            // the hit; with travelTime 0.25, that is 0.375 s.
            if (GameUtilities.GetCurrentAudioTime() > endTime + travelTime && !faded)
            {
                faded = true;
                StartCoroutine(FadeOut(0.5f));
            }
            // Reparenting to the container keeps the world position, then the obstacle stops
            // moving and fades over 2 s.
            if (stopAfterhit && GameUtilities.GetCurrentAudioTime() > objectTime)
            {
                transform.SetParent(GameUtilities.movingObstacleContainer.transform, true);
                StartCoroutine(FadeOut(2f));
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator FadeOut(float time)
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        Color c = renderer.material.color;
        // Alpha falls linearly from 1 toward 0 over the given time, after which the object is
        // destroyed.
        for (float f = time; f >= 0; f -= Time.deltaTime)
        {
            c.a = f / time;
            renderer.material.color = c;
            yield return null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Movement starts only after base.initId, because MoveObstacle reads elem.horizontalFactor and
    /// elem.speedDelta.
    /// </summary>
    public void initId(int id)
    {
        sideElement = true;
        moving = true;
        base.initId(id);
        StartCoroutine(MoveObstacle());
    }
}
