// Stands in for UnityEngine.Camera (perspective projection over Screen and rect), GeometryUtility and RenderSettings.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Near and far clip distances are fixed constants here; Unity's Camera exposes them as
        /// nearClipPlane and farClipPlane, which can be set.
        /// </summary>
        internal const float near = 0.3f, far = 1000f;
        public float fieldOfView = 60;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        // Half extents of the view at distance 1.
        internal float tanY => System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        /// <summary>
        /// The aspect always comes from Screen and rect, even when targetTexture is set; Unity uses
        /// the render texture's size in that case.
        /// </summary>
        internal float tanX => tanY * rect.width * Screen.width / (rect.height * Screen.height);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformDirection(position - transform.position);
            return new Vector3(0.5f + v.x / (2 * v.z * tanX), 0.5f + v.y / (2 * v.z * tanY), v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width - rect.x) / rect.width, y = (position.y / Screen.height - rect.y) / rect.height;
            Vector3 v = new Vector3((2 * x - 1) * position.z * tanX, (2 * y - 1) * position.z * tanY, position.z);
            return transform.position + transform.TransformDirection(v);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward;
            return new[]
            {
                new Plane(t.TransformDirection(new Vector3(1, 0, camera.tanX)), p),
                new Plane(t.TransformDirection(new Vector3(-1, 0, camera.tanX)), p),
                new Plane(t.TransformDirection(new Vector3(0, 1, camera.tanY)), p),
                new Plane(t.TransformDirection(new Vector3(0, -1, camera.tanY)), p),
                new Plane(f, p + f * Camera.near),
                new Plane(-f, p + f * Camera.far),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(bounds.center) < -reach) return false;
            }
            return true;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }
}
