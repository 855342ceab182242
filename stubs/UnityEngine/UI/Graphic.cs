// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        // The nearest enabled canvas at or above this object; it draws the graphic.
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // A canvas group above that does not block raycasts lets them through this graphic.
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts) return false;
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
