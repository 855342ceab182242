/*
 * A shot mark that works out on activation whether it landed on a target and then sizes itself
 * relative to that target. Each scale change detaches the transform, sets the scale and reattaches
 * it, so the value acts as a world scale; SetScale uses the same steps for review. On a secondary
 * hit it asks a static permission event before spawning impact effects.
 */
using AlraDor.Utility;
using System.Linq;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqAnalysisObject : DrillAnalyzableObject
    {
        public delegate bool OnRequestImpactEffectPermission();


        public static event OnRequestImpactEffectPermission e_OnRequestImpactEffectPermission;

        Vector3 nativeScale;

        private void Awake()
        {
            base.Awake();
            nativeScale = this.transform.localScale;
        }

        public override void OnActivate()
        {
            base.OnActivate();
            var interactables = this.transform.GetComponentsInParent<FbqTarget>(3);

            // isHit is true when any component found reports IsTarget, and target is the first
            // such component.
            FbqTarget target = interactables.FirstOrDefault(x => x.IsTarget);
            isHit = interactables.Any(x => x.IsTarget);

            if(target!=null)
            {
                var currentParent = this.transform.parent;
                this.transform.SetParent(null);
                // For example, a native scale of 0.1 on a target with an x scale of 2 gives 0.2.
                this.transform.localScale = nativeScale * target.transform.localScale.x;
                this.transform.SetParent(currentParent);
            }
        }

        internal void SetScale(Vector3 inspectionAnalyzableScale)
        {
            var currentParent = this.transform.parent;
            this.transform.SetParent(null);
            this.transform.localScale = inspectionAnalyzableScale;
            this.transform.SetParent(currentParent);
        }

        public override void OnSecondaryHitActivation()
        {
            base.OnSecondaryHitActivation();

            // With no subscriber the result is null and nothing spawns; with several subscribers,
            // the last one's return value decides.
            var req = e_OnRequestImpactEffectPermission ?.Invoke();

            if(req.HasValue && req.Value)
            {
                var surfaces = this.GetComponentsInParent<FbqImpactableSurface>();

                foreach (var surface in surfaces)
                {
                    // The shot data must carry a raycast hit; every impactable surface found in
                    // the parents spawns an effect at its point.
                    surface.SpawnImpactEffect(this.shootData.raycastHit.Value.point);
                }
            }
        }
    }
}
