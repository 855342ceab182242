/*
 * A trigger volume that reports any TtrTarget entering it as missed, by calling WentMissed.
 */
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class TtrDestructionArea : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.TryGetComponent(out TtrTarget trg))
            {
                trg.WentMissed();
            }
        }
    }
}
