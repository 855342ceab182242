/*
 * Hittable area that holds a serialized reference to its FbqTarget.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqScoredArea : IHittable
    {
        [SerializeField]
        private FbqTarget targetRedirector;
    }
}
