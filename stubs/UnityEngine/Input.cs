// Stand-in for the Unity engine: Input, fed by the start program (typed keys, taps, the mouse).
// A key or button pressed through Press* is down for one frame, held until Release*.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static int s_frame = -1; // the frame in which the last fed input shows
        static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get { Roll(); return s_touches; } }

        // The down and up sets last one frame. Feeds come between frames (ahead 1): a new feed
        // follows the frame that showed the last one.
        static void Roll(int ahead = 0)
        {
            if (Time.frameCount + ahead > s_frame) { s_down.Clear(); s_up.Clear(); s_touches = new Touch[0]; }
        }

        public static bool GetKey(KeyCode key) { Roll(); return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { Roll(); return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { Roll(); return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Fed by the start program: the change shows during the next frame.
        public static void PressKey(KeyCode key) { Roll(1); s_frame = Time.frameCount + 1; s_held.Add(key); s_down.Add(key); }
        public static void ReleaseKey(KeyCode key) { Roll(1); s_frame = Time.frameCount + 1; s_held.Remove(key); s_down.Remove(key); s_up.Add(key); }
        // On a touch screen the first finger is also the mouse (its position and button 0).
        public static void SetTouches(params Touch[] list)
        {
            Roll(1); s_frame = Time.frameCount + 1; s_touches = list;
            if (list.Length == 0) return;
            mousePosition = list[0].position;
            if (list[0].phase == TouchPhase.Began) PressKey(KeyCode.Mouse0);
            else if (list[0].phase >= TouchPhase.Ended) ReleaseKey(KeyCode.Mouse0);
        }
    }
}
