/*
 * Shows one of several menu transforms at a time and moves between them with a feedback
 * transition. PrevMenu and NextMenu only change the index, wrapping around when loop is set and
 * clamping otherwise, and ActivateMenu performs the switch.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ExchangeableMenu : MonoBehaviour
    {
        [SerializeField] Transform[] objectArray;
        [SerializeField] bool loop;
        int currentMenuIndex;
        Transform activeMenu = null;
        [SerializeField] MMF_Player transition;

        /// <summary>
        /// Needs at least one entry in objectArray; the first counts as the active menu.
        /// </summary>
        void Awake()
        {
            currentMenuIndex = 0;
            activeMenu = objectArray[0];
        }

        /// <summary>
        /// With three menus and loop set, stepping back from 0 lands on 2; without loop it stays at
        /// 0 and the transition still replays.
        /// </summary>
        public void PrevMenu()
        {
            currentMenuIndex--;
            if (currentMenuIndex < 0)
            {
                if (loop)
                {
                    currentMenuIndex = objectArray.Length - 1;
                }
                else
                {
                    currentMenuIndex = 0;
                }
            }
            ActivateMenu();
        }

        public void NextMenu()
        {
            currentMenuIndex++;
            if (currentMenuIndex >= objectArray.Length)
            {
                if (loop)
                {
                    currentMenuIndex = 0;

                }
                else
                {
                    currentMenuIndex = objectArray.Length - 1;
                }
            }
            ActivateMenu();
        }

        /// <summary>
        /// Hides every menu, then re-shows the old one so both are visible during the transition.
        /// The player needs at least two feedbacks, both destination-transform feedbacks: the first
        /// is aimed at the outgoing menu, the second at the incoming one.
        /// </summary>
        private void ActivateMenu()
        {
            if (transition.IsPlaying)
            {
                transition.StopFeedbacks();
            }

            foreach (Transform item in objectArray)
            {
                item.gameObject.SetActive(false);
            }
            activeMenu.gameObject.SetActive(true);
            MMF_DestinationTransform oldMenuDestination = transition.FeedbacksList[ 0] as MMF_DestinationTransform;
            MMF_DestinationTransform newMenuDestination = transition.FeedbacksList[ 1] as MMF_DestinationTransform;
            oldMenuDestination.TargetTransform = activeMenu;
            newMenuDestination.TargetTransform = objectArray[currentMenuIndex];
            activeMenu = objectArray[currentMenuIndex];
            activeMenu.gameObject.SetActive(true);
            transition.PlayFeedbacks();
        }

        /// <summary>
        /// Fills objectArray with the direct children in hierarchy order.
        /// </summary>
        void AutoSelectObjects()
        {
            var childCount = transform.childCount;
            objectArray = new Transform[childCount];

            for (int i = 0; i < childCount; i++)
            {
                objectArray[i] = transform.GetChild(i);
            }
        }
    }
}
