/*
 * One plate of an IPSC array. When hit while alive, it swings its handle from the active to the
 * idle angle and raises e_OnDestroyed so the owning array can track it. ActivateTarget swings it
 * back and marks it alive again. Update drives each swing by interpolating only the z angle over
 * rotationTime, and does so only while isInTransit is set.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using System;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class IPSCArrayChild : TargetBase
    {
        #region Events

        public delegate void OnDestroyed(IPSCArrayChild sender);
        public delegate void OnTransitEnded();

        public event OnDestroyed e_OnDestroyed;
        public event OnTransitEnded OnTransitEndedDelegate;

        #endregion

        #region Serialize Field
        [Tooltip("Object which will be rotating. This is useful if anchor points are wrong on initial target")]
        [SerializeField] private Transform handle;

        [Tooltip("Amount of time in which target moves its state from active to idle or vise versa")]
        [SerializeField, Min(0.001f)] private float rotationTime;
        [SerializeField] private Vector3 activeRotation;
        [SerializeField] private Vector3 idleRotation;
        #endregion

        #region Private Field
        private Vector3 destinationRotation;
        private Vector3 sourceRotation;
        private float currentMovingTime;
        #endregion

        #region Serialize Private Field

        [SerializeField] private bool isAlive;
        [SerializeField] private bool isInTransit;

        #endregion

        private void Awake()
        {
            // Without an assigned handle, the plate rotates its own transform.
            if (handle == null)
            {
                handle = transform;
            }
        }

        private void Update()
        {
            if (!isInTransit) { return; }

            currentMovingTime += Time.deltaTime;

            // LerpAngle takes the shorter way round and clamps its weight at 1. Example: with
            // rotationTime 0.5 and 0.25 s elapsed the weight is 0.5, halfway from the source z to
            // the destination z.
            float targetRotation = Mathf.LerpAngle(sourceRotation.z, destinationRotation.z, currentMovingTime / rotationTime);

            Vector3 currentAngles = handle.transform.eulerAngles;
            currentAngles.z = targetRotation;
            handle.eulerAngles = currentAngles;

            // The transit ends only when the handle's whole euler vector equals
            // destinationRotation. Until then, every frame reapplies the clamped final z.
            if (handle.eulerAngles == destinationRotation)
            {
                isInTransit = false;
                OnTransitEndedDelegate?.Invoke();// Send an events that target is loved it final destination
            }

        }
        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            base.OnHit(hit);

            // The alive flag lets a repeat hit on a downed plate still reach base.OnHit, but it
            // raises no second destroy event.
            if (isAlive)
            {
                isAlive = false;
                /*turn target to the side*/
                DropTargetDown();

                e_OnDestroyed?.Invoke(this);// Send an events that child is shot
            }
        }

        /// <summary>
        /// Assigning the event field replaces any handlers already subscribed with the empty idle
        /// callback. ActivateTarget does the same with the active callback.
        /// </summary>
        public void DropTargetDown()
        {
            ResetMovementStats();

            sourceRotation = activeRotation;
            destinationRotation = idleRotation;
            isInTransit = true;
            /*Assign missing callbacks*/
            OnTransitEndedDelegate = OnTargetReachedIdleCallback;

        }

        /// <summary>
        /// isAlive is set at the start of the swing, not its end, so the plate counts as alive
        /// while it is still rising.
        /// </summary>
        public void ActivateTarget()
        {
            ResetMovementStats();

            sourceRotation = idleRotation;
            destinationRotation = activeRotation;

            isInTransit = true;
            isAlive = true;
            /*Assign missing callbacks*/
            OnTransitEndedDelegate = OnTargetReachedActiveCallback;

        }

        private void ResetMovementStats()
        {
            currentMovingTime = 0;
        }

        #region Callbacks

        public void OnTargetReachedIdleCallback()
        {

        }
        public void OnTargetReachedActiveCallback()
        {

        }
        #endregion
    }


}
