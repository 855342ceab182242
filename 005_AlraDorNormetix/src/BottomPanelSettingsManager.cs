using UnityEngine;
using UnityEngine.Events;
using Michsky.MUIP;
using TMPro;
using MoreMountains.Feedbacks;
using AlraDor.Independent;

namespace AlraDor.Normetix
{
  /// <summary>
  /// This class defines a collection of UI buttons that help us manage the shooting range.
  /// This can be freely runned before the start of the shooting range simualtion in the base
  /// UI panel. 
  /// </summary>
  public class BottomPanelSettingsManager : ViewBase
  {
    public delegate void GeneralDelegate();
    public delegate void OnShootCountChanged(int shoots);
    public delegate void OnDistanceChanged();
    public delegate void OnGameStateChanged();

    public static bool AllowMenuMovement = true;

    public static event GeneralDelegate e_LoadDefaultSettings;
    public static event GeneralDelegate e_ChangeTarget;
    public static event GeneralDelegate e_OnStartAnalysis;
    public static event GeneralDelegate e_OnReset;
    public static event OnDistanceChanged e_OnDistanceChangedEvent;
    public static event OnShootCountChanged e_OnShootCountChangedEvent;
    public static event OnGameStateChanged e_OnGameStartEvent;
    public static event OnGameStateChanged e_OnGameStopEvent;

    [SerializeField] private int defaultDistanceIndex;
    [SerializeField] private int defaultShootIndex;

    [SerializeField] private Sprite startIcon;
    [SerializeField] private Sprite stopIcon;

    [SerializeField] private TMP_InputField shootInputFld;

    [SerializeField] private ButtonManager startButton;
    [SerializeField] private ButtonManager analysisButton;
    [SerializeField] private ButtonManager distanceButton;
    [SerializeField] private ButtonManager shootButton;
    [SerializeField] private ButtonManager targetChangeButton;
    [SerializeField] private ButtonManager settingsButton;
    [SerializeField] private ButtonManager expandBTN;
    [SerializeField] private ButtonManager defaultBTN;
    [SerializeField] private ButtonManager resetBTN;
    [SerializeField] private ButtonManager mainMenuBTN;
    [SerializeField] private ButtonManager customTargetBTN;

    [SerializeField] private MMF_Player showFeedback;
    [SerializeField] private MMF_Player hideFeedback;

    private ShootingRangeSettings settings;

    private bool menuIsVisible = true;

    private float lastValidDistance;

    private float lastValidShoots;

    private OnGameStateChanged e_OnGameStateChanged;

    /// <summary>
    /// This fucntion inits the class by implementing the behavior for the given
    /// buttons
    /// </summary>
    protected override void Init()
    {
      ShootingRangeManager.e_OnShootingRangeEndedEvent += SupportActivityStateOff;
      ShootingRangeManager.e_OnShootingRangeStartedEvent += SupportActivityStateOn;

      ShootingRangeManager.e_OnSettingsUpdateUI += UpdateUI;
      
      ShootingRangeSettingsUI.e_OnBottomPanelMoveStateChanged += MovementStateChanged;

      settings = ShootingRangeManager.GetSettings();

      showFeedback.Initialization();
      hideFeedback.Initialization();

      // The first press raises the start event; after that, the button text decides which event
      // comes next. The event is read at the press, so later subscribers are reached too.
      e_OnGameStateChanged = () => e_OnGameStartEvent?.Invoke();

      startButton.checkForDoubleClick = false;
      startButton.onClick.AddListener(()=>
      {
        e_OnGameStateChanged?.Invoke();

        //Change to the addequate game state
        if (startButton.buttonText != "Start")
          e_OnGameStateChanged = () => e_OnGameStopEvent?.Invoke();
        else
          e_OnGameStateChanged = () => e_OnGameStartEvent?.Invoke();
        
        startButton.UpdateUI();
      });

      // The default indexes must be valid for the predefined lists, or these lookups throw.
      lastValidDistance = settings.PredefinedDistances[defaultDistanceIndex];


      shootInputFld.text = settings.PredefinedShoots[defaultShootIndex].ToString();
      shootInputFld.onEndEdit.AddListener((string i) =>
      {
        ShootCountInputChanged();
      });

      lastValidShoots = settings.PredefinedShoots[defaultShootIndex];

      analysisButton.checkForDoubleClick = false;
      analysisButton.onClick.AddListener(()=>
      {
        e_OnStartAnalysis?.Invoke();
      });

      shootButton.checkForDoubleClick = false;
      shootButton.onClick.AddListener(()=>
      {
        OnShootCountButtonClicked();
      });

      settingsButton.checkForDoubleClick = false;
      settingsButton.onClick.AddListener(()=>
      {
        StartSettings();
      });
      
      targetChangeButton.checkForDoubleClick = false;
      targetChangeButton.onClick.AddListener(()=>
      {
        e_ChangeTarget?.Invoke();
      });

      resetBTN.checkForDoubleClick = false;
      resetBTN.onClick.AddListener(()=>
      {
        e_OnReset?.Invoke();
      });
      
      expandBTN.checkForDoubleClick = false;
      // ExpandMenu with no argument is registered here, so every press toggles the panel and also
      // raises a stop.
      expandBTN.onClick.AddListener(ExpandMenu);
      expandBTN.onClick.AddListener(()=>
      {
        e_OnGameStopEvent?.Invoke();
      });
      
      defaultBTN.checkForDoubleClick = false;
      defaultBTN.onClick.AddListener(()=>
      {
        e_LoadDefaultSettings?.Invoke();
      });

      distanceButton.checkForDoubleClick = false;
      distanceButton.onClick.AddListener(()=>
      {
        e_OnDistanceChangedEvent?.Invoke();
      });
      
      mainMenuBTN.checkForDoubleClick = false;
      mainMenuBTN.onClick.AddListener(()=>
      {
        SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.MainMenu);
      });

