/*
 * One plate on the rotating rack, held to the rotating body by a FixedJoint. Activate reparents
 * it, restores its stored local pose, and rebuilds the joint with a break force 150 times the
 * configured value. A hit detaches the plate, lowers the break force to the configured value,
 * frees its rotation, pushes it along z and then notifies the parent rack. ReturnBack instead
 * blends the plate back to its stored pose over a given time.
 */
using AlraDor.NormetixCore;
using System;
using UnityEngine;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(Rigidbody), typeof(FixedJoint))]
    public class ShrRotatingMultiTargetChild : TargetBase
    {
        [Serializable]
        private class FixedJointSettings
        {
            [SerializeField] public Rigidbody _rotatingBody;
            [SerializeField] public float breakForce;
            [SerializeField] public float massScale;
            [SerializeField] public float connectedMassScale;
        }

        /// <summary>
        /// These joint values are reapplied on every Activate. Their _rotatingBody is the parent
        /// used by Activate, while ReturnBack uses the body that was connected to the joint at
        /// Awake.
        /// </summary>
        [SerializeField] FixedJointSettings _jointSettings;
        public bool isActivated;

        private Vector3 defaultLocalPosition;
        private Vector3 defaultLocalRotation;

        FixedJoint joint;
        Rigidbody rb;
        Rigidbody rotatingBody;

        public ShrRotatingMultiTarget parent;

        public bool returnToDefaultPos;
        float returnTime = 1;
        float timeFromStart;
        Vector3 startPosition;
        Vector3 startRotation;

        private void Awake()
        {
            // The pose is captured in Awake under the original parent, and every later restore
            // reuses these local values.
            defaultLocalPosition = transform.localPosition;
            defaultLocalRotation = transform.localEulerAngles;

            rb = GetComponent<Rigidbody>();
            joint = GetComponent<FixedJoint>();
            rotatingBody = joint.connectedBody;
        }

        private void Update()
        {
            if (returnToDefaultPos)
            {
                timeFromStart += Time.deltaTime;
                // progress falls from 1 to 0, so the pose moves from the captured start to the
                // default. Example: returnTime 2 and 0.5 s elapsed give progress 0.75.
                float progress = 1 - (timeFromStart / returnTime);

                transform.localPosition = Vector3.Lerp(defaultLocalPosition, startPosition, progress);
                transform.localEulerAngles = Vector3.Lerp(defaultLocalRotation, startRotation, progress);

                if (timeFromStart > returnTime)
                {
                    transform.localPosition = defaultLocalPosition;
                    transform.localEulerAngles = defaultLocalRotation;
                    returnToDefaultPos = false;
                }

            }
        }

        /// <summary>
        /// Reparents under the rotating body first, so the captured start pose is local to it.
        /// Update then runs the blend.
        /// </summary>
        public void ReturnBack(float returnTime)
        {
            this.returnTime = returnTime;

            transform.parent = rotatingBody.transform;
            timeFromStart = 0;
            startPosition = transform.localPosition;
            startRotation = transform.localEulerAngles;
            returnToDefaultPos = true;
        }

        public void Activate()
        {
            transform.parent = _jointSettings._rotatingBody.transform;
            transform.localPosition = defaultLocalPosition;
            transform.localEulerAngles = defaultLocalRotation;

            // The physics engine destroys a FixedJoint that breaks, so a new one is added when the
            // reference is gone.
            if (joint == null)
            {
                joint = gameObject.AddComponent<FixedJoint>();
            }
            // Rotation about x and y is frozen while the plate is mounted; a hit removes all
            // constraints.
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            joint.connectedBody = _jointSettings._rotatingBody;
            // While mounted, the joint is 150 times stronger than configured; OnHit drops it to
            // the configured value. Example: breakForce 5 gives 750 while mounted, then 5 after a
            // hit, with an impulse of 5 + 10 = 15 along z.
            joint.breakForce = _jointSettings.breakForce * 150;
            joint.massScale = _jointSettings.massScale;
            joint.connectedMassScale = _jointSettings.connectedMassScale;

            canBeHit = true;
            isActivated = true;
        }

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            isActivated = false;
            transform.parent = null;
            joint.breakForce = _jointSettings.breakForce;
            rb.constraints = RigidbodyConstraints.None;
            rb.AddForce(new Vector3(0, 0, 1 * (_jointSettings.breakForce + 10)), ForceMode.Impulse);
            // The parent is told before base.OnHit runs, so the rack's all-down check already sees
            // isActivated as false.
            parent.OnTargetHit(this);

            base.OnHit(hit);
        }
    }
}
