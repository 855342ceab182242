using UnityEngine;
using AlraDor.Utility;

namespace AlraDor.Normetix
{
    /// <summary>
    /// On activation, takes its points from a PointsHittable found among up to 3 parent levels.
    /// When several match, the last one in the enumeration wins. When none match, points is left
    /// unchanged.
    /// </summary>
    public class DrillAnalyzableObject : AnalyzableObject
    {
		//This points variable is for the analysis of the UI showing the shot points.
        public override void OnActivate()
        {
            base.OnActivate();
            foreach (IHittable parentHittable in TransformUtils.GetComponentsInParent<IHittable>(this.transform, 3))
            {

                if (parentHittable is PointsHittable pointsHittable)
                {
                    points = pointsHittable.Points;
                }
            }
        }
    }
}
