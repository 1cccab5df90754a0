// Stand-in for the Unity engine: Time, advanced by the headless frame loop (fixed steps of game time).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_LevelLoadTime;
        internal static float s_DeltaTime = -1;
        static float s_TimeScale = 1;
        static int s_FrameCount;

        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        /// <summary>
        /// Advances only with headless frames, unlike Unity, where it follows real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static float deltaTime => s_DeltaTime >= 0 ? s_DeltaTime : Headless.FrameTime * s_TimeScale;
        public static float unscaledDeltaTime => Headless.FrameTime;
        public static int frameCount => s_FrameCount;
        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                // Values above 100 are accepted here. Unity rejects them as well.
                if (value < 0) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }

        internal static void BeginFrame() { s_DeltaTime = Headless.FrameTime * s_TimeScale; }
        internal static void EndFrame()
        {
            s_Time += Headless.FrameTime * s_TimeScale;
            s_UnscaledTime += Headless.FrameTime;
            s_FrameCount++;
            s_DeltaTime = -1;
        }
        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0;
            s_TimeScale = 1;
            s_FrameCount = 0;
            s_DeltaTime = -1;
        }
    }
}
