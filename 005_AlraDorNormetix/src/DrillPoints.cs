/*
 * Raises a static event with this object's Points after the base hit handling, so listeners can
 * tally a score without holding a reference to each target.
 */
using AlraDor.NormetixCore;
using static AlraDor.NormetixCore.ShootingHandler;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class DrillPoints : PointsHittable
    {
        public delegate void OnPointsHit(int points);
        public static event OnPointsHit e_OnPointsHit;

        protected override void OnHit(ShootObject hit)
        {
            base.OnHit(hit);
            e_OnPointsHit?.Invoke(Points);
        }
    }
}
