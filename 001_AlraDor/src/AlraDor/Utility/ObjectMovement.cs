/*
 * Moves an object between two configured transforms, either gradually each frame or instantly.
 * MoveToStart or MoveToEnd picks a target and sets the move flag; Update then steps position and
 * rotation toward it at fixed speeds until close enough, and snaps onto it. The teleport methods
 * jump straight to an end and cancel any move in progress.
 */
using UnityEngine;

namespace AlraDor.Utility
{
    public class ObjectMovement : MonoBehaviour
    {
        [Header("Positions")]
        [SerializeField] private Transform _startingPos;
        [SerializeField] private Transform _endPos;

        [Space]
        [Header("Proparties")]
        [SerializeField] private float _movementSpeed;
        [SerializeField] private float _rotationSpeed;

        [Space]
        [Header("Limitations")]
        [SerializeField] private bool _movePosition;
        [SerializeField] private bool _rotate;

        /// <summary>
        /// Gates Update; moveToPos stays unset until a MoveTo call, so nothing reads it before
        /// then.
        /// </summary>
        private bool move;
        private Transform moveToPos;

        private void Update()
        {
            if (!move)
            {
                return;
            }

            if (_movePosition)
            {
                transform.position = Vector3.MoveTowards(transform.position, moveToPos.position, _movementSpeed * Time.deltaTime);
            }
            if (_rotate)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, moveToPos.rotation, _rotationSpeed * Time.deltaTime);
            }
            // Arrival needs both a distance and an angle under 0.05. The snap then removes the
            // leftover gap so the final pose matches the target exactly.
            if (Vector3.Distance(transform.position, moveToPos.position) < 0.05f && Quaternion.Angle(transform.rotation, moveToPos.rotation) < 0.05f)
            {
                move = false;
                transform.position = moveToPos.position;
                transform.rotation = moveToPos.rotation;
            }
        }

        public void TeleportToEnd()
        {
            move = false;
            if (_movePosition)
            {
                transform.position = _endPos.position;
            }
            if (_rotate)
            {
                transform.rotation = _endPos.rotation;
            }
        }

        public void TeleportToStart()
        {
            move = false;
            if (_movePosition)
            {
                transform.position = _startingPos.position;
            }
            if (_rotate)
            {
                transform.rotation = _startingPos.rotation;
            }
        }

        public void MoveToEnd()
        {
            move = true;
            // Calling this mid-move just retargets, so motion continues from the current pose.
            moveToPos = _endPos;
        }

        public void MoveToStart()
        {
            move = true;
            moveToPos = _startingPos;
        }
    }
}
