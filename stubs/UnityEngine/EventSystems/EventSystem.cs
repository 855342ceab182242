// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        // The first enabled event system.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        protected virtual void OnEnable()
        {
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Systems.Remove(this);
        }

        // Every enabled raycaster's hits at eventData.position, the topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.s_Active.RemoveAll(r => r == null);
            foreach (BaseRaycaster module in BaseRaycaster.s_Active.ToArray())
            {
                if (module.IsActive()) module.Raycast(eventData, raycastResults);
            }
            raycastResults.Sort(CompareResults);
        }

        /// <summary>
        /// Unity's comparer also weighs camera depth, renderOrderPriority, sorting layer and hit
        /// distance; this one uses only sortOrderPriority, sortingOrder, same-module depth and
        /// index.
        /// </summary>
        private static int CompareResults(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.module != rhs.module && lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
            if (lhs.sortingOrder != rhs.sortingOrder) return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            if (lhs.module == rhs.module && lhs.depth != rhs.depth) return rhs.depth.CompareTo(lhs.depth);
            return lhs.index.CompareTo(rhs.index);
        }
    }
}
