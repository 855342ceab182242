/*
 * Base for simple windows that a feedback player animates in and out: Show and Hide play the
 * matching player and then call the subclass hook. Neither player is null-checked, so each must be
 * assigned before it is used.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

namespace AlraDor.Independent
{
    public abstract class QuickWindowBase : MonoBehaviour
    {
        [Tooltip("This feedback will be played when Show() method is called. It should show this window")]
        [SerializeField] private MMF_Player showFeedback;
        [Tooltip("This feedback will be played when Hide() method is called. It should hide this window")]
        [SerializeField] private MMF_Player hideFeedback;
        

        protected abstract void OnShow();

        protected abstract void OnHide();

        public void Show()
        {
            showFeedback.PlayFeedbacks();
            OnShow();
        }

        public void Hide()
        {
            hideFeedback.PlayFeedbacks();
            OnHide();
        }
    }
}
