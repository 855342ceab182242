/*
 * Runs a shooting range session as a single persistent component: it spawns one target from a list
 * of target assets, places it at a distance, and starts and stops timed rounds. Awake subscribes
 * its handlers to static events raised by the bottom panel, the analysis view, the custom target
 * editor and the shooting code, and OnDestroy removes them. Other code reads the live settings
 * through GetSettings and GetTargetSettings, which invoke static events bound to this instance. A
 * round begins in StartShootingRange, which starts a countdown; OnCountdownIsZero then allows
 * shooting, and StopShootingRange ends the round. Settings are saved at each round start and
 * loaded in Start, which also spawns the first target.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using NormetixServices;
using Sirenix.Serialization;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using static NormetixServices.AnalyticsHandler;
using static AlraDor.Normetix.PauseMenuManager;
using Random = UnityEngine.Random;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Kept as a DontDestroyOnLoad singleton. The static events declared below let other components
    /// reach this instance without holding a reference to it.
    /// </summary>
    public class ShootingRangeManager : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Key under which SaveSettings and LoadSettings store ShrSaveableData through
        /// DrillSaveSystem.
        /// </summary>
        public const string SAVINGKEY = "config_shr";
        /// <summary>
        /// Prefix passed to the statistics category that counts plays, target changes and total
        /// time.
        /// </summary>
        public const string STATISTICS_KEY = "SHR";
        private TargetShootRange currentTarget;
        /// <summary>
        /// Manual movement speed: Update multiplies it by the input axis and Time.deltaTime, so a
        /// speed of 2 with the axis at 1 and a 0.02 s frame moves the target 0.04 units.
        /// </summary>
        [Range(0.1f, 10.0f)][SerializeField] float targetManualMovement = 2.0f;

        /// <summary>
        /// Pull-style events: GetSettings and GetTargetSettings invoke them to fetch this
        /// instance's objects, and they return null when nothing is subscribed.
        /// </summary>
        public delegate ShootingRangeSettings OnGetSettings();
        public static event OnGetSettings e_OnGetSettingsEvent;
        public delegate TargetShootRange.ShrTargetSettings OnGetTargetSettings();
        public static event OnGetTargetSettings e_OnGetTargetSettings;

        /// <summary>
        /// Raised once a round starts, with the StartingConfig holding the distance and the shot
        /// limit.
        /// </summary>
        public delegate void OnShootingRangeStarted(ShootingRangeStartingConfig config);
        public static event OnShootingRangeStarted e_OnShootingRangeStartedEvent;

        public delegate void OnUpdateQuickView(ShootingRangeSettings config);
        public static event OnUpdateQuickView e_OnUpdateQuickViewState;

        /// <summary>
        /// Raised when a round stops, and also from OnDestroy.
        /// </summary>
        public delegate void OnShootingRangeEnded();
        public static event OnShootingRangeEnded e_OnShootingRangeEndedEvent;

        /// <summary>
        /// Queried by SaveSettings for the analyzables flag it stores.
        /// </summary>
        public delegate bool OnGetAnalyzablesState();
        public static event OnGetAnalyzablesState e_OnGetAnalyzablesStateEvent;

        public delegate void GeneralDelagete();
        /// <summary>
        /// e_OnStartAnalysis fires when the countdown reaches zero; e_OnResetAnalysis fires on
        /// every target change and range reset.
        /// </summary>
        public static event GeneralDelagete e_OnStartAnalysis;
        public static event GeneralDelagete e_OnResetAnalysis;

        /// <summary>
        /// Raised after saved or default settings have been applied, so the UI can redraw from the
        /// three objects.
        /// </summary>
        public delegate void OnSettingsUpdateUI(ShootingRangeStartingConfig startingConfig, ShootingRangeSettings shrSettings, TargetShootRange.ShrTargetSettings targetSettings);
        public static event OnSettingsUpdateUI e_OnSettingsUpdateUI;



        /// <summary>
        /// Source values for LoadDefaultValues; the live values are kept in _settings.
        /// </summary>
        [SerializeField] ShootingRangeSettings defaultSettings; //Settings saved in the prefab
        [SerializeField] AnalysisManager analysisManager;
        [SerializeField] TargetShootRange.ShrTargetSettings defaultTargetSettings; //Settings saved in the prefab
        /// <summary>
        /// Live target settings. Every spawned target receives them through SetTargetSettings, and
        /// SettingValueChanged writes into them by reflection.
        /// </summary>
        private TargetShootRange.ShrTargetSettings targetSettings = new TargetShootRange.ShrTargetSettings();
        [SerializeField] AudioClipSettingSO buzzardSFX;

        /// <summary>
        /// Asset reused for the custom-target slot; OnCustomTargetEdit replaces its prefab with the
        /// edited object.
        /// </summary>
        [SerializeField] ShrTargetSO defaultCustomTargetSO;

        /// <summary>
        /// Distance and shot limit used by the next round.
        /// </summary>
        [HideInInspector] public ShootingRangeStartingConfig StartingConfig { get; set; }
        
        [SerializeField] GameObject screenObject;

        /// <summary>
        /// Live range settings, changed by the settings UI through reflection and by the load
        /// methods.
        /// </summary>
        [SerializeField] ShootingRangeSettings _settings;

        [SerializeField] BottomPanelSettingsManager bottomPanel;
        [SerializeField] CountdownTimer _countdown;

        [SerializeField] TargetFollow _targetPreviewCamera;
        InputActions inputActions;
        /// <summary>
        /// Created anew for each round in StartShootingRange, and null before the first round.
        /// </summary>
        private ShootingRangeProgression progression;

        #region Internal Vars
        public ShootingRangeStatisticsCategory statistics;
        /// <summary>
        /// Index into activeTargets and activeTargetSos, which are kept parallel so that one index
        /// selects both a prefab and its asset.
        /// </summary>
        private int currentTargetIndex = 0;
        /// <summary>
        /// Set once the target has been moved by hand; customDistance then holds the position as z
        /// + 8.
        /// </summary>
        private bool hasCustomDistance = false;
        private float customDistance;
        /// <summary>
        /// Index into _settings.PredefinedDistances, advanced cyclically by
        /// OnTargetDistanceChanged.
        /// </summary>
        private int distanceIndex = 0;
        private bool rangeIsActive = false;
        /// <summary>
        /// Set for one second after a round stops, so that shots fired in that window do not start
        /// a new round through OnShot.
        /// </summary>
        private bool forceDisableShootToStart = false;
        /// <summary>
        /// Seconds accumulated every frame since Awake; OnDestroy sends it to analytics and adds it
        /// to the time statistic.
        /// </summary>
        float timeFromShootingRangeStart = 0f;
        /// <summary>
        /// Once true, the last entry of both active lists is the custom target.
        /// </summary>
        bool hasCustomTarget = false;
        /// <summary>
        /// Prefabs to spawn, kept in step with activeTargetSos by index.
        /// </summary>
        List<GameObject> activeTargets;
        List<ShrTargetSO> activeTargetSos;

        #endregion

        #endregion

        #region System Methods
        private void Awake()
        {
            timeFromShootingRangeStart = 0.0f;
            // If another instance already holds the singleton, this object is destroyed. Destroy
            // is deferred, so the rest of Awake still runs and OnDestroy later removes the
            // subscriptions it made.
            if (!SingletonHandler.SetSingleton(this, SingletonHandler.SingletonType.DontDestroyOnLoad))
                Destroy(gameObject);



            // The StartGame action starts a round directly; it is disabled while a round runs and
            // re-enabled by StopShootingRange.
            inputActions = new InputActions();
            inputActions.BasicControls.Enable();
            inputActions.GameManagments.StartGame.Enable();
            inputActions.GameManagments.StartGame.performed += ctx => StartShootingRange();
            inputActions.BasicControls.TargetNext.performed += ctx =>
            {
                // Cycles forward with wraparound: with 3 targets, index 2 goes to 0.
                currentTargetIndex++;
                if (currentTargetIndex > activeTargets.Count - 1) currentTargetIndex = 0;
                if (currentTargetIndex < 0) currentTargetIndex = activeTargets.Count - 1;

                ChangeTarget(currentTargetIndex);
            };
            inputActions.BasicControls.TargetPrev.performed += ctx =>
            {
                // Cycles backward with wraparound: with 3 targets, index 0 goes to 2.
                currentTargetIndex--;
                if (currentTargetIndex > activeTargets.Count - 1) currentTargetIndex = 0;
                if (currentTargetIndex < 0) currentTargetIndex = activeTargets.Count - 1;

                ChangeTarget(currentTargetIndex);
            };




            // Created here because the panel events and LoadSettings in Start write into it.
            StartingConfig = new ShootingRangeStartingConfig();

            activeTargets = new List<GameObject>();
            activeTargetSos = new List<ShrTargetSO>();
            // The targets are copied into lists, rather than used from the settings array, so that
            // a custom target can be appended later.
            foreach (var t in _settings.Targets)
            {
                activeTargets.Add(t.TargetPrefab);
                activeTargetSos.Add(t);
            }

            statistics = new ShootingRangeStatisticsCategory(STATISTICS_KEY);

            //Register events
            BottomPanelSettingsManager.e_OnDistanceChangedEvent += OnTargetDistanceChanged;
            // Each subscription made here has a matching removal in OnDestroy. These events are
            // static, so any handler that is added must also be removed there, or it keeps firing
            // on a destroyed instance.
            BottomPanelSettingsManager.e_ChangeTarget += ChangeTarget;
            BottomPanelSettingsManager.e_OnReset += ResetRange;
            BottomPanelSettingsManager.e_LoadDefaultSettings += LoadDefaultValues;
            AnalysisManager.e_OnShrAnalysisViewStartEvent += OnAnalysisViewStart;

            //Shooting range
            BottomPanelSettingsManager.e_OnGameStartEvent += StartShootingRange;
            BottomPanelSettingsManager.e_OnGameStopEvent += StopShootingRangeEventHandler;
            e_OnGetSettingsEvent += ReturnSettings;

            //Target
            e_OnGetTargetSettings += ReturnTargetSettings;

            //Shooting
            BottomPanelSettingsManager.e_OnShootCountChangedEvent += ShootCountChanged;
            // The shot limit stops the round without the override flag, so a target asset that
            // forces unlimited shots keeps the round running.
            LocalShootingManager.e_OnShootLimitReachedEvent += StopShootingRange;
            TargetShootRange.e_OnPointsRecivedEvent += OnPointsReceived;

            

            //Trainer UI
            ShootingRangeSettingsUI.e_OnSettingsUpdatedEvent += SettingValueChanged;

            AnalysisManager.e_OnGetCurrentTarget += GetCurrentTargetTransform;


            CustomTargetManager.e_OnCustomTargetUpdated += OnCustomTargetEdit;
            CustomTargetManager.e_OnToggleTargets += ActivateActiveTarget;

            ShootingHandler.e_OnShootEvent += OnShot;
        }
        /// <summary>
        /// The analytics and statistics calls sit in a try whose exceptions are discarded, so the
        /// finally block still removes every handler even when saving fails.
        /// </summary>
        protected void OnDestroy()
        {
            ShootingHandler.e_OnShootEvent -= OnShot;

            inputActions.Disable();
            // Parameter names and values are matched by position in these two arrays.
            string[] paramters = new string[] { CustomParameters.Panel_Name.ToString(), CustomParameters.Time_On_Panel.ToString() };
            object[] values = new object[] { "Shooting Range", timeFromShootingRangeStart };
            try
            {
                AnalyticsHandler.SendCustomEvent(CustomEvents.Time_On_Panel.ToString(), paramters, values);
                e_OnShootingRangeEndedEvent?.Invoke();

                // Converts seconds to hours: 5400 s adds 1.5.
                statistics.AddToValue(ShootingRangeStatisticsCategory.TOTAL_TIME_SPEND, timeFromShootingRangeStart / 3600.0f);
                statistics.SaveAll();
                StatisticsSaveSystem.SaveStatistics();
            }
            catch (Exception) { }
            finally
            {
                BottomPanelSettingsManager.e_OnDistanceChangedEvent -= OnTargetDistanceChanged;
                BottomPanelSettingsManager.e_LoadDefaultSettings -= LoadDefaultValues;


                //Shooting range
                BottomPanelSettingsManager.e_ChangeTarget -= ChangeTarget;
                BottomPanelSettingsManager.e_OnReset -= ResetRange;

                BottomPanelSettingsManager.e_OnGameStartEvent -= StartShootingRange;
                BottomPanelSettingsManager.e_OnGameStopEvent -= StopShootingRangeEventHandler;
                e_OnGetSettingsEvent -= ReturnSettings;

                //Target
                e_OnGetTargetSettings -= ReturnTargetSettings;

                //Shooting
                BottomPanelSettingsManager.e_OnShootCountChangedEvent -= ShootCountChanged;
                LocalShootingManager.e_OnShootLimitReachedEvent -= StopShootingRange;
                TargetShootRange.e_OnPointsRecivedEvent -= OnPointsReceived;

                ShootingRangeSettingsUI.e_OnSettingsUpdatedEvent -= SettingValueChanged;


                AnalysisManager.e_OnGetCurrentTarget -= GetCurrentTargetTransform;
                AnalysisManager.e_OnShrAnalysisViewStartEvent -= OnAnalysisViewStart;
                CustomTargetManager.e_OnCustomTargetUpdated -= OnCustomTargetEdit;
                CustomTargetManager.e_OnToggleTargets -= ActivateActiveTarget;
            }
        }
        /// <summary>
        /// Runs after Awake, so the lists and StartingConfig already exist; LoadSettings spawns the
        /// first target through ChangeTarget.
        /// </summary>
        void Start()
        {
            currentTargetIndex = _settings.TargetStartingIndex;
            // A null target makes ChangeTarget take its first-spawn branch, so the first target
            // starts at z = -8.
            currentTarget = null;

            ScreenObjectToggle();
            // Shows the first predefined distance on the panel before the saved settings are
            // applied.
            bottomPanel.DistanceIndexChanged(0);
            LoadSettings();

            UIManager.Show<BottomPanelSettingsManager>();
        }

        // Update is called once per frame
        void Update()
        {
            timeFromShootingRangeStart += Time.deltaTime;

            ScreenObjectToggle();

            // When the target moves by hand, customDistance uses the same +8 offset as
            // ChangeTarget, so z = -8 is distance 0.
            if (inputActions.BasicControls.TargetMovement.enabled)
            {
                if (inputActions.BasicControls.TargetMovement.ReadValue<float>() != 0)
                {
                    if (currentTarget != null) currentTarget.MoveToForced(targetManualMovement * Time.deltaTime * inputActions.BasicControls.TargetMovement.ReadValue<float>());
                    customDistance = currentTarget.transform.position.z + 8;

                    // On the first manual move the panel switches to its custom-distance state,
                    // shown as -1; later moves do not call it again.
                    if (!hasCustomDistance)
                    {
                        hasCustomDistance = true;
                        bottomPanel.DistanceIndexChanged(-1);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Shooting is allowed again after the analysis view closes only if a round is still
        /// running.
        /// </summary>
        public void OnAnalysisViewDeactivated()
        {
            ShootingHandler.canShoot = rangeIsActive;
        }

        public void ActivateActiveTarget(bool activation)
        {
            if (currentTarget == null) return;
            currentTarget.gameObject.SetActive(activation);
        }

        internal void UpdateAnalysisQuickViewUIState()
        {
            e_OnUpdateQuickViewState?.Invoke(_settings);
        }

        /// <summary>
        /// Supplied to AnalysisManager through e_OnGetCurrentTarget; returns null when no target
        /// has been spawned.
        /// </summary>
        Transform GetCurrentTargetTransform()
        {
            if (currentTarget == null) return null;
            return currentTarget.transform;
        }

        public void ResetRange()
        {
            currentTarget.ForceReset();
            e_OnResetAnalysis?.Invoke();
        }

        /// <summary>
        /// Parameterless overload used by the panel event; -1 means advance to the next target.
        /// </summary>
        public void ChangeTarget()
        {
            ChangeTarget(-1);
        }

        /// <summary>
        /// Replaces the current target with the one at index and carries its distance over. When a
        /// target exists and the index is out of range, the index advances by one instead, wrapping
        /// from the last entry to 0. Also resets the analysis, the shot counter and the analysis
        /// timer, and counts one target change.
        /// </summary>
        public void ChangeTarget(int index = -1)
        {
            e_OnResetAnalysis?.Invoke();

            bool inRange = true;
            if (index < 0) inRange = false;
            if (index > activeTargets.Count - 1) inRange = false;

            float cachedDistance = 0;
            // On the first spawn inRange is forced true, so the index is later stored as given. An
            // out-of-range value then makes the list access throw, and the catch respawns with
            // index 0.
            if (currentTarget == null)
            {
                currentTargetIndex = inRange ? index : 0;
                inRange = true;
            }
            else
            {
                // The distance is read as z + 8 before the old object goes; for example, z = 12
                // gives 20.
                cachedDistance = currentTarget.transform.position.z + 8;
                Destroy(currentTarget.gameObject);
            }


            // Advance with wraparound: with 3 targets, index 2 becomes 0 and index 0 becomes 1.
            if (!inRange)
            {
                if (currentTargetIndex == activeTargets.Count - 1) currentTargetIndex = 0;
                else currentTargetIndex++;
            }
            else currentTargetIndex = index;


            // An index past the list, such as a stale saved one, throws here and is retried with
            // 0.
            try
            {                
                currentTarget = (Instantiate(activeTargets[currentTargetIndex])).GetComponent<TargetShootRange>();
                targetSettings._targetSO = activeTargetSos[currentTargetIndex];
            }
            catch(ArgumentOutOfRangeException)
            {
                ChangeTarget(0);
                return;
            }

            // The shared settings are prepared before they are handed to the new target.
            targetSettings.PrepareForTargetChange();

            currentTarget.SetTargetSettings(targetSettings);


            // x and y come from the spawn point plus the prefab offset, and z is then replaced by
            // cachedDistance - 8; a carried distance of 20 puts the target at z = 12.
            currentTarget.transform.position = _settings.TargetSpawnPosition.position + currentTarget.spawnOffset;
            
            currentTarget.transform.position = new Vector3(currentTarget.transform.position.x, currentTarget.transform.position.y, cachedDistance - 8);
            
            // The default positions use the spawn point without the carried distance.
            currentTarget.UpdateDefaultPositions(_settings.TargetSpawnPosition.position + currentTarget.spawnOffset);
            _targetPreviewCamera.transformToFollow = currentTarget._previewCameraPosition;
            _targetPreviewCamera.RecalculatePosition();
            LocalShootingManager.ResetShots();

            statistics.AddToValue(ShootingRangeStatisticsCategory.TARGET_CHANGED_COUNT, 1);
            analysisManager.ResetTimer();
        }

        private void ShootCountChanged(int shoots)
        {
            StartingConfig.maxShoots = shoots;
        }

        /// <summary>
        /// Ignored while the pause menu is open. Otherwise it locks the start button and the start
        /// key, saves the settings, keeps shooting off until the countdown ends, and moves the
        /// target to its distance. The distance is clamped to the range from 0 to MaxPos +
        /// |MinPos|; with MinPos -8 and MaxPos 42, a value of 60 becomes 50.
        /// </summary>
        private void StartShootingRange()
        {
            if (IsPauseMenuOn) return;

            bottomPanel.DisableStartButtonState(true);
            inputActions.GameManagments.StartGame.Disable();
            bottomPanel.ChangeStartButton(false);
            SaveSettings();
            ShootingHandler.canShoot = false;

            // Subscribed for each start and removed in OnCountdownIsZero, so the handler runs once
            // per countdown.
            _countdown.e_CountdownEndedEvent += OnCountdownIsZero;
            _countdown.ResetCountdown(startTimer: true);

            progression = new ShootingRangeProgression();
            if (hasCustomDistance) currentTarget.MoveTo(Mathf.Clamp(customDistance, 0, _settings.MaxPos + Mathf.Abs(_settings.MinPos)), false);
            else currentTarget.MoveTo(Mathf.Clamp(StartingConfig.distance, 0, _settings.MaxPos + Mathf.Abs(_settings.MinPos)), false);

            e_OnShootingRangeStartedEvent?.Invoke(StartingConfig);
            rangeIsActive = true;
            currentTarget.ForceReset();

            statistics.AddToValue(ShootingRangeStatisticsCategory.TIMES_PLAYED, 1);
        }

        private void OnCountdownIsZero()
        {
            ShootingHandler.canShoot = true;
            SoundManager.Instance.OnPlayNewAudio(buzzardSFX.audio);
            bottomPanel.DisableStartButtonState(false);
            e_OnStartAnalysis?.Invoke();

            _countdown.e_CountdownEndedEvent -= OnCountdownIsZero;
        }

        /// <summary>
        /// The panel's stop button does nothing outside a round, and it passes the override so that
        /// unlimited-shot targets can still be stopped.
        /// </summary>
        private void StopShootingRangeEventHandler()
        {
            if (!rangeIsActive) return;
            StopShootingRange(true);
        }
        /// <summary>
        /// Without the override, a target asset with ForceUnlimitedSHoots keeps the round running.
        /// Otherwise it freezes the points, turns shooting off, moves the target back to 0 and
        /// re-enables the start controls.
        /// </summary>
        private void StopShootingRange(bool overrideRestrictions = false)
        {
            if (targetSettings._targetSO.ForceUnlimitedSHoots && !overrideRestrictions) return;
            // progression is null if no round has been started yet.
            if(progression!=null)progression.reciveData = false;

            inputActions.GameManagments.StartGame.Enable();
            bottomPanel.ChangeStartButton(true);
            ShootingHandler.canShoot = false;
            currentTarget.MoveTo(0, false);
            e_OnShootingRangeEndedEvent?.Invoke();
            rangeIsActive = false;

            // For one second after the stop, OnShot ignores shots, so a late shot does not start a
            // new round.
            forceDisableShootToStart = true;
            WaitForAction.ActionOverTime(1, () => { forceDisableShootToStart = false; });
        }
        ShootingRangeSettings ReturnSettings()
        {
            return _settings;
        }
        TargetShootRange.ShrTargetSettings ReturnTargetSettings()
        {
            return targetSettings;
        }

        /// <summary>
        /// Returns null when no manager instance is subscribed.
        /// </summary>
        public static ShootingRangeSettings GetSettings()
        {
            return e_OnGetSettingsEvent?.Invoke();
        }
        public static TargetShootRange.ShrTargetSettings GetTargetSettings()
        {
            return e_OnGetTargetSettings?.Invoke();
        }


        /// <summary>
        /// After StopShootingRange clears reciveData, the Points setter ignores additions, so hits
        /// that land after a stop do not count.
        /// </summary>
        void OnPointsReceived(int points)
        {
            // progression is only created by StartShootingRange. Before the first round it is
            // null, and points are dropped.
            if (progression != null) progression.Points += points;
        }



        public void NewGenericMenuState(bool state)
        {
            // A true state means a menu is open, so the start key is turned off while it is up.
            // During a round it stays off until StopShootingRange enables it.
            if (state) inputActions.GameManagments.StartGame.Disable();
            else if (!rangeIsActive) inputActions.GameManagments.StartGame.Enable();
        }


        public void GetTargetCameraLockPositions(out GameObject follow, out GameObject lookAt)
        {
           // Requires a spawned target; currentTarget is used without a null check.
           currentTarget.GetAnalysisCamBody(out follow, out lookAt);
        }

        /// <summary>
        /// Steps through the predefined distances cyclically: with 3 entries, index 2 goes to 0. It
        /// also drops any custom distance and clamps the value to the range from 0 to MaxPos +
        /// |MinPos|.
        /// </summary>
        void OnTargetDistanceChanged()
        {
            distanceIndex++;
            if (distanceIndex < 0)
                distanceIndex = 0;

            if (distanceIndex >= _settings.PredefinedDistances.Count)
                distanceIndex = 0;

            hasCustomDistance = false;
            customDistance = 0;

            float distance = Mathf.Clamp(_settings.PredefinedDistances[distanceIndex], 0, _settings.MaxPos + Mathf.Abs(_settings.MinPos));
            StartingConfig.distance = distance;
            bottomPanel.DistanceIndexChanged(distanceIndex);
        }




        /// <summary>
        /// Writes one setting by name through reflection into targetSettings or _settings,
        /// depending on type. An unknown type throws NotImplementedException before the try, so the
        /// caller receives it. An unknown member name throws InvalidCastException inside the try,
        /// where it is logged along with any failure of the assignment.
        /// </summary>
        public void SettingValueChanged(System.Type T, string variable, object value, ShootingRangeSettingsUI.SettingType type, bool isProperty = false)
        {
            object target = null;
            switch (type)
            {
                case ShootingRangeSettingsUI.SettingType.Target:
                    target = targetSettings;
                    break;
                case ShootingRangeSettingsUI.SettingType.Effects:
                    target = _settings;
                    break;
                default:
                    throw new NotImplementedException("Setting type not implemented");
            }

            try
            {
                if (isProperty)
                {
                    // Matches the exact name among public and non-public instance members and
                    // takes the first match.
                    var propertyToAssignTo = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy).Where(x => x.Name == variable).FirstOrDefault();
                    if (propertyToAssignTo == null) throw new InvalidCastException();

                    propertyToAssignTo.SetValue(target, value);
                }
                else
                {
                    var fieldToAssignTo = target.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy).Where(x => x.Name == variable).FirstOrDefault();
                    if (fieldToAssignTo == null) throw new InvalidCastException();

                    TypeExtensions.SetMemberValue(fieldToAssignTo, target, value);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }


        /// <summary>
        /// Called every frame from Update. Off hides the screen, and any value other than Off and
        /// OnlyShowOnFirstMeter shows it. OnlyShowOnFirstMeter shows it when the target's z is at
        /// least -4, which with the +8 offset is a distance of 4 or more, and hides it while no
        /// target exists.
        /// </summary>
        public void ScreenObjectToggle()
        {
            bool showScreen = false;

            if (_settings.ShowViewScreen == (int)ShowViewScreen.Off)
                showScreen = false;
            else if (_settings.ShowViewScreen == (int)ShowViewScreen.OnlyShowOnFirstMeter)
            {
                if (currentTarget != null)
                {
                    if (currentTarget.transform.position.z >= -4)
                        showScreen = true;
                    else
                        showScreen = false;
                }
            }
            else showScreen = true;

            screenObject.SetActive(showScreen);
        }

        public void OnAnalysisViewStart()
        {
            currentTarget.ForceReset();
        }

        /// <summary>
        /// Shoot-to-start: a shot starts a round only when it does not hit UI and no round, menu,
        /// analysis view or cooldown window is active, and only if the general setting is on.
        /// </summary>
        void OnShot(bool correctHit, bool valid, ShootingHandler.ShootObject hit)
        {
            if (forceDisableShootToStart) return;
            if (rangeIsActive) return;
            if (hit.isUIHit) return;
            if (!SettingsManager.Data.General.ShootToStart) return;
            if (analysisManager.IsOn) return;
            if (CustomTargetManager.Instance != null && CustomTargetManager.Instance.IsOn) return;
            if (ShootingRangeSettingsUI.IsOn) return;

            StartShootingRange();
        }

        /// <summary>
        /// A null object is ignored. The first custom target appends the shared asset to
        /// activeTargetSos; later edits replace the previous custom prefab in the last slot, so
        /// both lists keep the same length. The range then switches to the custom target.
        /// </summary>
        void OnCustomTargetEdit(GameObject customTarget)
        {
            if(customTarget!=null)
            {
                if (hasCustomTarget) activeTargets.RemoveAt(activeTargets.Count - 1);
                else
                {
                    hasCustomTarget = true;
                    activeTargetSos.Add(defaultCustomTargetSO);
                }

                activeTargets.Add(customTarget);
                defaultCustomTargetSO.SetTargetPrefab(customTarget);

                ChangeTarget(activeTargets.Count - 1);
            }
        }

        #region Settings Save/Load

        /// <summary>
        /// Called at the start of each round. Enums are stored as ints, and the distance index is
        /// stored in the float field defaultDistance.
        /// </summary>
        public void SaveSettings()
        {
            ShrSaveableData shrSaveableData = new ShrSaveableData
            {
                velocityMode = (int)targetSettings.velocityMode,
                coverMode = (int)targetSettings.CoverMode,
                indexOfTarget = currentTargetIndex,
                useImpactEffect = _settings.UseImpactEffect,
                useScreenShake = _settings.UseScreenShake,
                usePopupText = _settings.UsePopups,
                showViewScreen = _settings.ShowViewScreen
            };
            // Needs a subscriber to e_OnGetAnalyzablesStateEvent, because .Value on a null result
            // throws InvalidOperationException.
            shrSaveableData.analyzablesAreOn = (e_OnGetAnalyzablesStateEvent?.Invoke()).Value;
            shrSaveableData.quickViewActive = _settings.QuickViewActive;
            shrSaveableData.defaultDistance = distanceIndex;
            shrSaveableData.maxShoots = StartingConfig.maxShoots;
            DrillSaveSystem.SaveDrillConfig(shrSaveableData, SAVINGKEY);
        }

        /// <summary>
        /// Falls back to LoadDefaultValues when nothing has been saved under SAVINGKEY. Otherwise
        /// it restores the flags, the modes, the shot limit and the distance, then spawns the saved
        /// target and redraws the UI.
        /// </summary>
        public void LoadSettings()
        {
            ShrSaveableData saveableData = DrillSaveSystem.LoadDrillConfig<ShrSaveableData>(SAVINGKEY);

            if (saveableData == null)
            {
                LoadDefaultValues();
                return;
            }

            targetSettings.velocityMode = (TargetShootRange.ShrTargetSettings.MovingVelocityMode)saveableData.velocityMode;
            targetSettings.CoverMode = (TargetShootRange.ShrTargetSettings.CoverModeEnm)saveableData.coverMode;
            currentTargetIndex = saveableData.indexOfTarget;
            _settings.UseImpactEffect = saveableData.useImpactEffect;
            _settings.UseScreenShake = saveableData.useScreenShake;
            _settings.UsePopups = saveableData.usePopupText;
            _settings.ShowViewScreen = saveableData.showViewScreen;
            _settings.QuickViewActive = saveableData.quickViewActive;

            // The stored float is truncated back to an int index; a negative index gives distance
            // 0.
            distanceIndex = (int)saveableData.defaultDistance;
            StartingConfig.maxShoots = saveableData.maxShoots;
            if (distanceIndex >= 0) StartingConfig.distance = _settings.PredefinedDistances[distanceIndex];
            else StartingConfig.distance = 0;


            if (currentTarget != null) currentTargetIndex--;
            bottomPanel.DistanceIndexChanged(distanceIndex);
            // A saved index outside the list ends on target 0, whether or not a target already
            // exists.
            ChangeTarget(saveableData.indexOfTarget);
            currentTarget.ChangeCover();

            ScreenObjectToggle();

            e_OnSettingsUpdateUI?.Invoke(StartingConfig, _settings, targetSettings);
        }

        /// <summary>
        /// After the values are copied from the defaults, ChangeTarget(0) replaces both
        /// currentTargetIndex and targetSettings._targetSO with the first entry of the active
        /// lists. The shot limit is reset to a fixed 10, and the distance to the first predefined
        /// entry.
        /// </summary>
        public void LoadDefaultValues()
        {
            _settings.UseImpactEffect = defaultSettings.UseImpactEffect;
            _settings.UseScreenShake = defaultSettings.UseScreenShake;
            _settings.UsePopups = defaultSettings.UsePopups;
            _settings.ShowViewScreen = defaultSettings.ShowViewScreen;
            _settings.QuickViewActive = defaultSettings.QuickViewActive;
            targetSettings.velocityMode = defaultTargetSettings.velocityMode;
            targetSettings.CoverMode = defaultTargetSettings.CoverMode;
            targetSettings._targetSO = defaultTargetSettings._targetSO;
            currentTargetIndex = defaultSettings.TargetStartingIndex;
            distanceIndex = 0;
            hasCustomDistance = false;
            StartingConfig.distance = _settings.PredefinedDistances[distanceIndex];
            StartingConfig.maxShoots = 10;
            ChangeTarget(0);
            
            if(currentTarget!=null) currentTarget.ChangeCover();
            bottomPanel.DistanceIndexChanged(distanceIndex);
            ScreenObjectToggle();
            
            e_OnSettingsUpdateUI?.Invoke(StartingConfig, _settings, targetSettings);
        }

        #endregion
    }

    #region No MB stuff and Structures
    /// <summary>
    /// Flat snapshot written by SaveSettings. Enum settings are stored as ints, and defaultDistance
    /// holds the distance index rather than a distance.
    /// </summary>
    [System.Serializable]
    public class ShrSaveableData
    {
        public int velocityMode;
        public int coverMode;
        public int indexOfTarget;

        public bool usePopupText;
        public bool useScreenShake;
        public bool useImpactEffect;
        public bool analyzablesAreOn;
        public int showViewScreen;
        public bool quickViewActive;
        public float defaultDistance;
        public int maxShoots;
    }


    /// <summary>
    /// Point total for one round; additions are accepted only while reciveData is true.
    /// </summary>
    public class ShootingRangeProgression
    {
        int _points = 0;
        public int Points
        {
            get
            {
                return _points;
            }
            set
            {
                // While reciveData is false, every assignment, whether it raises or lowers the
                // total, is discarded.
                if(reciveData) _points = value;
            }
        }
        public bool reciveData = true;
    }

    /// <summary>
    /// Inspector-configured range settings. MinPos and MaxPos bound the target's travel, and the
    /// clamp uses MaxPos + |MinPos| as the longest distance.
    /// </summary>
    [System.Serializable]
    public class ShootingRangeSettings
    {
        [SerializeField] ShrTargetSO[] _targets;
        [SerializeField] List<float> _predefinedDistances; //Clamped in biggest distance
        [SerializeField] List<int> _predefinedShoots;
        [SerializeField] int _targetStartingIndex;

        [SerializeField] float _minPos;
        [SerializeField] float _maxPos;


        /// <summary>
        /// Base spawn point; each target adds its own spawnOffset to it.
        /// </summary>
        [SerializeField] Transform _targetSpawnPosition;

        /// <summary>
        /// Holds a ShowViewScreen value stored as an int.
        /// </summary>
        [SerializeField] int _showViewScreen;
        [SerializeField] bool _usePopupText;
        [SerializeField] bool _useScreenShake;

        [SerializeField] bool _quickViewActive = true;
        [SerializeField] bool _useImpactEffect = true;


        public int ShowViewScreen
        {
            get
            {
                return _showViewScreen;
            }
            set
            {
                _showViewScreen = value;
            }
        }
        public ShrTargetSO[] Targets => _targets;
        public List<float> PredefinedDistances => _predefinedDistances;
        public List<int> PredefinedShoots => _predefinedShoots;
        public float MinPos => _minPos;
        public float MaxPos => _maxPos;

        public bool QuickViewActive
        {
            get
            {
                return _quickViewActive;
            }
            set
            {
                _quickViewActive = value;
            }
        }

        public int TargetStartingIndex => _targetStartingIndex;

        public Transform TargetSpawnPosition => _targetSpawnPosition;

        public bool UsePopups
        {
            get
            {
                return _usePopupText;
            }
            set
            {
                _usePopupText = value;
            }
        }

        public bool UseScreenShake
        {
            get
            {
                return _useScreenShake;
            }
            set
            {
                _useScreenShake = value;
            }
        }

        public bool UseImpactEffect
        {
            get
            {
                return _useImpactEffect;
            }
            set
            {
                _useImpactEffect = value;
            }
        }
    }

    /// <summary>
    /// Settings for the next round; the distance is measured from z = -8.
    /// </summary>
    [System.Serializable]
    public class ShootingRangeStartingConfig
    {
        public float distance = 0;
        public int maxShoots;
    }

    /// <summary>
    /// Compared as ints with ShootingRangeSettings.ShowViewScreen, so the order matters: Off is 0,
    /// Always is 1 and OnlyShowOnFirstMeter is 2.
    /// </summary>
    public enum ShowViewScreen
    {
        Off,
        Always,
        OnlyShowOnFirstMeter
    }

    /// <summary>
    /// Adds a target-change counter to the base entries; ChangeTarget increments it by one for each
    /// spawn.
    /// </summary>
    public class ShootingRangeStatisticsCategory : DrillStatisticsBase
    {
        public const string TARGET_CHANGED_COUNT = "TargetChange";

        public ShootingRangeStatisticsCategory(string categoryPrefix) : base(categoryPrefix) { }

        protected override void AddAllEntry()
        {
            base.AddAllEntry();
            AddEntry(TARGET_CHANGED_COUNT, 0);
        }
    }
    #endregion
}
