/*
 * A type for the target-thrower drill's hit markers that adds no members to DrillAnalyzableObject.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class TtrAnalyzableObject : DrillAnalyzableObject
    {
        
        
        
    }
}
