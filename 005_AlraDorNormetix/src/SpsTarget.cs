/*
 * Speed-shooting target; Activate makes it hittable and flags it as a target.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SpsTarget: TargetBase
    {
        public void Activate()
        {
            canBeHit = true;
            isTarget = true;
        }
    }
}
