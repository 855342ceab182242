/*
 * A shared asset holding the custom target's allowed scale box and the target clone that
 * CustomTargetManager.ExitEdit stores.
 */
using UnityEngine;

namespace AlraDor.Independent
{
    [CreateAssetMenu(fileName = "CustomTargetConfig", menuName = "ScriptableObjects/Targets/CustomTarget")]
    public class CustomTargetScriptableConfig : ScriptableObject
    {
        [SerializeField] public GameObject currentCustomTarget = null;
        public bool hasCustomTarget => currentCustomTarget != null;

        /// <summary>
        /// Both bounds default to zero. The manager starts at their midpoint and clamps every axis
        /// between them.
        /// </summary>
        [SerializeField] public Vector3 maxScale = Vector3.zero;
        [SerializeField] public Vector3 minScale = Vector3.zero;
    }
}
