// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        // The enabled raycasters, which EventSystem.RaycastAll asks in turn.
        internal static readonly List<BaseRaycaster> s_Active = new List<BaseRaycaster>();

        // Raycasters with a higher priority are in front of all results of lower ones.
        public virtual int sortOrderPriority => int.MinValue;

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected virtual void OnEnable()
        {
            if (!s_Active.Contains(this)) s_Active.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Active.Remove(this);
        }
    }
}
