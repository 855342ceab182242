/*
 * Temporarily points a virtual camera at a helper object that glides from a start position toward
 * a destination transform over a set duration, shaped by an animation curve.
 * EngageCameraAimOverride creates the helper, points the camera at it and starts the timer. Update
 * advances the timer each frame, and once progress passes 1, ForceAimOverrideFinish snaps the
 * helper to the end, gives LookAt to the destination and destroys the helper.
 */
using Cinemachine;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CqbCamAimController : MonoBehaviour
    {
        bool _isOverridingAim;
        
        CinemachineVirtualCamera cameraToOverride;
        GameObject cameraOverrideObject;
        Transform destinationObject;
        Vector3 initialPosition;
        AnimationCurve overrideCurve;
        [SerializeField] float overrideDuration;
        [SerializeField] float overrideTime;
        [SerializeField] float overrideDelta;

        public bool isOverridingAim => _isOverridingAim;

        void Update()
        {
            if (!isOverridingAim) 
                return;
            
            overrideTime += Time.deltaTime;
            // Progress as a fraction of the duration: with a duration of 0.25 s, 0.1 s elapsed
            // gives 0.4.
            overrideDelta = overrideTime / overrideDuration;

            // The comparison is strict, so progress of exactly 1 is still evaluated normally on
            // that frame.
            if (overrideDelta > 1)
            {
                overrideDelta = 1;
                ForceAimOverrideFinish();
                return;
            }
            
            EvaluateCurrentAimPosition();
        }

        /// <summary>
        /// Both the helper and initialPosition take the starting transform's position at this
        /// moment; later moves of that transform are ignored.
        /// </summary>
        internal void EngageCameraAimOverride(CinemachineVirtualCamera vCam, Transform destinationObject, Transform startingPosition, float overrideDuration, AnimationCurve overrideCurve)
        {
            cameraOverrideObject = new GameObject("Aim Override object");
            cameraOverrideObject.transform.position = startingPosition.transform.position;
            
            cameraToOverride = vCam;
            cameraToOverride.LookAt = cameraOverrideObject.transform;
            
            overrideDelta = 0;
            overrideTime = 0;
            this.overrideDuration = overrideDuration;
            initialPosition = startingPosition.transform.position;
            this.destinationObject = destinationObject;
            this.overrideCurve = overrideCurve;
            _isOverridingAim = true;
        }

        public void EvaluateCurrentAimPosition()
        {
            if (cameraOverrideObject == null)
                return;
            
            // The destination is read on every call, so a moving target is followed. Example:
            // start (0,0,0), destination (4,0,0) and a curve value of 0.5 put the helper at
            // (2,0,0).
            var diff = destinationObject.position - initialPosition;
            diff *= overrideCurve.Evaluate(overrideDelta);

            cameraOverrideObject.transform.position = initialPosition + diff;
        }

        public void ForceAimOverrideFinish()
        {
            _isOverridingAim = false;
            overrideDelta = 1;
            EvaluateCurrentAimPosition();
            
            //no need for cleaning if no override animation is played
            if (overrideCurve != null)
            {
                // LookAt goes straight to the real destination before the helper is destroyed.
                cameraToOverride.LookAt = destinationObject;
                Destroy(cameraOverrideObject);
            }
        }

        public void ResetValues()
        {
            // Destroys the helper and clears the progress, but leaves the camera's LookAt as it
            // is.
            Destroy(cameraOverrideObject);
            _isOverridingAim = false;
            overrideDelta = 0;
            overrideTime = 0;
        
            overrideDelta = 0;
        }
    }
}
