/*
 * A hit zone that awards its points value to the parent target. When the range settings enable
 * popups, it also spawns floating score text at the hit point. A zone marked overridden still runs
 * base.OnHit but awards nothing.
 */
using AlraDor.NormetixCore;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class TargetPoints : IHittable
    {
        [SerializeField] private int _points;
        [SerializeField] bool overridden;
        [SerializeField] private TargetShootRange parentalTarget;
        private ShootingRangeSettings settings;
        public int Points { get { return _points; } }

        private void Awake()
        {
            // When this lookup finds a points zone, this one is marked overridden and stops
            // sending its own points.
            if (transform.GetComponentInChildren<TargetPoints>(4) != null)
            {
                overridden = true;
            }

        }

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            base.OnHit(hit);
            if (!overridden)
            {
                parentalTarget.PointsRecived(_points);
                // Settings are fetched on the first scoring hit and cached. If none exist, no
                // popup appears, but the points are still awarded.
                if (settings == null)
                {
                    settings = ShootingRangeManager.GetSettings();
                }
                if (settings != null)
                {
                    if (settings.UsePopups)
                    {
                        // Reading .Value on the nullable raycast hit requires the shot to carry
                        // one.
                        ShootingTextParticles.SpawnParticle(hit.raycastHit.Value, _points);
                    }
                }
            }
        }
    }

}
