/*
 * Defines the "General" statistics category and its six entry keys. AddAllEntry registers each key
 * with a zero start value: time as a float and the five counters as ints.
 */
using AlraDor.Independent;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class GeneralStatisticsCategory : StatisticsCategory
    {
        /// <summary>
        /// These strings are the stored keys; callers such as the statistics manager pass the
        /// constants to AddToValue rather than retyping them.
        /// </summary>
        public const string TOTAL_TIME_SPEND = "TotalTimeSpent";
        public const string TIMES_OPENED = "TimesOpened";
        public const string TIMES_CALIBRATED = "TimesCalibrated";
        public const string TOTAL_SHOTS = "TotalShots";
        public const string TOTAL_MISSES = "TotalMisses";
        public const string TOTAL_HITS = "TotalHits";

        public GeneralStatisticsCategory() : base("General")
        {

        }

        protected override void AddAllEntry()
        {
            AddEntry(TOTAL_TIME_SPEND, 0f);
            AddEntry(TIMES_OPENED, 0);
            AddEntry(TIMES_CALIBRATED, 0);
            AddEntry(TOTAL_SHOTS, 0);
            AddEntry(TOTAL_MISSES, 0);
            AddEntry(TOTAL_HITS, 0);
        }
    }
}
