// Stand-in for UnityEngine.RectTransformUtility (Unity UI).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        private static readonly Vector3[] s_Corners = new Vector3[4];

        // Whether the screen point lies inside the rectangle as drawn on screen: with no camera
        // (overlay canvas) world coordinates are screen pixels, else the corners are projected.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            rect.GetWorldCorners(s_Corners);
            Vector2[] q = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                Vector3 c = cam == null ? s_Corners[i] : cam.WorldToScreenPoint(s_Corners[i]);
                if (cam != null && c.z < 0f) return false;
                q[i] = new Vector2(c.x, c.y);
            }
            // Inside a convex quad: on the same side of all four edges.
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = q[i], b = q[(i + 1) % 4];
                float cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
                if (cross == 0f) continue;
                int s = cross > 0f ? 1 : -1;
                if (sign == 0) sign = s;
                else if (s != sign) return false;
            }
            return sign != 0;
        }
    }
}
