using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Applies the decimal count to the child SliderInput.
    /// </summary>
    public class SliderValueCustomizer : MonoBehaviour
    {
        #region SerializedVariables

        [SerializeField, Tooltip("Determines how many decimal points will be displayed if it has any")]private int inputDecimalCount;

        #endregion
        #region PrivateVariables

        private SliderInput sliderInput;

        #endregion


        #region UnityFunctions

        private void Awake()
        {
            // Only the first SliderInput found under this object is configured; further
            // SliderInputs in the hierarchy keep their own decimal setting.
            sliderInput = gameObject.GetComponentInChildren<SliderInput>();
            SetValues();
        }

        #endregion

        #region Functions
        /// <summary>
        /// Set the values for decimal count
        /// </summary>
        public void SetValues()
        {
            // Runs once from Awake, so changing inputDecimalCount later has no effect until
            // SetValues is called again.
            sliderInput.decimals = inputDecimalCount;
        }
        #endregion
    }
}
