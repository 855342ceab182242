// Stand-in for UnityEngine.EventSystems.BaseEventData, PointerEventData and RaycastResult (Unity UI).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        // Screen position in pixels, origin bottom left.
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    /// <summary>
    /// Unity's RaycastResult also has distance, world and screen positions; only these fields exist
    /// here.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float index;
        public int depth;
        public int sortingOrder;
    }
}
