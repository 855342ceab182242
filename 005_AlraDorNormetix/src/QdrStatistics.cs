/*
 * Statistics type for quick draw, adding no members to DrillWithDifficultyStatistics.
 */
using AlraDor.Utility;

namespace AlraDor.Normetix
{
    public class QdrStatistics : DrillWithDifficultyStatistics
    {
    }
}
