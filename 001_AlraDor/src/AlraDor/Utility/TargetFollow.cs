/*
 * Copies a target's position plus a world-space offset, and optionally its rotation, onto this
 * object in LateUpdate, so it picks up the target's movement from that frame's Update calls.
 */
using Sirenix.Serialization;
using UnityEngine;

namespace AlraDor.Utility
{
    public class TargetFollow : MonoBehaviour
    {
        [OdinSerialize]
        [field: SerializeField]
        public Transform transformToFollow { get; set; }

        [SerializeField] private Vector3 _offset;
        [SerializeField] private bool followRotation = false;
        [SerializeField] private bool followPosition = true;

        private void LateUpdate()
        {
            if (transformToFollow != null && followPosition)
                transform.position = transformToFollow.position + _offset;
            if (transformToFollow != null && followRotation)
                transform.rotation = transformToFollow.rotation;
        }

        /// <summary>
        /// Applies the same follow step immediately, for when the pose must be right before the
        /// next LateUpdate.
        /// </summary>
        public void RecalculatePosition()
        {
            if (transformToFollow != null && followPosition)
                transform.position = transformToFollow.position + _offset;
            if (transformToFollow != null && followRotation)
                transform.rotation = transformToFollow.rotation;
        }

        /// <summary>
        /// With followRotation on, the next LateUpdate overwrites this rotation.
        /// </summary>
        public void SetRotation(Quaternion newRotation)
        {
            transform.rotation = newRotation;
        }

        public void SetOffset(Vector3 offset)
        {
            _offset = offset;
        }
    }
}
