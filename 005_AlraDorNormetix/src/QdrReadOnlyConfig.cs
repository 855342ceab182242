/*
 * Asset holding the list of time queues; QdrManager picks one by config.timeModeIndex to get each
 * round's limit.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "Qdr Config", menuName = "ScriptableObjects/Drills/QdrConfig")]
    public class QdrReadOnlyConfig : SerializedScriptableObject
    {
        public List<QdrTimeQueue> timeQueues = new List<QdrTimeQueue>();
    }
}
