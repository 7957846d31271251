// Stands in for UnityEngine.GUI: a button answers true once after the host clicks its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly HashSet<string> clicks = new HashSet<string>();

        public static void Click(string label) => clicks.Add(label);
        internal static void EndFrame() => clicks.Clear();

        public static bool Button(Rect position, string text) => clicks.Remove(text);
    }
}
