// Stands in for UnityEngine's Input, Cursor, Screen and KeyCode; the host sets the state.
using System.Collections.Generic;

namespace UnityEngine
{
    class Keys<T>
    {
        readonly HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>();

        public void Set(T k, bool d)
        {
            if (d == held.Contains(k)) return;
            if (d) { held.Add(k); down.Add(k); } else { held.Remove(k); up.Add(k); }
        }
        public bool Held(T k) => held.Contains(k);
        public bool Down(T k) => down.Contains(k);
        public bool Up(T k) => up.Contains(k);
        public void EndFrame() { down.Clear(); up.Clear(); }
    }

    public static class Input
    {
        static readonly Keys<KeyCode> keys = new Keys<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetKey(KeyCode k, bool down) => keys.Set(k, down);
        public static void SetMouseButton(int b, bool down) => keys.Set(KeyCode.Mouse0 + b, down);
        public static void SetAxis(string name, float v) => axes[name] = v;
        internal static void EndFrame() => keys.EndFrame();

        public static bool GetKey(KeyCode k) => keys.Held(k);
        public static bool GetKeyDown(KeyCode k) => keys.Down(k);
        public static bool GetKeyUp(KeyCode k) => keys.Up(k);
        /// <summary>
        /// A button counts as held while the host has set a non-zero axis value under its name;
        /// Unity reads buttons from the Input Manager bindings.
        /// </summary>
        public static bool GetButton(string name) => GetAxis(name) != 0;
        public static bool GetMouseButton(int b) => keys.Held(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => keys.Down(KeyCode.Mouse0 + b);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
        public static Vector2 mouseScrollDelta => new Vector2(0, GetAxis("Mouse ScrollWheel"));
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    // Says when its lock state changes.
    public static class Cursor
    {
        static CursorLockMode mode;

        public static CursorLockMode lockState
        {
            get => mode;
            set { if (value != mode) Debug.Log("cursor: " + value); mode = value; }
        }
        /// <summary>
        /// The value is ignored; in Unity it hides or shows the pointer.
        /// </summary>
        public static bool visible { set { } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1920 by 1080 pixels here, whatever the window size; Unity reports
        /// the real size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum KeyCode
    {
        Tab = 9, Escape = 27, Space = 32, Minus = 45, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Equals = 61,
        A = 97, B, C, D, F = 102, H = 104, K = 107, M = 109, N, O, P, Q, R, S, T, W = 119, X, Z = 122,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift, LeftControl = 306, Mouse0 = 323, Mouse1
    }
}
