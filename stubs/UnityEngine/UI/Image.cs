// Stand-in for UnityEngine.UI.Image (Unity UI).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }
}
