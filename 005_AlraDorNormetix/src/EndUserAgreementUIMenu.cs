/*
 * Shows an agreement view when EndUserAgreement raises its request event. Init disables the agree
 * button and wires the have-read toggle to enable or disable it. Agreed checks the toggle again,
 * reports agreement to EndUserAgreement, hides the view and raises e_eulaResponse, which the shown
 * code only ever raises with true.
 */
using AlraDor.Utility;
using TMPro;
using UnityEngine;
using Michsky.MUIP;
using AlraDor.Independent;
using static AlraDor.Independent.UIManager;
using UnityEngine.Events;
using AlraDor.NormetixCore;

namespace AlraDor.Normetix
{
    /// <summary>
    /// This UI will display an agreement form. The agree button only becomes interactable once the player
    /// has confirmed reading the agreement, and agreeing raises <see cref="e_eulaResponse"/>.
    /// </summary>
    public class EndUserAgreementUIMenu : ViewBase
    {
        public delegate void EndUserAgreementUIMenuDelegate(bool agreed);

        public static event EndUserAgreementUIMenuDelegate e_eulaResponse;

        #region SerializedVariables

        [SerializeField] private ButtonManager agreeBTN;
        [SerializeField] private CustomToggle haveReadToggle;
        [SerializeField] private TMP_Text agreement;

        #endregion


        protected override void Init()
        {
            EndUserAgreement.e_OnEndUserAgreementRequested += ShowAgreement;
            agreeBTN.checkForDoubleClick = false;
            agreeBTN.onClick.AddListener(Agreed);
            // The button starts disabled until the toggle is turned on, and UpdateUI refreshes its
            // look to match.
            agreeBTN.Interactable(false);
            agreeBTN.UpdateUI();
            haveReadToggle.toggleObject.onValueChanged.AddListener((x) => ReadToggleValueChanged(x));
            // Assigning isOn raises onValueChanged when the value changes. The listener is already
            // attached, so a toggle that was on also disables the button again.
            haveReadToggle.toggleObject.isOn = false;
            haveReadToggle.UpdateState();
        }

        private void Agreed()
        {
            // The click is ignored while the toggle is off, even if the button is somehow clicked.
            if (!haveReadToggle.toggleObject.isOn)
                return;

            EndUserAgreement.ReceiveAgreementResponse(true);
            UIManager.Hide<EndUserAgreementUIMenu>();
            e_eulaResponse?.Invoke(true);

        }

        private void ShowAgreement() => UIManager.Show<EndUserAgreementUIMenu>();

        /// <summary>
        /// The request event is static, so the handler must be removed before this view is gone.
        /// </summary>
        protected override void OnDestroy()
        {
            EndUserAgreement.e_OnEndUserAgreementRequested -= ShowAgreement;
            base.OnDestroy();
        }

        private void ReadToggleValueChanged(bool x)
        {
            agreeBTN.Interactable(x);
            agreeBTN.UpdateUI();

        }
    }
}
