// Stand-in for UnityEngine.Animations.Rigging.Rig (Animation Rigging): keeps its weight, clamped to 0..1.
namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        private float _weight = 1f;

        public float weight
        {
            get => _weight;
            set => _weight = Mathf.Clamp01(value);
        }
    }
}
