/*
 * Moves a shootable target between a shown and a hidden pose, and hides it once its hits run out.
 * Activate marks it selected and hittable, stores the endurance and starts the move to the shown
 * pose. Each OnHit lowers the endurance and, at zero, clears the selection and starts the move to
 * the hidden pose. Update moves it a step each frame and snaps it to the end pose when close.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CtsTarget : TargetBase
    {
        [SerializeField] private Transform objectToMove;
        [SerializeField] private Transform lookAtCam, followCam;
        [SerializeField] private Transform shownPosition, hidPosition;

        [SerializeField] private float movementSpeed = 1f;
        [SerializeField] private float rotationSpeed = 180f;

        private bool isSelected, isMoving;
        
        /// <summary>
        /// ShowTarget and HideTarget set this together with isMoving, so Update never reads it
        /// before one of them has run.
        /// </summary>
        private Transform endPos;

        private int targetEndurance;
        
        public bool IsSelected => isSelected;

        public static event OnCenterRedirection e_OnCenterRedirection;
        
        public delegate Vector2 OnCenterRedirection(CtsTarget sender);
        
        private void Awake()
        {
            // Without an assigned transform, the component moves its own GameObject.
            if (objectToMove is null)
                objectToMove = transform;
        }

        private void Update()
        {
            if(!isMoving)
                return;

            objectToMove.position = Vector3.MoveTowards(objectToMove.position, endPos.position, movementSpeed * Time.deltaTime);
            objectToMove.rotation = Quaternion.RotateTowards(objectToMove.rotation, endPos.rotation, rotationSpeed * Time.deltaTime);
            // Close enough means within 0.05 units and Euler angles within 3; snapping to the
            // exact pose then ends the move.
            if (Vector3.Distance(objectToMove.position, endPos.position) <= 0.05f && Vector3.Distance(objectToMove.eulerAngles, endPos.eulerAngles) <= 3f)
            {
                objectToMove.position = endPos.position;
                objectToMove.rotation = endPos.rotation;
                isMoving = false;
            }
        }

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            // With Activate(2), the first hit leaves 1 and the second reaches 0 and hides the
            // target.
            targetEndurance--;
            if (targetEndurance <= 0)
            {
                isSelected = false;
                HideTarget();
            }
            base.OnHit(hit);
        }

        public void GetCamTarnsforms(out Transform follow, out Transform lookat)
        {
            follow = followCam;
            lookat = lookAtCam;
        }
        
        public void Activate(int endurance = 1)
        {
            isSelected = true;
            isTarget = true;
            canBeHit = true;
            targetEndurance = endurance;
            ShowTarget();
        }

        public void ShowTarget()
        {
            isMoving = true;
            endPos = shownPosition;
        }

        public void HideTarget()
        {
            isMoving = true;
            endPos = hidPosition;
        }
    }
}
