/*
 * A drill target that can be activated, moved to a chosen layer, and glided along z.
 * MoveTargetToPos only stores a goal, and Update moves the target toward it at a fixed speed.
 * Whenever children change, it copies its layer onto each direct child, so objects added later
 * match what ChangeLayer set.
 */
using UnityEngine;
using AlraDor.NormetixCore;

namespace AlraDor.Normetix
{
    public class MpcTarget : TargetBase
    {
        [SerializeField, Min(0.0f)] float movingSpeed = 10.0f;

        bool isMoving = false;
        float movingTo;

        private void Update()
        {
            if(isMoving)
            {
                // Only z changes, and by at most movingSpeed × deltaTime per frame. For example,
                // 10 × 0.02 gives 0.2.
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, transform.position.y, movingTo), movingSpeed * Time.deltaTime);

                // MoveTowards returns the goal exactly once it is within one step, so this exact
                // comparison ends the move.
                if (transform.position.z == movingTo)
                    isMoving = false;
            }
        }

        private void OnTransformChildrenChanged()
        {
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                transform.GetChild(i).gameObject.layer = gameObject.layer;
            }
        }

        public void Activate()
        {
            isTarget = true;
            canBeHit = true;
        }

        public void MoveTargetToPos(float zPos)
        {
            isMoving = true;
            movingTo = zPos;
        }

        /// <summary>
        /// Only direct children are relabeled here; deeper descendants are left untouched.
        /// </summary>
        public void ChangeLayer(string layerName)
        {
            gameObject.layer = LayerMask.NameToLayer(layerName);
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer(layerName);
            }
        }
    }
}
