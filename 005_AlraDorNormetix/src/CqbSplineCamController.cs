/*
 * Plays one CqbCameraBlend on the master camera. ActivateBlend resets state, points the master
 * camera's tracked dolly at the blend's camera track and applies the starting pose. ExecuteBlend
 * then starts the timer and aims the camera either straight at the blend's aim cart or through
 * CqbCamAimController for a timed aim override. Each frame Update advances time, scaled by the
 * blend's speed, and maps progress through the camera and aim curves onto the dolly and the aim
 * cart, mirrored when the blend is reversed. At the full duration it finishes and raises
 * e_OnBlendFinished. Init must receive the master camera before any blend, because masterCamera
 * and dolly come only from it.
 */
using Cinemachine;
using UnityEngine;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(CqbCamAimController))]
    public class CqbSplineCamController : MonoBehaviour
    {
        CinemachineVirtualCamera masterCamera;
        CinemachineTrackedDolly dolly;

        [SerializeField] CqbCamAimController camAimController;
        
        [SerializeField] bool isBlending;
        [SerializeField] float blendTime;
        [SerializeField] float blendDuration;
        [SerializeField] float blendDelta;
        [SerializeField] float camBlendPathDelta;
        [SerializeField] float aimBlendPathDelta;

        Transform transitionAimPoint;
        BlendCompleteData currentBlend;

        public delegate void OnBlendFinished();
        public event OnBlendFinished e_OnBlendFinished;

        public bool IsBlending => isBlending;

        void Update()
        {
            if (isBlending)
            {
                // Speed scales game time: at speed 2 a 1 s blend completes after 0.5 s.
                blendTime += Time.deltaTime * currentBlend.specialData.speed;
                blendDelta = blendTime / blendDuration;
                
                // ForceBlendFinish clamps progress to 1 and raises the event; the evaluation below
                // then repeats the final pose.
                if (blendTime >= blendDuration)
                {
                    ForceBlendFinish();
                }

                EvaluateBlendDelta();
            }
        }

        //store data for later use
        internal void Init(CinemachineVirtualCamera masterCam)
        {
            masterCamera = masterCam;
            dolly = masterCamera.GetCinemachineComponent<CinemachineTrackedDolly>();
        }

        /// <summary>
        /// Computes a pose without changing any state and without applying reversal.
        /// </summary>
        public Vector3 GetBlendsCameraWorldPositionByDelta(BlendCompleteData blend, float delta)
        {
            var posDelta = blend.blend.cameraCurve.Evaluate(delta);
            
            return blend.blend.cameraPath.EvaluatePositionAtUnit(posDelta, CinemachinePathBase.PositionUnits.Normalized);
        }
        
        //moves camera to blend delta. Blend delta represents how far the camera should travel along path
        private void MoveToBlendDelta(float delta, bool overrideLookAt = true)
        {
            // Applies a progress value directly, ignoring isReversed.
            var camDelta = currentBlend.blend.cameraCurve.Evaluate(delta);
            var lookAtDelta = currentBlend.blend.aimMovementCurve.Evaluate(delta);

            dolly.m_PathPosition = camDelta;
            currentBlend.blend.aimPointCart.m_Position = lookAtDelta;

            if (overrideLookAt)
            {
                masterCamera.LookAt = currentBlend.blend.aimPointCart.transform;
            }
        }

        public void MoveToBlendStart()
        {
            MoveToBlendDelta(0, true);
        }

        public void MoveToBlendEnd()
        {
            MoveToBlendDelta(1, true);
        }

        public void EvaluateBlendDelta()
        {
            var delta = blendDelta;
            // A reversed blend mirrors progress: 0.25 becomes 0.75, so the camera and the aim run
            // their tracks from end to start.
            if (currentBlend.specialData.isReversed)
            {
                delta = 1 - delta;
            }
            
            camBlendPathDelta = currentBlend.blend.cameraCurve.Evaluate(delta);
            aimBlendPathDelta = currentBlend.blend.aimMovementCurve.Evaluate(delta);
            
            dolly.m_PathPosition = camBlendPathDelta;
            currentBlend.blend.aimPointCart.m_Position = aimBlendPathDelta;
        }

        //overrides blend look at exhibits orders from editor
        private void HandleAimTransition(bool forceLookAt = false)
        {
            // Aims straight at the cart when the blend has no aim transition, when the special
            // data lifts the override, or when forced. Otherwise the aim controller glides from
            // the camera's current LookAt target to the cart over aimPointTransitionTime.
            if (!currentBlend.blend.useAimPointTransition || currentBlend.specialData.liftAimOverride || forceLookAt)
            {
                masterCamera.LookAt = currentBlend.blend.aimPointCart.transform;
            }
            else
            {
                camAimController.EngageCameraAimOverride(masterCamera, currentBlend.blend.aimPointCart.transform, masterCamera.LookAt.transform, currentBlend.blend.aimPointTransitionTime, currentBlend.blend.aimOverrideCurve);
            }
        }
        
        
        public void ExecuteBlend(CqbCameraBlend blend, bool reverse = false, float speed = 1)
        {
            // A fresh BlendCompleteData carries speed 1 and no reversal until the arguments are
            // copied in.
            var data = new BlendCompleteData();

            data.blend = blend;
            data.specialData.isReversed = reverse;
            data.specialData.speed = speed;
            
            ExecuteBlend(data);
        }
        
        public void ExecuteBlend(BlendCompleteData blendData)
        {
            // Activation resets state and applies the start pose; executing then starts the timer.
            ActivateBlend(blendData);
            ExecuteBlend();
        }
        
        /// <summary>
        /// executes blend. update function will take care of the rest
        /// </summary>
        public void ExecuteBlend()
        {
            //nothing to execute until a blend has been activated
            if (currentBlend == null)
                return;
            
            //blend is now blending :)
            isBlending = true;
            
            // Runs before the first evaluation, so an aim override starts from the LookAt target
            // the camera had before this blend.
            HandleAimTransition(false);
            
            EvaluateBlendDelta();
        }

        //activate same blend data
        public void ActivateBlend(BlendCompleteData blendData)
        {
            // Also resets the aim controller, which destroys any aim override object still alive.
            ResetValues();

            currentBlend = blendData;
            
            masterCamera.transform.position = Vector3.zero;
            // The dolly now follows this blend's camera track, so path positions written later
            // refer to it.
            dolly.m_Path = currentBlend.blend.cameraPath;
            
            blendTime = 0;

            blendDuration = currentBlend.blend.blendDuration;
            
            blendDelta = 0;
            camBlendPathDelta = 0;

            // Applies the pose at progress 0, or at the track's end when reversed, so the camera
            // sits at its start before ExecuteBlend runs.
            EvaluateBlendDelta();
        }

        public void ForceBlendFinish()
        {
            // Calling this when no blend is running raises no event.
            if(!isBlending)
                return;

            isBlending = false;
            blendTime = blendDuration;
            blendDelta = 1;
            
            EvaluateBlendDelta();
            
            e_OnBlendFinished?.Invoke();
        }

        private void ResetValues()
        {
            isBlending = false;
            blendTime = 0;
            blendDuration = 0;
            blendDelta = 0;
            camBlendPathDelta = 0;
            aimBlendPathDelta = 0;
            
            camAimController.ResetValues();
        }

        //terminates blends. If later blend is activated, but not executed,
        //the camera will jump to specific position
        public void TerminateBlend()
        {
            // Only stops the timer: the pose stays, no event is raised, and blendTime is kept. A
            // later parameterless ExecuteBlend continues from the same progress and re-runs the
            // aim handling.
            isBlending = false;
        }
    }
}
