/*
 * Moves a virtual camera in a straight line between two world positions over a duration, eased by
 * blendCurve. At the same time a temporary look-at object slides from the camera's current LookAt
 * position to the point on an aim cart's path at a given normalized position. ActivateDynamicBlend
 * sets everything up and starts the blend, Update advances it each frame, and BlendFinished gives
 * LookAt to the aim cart and destroys the temporary object.
 */
using Cinemachine;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CqbDynamicCameraBlendController : MonoBehaviour
    {
        CinemachineVirtualCamera cam;

        Vector3 startingPosition;
        Vector3 endingPosition;

        CinemachineDollyCart aimCart;
        
        Vector3 lookAtStartPosition;
        Vector3 lookAtEndPosition;

        GameObject lookAtObject;
        
        bool isBlending;

        [SerializeField] AnimationCurve blendCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        
        /// <summary>
        /// Kept from activation; the cart is placed at this normalized point and the look-at object
        /// ends there.
        /// </summary>
        float aimNormalizedPosition;
        float blendDuration;
        float blendTime;
        float blendDelta;

        void Update()
        {
            if(!isBlending)
                return;

            blendTime += Time.deltaTime;
            blendDelta = blendTime / blendDuration;
            
            // Progress of 1 or more ends the blend; BlendFinished then applies the final pose.
            if (blendDelta >= 1)
            {
                blendDelta = 1;
                BlendFinished();
                return;
            }

            EvaluateBlendDelta();
        }

        void EvaluateBlendDelta()
        {
            var camPositionDiff = endingPosition - startingPosition;
            
            var lookAtDistance = lookAtEndPosition - lookAtStartPosition;
            
            var eval = blendCurve.Evaluate(blendDelta);

            // Both movements share one curve value. Example: start (0,0,0), end (10,0,0) and a
            // curve value of 0.5 put the camera at (5,0,0).
            cam.transform.position = startingPosition + camPositionDiff * eval;
            lookAtObject.transform.position = lookAtStartPosition + lookAtDistance * eval;
        }

        void BlendFinished()
        {
            isBlending = false;
            cam.LookAt = aimCart.transform;
            
            Destroy(lookAtObject);
            // Evaluates once more after the blend ends with progress set to 1, so the camera lands
            // exactly on endingPosition.
            EvaluateBlendDelta();
        }
        
        //turns blending on.
        public void ActivateDynamicBlend(CinemachineVirtualCamera cameraToMove, float blendDuration, Vector3 startingPosition, Vector3 endingPosition, CinemachineDollyCart aimCart, float aimNormalizedPosition)
        {
            cam = cameraToMove;
            this.startingPosition = startingPosition;
            this.endingPosition = endingPosition;
            this.aimCart = aimCart;

            this.blendDuration = blendDuration;
            this.aimNormalizedPosition = aimNormalizedPosition;

            blendTime = 0;
            blendDelta = 0;
            
            isBlending = true;

            // The start is wherever the camera currently looks, so the camera must already have a
            // LookAt target.
            lookAtStartPosition = cam.LookAt.position;
            lookAtObject = new GameObject("Look at override object");
            lookAtObject.transform.position = lookAtStartPosition;
            
            // The cart is placed at the same normalized point the look-at object heads for, so the
            // switch of LookAt to the cart at the end should not make the aim jump.
            aimCart.m_Position = aimNormalizedPosition;
            lookAtEndPosition = aimCart.m_Path.EvaluatePositionAtUnit(aimNormalizedPosition, CinemachinePathBase.PositionUnits.Normalized);
            
            //set override object as lookAt target. We are then moving this object
            cam.LookAt = lookAtObject.transform;
        }
    }
}
