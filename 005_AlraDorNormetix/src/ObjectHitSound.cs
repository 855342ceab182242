/*
 * Marks an object as hittable but not a target, keeping the base IHittable hit handling unchanged.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ObjectHitSound : IHittable
    {
        private void Awake()
        {
            isTarget = false;
            canBeHit = true;
        }
        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            base.OnHit(hit);
        }
    }
}
