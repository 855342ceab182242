/*
 * Records where a shot landed. It looks up to three parent levels for IHittable components and
 * reparents itself to any RtmTarget found. It sets isHit when any of those components reports
 * IsTarget. This runs in OnActivate and again in Register, which Update calls once, as soon as the
 * object has a parent.
 */
using System.Linq;

using UnityEngine;

using AlraDor.Utility;

namespace AlraDor.Normetix
{
    public class RtmAnalysisObject : DrillAnalyzableObject
    {
        [SerializeField]
        private Material activatedMat;
        [SerializeField]
        private Material invisibleMat;

        public RtmTarget parentTarget;

        /// <summary>
        /// Makes sure Update calls Register at most once per instance.
        /// </summary>
        private bool isRegistered = false;
        private Vector2 regLocalPosition;
        public override void OnActivate()
        {
            base.OnActivate();

            isHit = false;
            regLocalPosition = transform.localPosition;
            // If more than one RtmTarget is returned, the last one in the loop becomes the parent.
            var hits = TransformUtils.GetComponentsInParent<IHittable>(transform, 3);
            foreach (var hit in hits)
            {
                if (hit == null)
                { continue; }

                var script = hit as RtmTarget;
                if (script != null)
                {
                    transform.parent = script.transform;
                }
            }

            isHit = hits.Any(x => x.IsTarget);
        }

        private void Update()
        {
            if (isRegistered)
            {
                return;
            }

            // Registration waits until the object has been placed under a parent, since the lookup
            // walks upward from it.
            if (transform.parent != null)
            {
                Register();

                isRegistered = true;
            }
        }
        public void Register()
        {
            isHit = false;
            regLocalPosition = transform.localPosition;
            var hits = TransformUtils.GetComponentsInParent<IHittable>(transform, 3);
            foreach (var hit in hits)
            {
                if (hit == null)
                { continue; }

                var script = hit as RtmTarget;
                if (script != null)
                {
                    transform.parent = script.transform;
                }
            }

            isHit = hits.Any(x => x.IsTarget);

            // Register repeats the OnActivate lookup and then hands over to the base Activate.
            Activate();
        }
    }
}
