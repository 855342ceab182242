/*
 * Declares a type with no members beyond those inherited from DrillAnalyzableObject.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrAnalysisObject : DrillAnalyzableObject
    {
    }
}
