// Stand-in for Sirenix.OdinInspector.SerializedScriptableObject (Odin Inspector).
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
