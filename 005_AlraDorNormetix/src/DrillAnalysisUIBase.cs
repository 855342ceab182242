/*
 * Drives the screen shown after a drill for analysing shots. Init wires the buttons to the drill
 * manager or the analysis manager, OnShow fills the time and general-data texts around
 * StartAnalysisView, and OnHide calls EndAnalysisView. The time-page buttons only display the
 * strings the analysis manager returns, so the page position lives there and not here. A static
 * inspect-index event on the analysis base class keeps the analyzed-shot label current while this
 * view exists.
 */
using Michsky.MUIP;
using AlraDor.Independent;
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
    /// <summary>
    /// The type parameters repeat those of DrillBase, so Manager is the concrete drill whose
    /// HideAnalysisView the exit button calls.
    /// </summary>
    public abstract class DrillAnalysisUIBase<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics> : ViewBase, IDrillSystem<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics>
        where Manager : DrillBase<Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics>
        where Target : NormetixCore.TargetBase
        where Config : ViewBase
        where Analysis : DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>
        where AnalyzableObj : DrillAnalyzableObject
        where EndMenu : DrillEndMenuBase
        where ConfigData : DrillConfigurationDataBase, new()
        where AnalysisUI : ViewBase
        where AnalysisData : DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>.DrillAnalysisBaseData ,new()
        where GameUI : ViewBase
        where DrillStatistics : DrillStatisticsBase, new()

    {
        [SerializeField]
        protected Manager manager;
        [SerializeField]
        protected Analysis analysisManager;

        [SerializeField]
        public ButtonManager exit;
        [SerializeField]
        public ButtonManager prevTimesBtn;
        [SerializeField]
        public ButtonManager nextTimesBtn;
        [SerializeField]
        public ButtonManager inspectNextBtn;
        [SerializeField]
        public ButtonManager inspectPrevBtn;
        [SerializeField]
        public ButtonManager inspectAllBtn;
        [SerializeField]
        public ButtonManager replayBtn;
        [SerializeField]
        public ButtonManager hitlinesBtn;
        [SerializeField]
        public ButtonManager averageHitBtn;

        [SerializeField]
        protected TMP_Text timesText;

        [SerializeField]
        TMP_Text analyzedHitText;
        [SerializeField]
        TMP_Text generalDataText;
        /// <summary>
        /// The inspect-index event is static on the closed generic analysis type, so this handler
        /// is shared across every analysis instance with the same type arguments. It is removed
        /// again in OnDestroy.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>.e_OnAnalyzableInspectIndexChanged += UpdateAnalyzedHit;
        }

        /// <summary>
        /// Unsubscribes after the base teardown so the static event keeps no reference to this
        /// destroyed view.
        /// </summary>
        protected new void OnDestroy()
        {
            base.OnDestroy();
            DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>.e_OnAnalyzableInspectIndexChanged -= UpdateAnalyzedHit;
        }

        /// <summary>
        /// Double-click checking is turned off on every button before its listener is added. Only
        /// replay, hit lines and average hit are null-checked; the other button fields are used
        /// directly.
        /// </summary>
        protected override void Init()
        {
            exit.checkForDoubleClick = false;
            exit.onClick.AddListener(manager.HideAnalysisView);

            prevTimesBtn.checkForDoubleClick = false;
            // The previous and next page calls return the complete text for the new page, which
            // replaces timesText outright.
            prevTimesBtn.onClick.AddListener(() => timesText.SetText(analysisManager.PrevShootTimePage(), true));

            nextTimesBtn.checkForDoubleClick = false;
            nextTimesBtn.onClick.AddListener(() => timesText.SetText(analysisManager.NextShootTimePage(), true));


            inspectNextBtn.checkForDoubleClick = false;
            inspectNextBtn.onClick.AddListener(() => analysisManager.InspectNext());

            inspectPrevBtn.checkForDoubleClick = false;
            inspectPrevBtn.onClick.AddListener(() => analysisManager.InspectPrev());

            inspectAllBtn.checkForDoubleClick = false;
            inspectAllBtn.onClick.AddListener(() => analysisManager.InspectAll());

            if (replayBtn != null)
            {
                replayBtn.checkForDoubleClick = false;
                replayBtn.onClick.AddListener(() => analysisManager.Replay());
            }

            if (hitlinesBtn != null)
            {
                hitlinesBtn.checkForDoubleClick = false;
                hitlinesBtn.onClick.AddListener(() => analysisManager.HitLines());
            }

            if (averageHitBtn != null)
            {
                averageHitBtn.checkForDoubleClick = false;
                // This button always passes false to AverageHit.
                averageHitBtn.onClick.AddListener(() => analysisManager.AverageHit(false));
            }
        }

        /// <summary>
        /// The initial time text is set first, then StartAnalysisView runs, and only then is the
        /// general-data text generated and shown.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            timesText.SetText(analysisManager.RequestInitialTimeText(), true);

            analysisManager.StartAnalysisView();

            generalDataText.SetText(analysisManager.GenerateGeneralDataText(), true);
        }

        protected override void OnHide()
        {
            base.OnHide();

            analysisManager.EndAnalysisView();
        }

        /// <summary>
        /// Converts the zero-based inspect index to the one-based number shown: index 0 reads
        /// "Analyzed shot: 1" and index 4 reads "Analyzed shot: 5".
        /// </summary>
        public void UpdateAnalyzedHit(int i)
        {
            analyzedHitText.SetText("Analyzed shot: " + (i+1).ToString(), true);
        }

        /// <summary>
        /// Overwrites the text that OnShow fills; the next OnShow regenerates it from the analysis
        /// manager.
        /// </summary>
        public void SetGeneralAnalysisDataText(string text)
        {
            generalDataText.SetText(text, true);
        }
    }
}
