// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI).
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's UIBehaviour also declares virtual lifecycle callbacks; this one has only IsActive.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
