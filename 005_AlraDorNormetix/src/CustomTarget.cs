/*
 * Sets the analysis camera's local height from the target's scale. The scale's position inside the
 * given min–max range picks a point between the two configured camera distances.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using System;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CustomTarget : TargetShootRange, ICustomTarget
    {
        [SerializeField] private float maxCamDistance;
        [SerializeField] private float minCamDistance;
        private void Awake()
        {
            base.Awake();
            this.evaluatePoints = false;
        }
        public void Setup(Vector3 minScale, Vector3 maxScale)
        {
            var diff = maxScale - minScale;
            var current = transform.localScale - minScale;

            var koef = new Vector3(current.x / diff.x, current.y / diff.y, current.z / diff.z);
            // Only the x and y ratios count, and the larger one wins. Example: min 1, max 3 and
            // scale (2, 1.5) give ratios 0.5 and 0.25, so 0.5 is used; with distances 2 and 10 the
            // camera sits at 2 + 8 × 0.5 = 6.
            var maxKoef = Math.Max(koef.x, koef.y);

            var distance = (maxCamDistance - minCamDistance) * maxKoef;

            var camPosition = _analysisCameraPosition.transform.localPosition;
            camPosition.y = distance + minCamDistance;

            _analysisCameraPosition.transform.localPosition = camPosition;
        }
    }
}
