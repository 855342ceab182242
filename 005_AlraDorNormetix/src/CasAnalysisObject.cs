/*
 * Cas analyzable object with no behavior beyond DrillAnalyzableObject.
 */
using UnityEngine;
using AlraDor.Normetix;

public class CasAnalysisObject : DrillAnalyzableObject
{

}
