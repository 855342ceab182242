/*
 * Connects the analysis panel's buttons to AnalysisManager when the view initialises. Most buttons
 * only forward a click to a toggle or step method, so the analysis state itself lives in
 * AnalysisManager. The two shot-time paging buttons also write the page text that the manager
 * returns into timesText. ShootingRangeManager and the other text fields are only held as
 * serialized references here.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{ 
    public class AnalysisUIManager : ViewBase
    {
        [SerializeField] protected ShootingRangeManager manager;
        [SerializeField] protected AnalysisManager analysisManager;

        [SerializeField] public ButtonManager exit;
        [SerializeField] public ButtonManager prevTimesBtn;
        [SerializeField] public ButtonManager nextTimesBtn;
        [SerializeField] public ButtonManager inspectNextBtn;
        [SerializeField] public ButtonManager inspectPrevBtn;
        [SerializeField] public ButtonManager inspectAllBtn;
        [SerializeField] public ButtonManager replayBtn;
        [SerializeField] public ButtonManager hitlinesBtn;
        [SerializeField] public ButtonManager averageHitBtn;

        [SerializeField] TMP_Text timesText;
        [SerializeField] TMP_Text analyzedHitText;
        [SerializeField] TMP_Text generalDataText;

        /// <summary>
        /// Listeners are only added here and never removed. If this ViewBase hook ran a second time
        /// on the same instance, each click would invoke its action twice.
        /// </summary>
        protected override void Init()
        {
            // Every button has checkForDoubleClick switched off before its listener is added, so
            // each click is handled as a plain single click.
            exit.checkForDoubleClick = false;
            exit.onClick.AddListener(() => { analysisManager.ToggleAnalysis(); });
            
            prevTimesBtn.checkForDoubleClick = false;
            // The manager keeps track of which page is shown and returns that page as text, which
            // is displayed unchanged. The next-page button below works the same way in the other
            // direction.
            prevTimesBtn.onClick.AddListener(() => { timesText.SetText(analysisManager.PrevShootTimePage()); });
            
            nextTimesBtn.checkForDoubleClick = false;
            nextTimesBtn.onClick.AddListener(() => { timesText.SetText(analysisManager.NextShootTimePage()); });
            
            inspectNextBtn.checkForDoubleClick = false;
            // The flag chooses the direction: true for the next analysable object and false, on
            // the button below, for the previous one.
            inspectNextBtn.onClick.AddListener(() => { analysisManager.InspectNewAnalyzableObject(true); });
            
            inspectPrevBtn.checkForDoubleClick = false;
            inspectPrevBtn.onClick.AddListener(() => { analysisManager.InspectNewAnalyzableObject(false); });
            
            inspectAllBtn.checkForDoubleClick = false;
            inspectAllBtn.onClick.AddListener(() => { analysisManager.ToggleAnalyzables(); });
            
            replayBtn.checkForDoubleClick = false;
            replayBtn.onClick.AddListener(() => { analysisManager.ToggleReplay(); });
            
            hitlinesBtn.checkForDoubleClick = false;
            hitlinesBtn.onClick.AddListener(() => { analysisManager.ToggleHitLines(); });
            
            averageHitBtn.checkForDoubleClick = false;
            averageHitBtn.onClick.AddListener(() => { analysisManager.ShowCenterPoint(); });
        }
    }
}
