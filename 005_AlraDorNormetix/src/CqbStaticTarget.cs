/*
 * A close-quarters target that loses one life per hit and calls TargetDown once its remaining
 * lives reach zero or below.
 */
using AlraDor.NormetixCore;
using static AlraDor.NormetixCore.ShootingHandler;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CqbStaticTarget : CqbTargetBase
    {
        protected override void OnHit(ShootObject hit)
        {
            base.OnHit(hit);
            remLives--;
            if (remLives <= 0)
            {
                TargetDown();
            }
        }
    }
}
