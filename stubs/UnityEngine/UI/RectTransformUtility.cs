// Stand-in for UnityEngine.RectTransformUtility (Unity UI).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        private static readonly Vector3[] s_Corners = new Vector3[4];

        // Whether the screen point lies inside the rectangle on an overlay canvas (no camera),
        // whose world coordinates are screen pixels: on the same side of all four edges.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            rect.GetWorldCorners(s_Corners);
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = s_Corners[i], b = s_Corners[(i + 1) % 4];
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
