/*
 * Public static methods here are run by name from stage events; WriteText raises the announcer
 * event with time 1.
 */
namespace AlraDor.Normetix
{
    public static class FbqStageEventFunctions
    {
        public delegate void OnEventFunction(float time, string parameters);

        public static event OnEventFunction e_OnActivateAnnouncer;

        public static void WriteText(string text)
        {
            e_OnActivateAnnouncer?.Invoke(1, text);
        }
    }
}
