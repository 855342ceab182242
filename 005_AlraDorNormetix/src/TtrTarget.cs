/*
 * Unity target that is launched with an impulse and then hidden either when a shot hits it or when
 * it is declared missed; only the miss path sets wentMissed and raises the static event that all
 * instances share.
 */
using UnityEngine;
using static AlraDor.NormetixCore.ShootingHandler;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(Rigidbody))]

    public class TtrTarget : NormetixCore.TargetBase
    {
        public delegate void OnTargetMissed(TtrTarget trg);
        public static event OnTargetMissed e_onTargetMissed;

        [SerializeField] private Material basicMat, noHitMat;

        private Rigidbody rb;

        [SerializeField] public GameObject follow, lookAt;
        public bool wentMissed;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Enables hitting, then pushes the Rigidbody once; rb is assigned in Awake.
        /// </summary>
        public void Activate(Vector3 force)
        {
            canBeHit = true;
            rb.AddForce(force, ForceMode.Impulse);
        }

        /// <summary>
        /// Stops gravity and motion before hiding, then tells listeners which target was missed.
        /// </summary>
        public void WentMissed()
        {
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            gameObject.SetActive(false);
            wentMissed = true;
            e_onTargetMissed?.Invoke(this);
        }

        /// <summary>
        /// Runs the base hit handling first, then stops and hides the target without raising the
        /// miss event.
        /// </summary>
        protected override void OnHit(ShootObject hit)
        {
            base.OnHit(hit);
            rb.useGravity = false;
            rb.velocity = Vector3.zero;


            gameObject.SetActive(false);
        }
    }
}
