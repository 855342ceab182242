/*
 * Adds a wave index to the base analyzable object.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SelAnalyzableObject : DrillAnalyzableObject
    {
        public int waveIndex;
    }
}
