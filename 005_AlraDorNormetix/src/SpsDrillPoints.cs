using AlraDor.Normetix;
using TMPro;
using UnityEngine;
namespace AlraDor.Normetix
{
    /// <summary>
    /// Drill point logic for SPS drill
    /// </summary>
    public class SpsDrillPoints : DrillPoints
    {
        /// <summary>
        /// Each child placed under this object is moved up to its parent on the next frame, so it
        /// never stays here.
        /// </summary>
        private void Update()
        {
            if(transform.childCount != 0)
            {
                transform.GetChild(0).parent = transform.parent;
            }
        }
    }
}
