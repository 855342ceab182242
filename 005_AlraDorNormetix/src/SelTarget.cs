/*
 * Target of the selection drill that keeps its grid cell, wave and kind index, and whether it is a
 * copy of the sample. Activate makes it hittable and clears that mark, so MarkAsTarget has to
 * follow it; IsHit also requires the mark.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SelTarget: TargetBase
    {

        [SerializeField] public Transform cameraLookAt;
        [SerializeField] public Transform cameraFollow;
        SelManager.Sector sector;
        public bool isActivated;
        public bool isValidTarget;
        public int waveIndex;
        public int Index = -1;

        public void Activate(SelManager.Sector sector)
        {
            isValidTarget = false;
            canBeHit = true;
            isActivated = true;
            this.sector = sector;
        }

        public void MarkAsTarget()
        {
            isValidTarget = true;
        }

        public override bool IsHit()
        {
            if(!base.IsHit())
                return false;
            if(!isValidTarget)
                return false;
            return true;
        }
    }
}
