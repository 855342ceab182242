// Stand-in for UnityEngine.Canvas and UnityEngine.RenderMode (Unity UI).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        WorldSpace = 2
    }

    public class Canvas : Behaviour
    {
        // An overlay canvas's world coordinates are screen pixels.
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;
    }
}
