/*
 * Extends the general drill statistics with a play count for each difficulty level. AddAllEntry
 * calls the base first and then adds four counters, so the category holds nine entries in all.
 */
using AlraDor.Independent;
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class DrillWithDifficultyStatistics : DrillStatisticsBase
    {
        public const string EASY_DIFFICULTY_TIMES_PLAYED = "EasyPlayedTimes";
        public const string NORMAL_DIFFICULTY_TIMES_PLAYED = "NormalPlayedTimes";
        public const string EXPERT_DIFFICULTY_TIMES_PLAYED = "ExpertPlayedTimes";
        public const string CUSTOM_DIFFICULTY_TIMES_PLAYED = "CustomPlayedTimes";

        public DrillWithDifficultyStatistics(string categoryPrefix) : base(categoryPrefix)
        {
        }

        public DrillWithDifficultyStatistics() : base()
        {
        }

        protected override void AddAllEntry()
        {
            // Seeds the five general entries before the per-difficulty ones.
            base.AddAllEntry();

            base.AddEntry(EASY_DIFFICULTY_TIMES_PLAYED, 0);
            base.AddEntry(NORMAL_DIFFICULTY_TIMES_PLAYED, 0);
            base.AddEntry(EXPERT_DIFFICULTY_TIMES_PLAYED, 0);
            base.AddEntry(CUSTOM_DIFFICULTY_TIMES_PLAYED, 0);
        }
    }
}
