using System;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.Utility;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Custom seizure wargning for NORMETIX
    /// </summary>
    public class SeizureWarningLATRASUI : SeizureWarningUI
    {
        #region Actions
        #endregion

        #region UnityFunctions
        #endregion

        #region Functions

        protected override void Init()
        {
        }

        /// <summary>
        /// Hide the warning and mark it inactive after a delay
        /// </summary>
        public void InvokeHide()
        {
            //wait for 1.5 seconds
            var seconds = 1.5f;
            // isActive is cleared only after the delay, so for 1.5 seconds the warning still
            // counts as active although it is already hidden.
            Action action = () =>
            {
                isActive = false;
            };
            WaitForAction.ActionOverTime(seconds, action);
            // Hidden through the base type, so the UIManager lookup uses SeizureWarningUI rather
            // than this subclass.
            UIManager.Hide<SeizureWarningUI>();
        }
        #endregion
    }
}
