/*
 * Drives one moving target that can be shot. It drifts inside a rectangle, turns onto a new random
 * heading whenever it touches a border, and is knocked down after a set number of hits. Activate
 * has to run before Update, because Update reads config and borderConfig. Headings keep |x| + |y|
 * = 1, so speed comes only from config.targetVelocity. Update counts the frames in a row spent
 * outside the thresholds. At three, the heading comes from a subscriber to the static
 * e_OnCenterRedirection event, and further border bounces are ignored for 0.3 seconds.
 */
using System;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlraDor.Normetix
{
    public class RtmTarget : TargetBase
    {
        public delegate Vector2 OnCenterRedirection(RtmTarget sender);

        public static event OnCenterRedirection e_OnCenterRedirection;


        /// <summary>
        /// Set only by Activate. It decides whether the target moves, how fast it moves, and how
        /// many hits knock it down.
        /// </summary>
        RtmConfig.RtmTargetConfig config;
        [SerializeField] Vector2 movementVelocity;
        /// <summary>
        /// While true, CalculateRedirection does nothing, so the heading given by
        /// ForceCenterRedirection lasts for its whole lock time.
        /// </summary>
        bool directionLocked;
        public bool isActive;
        public int hitCount;
        [SerializeField] public GameObject vCamLookAt;
        [SerializeField] public GameObject vCamFollow;
        [SerializeField] Vector2 activeMovementVelocity;
        bool isDown, isAnalysisTarget;
        BorderConfig borderConfig;
        /// <summary>
        /// Counts the frames in a row on which Update found the target outside the thresholds. Any
        /// frame inside the thresholds resets it to 0.
        /// </summary>
        private int redirectedInLastFames = 0;

        
        /// <summary>
        /// Only objects tagged "Border" are handled, and each of them needs an RtmBorder component,
        /// because its borderPos picks the bounce direction.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Border"))
            {
                RtmBorder border = collision.gameObject.GetComponent<RtmBorder>();
                CalculateRedirection(border.borderPos);
            }
        }


        /// <summary>
        /// Analysis copies, knocked-down targets and configs with moveTargets off stay still.
        /// </summary>
        private void Update()
        {
            if (isAnalysisTarget)
                return;
            if (isDown)
                return;
            if (!config.moveTargets)
                return;
            // movementVelocity is a direction in world space. Converting it to local space makes
            // Translate, which moves in self space by default, follow world axes whatever the
            // target's rotation.
            transform.Translate(transform.InverseTransformDirection(movementVelocity * Time.deltaTime * config.targetVelocity));
            
            // Fix, if target ever acidentally leaves borders
            bool wasRedirected = false;
            // Only one border is handled per frame. The else-if order is left, right, bottom, top,
            // so a target past a corner bounces off left or right first.
            if (transform.position.x < borderConfig.xThresholds.x)
            {
                CalculateRedirection(RtmBorder.BorderPosition.Left);
                wasRedirected = true;
            }
            else if (transform.position.x > borderConfig.xThresholds.y)
            {
                CalculateRedirection(RtmBorder.BorderPosition.Right);
                wasRedirected = true;
            }
            else if (transform.position.y < borderConfig.yThresholds.x)
            {
                CalculateRedirection(RtmBorder.BorderPosition.Bottom);
                wasRedirected = true;
            }
            else if (transform.position.y > borderConfig.yThresholds.y)
            {
                CalculateRedirection(RtmBorder.BorderPosition.Top);
                wasRedirected = true;
            }
                

            if (wasRedirected)
                redirectedInLastFames++;
            else
                redirectedInLastFames = 0;         
               
            // Three frames in a row outside the thresholds means ordinary bouncing has not brought
            // the target back. The call repeats on each later frame it stays outside, and each
            // call starts the lock again.
            if (redirectedInLastFames >= 3)
                ForceCenterRedirection();
                
        }

        /// <summary>
        /// Stops the target from moving and from being hit, but leaves it visible.
        /// </summary>
        public void ConvertToAnalysisTarget()
        {
            isActive = false;
            canBeHit = false;
            isAnalysisTarget = true;
        }

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            hitCount++;
            // For example, with hitsRequired = 3 the third hit disables the GameObject, which also
            // stops Update. base.OnHit still runs for that final hit.
            if (hitCount >= config.hitsRequired)
            {
                isActive = false;
                canBeHit = false;
                isDown = true;
                gameObject.SetActive(false);
            }
            
            base.OnHit(hit);
        }

        /// <summary>
        /// Resets the hit state for reuse and picks a random heading. If x = 0.4, then y = ±0.6.
        /// </summary>
        public void Activate(RtmConfig.RtmTargetConfig targetConfig, BorderConfig borderConfig)
        {
            config = targetConfig;
            isActive = true;
            canBeHit = true;
            hitCount = 0;
            isDown = false;
            this.borderConfig = borderConfig; 
            movementVelocity.x = Random.Range(-1f, 1f);
            // Range with int arguments leaves out the maximum, so values 2500001 to 4999999 give
            // +1. That is roughly an even split.
            int dir = Random.Range(0, 5000000) > 2500000 ? 1 : -1;
            movementVelocity.y = (1f - Mathf.Abs(movementVelocity.x)) * dir;
        }


        internal void ForceCenterRedirection()
        {
            // Needs a subscriber. With none, the null-conditional gives null and .Value throws.
            movementVelocity = (e_OnCenterRedirection?.Invoke(this)).Value;
            directionLocked = true;
            WaitForAction.ActionOverTime(0.3f, () => directionLocked = false);
        }


        /// <summary>
        /// Chooses a random heading that leads away from the border that was hit, keeping |x| + |y|
        /// = 1.
        /// </summary>
        internal void CalculateRedirection(RtmBorder.BorderPosition pos)
        {
            if (directionLocked)
                return;

            float minXScale = -1f;
            float maxXScale = 1f;
            float minYScale = -1f;
            float maxYScale = 1f;

            // The int overload returns 0 or 1. The result sets the sign of the component along the
            // border.
            int dir = Random.Range(0, 2) == 1 ? 1 : -1;

            switch (pos)
            {
                case RtmBorder.BorderPosition.Left:
                    // Hitting the left border forces x into [0, 1], away from it; the Right, Top
                    // and Bottom cases below follow the same pattern.
                    minXScale = 0f;
                    movementVelocity.x = Random.Range(minXScale, maxXScale);
                    movementVelocity.y = (1f - Mathf.Abs(movementVelocity.x)) * dir;
                    break;
                // Top keeps y in [-1, 0], so the target moves down. If y = -0.25, then x = ±0.75.
                case RtmBorder.BorderPosition.Top:
                    maxYScale = 0;
                    movementVelocity.y = Random.Range(minYScale, maxYScale);
                    movementVelocity.x = (1f - Mathf.Abs(movementVelocity.y)) * dir;
                    break;
                case RtmBorder.BorderPosition.Right:
                    maxXScale = 0;
                    movementVelocity.x = Random.Range(minXScale, maxXScale);
                    movementVelocity.y = (1f - Mathf.Abs(movementVelocity.x)) * dir;
                    break;
                case RtmBorder.BorderPosition.Bottom:
                    minYScale = 0;
                    movementVelocity.y = Random.Range(minYScale, maxYScale);
                    movementVelocity.x = (1f - Mathf.Abs(movementVelocity.y)) * dir;
                    break;
                default:
                    break;
            }


        }
        
    }

}
