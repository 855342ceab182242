/*
 * View that stays open until any input arrives, then raises e_OnClosed and hides itself.
 */
using AlraDor.Independent;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class DetectionAreaSelector : ViewBase
    {
        InputActions input;
        public static event OnExit e_OnClosed;
        public delegate void OnExit();
        protected override void Init()
        {
        }
        protected override void OnShow()
        {
            base.OnShow();
            // The input object is created on the first show and reused; CloseWindow removes the
            // handler, so repeated openings don't stack handlers.
            if(input == null)
            {
                input = new InputActions();
            }
            input.General.Any.Enable();
            input.General.Any.performed += CloseWindow;     
        }

        void CloseWindow(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            input.General.Any.Disable();
            input.General.Any.performed -= CloseWindow;
            e_OnClosed?.Invoke();
            UIManager.Hide<DetectionAreaSelector>();
        }
    }
}
