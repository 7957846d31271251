// Stands in for the XboxCtrlrInput plugin: per-pad state set by the host; controller All reads any pad.
using UnityEngine;

namespace XboxCtrlrInput
{
    public enum XboxController { All = 0, First, Second, Third, Fourth }
    public enum XboxButton { A, B, X, Y, Start, Back, LeftStick, LeftBumper, RightBumper }
    public enum XboxAxis { LeftStickX, LeftStickY, RightStickX, RightStickY, LeftTrigger, RightTrigger }
    public enum XboxDPad { Up, Down, Left, Right }

    public static class XCI
    {
        static readonly Keys<(int, XboxButton)> buttons = new Keys<(int, XboxButton)>();
        static readonly Keys<(int, XboxDPad)> dpads = new Keys<(int, XboxDPad)>();
        static readonly float[,] axes = new float[5, 6];

        /// <summary>
        /// Pad state comes only from these setters and EndFrame, not from connected controllers as
        /// in the plugin.
        /// </summary>
        public static void SetButton(int pad, XboxButton b, bool down) => buttons.Set((pad, b), down);
        public static void SetDPad(int pad, XboxDPad d, bool down) => dpads.Set((pad, d), down);
        public static void SetAxis(int pad, XboxAxis a, float v) => axes[pad, (int)a] = v;
        internal static void EndFrame() { buttons.EndFrame(); dpads.EndFrame(); }

        static bool Any(XboxController c, System.Func<int, bool> f)
        {
            if (c != XboxController.All) return f((int)c);
            for (int p = 1; p <= 4; p++) if (f(p)) return true;
            return false;
        }

        public static bool GetButton(XboxButton b, XboxController c) => Any(c, p => buttons.Held((p, b)));
        public static bool GetButtonDown(XboxButton b, XboxController c) => Any(c, p => buttons.Down((p, b)));
        public static bool GetButtonUp(XboxButton b, XboxController c) => Any(c, p => buttons.Up((p, b)));
        public static bool GetDPadDown(XboxDPad d, XboxController c) => Any(c, p => dpads.Down((p, d)));
        public static float GetAxis(XboxAxis a, XboxController c)
        {
            if (c != XboxController.All) return axes[(int)c, (int)a];
            float v = 0;
            for (int p = 1; p <= 4; p++) if (Mathf.Abs(axes[p, (int)a]) > Mathf.Abs(v)) v = axes[p, (int)a];
            return v;
        }
    }
}
