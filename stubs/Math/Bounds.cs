// Stands in for UnityEngine.Bounds (axis-aligned box).
namespace UnityEngine
{
    /// <summary>
    /// Holds only center and extents; Unity's Bounds also offers size, min, max and Contains.
    /// </summary>
    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }

        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }
}
