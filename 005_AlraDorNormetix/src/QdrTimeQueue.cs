/*
 * Named list of per-round time limits. Rounds beyond the list reuse the last entry, multiplied
 * once by OverflowMultiplication for each extra round, so limits keep shrinking after the list
 * runs out.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "Qdr Time Queue", menuName = "ScriptableObjects/Drills/QdrTimeQueue",
        order = 0)]
    public class QdrTimeQueue : SerializedScriptableObject
    {
        public string      Name;
        public float       OverflowMultiplication = 0.9f;
        public List<float> times                  = new List<float>();

        private void PrefillTimes()
        {
            times.Clear();

            for (int i = 0; i < 10; i++)
            {
                times.Add(0);
            }
        }

        /// <summary>
        /// Rounds start at 1. With 10 times and a multiplier of 0.9, round 10 returns times[9],
        /// round 11 returns times[9]×0.9 and round 12 returns times[9]×0.81.
        /// </summary>
        public float EvaluateTimeForRound(int round)
        {
            float timeToReturn = 0;

            if (round - 1 < times.Count)
            {
                timeToReturn = times[round - 1];
            }
            else if (round - 1 >= times.Count)
            {
                timeToReturn = times[times.Count - 1];

                for (int i = 0; i < round - times.Count; i++)
                {
                    timeToReturn *= OverflowMultiplication;
                }
            }

            return timeToReturn;
        }
    }
}
