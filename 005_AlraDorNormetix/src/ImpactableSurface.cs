/*
 * Surface that can be hit but is not a target. Each hit first runs the base handling, then spawns
 * the particle prefab at the raycast point, turns it to face the main shooting camera, parents it
 * to this surface and arms it with 5. If the settings lookup throws or returns null, the effect is
 * always spawned; otherwise it is spawned only when UseImpactEffect is set.
 */
using System;
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Custom class for Impactable surfaces. The current class is responsible for spawning impact effect
    /// at a specific point of impact.
    /// </summary>
    public class ImpactableSurface : IHittable
    {
        #region SerializeField

        [SerializeField] private string layerName = "Default";
        [SerializeField] private bool changeLayer;
        [SerializeField] private GameObject particle;

        #endregion

        private void Awake()
        {
            isTarget = false;
            canBeHit = true;
        }

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            base.OnHit(hit);
            // raycastHit is nullable and .Value requires it to be set, so hits without a raycast
            // result cannot come through here.
            SpawnImpactEffect(hit.raycastHit.Value.point);
        }

        /// <summary>
        /// Spawn the impact effect at the given point, if the range settings allow it
        /// </summary>
        /// <param name="spawnPoint"></param>
        public void SpawnImpactEffect(Vector3 spawnPoint)
        {
            ShootingRangeSettings settings = null;
            // A failed lookup is treated the same as having no settings, so the effect is still
            // spawned.
            try
            {
                settings = ShootingRangeManager.GetSettings();
            }
            catch (Exception)
            {
                settings = null;   
            }

            if (settings==null)
            {
                var objSpawn = Instantiate(particle, spawnPoint, Quaternion.identity);
                objSpawn.transform.LookAt(ShootingHandler.MainShootingCamera.transform.position);
                objSpawn.transform.SetParent(transform);
                // The particle prefab must carry an ImpactEffect component.
                objSpawn.GetComponent<ImpactEffect>().ArmEffect(5);
                if (changeLayer)
                {
                    // Only the spawned root object's layer changes, not its children's.
                    objSpawn.layer = LayerMask.NameToLayer(layerName);
                }
            }
            else
            {
                if (settings.UseImpactEffect)
                {
                    var objSpawn = Instantiate(particle, spawnPoint, Quaternion.identity);
                    objSpawn.transform.SetParent(transform);
                    // LookAt sets the world rotation and SetParent keeps world placement by
                    // default, so the order of these two calls differs from the branch above with
                    // the same result.
                    objSpawn.transform.LookAt(ShootingHandler.MainShootingCamera.transform.position);
                    objSpawn.GetComponent<ImpactEffect>().ArmEffect(5);
                    if (changeLayer)
                    {
                        objSpawn.layer = LayerMask.NameToLayer(layerName);
                    }
                }
            }
        }

    }
}