      customTargetBTN.checkForDoubleClick = false;
      customTargetBTN.onClick.AddListener(()=>
      {
        CustomTargetManager.GetInstance().StartEditor();
      });
      
      ShootCountInputChanged();
    }

    #region Support class management
    private void OnDestroy()
    {
      ShootingRangeManager.e_OnShootingRangeEndedEvent -= SupportActivityStateOff;
      ShootingRangeManager.e_OnShootingRangeStartedEvent -= SupportActivityStateOn;
      
      ShootingRangeManager.e_OnSettingsUpdateUI -= UpdateUI;

      ShootingRangeSettingsUI.e_OnBottomPanelMoveStateChanged -= MovementStateChanged;
    }

    /// <summary>
    /// Updates the UI of the panel by changing some of the settings
    /// accordingly with the given seetings of the session
    /// </summary>
    /// <param name="startingConfig"></param>
    /// <param name="shrSettings"></param>
    /// <param name="targetSettings"></param>
    private void UpdateUI(ShootingRangeStartingConfig startingConfig, ShootingRangeSettings shrSettings,
    TargetShootRange.ShrTargetSettings targetSettings)
    {
      settings = shrSettings;

      //Change distance and lastValidDistance
      lastValidDistance = settings.PredefinedDistances[defaultDistanceIndex];

      //Update the shoots
      shootInputFld.text = (startingConfig.maxShoots == int.MaxValue ? -1 : startingConfig.maxShoots).ToString();

      // Whatever number is shown, the fallback resets to the default shoot count.
      lastValidShoots = settings.PredefinedShoots[defaultShootIndex];

      //Force an update on the shoot count text
      shootInputFld.ForceLabelUpdate();
    }

    /// <summary>
    /// Sets the state for the support panel in a way that is not changing the
    /// base class functionality.
    /// </summary>
    /// <param name="config"></param>
    private void SupportActivityStateOn(ShootingRangeStartingConfig config = null)
    {
      // Hiding and disabling the panel happens when a session starts; the config is ignored.
      SetActivityStateForPanel(false);
    }

    /// <summary>
    /// Re-enables the panel once the shooting range has ended.
    /// </summary>
    private void SupportActivityStateOff()
    {
      SetActivityStateForPanel(true);
    }

    /// <summary>
    /// Sets the activity state of the panel by using the given bool value.
    /// </summary>
    /// <param name="newstate"></param>
    public void SetActivityStateForPanel(bool newstate)
    {
      // This does nothing while AllowMenuMovement is false, but the buttons below still change.
      ExpandMenu(newstate);

      distanceButton.enabled = newstate;
      distanceButton.Interactable(newstate);

      shootButton.enabled = newstate;
      shootButton.Interactable(newstate);

      shootInputFld.enabled = newstate;
      shootInputFld.interactable = newstate;
    }

    #endregion

