/*
 * Serves as the end-of-drill menu. Button clicks and hotkeys all turn into one static event that
 * carries an EndMenuActionEnum, and subscribers decide what each action does. Hotkeys are enabled
 * in OnShow and disabled in OnHide, so they work only while the menu is visible. OnDestroy
 * disables them again. DisplayTimeAndPoints fills in the final result and hides either line when
 * its value is left at -1.
 */
using UnityEngine;
using TMPro;
using Michsky.MUIP;
using UnityEngine.InputSystem;
using AlraDor.Independent;

namespace AlraDor.Normetix
{
    public abstract class DrillEndMenuBase : ViewBase
    {
        public delegate void EndMenuAction(EndMenuActionEnum action);
        /// <summary>
        /// The event is static, so it is shared by every end menu. Subscribers hear actions from
        /// any instance and must remove their own handlers.
        /// </summary>
        public static event EndMenuAction e_onEndMenuActionInvoked;
        public enum EndMenuActionEnum { Restart, Reconfigure, Analysis, LoadMainMenu }

        [SerializeField] private ButtonManager restartBtn;
        [SerializeField] private ButtonManager reconfigureBtn;
        [SerializeField] private ButtonManager analysisBtn;
        [SerializeField] private ButtonManager loadMainMenuBtn;
        [SerializeField] private TMP_Text timeText;
        [SerializeField] private TMP_Text pointText;

        /// <summary>
        /// Created in Init. OnDestroy dereferences it, so Init must have run before the object is
        /// destroyed.
        /// </summary>
        private InputActions input;

        protected override void Init()
        {
            input = new InputActions();
            input.EndMenuManagment.Analysis.performed += _ => InvokeEndMenuAction(EndMenuActionEnum.Analysis);
            // The Configuration hotkey maps to the Reconfigure action.
            input.EndMenuManagment.Configuration.performed += _ => InvokeEndMenuAction(EndMenuActionEnum.Reconfigure);
            input.EndMenuManagment.Restart.performed += _ => InvokeEndMenuAction(EndMenuActionEnum.Restart);
            input.EndMenuManagment.Home.performed += _ => InvokeEndMenuAction(EndMenuActionEnum.LoadMainMenu);

            restartBtn.checkForDoubleClick = false;
            restartBtn.onClick.AddListener(() => InvokeEndMenuAction(EndMenuActionEnum.Restart));

            reconfigureBtn.checkForDoubleClick = false;
            reconfigureBtn.onClick.AddListener(() => InvokeEndMenuAction(EndMenuActionEnum.Reconfigure));

            analysisBtn.checkForDoubleClick = false;
            analysisBtn.onClick.AddListener(() => InvokeEndMenuAction(EndMenuActionEnum.Analysis));

            loadMainMenuBtn.checkForDoubleClick = false;
            loadMainMenuBtn.onClick.AddListener(() => InvokeEndMenuAction(EndMenuActionEnum.LoadMainMenu));
        }

        private void OnDestroy()
        {
            input.EndMenuManagment.Disable();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Enables the end-menu hotkeys only while the menu is visible.
            input.EndMenuManagment.Enable();
        }

        protected override void OnHide()
        {
            base.OnHide();
            input.EndMenuManagment.Disable();
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so the action is dropped.
        /// </summary>
        protected void InvokeEndMenuAction(EndMenuActionEnum action)
        {
            e_onEndMenuActionInvoked?.Invoke(action);
        }

        /// <summary>
        /// A value of exactly -1 hides its line. For example, DisplayTimeAndPoints(12.5f) shows
        /// "Time: 12.50s" and hides points. Any other negative number is displayed.
        /// </summary>
        internal void DisplayTimeAndPoints(float time = -1, int points = -1)
        {
            if(time != -1)
            {
                timeText.gameObject.SetActive(true);
                timeText.SetText("Time: " + time.ToString("F2") + "s", true);
            }
            else
            {
                timeText.gameObject.SetActive(false);
            }
            
            if (points != -1)
            {
                pointText.gameObject.SetActive(true);
                pointText.SetText("Points: " + points.ToString(), true);
            }
            else
            {
                pointText.gameObject.SetActive(false);
            }
        }
    }
}
