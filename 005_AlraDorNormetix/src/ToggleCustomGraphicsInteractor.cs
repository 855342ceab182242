using AlraDor.Normetix;
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlraDor.Normetix
{ 
    /// <summary>
    /// Custom class used to call CustomToggles Events for Canvas Interactions
    /// Example: The event system cannot distinguish whether our toggle is selected,
    /// In addition, the Event handler does not call the ToggleCustom INvokers.
    /// Add this class to your CustomToggle and apply to your 
    /// GraphicsRaycaster
    /// </summary>
    public class ToggleCustomGraphicsInteractor : MonoBehaviour
    {
        #region SerializeField
        [SerializeField] private CustomToggle redirector;
        #endregion

        private void Awake()
        {
            // Falls back to a CustomToggle on the same object when none is assigned in the
            // inspector.
            if (redirector == null) redirector = GetComponent<CustomToggle>();
        }

        /// <summary>
        /// Invokes the CustomToggleObject on the canvas >> Redirector/CustomToggle
        /// </summary>
        public void Invoke()
        {
            // Simulates a real pointer click so the toggle runs its normal click path, including
            // its invokers.
            redirector.toggleObject.OnPointerClick(new PointerEventData(EventSystem.current)
            {
                /*when the toggle is clicked using a GraphicsRaycaster an event must be included
                 * with a InputButton.Left to prevent the ToggleCustom from being reset to its original state
                 * after the invokers have been called.
                 */
                button = PointerEventData.InputButton.Left
            });
        }
    }
}
