/*
 * Serializable settings for the drill. Equals compares spawnDistance, timeMultiplier, bodyHit,
 * doBeep and timeModeIndex with exact equality. enableVoiceLines is marked not to compare and is
 * left out.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    [System.Serializable]
    public class QdrConfig : DrillConfigurationDataBase
    {
        public float spawnDistance = 0.0f;
        /// <summary>
        /// Index into readOnlyConfig.timeQueues, which the configuration screen lists in order.
        /// </summary>
        public int timeModeIndex = 1;
        public float timeMultiplier = 0.8f;
        /// <summary>
        /// Everything is the first enum value, and its position lines up with the first selector item.
        /// </summary>
        public QdrManager.QdrBodyValidHit bodyHit = QdrManager.QdrBodyValidHit.Everything;
        public bool doBeep = false;

        [DrillDoNotCompare]
        public bool enableVoiceLines = false;

        public override bool Equals(object obj)
        {
            if (!(obj is QdrConfig toCompare))
                return false;

            if (spawnDistance != toCompare.spawnDistance)
                return false;

            if (timeMultiplier != toCompare.timeMultiplier)
                return false;

            if (bodyHit != toCompare.bodyHit)
                return false;

            if (doBeep != toCompare.doBeep)
                return false;

            if (timeModeIndex != toCompare.timeModeIndex)
                return false;

            return true;
        }
    }
}
