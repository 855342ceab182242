/*
 * Impact surface whose hit handler does nothing when a shot reaches it.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqImpactableSurface : ImpactableSurface
    {
        protected override void OnHit(NormetixCore.ShootingHandler.ShootObject hit)
        {
            
        }
    }
}
