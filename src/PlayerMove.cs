using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steers the player across the road: dragging a finger sideways moves the goal (0 = left edge, 1 = right edge)
/// and the player slides toward it; a quick swipe up jumps, down crouches, and a hard press jumps on devices with
/// pressure touch. Taps that do not move are left to the stars.
/// </summary>
public class PlayerMove : MonoBehaviour
{
    public static PlayerMove Instance;

    public float speed = 3f;            // road widths per second toward the goal
    public float dragFactor = 1.5f;     // road widths per screen width dragged
    public float swipeDistance = .1f;   // share of the screen height a swipe covers
    public float laneMargin = .1f;      // the goal stays on the outer lanes while a border is up

    public bool LockMovement;
    public float Goal = .5f;
    public bool goalSet;

    bool frozen;
    readonly Dictionary<int, Vector2> touchStart = new Dictionary<int, Vector2>();
    readonly Dictionary<int, float> goalStart = new Dictionary<int, float>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void Freeze()
    {
        frozen = true;
    }

    public void Unfreeze()
    {
        frozen = false;
    }

    public void SetPosition(float position)
    {
        Goal = position;
        goalSet = false;
        Place(position);
    }

    void Place(float position)
    {
        Vector3 p = GameUtilities.playerObject.transform.position;
        p.x = GameUtilities.GetTrackPosition(position * 5);
        GameUtilities.playerObject.transform.position = p;
    }

    public void StopMovement()
    {
        Goal = GameUtilities.GetNormalizedPlayerTrackPosition();
        goalSet = false;
    }

    // Keeps the goal on the road on the sides where a border stands.
    public void CheckGoal()
    {
        Goal = Mathf.Clamp(Goal, GameUtilities.engine.BorderLStatus ? laneMargin : -1, GameUtilities.engine.BorderRStatus ? 1 - laneMargin : 2);
    }

    void Update()
    {
        if (frozen || GameUtilities.engine.Paused) return;
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began)
            {
                touchStart[t.fingerId] = t.position;
                goalStart[t.fingerId] = Goal;
            }
            if (!touchStart.ContainsKey(t.fingerId)) continue;
            Vector2 d = t.position - touchStart[t.fingerId];
            bool hard = Input.touchPressureSupported && GameUtilities.pressureTouchEnabled && t.pressure >= 1 + GameUtilities.pressureSensitivity * (t.maximumPossiblePressure - 1);
            if (hard || Mathf.Abs(d.y) > swipeDistance * Screen.height && Mathf.Abs(d.y) > Mathf.Abs(d.x))
            {
                // One swipe or press per touch.
                if (hard || d.y > 0) GameUtilities.engine.Jump();
                else GameUtilities.engine.Crouch();
                touchStart.Remove(t.fingerId);
            }
            else if (t.phase == TouchPhase.Moved && !LockMovement)
            {
                Goal = goalStart[t.fingerId] + d.x / Screen.width * dragFactor;
                goalSet = true;
                CheckGoal();
            }
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) touchStart.Remove(t.fingerId);
        }
        if (goalSet && !LockMovement)
            Place(Mathf.MoveTowards(GameUtilities.GetNormalizedPlayerTrackPosition(), Goal, speed * Time.deltaTime));
    }
}
