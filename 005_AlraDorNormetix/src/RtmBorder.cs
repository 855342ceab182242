/*
 * Marks one side of the play area. When flagged for redirection, it tells any object colliding
 * with it, through that object's RtmTarget, to turn back toward the centre.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class RtmBorder : MonoBehaviour
    {
        public enum BorderPosition { Left, Top, Right, Bottom}

        [SerializeField]
        public BorderPosition borderPos;

        [SerializeField]
        public bool isRedirectionBorder;

        private void OnCollisionEnter(Collision collision)
        {
            if (!isRedirectionBorder)
            {
                return;
            }


            collision.gameObject.GetComponent<RtmTarget>().ForceCenterRedirection();
        }

    }
}
