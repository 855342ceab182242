// Stand-in for UnityEngine.CanvasGroup (Unity UI).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        // Both apply to everything under the group.
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
