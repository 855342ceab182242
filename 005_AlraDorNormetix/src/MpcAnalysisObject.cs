/*
 * Scores a shot from the MpcPointsArea found through TransformUtils.GetComponentInParent with a
 * depth of 3, and gives 0 points when no area is found.
 */
using Michsky.MUIP;
using AlraDor.Utility;
using Febucci.UI;
using UnityEngine;
using TMPro;
using Febucci.UI.Core;
using static AlraDor.Utility.TransformUtils;

namespace AlraDor.Normetix
{
    public class MpcAnalysisObject : DrillAnalyzableObject
    {
        /// <summary> Points come from the area that was hit </summary>
        public override void OnActivate()
        {
            points = 0;

            MpcPointsArea pa = TransformUtils.GetComponentInParent<MpcPointsArea>(this.transform, 3);

            if (pa != null)
                points = pa.points;
        }
    }
}
