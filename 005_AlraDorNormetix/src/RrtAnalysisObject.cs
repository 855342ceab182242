/*
 * On activation, collects IHittable components from its parents and reparents itself under any
 * RrtTarget among them, the last one found winning. It marks itself as a hit if any of them is a
 * target.
 */
using System.Linq;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class RrtAnalysisObject : DrillAnalyzableObject
    {
        public override void OnActivate()
        {
            base.OnActivate();
            
            var targets = TransformUtils.GetComponentsInParent<IHittable>(transform, 3);

            // check which target was hit
            foreach (var target in targets)
            {
                if (target == null)
                {
                    continue;
                }

                switch (target)
                {
                    case RrtTarget hitTarget:
                        transform.parent = hitTarget.transform;
                        break;
                }
            }

            isHit = targets.Any((IHittable x) => x.IsTarget);
        }
    }
}
