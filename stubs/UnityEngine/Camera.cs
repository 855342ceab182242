// Stand-in for UnityEngine.Camera (Unity engine): perspective projection onto the 1920x1080 screen.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Projection here is always perspective from fieldOfView; unlike Unity's camera, which also
    /// offers orthographic projection, there is no orthographic mode to switch to.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main => EngineHost.sceneObjects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        // Half extents of the view at that distance.
        private Vector2 HalfExtents(float distance)
        {
            float h = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0) * distance;
            return new Vector2(h * pixelRect.width / pixelRect.height, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(v.z);
            Rect r = pixelRect;
            return new Vector3(r.x + (v.x / half.x + 1f) * 0.5f * r.width, r.y + (v.y / half.y + 1f) * 0.5f * r.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ViewportPointToRay(Vector3 pos)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            return new Ray(near, ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane + 1f)) - near);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect r = pixelRect;
            return ViewportPointToRay(new Vector3((pos.x - r.x) / r.width, (pos.y - r.y) / r.height, 0f));
        }
    }
}
