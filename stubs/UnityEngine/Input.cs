// Stand-in for UnityEngine.Time and UnityEngine.Input: time follows Host's fixed frames; input is what Host feeds in.
using System.Collections.Generic;
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Host.time; } }
        public static float deltaTime { get { return Host.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return Host.FrameTime; } }
        public static float realtimeSinceStartup { get { return (float)Host.unscaledTime; } }
        /// <summary>
        /// Setting fixedDeltaTime does nothing in this stub, and reading it gives the scaled
        /// deltaTime, unlike Unity, where fixedDeltaTime is its own settable fixed step.
        /// </summary>
        public static float fixedDeltaTime { get { return deltaTime; } set { } }
        public static float timeScale { get; set; } = 1f;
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
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly bool[] buttons = new bool[3];
        internal static Vector2 mouse;
        internal static Touch[] touches = new Touch[0];
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static readonly bool[] btnNow = new bool[3], btnBefore = new bool[3];
        static Vector2 mouseNow;
        static Touch[] touchesNow = new Touch[0];

        internal static void Reset() { keys.Clear(); now.Clear(); before.Clear(); for (int i = 0; i < 3; i++) buttons[i] = btnNow[i] = btnBefore[i] = false; mouse = mouseNow = Vector2.zero; touches = touchesNow = new Touch[0]; }
        // At each frame's start the state fed since the last frame becomes current; Down/Up compare it with the last frame.
        internal static void NextFrame()
        {
            var t = before; before = now; now = t; now.Clear(); now.UnionWith(keys);
            for (int i = 0; i < 3; i++) { btnBefore[i] = btnNow[i]; btnNow[i] = buttons[i]; }
            mouseNow = mouse; touchesNow = touches;
        }
        public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
        public static bool GetMouseButton(int button) { return btnNow[button]; }
        public static bool GetMouseButtonUp(int button) { return !btnNow[button] && btnBefore[button]; }
        public static Vector3 mousePosition { get { return mouseNow; } }
        public static bool touchSupported { get { return false; } }
        public static int touchCount { get { return touchesNow.Length; } }
        public static Touch GetTouch(int index) { return touchesNow[index]; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278, End, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }
}
