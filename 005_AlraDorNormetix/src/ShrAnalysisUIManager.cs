/*
 * Connects the buttons and text fields of the shot analysis view to an AnalysisManager. Init
 * subscribes to the manager's static activation event and wires each button to one manager call.
 * The activation handler shows the view through UIManager and hands this instance back to whoever
 * raised the event. The public Update methods let other code write into the view's text fields.
 */
using UnityEngine;
using UnityEngine.Events;
using Michsky.MUIP;
using TMPro;
using AlraDor.Independent;

namespace AlraDor.Normetix
{
  public class ShrAnalysisUIManager : ViewBase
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

    [SerializeField] private TMP_Text timesText;
    [SerializeField] private TMP_Text analyzedHitText;
    [SerializeField] private TMP_Text generalDataText;
    [SerializeField] private TMP_Text analyzableHitText;
    
    protected override void Init()
    {
      // The handler is bound to a static event, so OnDestroy must remove it or the event keeps a
      // reference to this destroyed view.
      AnalysisManager.e_ActivateUIManagerEvent += OnActivate;

      exit.checkForDoubleClick = false;
      exit.onClick.AddListener(()=> 
      {
        // Exit does not hide the view itself; it asks the analysis manager to toggle analysis.
        analysisManager.ToggleAnalysis();
      });
      
      prevTimesBtn.checkForDoubleClick = false;
      prevTimesBtn.onClick.AddListener(()=>
      {
        // The manager returns the text of the earlier page of shot times, and that text replaces
        // what is shown.
        timesText.SetText(analysisManager.PrevShootTimePage());
      });
      
      nextTimesBtn.checkForDoubleClick = false;
      nextTimesBtn.onClick.AddListener(()=>
      {
        timesText.SetText(analysisManager.NextShootTimePage());
      });
      
      inspectNextBtn.checkForDoubleClick = false;
      inspectNextBtn.onClick.AddListener(()=>
      {
        // true steps to the next analyzable shot; the previous button below passes false.
        analysisManager.InspectNewAnalyzableObject(true);
      });
      
      inspectPrevBtn.checkForDoubleClick = false;
      inspectPrevBtn.onClick.AddListener(()=>
      {
        analysisManager.InspectNewAnalyzableObject(false);
      });
      
      inspectAllBtn.checkForDoubleClick = false;
      inspectAllBtn.onClick.AddListener(()=>
      {
        analysisManager.InspectAllAnalzables();
      });

      replayBtn.checkForDoubleClick = false;
      replayBtn.onClick.AddListener(()=>
      {
        analysisManager.ToggleReplay();
      });

      hitlinesBtn.checkForDoubleClick = false;
      hitlinesBtn.onClick.AddListener(()=>
      {
        analysisManager.ToggleHitLines();
      });

      averageHitBtn.checkForDoubleClick = false;
      averageHitBtn.onClick.AddListener(()=>
      {
        analysisManager.ShowCenterPoint();
      });
    }

    void OnDestroy()
    {
      base.OnDestroy();

      AnalysisManager.e_ActivateUIManagerEvent -= OnActivate;
    }

    /// <summary>
    /// Returns this instance whether or not the view was already shown, so the event raiser always
    /// receives a reference to the view.
    /// </summary>
    private ShrAnalysisUIManager OnActivate()
    {
      //If we are active, there is nothing to be done
      if (isActive)
        return this;

      //Else, we show
      UIManager.Show<ShrAnalysisUIManager>();
      
      return this;
    }
    
    public void OnDeactivate()
    {
      if (!isActive)
        return;

      UIManager.Hide<ShrAnalysisUIManager>();
    }

    /// <summary>
    /// Shows the index as given, e.g. 3 gives "Analyzed shot: 3"; nothing is written when
    /// analyzableHitText is unassigned, unlike the other text setters, which assume their field is
    /// set.
    /// </summary>
    public void UpdateInspectedAnalyzableText(int newAnalyzableIndex)
    {
      //Safety first
      if (analyzableHitText != null)
        analyzableHitText.SetText("Analyzed shot: " + newAnalyzableIndex.ToString());
    }
    
    public void UpdateTimesText(string text)
    {
      timesText.SetText(text);
    }
    
    public void UpdateGeneralDataText(string text)
    {
      generalDataText.SetText(text);
    }
  }
}
