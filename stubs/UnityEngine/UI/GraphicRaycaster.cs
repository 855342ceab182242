// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas => GetComponent<Canvas>();

        public override int sortOrderPriority
        {
            get
            {
                Canvas c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        // Appends the canvas's raycast-target graphics whose screen rectangle holds the point,
        // the last drawn (topmost) first. Graphics under a nested enabled canvas belong to that one.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.enabled) return;
            List<Graphic> drawn = new List<Graphic>();
            Collect(c.transform, c, drawn);
            // An overlay canvas's coordinates are screen pixels: no camera.
            Vector2 point = eventData.position;
            for (int depth = drawn.Count - 1; depth >= 0; depth--)
            {
                Graphic g = drawn[depth];
                if (!g.raycastTarget || g.rectTransform == null) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, point, null)) continue;
                if (!g.Raycast(point, null)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingOrder = c.sortingOrder
                });
            }
        }

        // Draw order: parents before children, siblings in order.
        private static void Collect(Transform t, Canvas root, List<Graphic> drawn)
        {
            if (!t.gameObject.activeInHierarchy) return;
            if (t != root.transform)
            {
                Canvas nested = t.GetComponent<Canvas>();
                if (nested != null && nested.enabled) return;
            }
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                if (g.enabled) drawn.Add(g);
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), root, drawn);
        }
    }
}
