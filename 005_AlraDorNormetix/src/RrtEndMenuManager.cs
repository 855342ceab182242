/*
 * Drill end menu for this drill, adding nothing to DrillEndMenuBase.
 */
namespace AlraDor.Normetix
{
    public class RrtEndMenuManager : DrillEndMenuBase
    {
    }
}
