// Stand-in for UnityEngine.Rendering.Volume and VolumeProfile (render pipeline core): keep the weight and profile given.
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        public VolumeProfile profile;
    }

    public class VolumeProfile : ScriptableObject
    {
    }
}
