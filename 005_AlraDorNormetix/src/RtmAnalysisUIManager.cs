/*
 * Sets up the analysis screen's mode selector with "Single target" and "Multi target" in that
 * order. It forwards each change as an index to RtmAnalysisManager.AnalysisModeChanged, which maps
 * 0 and 1 to its RtmAnalysisType values.
 */
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AlraDor.Utility;

namespace AlraDor.Normetix
{
    public class RtmAnalysisUIManager : DrillAnalysisUIBase<
        RtmManager,
        RtmTarget,
        RtmConfigurationManager,
        RtmAnalysisManager,
        RtmAnalysisObject,
        RtmEndMenuManager,
        RtmConfig,
        RtmAnalysisUIManager,
        RtmAnalysisManager.RtmAnalysisBasicStats,
        RtmGameUI,
        RtmStatistics>
    {
        #region Init functions
        
        protected override void Init()
        {
            base.Init();

            // Clearing first keeps only the two items, so their indices stay 0 and 1 to match the
            // enum.
            modeSelector.items.Clear();
            modeSelector.items.Add(new HorizontalSelector.Item { itemTitle = "Single target" });
            modeSelector.items.Add(new HorizontalSelector.Item { itemTitle = "Multi target" });
            modeSelector.index = 0;
            modeSelector.UpdateUI();

            modeSelector.onValueChanged.AddListener((int index) =>
            {
                analysisManager.AnalysisModeChanged(index);
            });


        }
        #endregion Init functions
        #region Virtual Functions

        #endregion Virtual Functions

        /// <summary>
        /// Public so that RtmAnalysisManager.StartAnalysisView can reset it to index 0 when
        /// analysis opens.
        /// </summary>
        [SerializeField]
        public HorizontalSelector modeSelector;
        #region Events
        public delegate void GeneralDelgate();
        public static event GeneralDelgate e_onAnalysisExit;
        #endregion Events
        #region Public Functions





        #endregion Public Functions
    }
}
