/*
 * ProcessEvent turns timed game events into warning animations. It drops events by per-type
 * cooldowns and by a priority compared against the shared currentPriority, and it starts the
 * PlayAnimation coroutine for events that survive. PlayAnimation claims currentPriority, waits,
 * and gives way to any higher-priority event that arrived meanwhile. It then drives the character
 * animator and lowers currentPriority to ignoreThreshold. Awake publishes Instance, Reset clears
 * the cooldown timestamps, and status gates playback.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

namespace Aya
{

    public class AyaEvent
    {
        /// <summary>
        /// For Star events the passed side is ignored and derived from position.x: below 3 gives
        /// Left, above 3 gives Right, and exactly 3 gives Front. For example, x = 1.2 gives Left.
        /// </summary>
        public AyaEvent(float time, AyaAnimationType type, Vector2 position, float priority, WarningSide side = WarningSide.Left)
        {
            Time = time;
            Type = type;
            Position = position;
            Priority = priority;
            if (type == AyaAnimationType.Star)
            {   
                if (position.x < 3f)
                {
                    side = WarningSide.Left;
                }
                else if (position.x > 3f)
                {
                    side = WarningSide.Right;
                }
                else
                {
                    side = WarningSide.Front;
                }
            }
            Side = side;
        }
        public float Time { get; private set; }
        public AyaAnimationType Type { get; private set; }
        public Vector2 Position { get; private set; }
        public WarningSide Side { get; private set; }
        public float Priority { get; set; }
        public bool Force { get; set; }
    }

    public class AyaYellAnimations : MonoBehaviour
    {
        public List<AyaEvent> eventList;
        public static AyaYellAnimations Instance { get; private set; }
        public long chunkSize = 3000;
        public float dustPriority = 0.8f;
        public float obstaclePriority = 0.4f;
        public float starPriority = 0.6f;
        /// <summary>
        /// Value that currentPriority falls to after an animation plays, so later events must score
        /// strictly above it to start another.
        /// </summary>
        public float ignoreThreshold = 0.2f;


        public bool status = true;
        /// <summary>
        /// Shared by ProcessEvent and PlayAnimation. ProcessEvent discards an event whose priority
        /// does not exceed it, and PlayAnimation overwrites it to claim the slot.
        /// </summary>
        float currentPriority;


        public void OnDestroy()
        {
            Instance = null;
            status = false;
        }

        public void Awake()
        {
            Instance = this;
            eventList = new List<AyaEvent>();
            currentPriority = 0;
            status = true;
        }

        /// <summary>
        /// Level time in seconds of the most recent event of each kind, which the cooldowns and
        /// priority ramps measure from. Reset sets them to zero.
        /// </summary>
        float lastDust;
        float lastStar;
        float lastObstacle;


        internal void ProcessEvent(Event e)
        {
            // Event time arrives in milliseconds and is converted to seconds; for example, 4500
            // becomes 4.5.
            var time = e.getTime() / 1000f;
            
            if (time < 2f) // Don't show animations for the first two seconds of the level
            {
                return;
            }
            
            float priority = 0f;
            WarningSide side = WarningSide.Left;
            AyaAnimationType type;
            switch (e.getType())
            {
                    case EventType.STAR:
                        // Priority ramps linearly with the time since the last star and reaches
                        // the full starPriority after 8 s. For example, 4 s gives 0.5 × 0.6 = 0.3.
                        priority = Mathf.Clamp01((time - lastStar) / 8f) * starPriority;
                        if (priority <= currentPriority)
                            return;
                        type = AyaAnimationType.Star;
                        // A star within 2 s of the previous one is dropped but still refreshes
                        // lastStar, so a steady run of stars stays suppressed.
                        if (time - lastStar < 2f)
                        {
                            lastStar = time;
                            return;
                        }
                        lastStar = time;
                        break;

                    case EventType.OBSTACLE:
                        // Obstacles under 0.5 s apart are dropped and refresh the timestamp, so a
                        // tight cluster counts from its latest member.
                        if (time - lastObstacle < 0.5f)
                        {
                            lastObstacle = time;
                            return;
                        }
                        priority = Mathf.Clamp01((time - lastObstacle) / 8f) * obstaclePriority;
                        if (priority <= currentPriority)
                            return;
                        int id = e.getID();
                        // Obstacles with these IDs are skipped after passing the priority check,
                        // and lastObstacle is left unchanged.
                        if (id == 11 || id == 12 || id == 13 || id == 22)
                        {
                            return;
                        }
                        type = AyaAnimationType.Obstacle;
                        lastObstacle = time;
                        // The obstacle shape picks the warning side. Any unlisted shape warns
                        // Front.
                        switch (e.getObstacleType())
                        {
                            case ObstacleType.SQUARE:
                                side = WarningSide.Back;
                                break;
                            case ObstacleType.TRIANGLE_UP:
                                side = WarningSide.Left;
                                break;
                            case ObstacleType.TRIANGLE_DOWN:
                                side = WarningSide.Right;
                                break;
                            default:
                                side = WarningSide.Front;
                                break;
                        }
                        break;

                    case EventType.DUST:
                        // Dust has a 3 s cooldown and a fixed priority. lastDust is updated before
                        // the priority test, so even a dust event rejected by priority restarts
                        // the cooldown.
                        if (time - lastDust < 3f)
                        {
                            lastDust = time;
                            return;
                        }
                        lastDust = time;
                        priority = dustPriority;
                        side = WarningSide.Front;
                        if (priority <= currentPriority)
                            return;
                        type = AyaAnimationType.Dust;
                        break;
                    
                    // Custom events keep priority 0 and bypass the priority test, so they always
                    // start an idle animation attempt.
                    case EventType.CUSTOM:
                        type = AyaAnimationType.Idle;
                        break;

                    default:
                        return;

            }

            // Star positions come from the star zone through StarToScreen, which feeds the
            // constructor's side rule. Other types use zone/5 as x, and their side was already
            // chosen above.
            StartCoroutine(PlayAnimation(new AyaEvent(time, type,
                type == AyaAnimationType.Star ? GameUtilities.StarToScreen((int)e.getZone()) : new Vector2(e.getZone() / 5f, 0), priority, side)));
        }

        internal void AnalyzeEvents(List<Event> list)
        {
           
        }

        /// <summary>
        /// currentPriority is not reset here, so a raised threshold survives a Reset.
        /// </summary>
        public void Reset()
        {
            status = true;
            lastDust = 0;
            lastStar = 0;
            lastObstacle = 0;
          }

        public IEnumerator PlayAnimation(AyaEvent e)
        {
            
            if (!status)
                yield break;
            // Writing this event's priority claims the slot. A higher-priority event processed
            // during the 0.2 s wait overwrites it, and this coroutine then quits without
            // animating.
            currentPriority = e.Priority;
            yield return new WaitForSeconds(0.2f);
            if (currentPriority > e.Priority)
                yield break;
            switch (e.Type)
            {
                case AyaAnimationType.Obstacle:
                case AyaAnimationType.Dust:
                    GameUtilities.characterAnimator.WarnSide(e.Side);
                    break;
                case AyaAnimationType.Star:   
                    GameUtilities.characterAnimator.ShowStar(e.Side);
                    break;
                default:
                    GameUtilities.characterAnimator.AyaIdleAnimation();
                    break;
            }
            // After playing, the threshold drops to ignoreThreshold. With the defaults, a star
            // then needs more than about 2.67 s since the last star (0.2 / 0.6 × 8) to qualify.
            currentPriority = ignoreThreshold;
          }
    }
}
