using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared gameplay state.
/// </summary>
public static class GameUtilities
{
    /// <summary>
    /// Audio/visual offset in seconds, set by the MusicSync calibration.
    /// </summary>
    public static float globalSyncOffset = 0;

    // Shape of the centre road: its ten slopes, the heights built from them, and the component that bends it.
    public static float[] trackShapeDerivative = new float[10];
    public static float[] trackShapeValues = new float[11];
    public static PlaneTransform planeTransform;

    // The Gameplay scene's objects, published by GameplayLoader, GameplayEngine, SpawnSystem and SoundEffects.
    public static GameplayEngine engine;
    public static AudioSource audioObject;
    public static GameObject playerObject, starsContainer, movingObstacleContainer, fixedObstacleContainer, roadContainer, mainCamera, debugTextPrefab;
    public static Transform roadLeft, roadRight;
    public static MoveChilds moveScript;
    public static CharacterAnimator characterAnimator;
    public static SoundEffects soundFX;
    public static string playerCharacter, lastSeq, lastSeb;

    // Level state: loading flags, music loops (loopTime is where the music jumps back), lead offsets of events and stars.
    public static bool seqLoaded, trackLoaded, stopped, fakeTime;
    public static float loopTime, eventOffset, starOffset = 1;
    public static int loopCount;

    // Settings and the side roads' slopes (tangent of their tilt).
    public static bool pressureTouchEnabled = true;
    public static float pressureSensitivity = .8f, roadFactorL, roadFactorR;

    // The five lanes span track positions 0 to 5, the road x from -2.5 to 2.5.
    const float TrackWidth = 5;

    /// <summary>
    /// Eleven heights to the ten slopes between them.
    /// </summary>
    public static float[] HeightToDerivative(float[] heights)
    {
        float[] d = new float[heights.Length - 1];
        for (int i = 0; i < d.Length; i++)
            d[i] = heights[i + 1] - heights[i];
        return d;
    }

    // The level clock in seconds: the music's time with its loops (or the time since the scene loaded, for the test
    // scene), shifted by the sync offset.
    public static float GetCurrentAudioTime()
    {
        return (fakeTime ? Time.timeSinceLevelLoad : GetCurrentAudioTimeWithoutLoop() + loopCount * loopTime) + globalSyncOffset;
    }

    public static float GetCurrentAudioTimeWithoutLoop()
    {
        return audioObject.time;
    }

    public static float GetCurrentSpeed()
    {
        return moveScript.speed;
    }

    public static float GetTrackPosition(float position)
    {
        return position - TrackWidth / 2;
    }

    public static float GetLaneCoord(float lane)
    {
        return GetTrackPosition(lane);
    }

    public static float GetPlayerTrackPosition()
    {
        return playerObject.transform.position.x + TrackWidth / 2;
    }

    public static float GetNormalizedPlayerTrackPosition()
    {
        return GetPlayerTrackPosition() / TrackWidth;
    }

    /// <summary>
    /// Road height at a position from 0 (left edge) to 1 (right edge), between the eleven shape heights. Past the
    /// edges it stays at the edge height, or with sides climbs the tilted side roads.
    /// </summary>
    public static float GetTrackHeightAtPosition(float position, bool sides)
    {
        float x = position * 10;
        if (x < 0) return trackShapeValues[0] + (sides ? -x * TrackWidth / 10 * roadFactorL : 0);
        if (x > 10) return trackShapeValues[10] + (sides ? (x - 10) * TrackWidth / 10 * roadFactorR : 0);
        int i = Mathf.Min((int)x, 9);
        return Mathf.Lerp(trackShapeValues[i], trackShapeValues[i + 1], x - i);
    }

    /// <summary>
    /// Where an object must be now to reach the player (z = 0) at the given time, moving along z at
    /// adjustedSpeed * speedFactor + speed.
    /// </summary>
    public static Vector3 GetSpawnCoordinates(float time, float lane, float speed, float speedFactor, float adjustedSpeed)
    {
        return new Vector3(GetTrackPosition(lane), GetTrackHeightAtPosition(lane / TrackWidth, true), (GetCurrentAudioTime() - time) * (adjustedSpeed * speedFactor + speed));
    }

    // A star zone's cell in the 7 x 3 star grid, as SpawnSystem places stars.
    public static Vector2 StarToScreen(int zone)
    {
        return zone > 5 ? new Vector2((zone + 1) % 7, (zone + 1) / 7) : new Vector2(zone > 2 ? zone + 1 : zone, 0);
    }

    public static void DebugText(string text, Color color, Vector3 position)
    {
        Text t = Object.Instantiate(debugTextPrefab, position, Quaternion.identity).GetComponent<Text>();
        t.text = text;
        t.color = color;
    }

    public static ScoreGrade StarTapHandler(StarScript star, bool tapped, float time, float heldPercent = 0, bool judgeHold = false)
    {
        return engine.StarTap(star, tapped, time, heldPercent, judgeHold);
    }

    public static void ObstacleCollisionHandler(ObstacleScript obstacle)
    {
        engine.ObstacleCollision(obstacle);
    }

    public static void ObstacleJumpHandler(float objectSize)
    {
        engine.ObstacleJump(objectSize);
    }

    // Forgets the scene's objects and the level state when the Gameplay scene ends; settings and the last level stay.
    public static void ClearAll()
    {
        engine = null;
        audioObject = null;
        playerObject = starsContainer = movingObstacleContainer = fixedObstacleContainer = roadContainer = mainCamera = debugTextPrefab = null;
        roadLeft = roadRight = null;
        moveScript = null;
        characterAnimator = null;
        soundFX = null;
        planeTransform = null;
        seqLoaded = trackLoaded = stopped = fakeTime = false;
        loopTime = 0;
        loopCount = 0;
    }
}
