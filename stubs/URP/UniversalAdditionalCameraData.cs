// Stand-in for UnityEngine.Rendering.Universal.UniversalAdditionalCameraData (Universal Render Pipeline).
namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
    }
}
