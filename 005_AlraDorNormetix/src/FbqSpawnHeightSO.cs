/*
 * Asset of world heights; FbqStageHandler takes one entry per zero-based stage index and reuses
 * the last entry for later stages.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "FBQ_Heights", menuName = "ScriptableObjects/Drills/FbqHeights")]
    class FbqSpawnHeightSO : ScriptableObject
    {
        public List<float> worldHeight = new List<float>();
    }
}
