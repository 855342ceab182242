/*
 * Categories that statistics are grouped under: general and drill.
 */
namespace AlraDor.Independent
{
    public enum StatisticsCategoryType
    {
        General,
        Drill
    }
}
