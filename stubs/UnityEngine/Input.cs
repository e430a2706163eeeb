// Stand-in for UnityEngine.Input (Unity cannot be had here): the host sets keys, mouse, axes and touches through its Set* members.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, E = 101, I = 105, R = 114, LeftShift = 304 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch { public Vector2 position { get; set; } public Vector2 deltaPosition { get; set; } public TouchPhase phase { get; set; } public int fingerId { get; set; } }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        /// <summary>
        /// An axis name that was never set gives 0 here, where Unity throws an ArgumentException
        /// for an axis not set up in its input settings; the value comes back as set, with no
        /// smoothing.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        /// <summary>
        /// Gives the same value as GetAxis, since this stub smooths nothing.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetMouseButton(int b) => mHeld[b];
        public static bool GetMouseButtonDown(int b) => mDown[b];
        public static bool GetMouseButtonUp(int b) => mUp[b];

        // Not Unity API: the host's side.
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            else if (!pressed && held.Remove(k)) up.Add(k);
        }
        public static void SetMouseButton(int b, bool pressed)
        {
            if (pressed && !mHeld[b]) mDown[b] = true;
            if (!pressed && mHeld[b]) mUp[b] = true;
            mHeld[b] = pressed;
        }
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetTouches(params Touch[] t) => touches = t;
        internal static void EndFrame() { down.Clear(); up.Clear(); for (int i = 0; i < 3; i++) mDown[i] = mUp[i] = false; }
        internal static void Reset() { held.Clear(); EndFrame(); axes.Clear(); touches = new Touch[0]; mousePosition = default; for (int i = 0; i < 3; i++) mHeld[i] = false; }
    }
}
