/*
 * Configuration screen for the course. Four toggles write their values into the manager's settings
 * under the names of FbqConfigurationData's fields, and a selector lists every stage ID from the
 * stage handler so one stage can be started alone. The start button is rewired to run the whole
 * course. UpdateUIFromSettings copies stored settings back into the toggles.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqConfigurationManager : DrillConfigurationBase<FbqManager, FbqTarget,
            FbqConfigurationManager,
            FbqAnalysisManager,
            FbqAnalysisObject,
            FbqEndMenu,
            FbqConfigurationManager.FbqConfigurationData,
            FbqAnalysisUIManager,
            FbqAnalysisManager.FbqAnalysisData,
            FbqGameUI,
            FbqStatistics>
    {
        /// <summary>
        /// Settings the manager keeps. The string keys passed to ChangeValueInManager in Init match
        /// these field names exactly, so the keys and field names must stay in step.
        /// </summary>
        [System.Serializable]
        public class FbqConfigurationData : DrillConfigurationDataBase
        {
            public bool displayTime = true;
            public bool displayHelpers = true;
            public bool rotateTarget = true;
            public bool useTargetWithHighlights = true;
        }

        [SerializeField]
        private HorizontalSelector individualStageSelector;
        [SerializeField]
        private ButtonManager startIndividualStageBTN;
        [SerializeField]
        private CustomToggle showTimerToggle;
        [SerializeField]
        private CustomToggle showHelpersToggle;
        [SerializeField]
        private CustomToggle rotateTargetToggle;
        [SerializeField]
        private CustomToggle useTargetWithHighlightToggle;

        protected override void Init()
        {
            base.Init();

            // Each toggle is switched off before its listener is attached, so this first
            // assignment is not sent to the manager.
            showTimerToggle.toggleObject.isOn = false;
           
            showTimerToggle.toggleObject.onValueChanged.AddListener((bool x) =>
            {
                this.ChangeValueInManager("displayTime", x);
            } );
            showTimerToggle.UpdateState();

           
            showHelpersToggle.toggleObject.isOn = false;
           
            showHelpersToggle.toggleObject.onValueChanged.AddListener((bool x) =>
            {
                this.ChangeValueInManager("displayHelpers", x);
            });
            showHelpersToggle.UpdateState();


            rotateTargetToggle.toggleObject.isOn = false;
            
            rotateTargetToggle.toggleObject.onValueChanged.AddListener((bool x) =>
            {
                this.ChangeValueInManager("rotateTarget", x);
            });
            rotateTargetToggle.UpdateState();


            useTargetWithHighlightToggle.toggleObject.isOn = false;

            useTargetWithHighlightToggle.toggleObject.onValueChanged.AddListener((bool x) =>
            {
                this.ChangeValueInManager("useTargetWithHighlights", x);
            });
            useTargetWithHighlightToggle.UpdateState();

            // Each ID becomes one selector item in the order returned, and the item's title is
            // later read back as the ID of the stage to start.
            string[] stages = this.manager.stageHandler.GetAllStageIDs();

            individualStageSelector.items.Clear();

            foreach(var item in stages)
            {
                individualStageSelector.CreateNewItem(item);
            }

            individualStageSelector.UpdateUI();

           

            startIndividualStageBTN.checkForDoubleClick = false;
            startIndividualStageBTN.onClick.AddListener(StartIndividualStage);

            // Earlier listeners are removed first, so the start button runs only the entire
            // course.
            startGameBtn.onClick.RemoveAllListeners();
            startGameBtn.onClick.AddListener(this.manager.StartEntireCourse);
        }

        private void StartIndividualStage()
        {
            // For example, with items titled A and B and the index at 1, stage B is started.
            string currStage = individualStageSelector.items[individualStageSelector.index].itemTitle;

            manager.StartIndividualStage(currStage);
        }

        /// <summary>
        /// Copies stored settings into the toggles; unlike the setup in Init, this runs with the
        /// listeners already attached.
        /// </summary>
        public override void UpdateUIFromSettings(FbqConfigurationManager.FbqConfigurationData data)
        {
            showTimerToggle.toggleObject.isOn = data.displayTime;
            showTimerToggle.UpdateState();

            showHelpersToggle.toggleObject.isOn = data.displayHelpers;
            showHelpersToggle.UpdateState();

            rotateTargetToggle.toggleObject.isOn = data.rotateTarget;
            rotateTargetToggle.UpdateState();

            useTargetWithHighlightToggle.toggleObject.isOn = data.useTargetWithHighlights;
            useTargetWithHighlightToggle.UpdateState();
        }
    }


}
