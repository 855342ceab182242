/*
 * A single fall-down plate on the stand. A hit marks it down and starts a swing to the inactive
 * angle, while Activate starts a swing back to the active angle. Update performs whichever swing
 * the current isActivated state calls for, using the settings supplied by the parent.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrStandTargetChild : TargetBase
    {
        [SerializeField] Transform movementHandle;

        public bool isActivated = false;
        bool isInTransit = false;

        [SerializeField] ShrStandTarget parent;
        public ShrStandTarget.ShrStandTargetSettings settings;

        Vector3 startRotation;
        Vector3 desiredRotation;
        float timer;
        float endTime;
        private void Update()
        {
            if (isInTransit)
            {
                // Direction and duration are re-read every frame from isActivated. An Activate
                // during a fall therefore turns the swing around without resetting the timer.
                // Raising takes resetAfterTime and falling takes shootTransitTime.
                if (isActivated)
                {
                    startRotation = settings.inactiveRotation;
                    desiredRotation = settings.activeRotation;
                    endTime = settings.resetAfterTime;
                }
                else
                {
                    startRotation = settings.activeRotation;
                    desiredRotation = settings.inactiveRotation;
                    endTime = settings.shootTransitTime;
                }

                timer += Time.deltaTime;
                if (timer < endTime)
                {
                    // The weight falls from 1 to 0, moving the handle from start to desired.
                    // Example: shootTransitTime 0.3 and 0.1 s elapsed give a weight of about 0.67,
                    // a third of the way down.
                    movementHandle.transform.localEulerAngles = Vector3.Lerp(desiredRotation, startRotation, 1 - (timer / endTime));
                }
                else
                {
                    movementHandle.transform.localEulerAngles = desiredRotation;
                    timer = 0;
                    isInTransit = false;
                }

            }
        }
        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            // Hits stay disabled until Activate. The parent's all-down check runs after
            // base.OnHit.
            isActivated = false;
            canBeHit = false;
            isInTransit = true;

            base.OnHit(hit);
            parent.OnTargetHit(this);
        }
        public void Activate()
        {
            isInTransit = true;
            isActivated = true;
            canBeHit = true;
        }

    }
}
