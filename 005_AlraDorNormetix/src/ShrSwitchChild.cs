/*
 * A switch plate that flips between an active and an inactive angle. Activate and Deactivate only
 * set the desired angle, the flags and the timer. Update then rotates the movement handle over
 * _rotationTime, taking the start angle from the opposite state. A hit on an active plate goes to
 * base.OnHit, and the owning ShrSwitchTarget subscribes to the plate's e_OnHitEvent. A hit on an
 * inactive plate reactivates it one frame later.
 */
using AlraDor.NormetixCore;
using AlraDor.Utility;
using System.Collections;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrSwitchChild : TargetBase
    {
        [SerializeField] GameObject _movementHandle;
        [SerializeField] Vector3 _activeRotation;
        [SerializeField] Vector3 _inactiveRotation;
        [SerializeField] float _rotationTime = 1;

        Vector3 startRotation;
        private Vector3 StartRotation
        {
            get { return startRotation; }
            set { startRotation = value; }
        }
        Vector3 DesiredRotation;
        ShrSwitchTarget targetBase;

        /// <summary>
        /// Starts at 1, but every Activate and Deactivate resets it to 0 before a swing.
        /// </summary>
        float timeFromRotationStart = 1;
        bool isInTransit;
        bool isActivated;
        public bool IsActivated
        {
            get { return isActivated; }
        }

        /// <summary>
        /// Cleared when the first swing that started from the inactive angle completes.
        /// </summary>
        bool blockInitialBuzzard = true;

        private void Awake()
        {
            isSpecialTarget = true;
            targetBase = transform.GetComponentInParent<ShrSwitchTarget>(4);
        }
        private void Update()
        {
            if (isInTransit)
            {
                // The start angle is always the opposite of the current state. A state change
                // during a swing therefore restarts from the far end rather than from the current
                // pose.
                if (isActivated)
                {
                    StartRotation = _inactiveRotation;
                }
                else
                {
                    StartRotation = _activeRotation;
                }


                timeFromRotationStart += Time.deltaTime;
                if (timeFromRotationStart < _rotationTime)
                {
                    // The weight runs from 1 to 0. Example: _rotationTime 1 and 0.4 s elapsed give
                    // 0.6, so the handle sits 40% of the way to the desired angle.
                    _movementHandle.transform.localEulerAngles = Vector3.Lerp(DesiredRotation, StartRotation, 1 - (timeFromRotationStart / _rotationTime));
                }
                else
                {
                    if (startRotation == _inactiveRotation &&
                        blockInitialBuzzard)
                    {
                        blockInitialBuzzard = false;
                    }
                    _movementHandle.transform.localEulerAngles = DesiredRotation;
                    timeFromRotationStart = 0;
                    isInTransit = false;
                }

            }
        }
        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            // An inactive plate does not pass the hit to the base; it turns itself active again
            // instead.
            if (!isActivated)
            {
                StartCoroutine(AwaitReactivation());
            }
            else
            {
                base.OnHit(hit);
            }
        }
        IEnumerator AwaitReactivation()
        {
            yield return null; // waiting one frame to avoid hitting deactivated target, which 'puts' with 'duck' mechanic
            Activate();
        }
        public void Activate()
        {
            canBeHit = true;
            isActivated = true;
            isTarget = true;

            DesiredRotation = _activeRotation;
            timeFromRotationStart = 0;
            isInTransit = true;
        }
        /// <summary>
        /// canBeHit stays true, so an inactive plate can still be hit, which reactivates it through
        /// OnHit.
        /// </summary>
        public void Deactivate()
        {
            isActivated = false;
            isTarget = false;

            DesiredRotation = _inactiveRotation;
            timeFromRotationStart = 0;
            isInTransit = true;
        }

    }
}
