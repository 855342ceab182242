using AlraDor.Normetix;
using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Custom class used to call ButtonManager Events for Canvas Interactions
    /// Example: The event system cannot distinguish whiter our button manager is selected,
    /// In addition the Event handler does not call the BtnManager INvokers.
    /// Add this class to your Button Manager and apply to your 
    /// graphics raycaster
    /// </summary>
    public class ButtonManagerGraphicsInteractor : MonoBehaviour,IGraphicsInteractable
    {
        #region SerializeField
        [SerializeField] private ButtonManager redirector;
        #endregion

        private void Awake()
        {
            // Falls back to a ButtonManager on the same object when none is assigned in the
            // inspector.
            if (redirector == null) redirector = GetComponent<ButtonManager>();
        }

        /// <summary>
        /// Invokes the button on the canvas >> Redirector/ButtonManager
        /// </summary>
        public void Invoke()
        {
            Debug.Log("INVOKE");
            // Invokes only the onClick listeners; ButtonManager's own hover, sound or double-click
            // handling is not triggered.
            redirector.onClick.Invoke();
        }
    }
}
