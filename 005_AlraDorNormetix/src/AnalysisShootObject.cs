/*
 * Carries one valid shot's hit flag, points and running shot count from LocalShootingManager to
 * analysis listeners.
 */
namespace AlraDor.Normetix
{
    public class AnalysisShootObject
    {
        public bool wasHit;
        public int points;
        public int shootIndex;

        public AnalysisShootObject(bool wasHit, int points, int shootIndex)
        {
            this.wasHit = wasHit;
            this.points = points;
            this.shootIndex = shootIndex;
        }
    }
}
