// Stands in for UnityEngine.Vector2.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Has no arithmetic operators, normalized or Dot, all of which Unity's Vector2 provides.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2})");
    }
}
