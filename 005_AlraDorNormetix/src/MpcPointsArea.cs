/*
 * A collider zone carrying a points value. Whenever its children change, it copies its own layer
 * onto each direct child.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(Collider))]
    public class MpcPointsArea : IHittable
    {
        [SerializeField] public int points = 0;

        private void OnTransformChildrenChanged()
        {
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                transform.GetChild(i).gameObject.layer = gameObject.layer;
            }
        }
    }
}
