using UnityEngine;

namespace AlraDor.NormetixCore
{
    /// <summary>
    /// This is the base class that will recieve a shot <para/>
    /// If you want to change what must happen when you recieve a shout, just override <see cref="HitReciever"/>. <para/>
    /// </summary>
    public class TargetBase : IHittable
    {
        /// <summary>
        /// Set in the inspector. TargetBase itself never reads it, so subclasses read it.
        /// </summary>
        [SerializeField] protected bool isSpecialTarget;

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            base.OnHit(hit);
        }
    }
}
