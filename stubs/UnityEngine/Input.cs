// Stand-in for the Unity engine: Input (keys pressed through Headless.PressKey, touches from Headless.Touches).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97, D = 100, I = 105, Q = 113, S = 115, T = 116, U = 117, W = 119, Y = 121, Z = 122,
        F1 = 282, F2, F3,
        Mouse0 = 323,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        internal static void Press(KeyCode k) => s_Pending.Add(k);
        internal static void BeginFrame()
        {
            s_Up = new HashSet<KeyCode>(s_Held);
            s_Up.ExceptWith(s_Pending);
            s_Down = s_Pending;
            // A key stays held only for the frame after PressKey and is released in the next frame
            // unless pressed again, while in Unity a key stays held for as long as it is
            // physically down.
            s_Held = new HashSet<KeyCode>(s_Pending);
            s_Pending = new HashSet<KeyCode>();
        }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
        internal static void Reset() { s_Pending.Clear(); s_Down.Clear(); s_Held.Clear(); s_Up.Clear(); touchPressureSupported = false; }

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static Vector3 mousePosition => Headless.MousePosition;
        public static int touchCount => Headless.Touches.Count;
        public static Touch[] touches => Headless.Touches.ToArray();
        public static Touch GetTouch(int index) => Headless.Touches[index];
        public static bool touchPressureSupported { get; set; }
    }
}
