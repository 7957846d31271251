// Stands in for UnityEngine.Plane.
namespace UnityEngine
{
    /// <summary>
    /// Has only the normal-and-point constructor and GetDistanceToPoint; Unity's Plane also offers
    /// Raycast and ClosestPointOnPlane.
    /// </summary>
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 normal, Vector3 point) { this.normal = normal.normalized; distance = -Vector3.Dot(this.normal, point); }

        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
    }
}
