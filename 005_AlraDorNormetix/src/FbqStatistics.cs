/*
 * Holds course shot counts with pass thresholds: 40 hits is a pass and 45 meets the instructor
 * level, so 42 hits passes only the first.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CourseResult
    {
        public int shotsFired = 0;
        public int shotsHit = 0;
        public int shotsMissed = 0;

        public bool Passed { get => shotsHit >= 40 ? true : false; }
        public bool PassedInstructor { get => shotsHit >= 45 ? true : false; }
    }

    public class FbqStatistics : DrillStatisticsBase
    {

    }
}
