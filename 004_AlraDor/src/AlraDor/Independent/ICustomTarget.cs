/*
 * Contract for targets set up with a minimum and a maximum scale.
 */
using UnityEngine;

namespace AlraDor.Independent
{
    public interface ICustomTarget
    {
        void Setup(Vector3 minScale, Vector3 maxScale);
    }
}
