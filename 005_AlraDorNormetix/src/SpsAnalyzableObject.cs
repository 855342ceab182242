/*
 * Speed-shooting analyzable object, with no members beyond its base.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SpsAnalyzableObject : DrillAnalyzableObject
    {

    }
}
