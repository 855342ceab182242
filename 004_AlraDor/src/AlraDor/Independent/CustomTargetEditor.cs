/*
 * Binds the custom target editor panel to a CustomTargetManager. The exit and load buttons call
 * into the manager, and two sliders plus a square toggle turn user input into whole-number
 * percentages from 1 to 100. ModifyTargetDimension packs the X and Y percentages into a
 * Vector3Int, and the manager maps them onto its scale range. The manager sends its clamped scale
 * back through UpdateUI as percentages, and the sliders move to match. When the toggle is on,
 * moving either slider gives both axes the same value.
 */
using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Independent
{
    public class CustomTargetEditor : ViewBase
    {
        [SerializeField] private CustomTargetManager editorManager = null;

        [SerializeField] private ButtonManager exitEditorBNT = null;
        [SerializeField] private ButtonManager loadTargetBTN = null;
        [SerializeField] private CustomToggle squareTargetToggle = null;

        [SerializeField] private SliderManager xDimensionSlider = null;
        [SerializeField] private SliderManager yDimensionSlider = null;

        #region PRIVATE MEMBERS

        protected override void Init()
        {
            exitEditorBNT.checkForDoubleClick = false;
            exitEditorBNT.onClick.AddListener(() =>
            {
                editorManager.ExitEdit();
            });
            loadTargetBTN.checkForDoubleClick = false;
            loadTargetBTN.onClick.AddListener(() =>
            {
                editorManager.CreateCustomTarget();
            });

            // isOn is set before the listener below is added, so this starting value does not
            // reach ModifyTargetDimension.
            squareTargetToggle.toggleObject.isOn = true;
            // Flipping the toggle resends the current X slider value, truncated to an int. If the
            // toggle is now on, ModifyTargetDimension applies that value to both axes and the
            // target becomes square.
            squareTargetToggle.toggleObject.onValueChanged.AddListener(x => { ModifyTargetDimension(Dimensions.X, (int)xDimensionSlider.mainSlider.value); });
            squareTargetToggle.UpdateState();
            
            xDimensionSlider.mainSlider.wholeNumbers = true;
            xDimensionSlider.mainSlider.minValue = 1;
            xDimensionSlider.mainSlider.maxValue = 100;
            // The start value of 50 is assigned before the listener is added below, so it does not
            // call ModifyTargetDimension.
            xDimensionSlider.mainSlider.value = 50;
            xDimensionSlider.UpdateUI();
            xDimensionSlider.mainSlider.onValueChanged.AddListener(x => { ModifyTargetDimension(Dimensions.X, (int)x); });

            yDimensionSlider.mainSlider.wholeNumbers = true;
            yDimensionSlider.mainSlider.minValue = 1;
            yDimensionSlider.mainSlider.maxValue = 100;
            yDimensionSlider.mainSlider.value = 50;
            yDimensionSlider.UpdateUI();
            yDimensionSlider.mainSlider.onValueChanged.AddListener(x => { ModifyTargetDimension(Dimensions.Y, (int)x); });
        }



        #region Attribute Modification

        /// <summary>
        /// The slider listeners pass only X or Y; Both is chosen inside ModifyTargetDimension when
        /// the square toggle is on.
        /// </summary>
        protected enum Dimensions { X, Y, Both }

        #endregion

        #region Visual Updates

        /// <summary>
        /// Takes per-axis percentages from the manager, not a world scale; z is not used.
        /// </summary>
        internal void UpdateUI(Vector3 scale)
        {
            xDimensionSlider.mainSlider.value = scale.x;
            xDimensionSlider.UpdateUI();
            
            yDimensionSlider.mainSlider.value = scale.y;
            yDimensionSlider.UpdateUI();
        }

        #endregion
        
        /// <summary>
        /// Builds the X/Y pair from the current slider positions and overwrites only the moved
        /// axis, so the other axis keeps its slider value. For example, with the toggle off, X
        /// moved to 30 and Y resting at 50, the result is (30, 50, 0).
        /// </summary>
        protected void ModifyTargetDimension(Dimensions axis, int val)
        {
            // With the toggle on, whichever slider moved sets both axes; Y moved to 70 gives (70,
            // 70, 0).
            if(squareTargetToggle.toggleObject.isOn)
                axis = Dimensions.Both;
            
            Vector3 scale = new Vector3(
                xDimensionSlider.mainSlider.value,
                yDimensionSlider.mainSlider.value,
                .01f);
            switch (axis)
            {
                case Dimensions.X:
                    scale.x = val;
                    break;
                
                case Dimensions.Y:
                    scale.y = val;
                    break;
                
                case Dimensions.Both:
                    scale.x = val;
                    scale.y = val;
                    break;
                
            }
            
            // The int cast truncates z from .01f to 0, so the manager always gets 0 percent for z
            // and uses minScale.z.
            Vector3Int percentages = new Vector3Int((int)scale.x, (int)scale.y, (int)scale.z);
            
            editorManager.ModifyTargetDimension(percentages);
        }
        #endregion
    }
}
