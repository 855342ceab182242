/*
 * Bullet-impact effect that, once armed, detaches some children to live for 10 seconds on their
 * own. After the arming delay it shrinks the other children each frame and destroys itself when
 * they are gone. Nothing happens in Update until ArmEffect's delayed action sets startDissolve.
 */
using System;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ImpactEffect : MonoBehaviour
    {

        #region SerializeField

        [SerializeField] private GameObject[] detachOnArm;
        [SerializeField] private GameObject[] scaleDown;

        #endregion

        private float dissolveSpeed = 0.8f;
        private bool startDissolve;

        /*
        * scales the impact effect down and destroys it once dissolved
        */
        private void Update()
        {
            if (!startDissolve)
                return;

            // A rate of 0.8 per second brings a scale of 1 down to 0 in 1.25 seconds.
            float speed = dissolveSpeed * Time.deltaTime;
            foreach (var item in scaleDown)
            {
                item.transform.localScale -= new Vector3(speed, speed, speed);
            }

            // With nothing to shrink, the effect is destroyed on the first dissolve frame.
            if (scaleDown.Length == 0)
            {
                Destroy(transform.gameObject);
                return;
            }

            // Only the first entry's x scale decides when the whole effect is destroyed.
            if(scaleDown[0].transform.localScale.x <= 0)
            {
                Destroy(transform.gameObject);
            }
        }

        /// <summary>
        /// Detach the configured objects and start dissolving after the given time
        /// </summary>
        /// <param name="inTime"></param>
        public void ArmEffect(float inTime)
        {
            Action action = () =>
            {
                startDissolve = true;
            };
            foreach (var item in detachOnArm)
            {
                // Unparenting keeps these objects from being destroyed with the effect; each one
                // is destroyed 10 seconds after arming.
                item.transform.parent = null;
                Destroy(item.gameObject, 10f);
            }
            WaitForAction.ActionOverTime(inTime, action);
        }

    }
    #region Class
    #endregion
}
