/*
 * Marks this object as hittable and as a target when it wakes.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class GenericTarget : TargetBase
    {
        private void Awake()
        {
            this.canBeHit = true;
            this.isTarget = true;
        }
    }
}
