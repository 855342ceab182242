// Stand-in for Sirenix.OdinInspector.SerializedMonoBehaviour (Odin Inspector).
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