    /// <summary>
    /// Called when the bottom panel changes.
    /// </summary>
    /// <param name="allowMovement"></param>
    private void MovementStateChanged(bool allowMovement)
    {
      // While movement is locked, the panel is shown and ExpandMenu is blocked.
      AllowMenuMovement = allowMovement;

      //Show the menu when its movement gets locked
      if(!AllowMenuMovement)
      {
        showFeedback.PlayFeedbacks();
      }
    }

    /// <summary>
    /// Starts the settings for the demo - namely when the button is pressed
    /// </summary>
    public void StartSettings()
    {
      UIManager.Show<ShootingRangeSettingsUI>();
    }

    /// <summary>
    /// Sets the state of the menu based on if we are in gameplay or not or overall.
    /// </summary>
    /// <param name="newState"></param>
    public void ExpandMenu(bool newState)
    {
      // newState true means show: visibility is inverted here and then toggled again inside
      // ExpandMenu.
      if(!AllowMenuMovement)
        return;

      //This swaps it properly in order to work properly in OR logic
      menuIsVisible = !newState;

      ExpandMenu();
    }

    /// <summary>
    /// Method called when we wish to expand the manu
    /// </summary>
    private void ExpandMenu()
    {
      //This in theory doesn't even have to be checked since the UI is not accessible but meh
      if(!AllowMenuMovement)
        return;

      if(menuIsVisible)
        hideFeedback.PlayFeedbacks();
      else
        showFeedback.PlayFeedbacks();
      
      // The flag is toggled after the feedback plays, so it records the state that results from
      // the animation.
      menuIsVisible = !menuIsVisible;
    }

    /// <summary>
    /// Allows you to diable or enable the start button state.
    /// </summary>
    /// <param name="disabled"></param>
    public void DisableStartButtonState(bool disabled)
    {
      startButton.Interactable(!disabled);
    }

    #region Button states
    public void OnShootCountButtonClicked()
    {
      //Try to parse the value of the int
      int newVal;
      // Text that is not a number falls back to the last valid count.
      if(!int.TryParse(shootInputFld.text, out newVal))
      {
        shootInputFld.text = lastValidShoots.ToString();
        return;
      }

      //We try to find the index of that shoot count
      int currentIndex;
      
      //If it's contained - use that index
      if(settings.PredefinedShoots.Contains(newVal))
      {
        currentIndex = settings.PredefinedShoots.IndexOf(newVal);

        //But in this case we shift it to the next
        if(currentIndex == settings.PredefinedShoots.Count - 1)
        {
          currentIndex = 0;
        }
        else
        {
          currentIndex++;
        }
      }
      //Else, it's 0
      else
      {
        currentIndex = 0;
      }

      shootInputFld.text = settings.PredefinedShoots[currentIndex].ToString();
      lastValidShoots = settings.PredefinedShoots[currentIndex];

      // Runs the same check and event as a manual edit.
      ShootCountInputChanged();
    }

    /// <summary>
    /// Called when the input in the settings for the shoot mode changes
    /// </summary>
    public void ShootCountInputChanged()
    {
      int val;

      if(!int.TryParse(shootInputFld.text, out val))
      {
        shootInputFld.text = lastValidShoots.ToString();
        return;
      }

      // Any negative count means unlimited: the event receives int.MaxValue while the field shows
      // -1.
      if(val < 0)
      {
        val = int.MaxValue;
        shootInputFld.text = (-1).ToString();
      }
      else
      {
        shootInputFld.text = val.ToString();
      }

      //Call out the event
      e_OnShootCountChangedEvent?.Invoke(val);
    }

    public void DistanceIndexChanged(int newIndex)
    {
      distanceButton.SetText("Distance: " + newIndex.ToString());
      distanceButton.UpdateUI();
    }

    #endregion

    /// <summary>
    /// Changes the start button in the case that the match is already engaged or not.
    /// </summary>
    /// <param name="newState"></param>
    internal void ChangeStartButton(bool newState = false)
    {
      //If we are stopping
      if (!newState)
      {
        // The Stop label pairs with the stop event, so the next press ends the session.
        e_OnGameStateChanged = () => e_OnGameStopEvent?.Invoke();

        startButton.SetText("Stop");
        startButton.SetIcon(stopIcon);
      }
      // If we are starting
      else
      {
        e_OnGameStateChanged = () => e_OnGameStartEvent?.Invoke();

        startButton.SetText("Start");
        startButton.SetIcon(startIcon);
      }

      startButton.UpdateUI();
    }
    
  }
}
