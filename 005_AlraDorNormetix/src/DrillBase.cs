/*
 * Runs the shared lifecycle of a drill. It loads the saved configuration and matches it to a
 * difficulty preset, then shows the configuration view with a preview target. A round starts from
 * a hotkey, a shot or an end-menu restart, and when it ends the registered targets go to the
 * analysis manager and the end menu opens. The State field records the active screen and gates
 * shoot-to-start, hotkey starts and the guide toggle. The live config is compared field by field
 * with the easy, normal and expert presets; any difference marks the difficulty Custom, which
 * keeps the run off the scoreboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using AlraDor.Independent;
using AlraDor.NormetixCore;
using UnityEngine.InputSystem;
using Sirenix.OdinInspector;
using AlraDor.Utility;
using Michsky.MUIP;
using Sirenix.Utilities;
using MoreMountains.Feedbacks;

namespace AlraDor.Normetix

{
    /// <summary>
    /// Class for base implementation of "Drill", I'm using Generics to make it more flexible if we need to add anything down the road
    /// </summary>
    public abstract class DrillBase
        <Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, Statistics>
        : IGameManagement<GameUI, EndMenu>
        
        where Target : TargetBase
        where Config : ViewBase
        where Analysis : DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>
        where AnalyzableObj : DrillAnalyzableObject
        where EndMenu : DrillEndMenuBase
        where ConfigData : DrillConfigurationDataBase, new()
        where AnalysisUI : ViewBase
        where AnalysisData : DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>.DrillAnalysisBaseData, new()
        where GameUI : ViewBase
        where Statistics : DrillStatisticsBase, new()
    {
        #region Configuration

        [SerializeField]
        protected Config configurationManager;
        [SerializeField]
        protected AnalysisUI analysisUIManager;
        /// <summary>
        /// Subscribed in Awake and unsubscribed in OnDestroy, and read for scoreboard time and
        /// points, so it has to be assigned before Awake.
        /// </summary>
        [SerializeField]
        protected Analysis analysisManager;
        [SerializeField]
        protected EndMenu endMenuManager;
        [SerializeField]
        protected GameUI gameUIManager;

        [SerializeField]
        protected ConfigData dataForScoreboard;

        #endregion


        /// <summary>
        /// Indexed by config.targetIndex; SpawnPreviewTarget reads the entry directly, so the list
        /// needs at least one prefab whenever previews are used.
        /// </summary>
        [SerializeField]
        protected List<Target> targetPrefabs = new List<Target>();

        [SerializeField]
        protected Transform previewTargetSpawnPosition;
        /// <summary>
        /// When false, SpawnPreviewTarget returns at once and previewTargetInstance keeps whatever
        /// it held.
        /// </summary>
        [SerializeField]
        protected bool usePreviewTarget = true;

        /// <summary>
        /// Only controls whether the per-difficulty play counters are added at round start.
        /// </summary>
        [SerializeField]
        protected bool useDrillDifficulty = true;
        
        /// <summary>
        /// Applied by LoadDefaultVals when no saved config exists or loading throws.
        /// </summary>
        [SerializeField]
        protected DrillDifficulty defaultDifficulty = DrillDifficulty.Normal;

        /// <summary>
        /// targets holds the targets registered for the round and is handed to the analysis manager
        /// when the game ends. ClearTargets destroys and empties both lists.
        /// </summary>
        public List<Target> targets = new List<Target>();
        public List<Target> activeTargets = new List<Target>();

        /// The main drill settings
        public ConfigData config = new ConfigData();

        /// <summary>
        /// Its show and hide feedbacks play only when the guide is enabled and the feedback is
        /// assigned.
        /// </summary>
        [SerializeField]
        public DrillGuideConfig drillGuide;
        /// <summary>
        /// Runtime only and starts false. Reconfigure turns it on when auto-show is set, and
        /// ToggleGuide flips it.
        /// </summary>
        [NonSerialized]
        protected bool GuideActive = false;

        #region Presets

        /// <summary>
        /// Easy, normal and expert presets. ChangeDrifficultyLevel copies them into config, and the
        /// equality checks compare config against them; the code here never writes to the presets.
        /// </summary>
        [SerializeField]
        protected ConfigData easyConfig;

        [SerializeField]
        protected ConfigData normalConfig;

        [SerializeField]
        protected ConfigData expertConfig;
        #endregion

        // For statistics
        protected Statistics stats;
        /// <summary>
        /// The difficulty config currently matches. It drops to Custom once config diverges from
        /// its preset, and AllowScoreboard refuses Custom.
        /// </summary>
        protected DrillDifficulty activeDifficulty;
        /// <summary>
        /// Accumulated unscaled seconds; OnDestroy adds them to TotalTimeSpent in hours, so 5400
        /// seconds add 1.5.
        /// </summary>
        protected float timeInThisDrill = 0f;

        public List<Target> TargetPrefabs
        {
            get { return targetPrefabs; }
        }

        public Target previewTargetInstance;

        /// <summary>
        /// Lets ToggleGuide choose between ShowGuide and HideGuide in a single conditional
        /// expression.
        /// </summary>
        public delegate void GeneralDelage();

        /// <summary>
        /// Checked by shoot-to-start, the hotkey start and the guide toggle; set by the start, end,
        /// scoreboard, reconfigure and analysis transitions.
        /// </summary>
        [SerializeField]
        protected DrillState State;
        /// <summary>
        /// Key under which DrillSaveSystem stores and loads this drill's config.
        /// </summary>
        public abstract string SAVING_KEY { get; }

        /// <summary>
        /// Subclass hooks. DrillStart runs last in OnGameStarted and DrillEnd runs near the end of
        /// OnGameEnded, after the shared setup and teardown.
        /// </summary>
        protected abstract void DrillStart();
        protected abstract void DrillEnd();

        /// <summary>
        /// Carries the difficulty cast to int. It is raised on preset changes, on a switch to
        /// Custom and after a saved config loads.
        /// </summary>
        public delegate void OnDrillDifficultyChanged(int i);
        public event OnDrillDifficultyChanged e_onDrillDifficultyChanged;
        /// <summary>
        /// Set when a round ends and cleared by WaitForAction.ActionOverTime(1, ...), so shots
        /// fired in that window cannot restart the drill through shoot-to-start.
        /// </summary>
        private bool suppressShotToStart = false;

        /// <summary>
        /// Looked up only when the drill is dizzy-mode compatible; the start and end paths call it
        /// without a null check under the same flag.
        /// </summary>
        DizzyModeManager dizzyModeManager;

        #region Core

        /// <summary>
        /// Creates the statistics object, names its category from SCOREBOARD_KEY and enables the
        /// basic controls. It then subscribes to the guide toggle, end-menu actions, analysis
        /// finalization and the global shoot event. The end-menu and shoot events are static, so
        /// OnDestroy removes those handlers.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            stats = new Statistics();
            stats.LateCatName(SCOREBOARD_KEY);

            input.BasicControls.Enable();
            input.BasicControls.ToggleGuide.performed += ToggleGuide;

            DrillEndMenuBase.e_onEndMenuActionInvoked += OnEndMenuActionInvoked;
            analysisManager.e_OnAnalysisDataFinalized += OnAnalysisDataFinalized;

            ShootingHandler.e_OnShootEvent += OnShot;

            if (dizzyModeCompatible)
            {
                // FindObjectOfType returns one matching object in the loaded scenes, or null if
                // there is none.
                dizzyModeManager = FindObjectOfType<DizzyModeManager>();
            }
        }

        /// <summary>
        /// targetIndex is reset before LoadData so a saved index can overwrite it. If the loaded
        /// values match a preset field for field, that difficulty is applied again, which recopies
        /// the preset and raises the difficulty event. Reconfigure then opens the configuration
        /// screen.
        /// </summary>
        protected void Start()
        {
            config.targetIndex = 0;

            LoadData();

            if (CheckIfAnyDifficultyMatchesConfig(out DrillDifficulty matchingDifficulty))
            {
                ChangeDrifficultyLevel(matchingDifficulty);
            }

            Reconfigure();
            SpawnPreviewTarget();
        }

        /// <summary>
        /// Converts the drill time to hours and adds it to the statistics. The counters are saved
        /// through stats first, and StatisticsSaveSystem.SaveStatistics runs after that.
        /// </summary>
        protected void OnDestroy()
        {
            base.OnDestroy();
            DrillEndMenuBase.e_onEndMenuActionInvoked -= OnEndMenuActionInvoked;
            analysisManager.e_OnAnalysisDataFinalized -= OnAnalysisDataFinalized;

            ShootingHandler.e_OnShootEvent -= OnShot;

            stats.AddToValue("TotalTimeSpent", timeInThisDrill/3600);
            stats.SaveAll();
            StatisticsSaveSystem.SaveStatistics();
        }

        protected void Update()
        {
            base.Update();
            // Unscaled time keeps counting while Time.timeScale is 0.
            timeInThisDrill += Time.unscaledDeltaTime;
        }
        #endregion


        /// <summary>
        /// Every shot first reaches the virtual OnShot hook, so subclasses see them all.
        /// Shoot-to-start then stops on a UI hit, a running game, the ShootToStart setting being
        /// off, or the post-round suppression window. Past those checks, a start happens only from
        /// the configuration or end-menu state.
        /// </summary>
        private void OnShot(bool correctHit, bool valid, ShootingHandler.ShootObject hit)
        {
            OnShot(hit);

            if (hit.isUIHit)
                return;

            if (IsActive)
                return;

            if (!SettingsManager.Data.General.ShootToStart)
                return;

            if (suppressShotToStart)
                return;

            if (State == DrillState.Configurating || State == DrillState.Endmenu)
                StartCoroutine(StartGame());
        }

        /// <summary>
        /// Applies the same state rule as shoot-to-start, so the hotkey does nothing during
        /// Playing, Scoreboard or Analysis.
        /// </summary>
        protected override void StartGameByHotkey()
        {
            if (State != DrillState.Configurating && State != DrillState.Endmenu)
                return;

            base.StartGameByHotkey();
        }

        protected virtual void OnShot(ShootingHandler.ShootObject hit)
        {
        }

        #region Game Management Methods

        /// <summary>
        /// Sealed, so subclasses add start behaviour through DrillStart. Before it runs, the config
        /// view is hidden, the preview and old targets are destroyed and analysis data is reset.
        /// The guide is hidden, State becomes Playing, the config is saved and start statistics are
        /// counted.
        /// </summary>
        protected sealed override void OnGameStarted()
        {
            UIManager.Hide<Config>();
            if (previewTargetInstance != null)
                Destroy(previewTargetInstance.gameObject);

            ClearTargets();

            analysisManager.ResetData();

            HideGuide();

            State = DrillState.Playing;
            // Saving here persists the config that was actually played, including any Custom
            // values.
            SaveData();
            StatsOnDrillStart();

            if (dizzyModeCompatible)
                dizzyModeManager.ActivateDizzyMode();

            DrillStart();
        }

        protected sealed override void OnScoreboardOpen()
        {
            base.OnScoreboardOpen();
            State = DrillState.Scoreboard;
        }

        /// <summary>
        /// Closing the scoreboard returns to the end menu. With DirectAnalysis on, the analysis
        /// view opens straight away and moves State on to Analysis.
        /// </summary>
        protected sealed override void OnScoreboardClosed()
        {
            base.OnScoreboardClosed();
            State = DrillState.Endmenu;

            if (SettingsManager.Data.General.DirectAnalysis)
            {
                ShowAnalysisView();
            }
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            // Analysis starts only after the countdown finishes, not in OnGameStarted.
            analysisManager.StartAnalysis();
        }

        /// <summary>
        /// Stops analysis and gives it the registered targets before the state changes, then arms
        /// the shoot-to-start suppression. Dizzy mode ends before the DrillEnd hook runs, and
        /// statistics changes are saved last.
        /// </summary>
        protected override void OnGameEnded()
        {
            analysisManager.StopAnalysis();
            analysisManager.SetTargets(targets);

            State = DrillState.Endmenu;

            suppressShotToStart = true;
            WaitForAction.ActionOverTime(1, () => suppressShotToStart = false);

            if (dizzyModeCompatible)
                dizzyModeManager.DeactivateDizzyMode();

            DrillEnd();
            stats.SaveAllChanges();
        }

        // Adds the round's totals to the statistics and displays data like points and time on endmenu; called on "OnAnalysisDataFinalized" event
        protected virtual void OnAnalysisDataFinalized()
        {
            // Statistics failures are only logged, so the end menu still gets time and points.
            try
            {
                // Adds the round's shot, hit and miss totals from the finalized analysis data to
                // the running statistics.
                stats.AddToValue("TotalShots", analysisManager.data.totalShots);
                stats.AddToValue("TotalHits", analysisManager.data.totalHits);
                stats.AddToValue("TotalMisses", analysisManager.data.totalShotsMissed);
            }
            catch (Exception ex)
            {
                Debug.LogError("Statistics Error: " + ex.Message);
            }
            stats.SaveAllChanges();

            // -1 stands for "not shown": a drill without a time scoreboard passes -1 for time even
            // when analysis recorded a time, and the same holds for points.
            endMenuManager.DisplayTimeAndPoints(hasTimeScoreBoard ? analysisManager.data.time : -1, hasPointsScoreBoard ? analysisManager.data.points : -1);
        }

        /// <summary>
        /// The base result is discarded. Only two rules decide: Custom is refused, and so is a
        /// config that differs from its preset under ConfigData.Equals.
        /// </summary>
        protected override bool AllowScoreboard()
        {
            _ = base.AllowScoreboard();

            if (activeDifficulty == DrillDifficulty.Custom)
                return false;

            if(!this.config.Equals(GetConfigByDifficulty(activeDifficulty)))
                return false;

            return true;
        }

        protected override float GetTimeForScoreboard()
        {
            return analysisManager.data.time;
        }

        protected override ScoreBoardManager.ScoreboardActivationObject GetScoreboardActivationObject()
        {
            ScoreBoardManager.ScoreboardActivationObject activationObject = base.GetScoreboardActivationObject();
            // The scoreboard receives the difficulty as its integer enum value.
            activationObject.difficulty = (int)activeDifficulty;
            return activationObject;
        }

        /// <summary>
        /// Returns to the configuration screen: clears targets, respawns the preview and shows the
        /// guide when active, then swaps the end menu for the config view. GuideActive is only ever
        /// set true here, so a guide toggled on earlier stays on.
        /// </summary>
        public virtual void Reconfigure()
        {
            State = DrillState.Configurating;
            ClearTargets();
            SpawnPreviewTarget();

            if (SettingsManager.Data.General.AutoShowDrillGuide)
                GuideActive = true;

            if (GuideActive)
                ShowGuide();

            UIManager.Hide<EndMenu>();
            UIManager.Show<Config>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Maps each end-menu action to a drill transition; an unhandled enum value throws.
        /// </summary>
        protected virtual void OnEndMenuActionInvoked(DrillEndMenuBase.EndMenuActionEnum action)
        {
            switch (action)
            {
                case DrillEndMenuBase.EndMenuActionEnum.Restart:
                    StartCoroutine(StartGame());
                    break;
                case DrillEndMenuBase.EndMenuActionEnum.Reconfigure:
                    Reconfigure();
                    break;
                case DrillEndMenuBase.EndMenuActionEnum.Analysis:
                    ShowAnalysisView();
                    break;
                case DrillEndMenuBase.EndMenuActionEnum.LoadMainMenu:
                    SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.MainMenu);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action));
            }
        }

        /// <summary>
        /// The guide can be toggled only while configurating, with no game active and the guide
        /// enabled.
        /// </summary>
        protected virtual void ToggleGuide(InputAction.CallbackContext obj)
        {
            if (IsActive || !drillGuide.isEnabled || State != DrillState.Configurating)
                return;

            // ShowGuide is cast to GeneralDelage so both branches of the conditional share one
            // delegate type, and the chosen method is then invoked.
            GuideActive = !GuideActive;

            ((GuideActive) ? (GeneralDelage)ShowGuide : HideGuide)();
        }

        protected virtual void ShowGuide()
        {
            if (drillGuide.showGuideFeedback != null && drillGuide.isEnabled)
                drillGuide.showGuideFeedback.PlayFeedbacks();
            
        }

        protected virtual void HideGuide()
        {
            if (drillGuide.hideGuideFeedback != null && drillGuide.isEnabled)
                drillGuide.hideGuideFeedback.PlayFeedbacks();
                
        }

        /// <summary>
        /// Sets a config field by its exact name through reflection, including non-public fields;
        /// properties are not searched because only GetFields is used. An unknown name logs an
        /// error and throws. With Normal active, changing one field so it no longer equals
        /// normalConfig's value switches the difficulty to Custom and raises the event.
        /// </summary>
        public void ChangeValuesInData(string name, object val)
        {
            var member = config.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.SetProperty).Where(x => x.Name == name).FirstOrDefault();

            // It should not be null, logically.
            if (member == null)
            {
                Debug.LogError("Could not find member " + name + " in config");
                throw new Exception("Could not find member via reflection");
            }

            member.SetMemberValue(config, val);
            CheckForConfigDifficultyStatus();
        }

        // Will check if the config values changed differ from a valid config selected (not custom) and will change the difficulty status
        protected void CheckForConfigDifficultyStatus()
        {
            if(activeDifficulty != DrillDifficulty.Custom)
            {
                if(!ConfigEquals(this.config,GetConfigByDifficulty(activeDifficulty)))
                {
                    activeDifficulty = DrillDifficulty.Custom;
                    config.drillDifficulty = activeDifficulty;
                    e_onDrillDifficultyChanged?.Invoke((int)config.DrillDifficulty);
                }
            }
        }

        // Checks if the current config settings are set to one of the preset ones on a referential level (used on load, currently) - Returns the difficulty attempted to match. We may have matched the EXACT settings of some other difficulty but we cannot "change" the diff status to something else if it is custom, so it returns the difficulty it attempted to match for the punctual moment it's needed
        protected bool CheckIfAnyDifficultyMatchesConfig(out DrillDifficulty matchingDifficulty)
        {
            // Casts 1, 2 and 3 to DrillDifficulty and compares config with each preset in that
            // order. The first match wins, so if two presets hold identical values, the lower
            // number is returned.
            for(int i = 1; i <= 3; i++) // Being the difficulties 1,2,3
            {
                if (ConfigEquals(this.config, GetConfigByDifficulty((DrillDifficulty)i)))
                {
                    matchingDifficulty = (DrillDifficulty)i;
                    return true;
                }
            }
            matchingDifficulty = DrillDifficulty.Custom;
            return false;
        }
        #endregion

        #region Analysis

        /// <summary>
        /// Disables the StartGame input while analysis is visible; HideAnalysisView re-enables it
        /// and returns State to the end menu.
        /// </summary>
        public void ShowAnalysisView()
        {
            input.GameManagments.StartGame.Disable();
            State = DrillState.Analysis;
            UIManager.Show<AnalysisUI>();
        }

        public void HideAnalysisView()
        {
            input.GameManagments.StartGame.Enable();
            State = DrillState.Endmenu;
            UIManager.Hide<AnalysisUI>();
        }

        /// <summary>
        /// Mirrors the end-menu rule: -1 when the drill keeps no points scoreboard.
        /// </summary>
        protected override float GetPointsForScoreboard()
        {
            if (!hasPointsScoreBoard)
                return -1;
            return analysisManager.data.points;
        }
        #endregion

        #region Difficulty

        /// <summary>
        /// Custom, and any value not listed, returns the live config itself instead of a preset.
        /// </summary>
        public ConfigData GetConfigByDifficulty(DrillDifficulty difficulty)
        {
            ConfigData dataForConfig;
            switch (difficulty)
            {
                case DrillDifficulty.Easy:
                    dataForConfig = easyConfig;
                    break;
                case DrillDifficulty.Normal:
                    dataForConfig = normalConfig;
                    break;
                case DrillDifficulty.Expert:
                    dataForConfig = expertConfig;
                    break;
                default:
                    dataForConfig = config;
                    break;
            }
            return dataForConfig;
        }

        /// <summary>
        /// Integer overload for callers that pass the difficulty as a number; the value is cast
        /// without a range check.
        /// </summary>
        public void ChangeDrifficultyLevel(int level)
        {
            ChangeDrifficultyLevel((DrillDifficulty)level);
        }

        /// <summary>
        /// Sets the active difficulty and config.drillDifficulty first. Custom returns right there,
        /// keeping the current values and raising no event. For a preset, every public or
        /// non-public field that reflection returns for ConfigData is copied from the preset into
        /// config, then the event and OnDifficultyChanged fire.
        /// </summary>
        public void ChangeDrifficultyLevel(DrillDifficulty level)
        {
            activeDifficulty = level;
            this.config.drillDifficulty = level;

            var type = typeof(ConfigData);
            ConfigData data = default;

            switch(level)
            {
                case DrillDifficulty.Custom:
                    {
                        return;
                    }
                case DrillDifficulty.Easy:
                    {
                        data = easyConfig;
                        break;
                    }
                case DrillDifficulty.Normal:
                    {
                        data = normalConfig;
                        break;
                    }
                case DrillDifficulty.Expert:
                    {
                        data = expertConfig;
                        break;
                    }
            }

            foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                field.SetValue(config, field.GetValue(data));
            }

            e_onDrillDifficultyChanged?.Invoke((int)this.config.drillDifficulty);

            OnDifficultyChanged();

        }

        protected virtual void OnDifficultyChanged()
        {

        }
        #endregion

        #region Data

        /// <summary>
        /// Called after data has been loaded in LoadData
        /// </summary>
        protected virtual void OnDataLoaded()
        {

        }

        /// <summary>
        /// Called after data has been saved in SaveData
        /// </summary>
        protected virtual void OnDataSaved()
        {
        }

        #endregion

        #region Targets

        /// <summary>
        /// The null checks skip entries whose objects are already destroyed; both lists end empty
        /// either way.
        /// </summary>
        public virtual void ClearTargets()
        {
            foreach (var target in targets)
            {
                if (target != null)
                    Destroy(target.gameObject);
            }
            targets.Clear();

            foreach (var target in activeTargets)
            {
                if (target != null)
                    Destroy(target.gameObject);
            }
            activeTargets.Clear();
        }


        

        /// <summary>
        /// Null and duplicate targets are ignored; the list collected here is what OnGameEnded
        /// hands to analysis.
        /// </summary>
        public virtual void RegisterTarget(Target target)
        {
            if (target == null)
                return;

            if (targets.Contains(target))
                return;

            targets.Add(target);
        }

        /// <summary>
        /// Steps to the next prefab and wraps around. With three prefabs, index 2 becomes 3 and
        /// wraps to 0; a negative index such as -5 becomes -4 and is clamped to 0.
        /// </summary>
        public virtual void ChangeTarget()
        {
            config.targetIndex++;

            if (config.targetIndex >= targetPrefabs.Count)
                config.targetIndex = 0;

            if (config.targetIndex < 0)
                config.targetIndex = 0;

            SpawnPreviewTarget();
            CheckForConfigDifficultyStatus();
        }

        /// <summary>
        /// An out-of-range index falls back to 0; with three prefabs, 7 selects prefab 0.
        /// </summary>
        public virtual void ChangeTarget(int index)
        {
            if (index < 0 || index >= targetPrefabs.Count)
                index = 0;

            config.targetIndex = index;

            SpawnPreviewTarget();
            CheckForConfigDifficultyStatus();
        }

        /// <summary>
        /// Replaces any existing preview with the selected prefab. It is parented under the spawn
        /// point at local position zero and keeps the prefab's rotation. Gravity is turned off on a
        /// Rigidbody so the preview stays in place.
        /// </summary>
        public virtual void SpawnPreviewTarget()
        {
            if (!usePreviewTarget)
                return;

            if (previewTargetInstance != null)
                Destroy(previewTargetInstance.gameObject);


            previewTargetInstance = Instantiate(targetPrefabs[config.targetIndex], Vector3.zero,
                targetPrefabs[config.targetIndex].transform.rotation, previewTargetSpawnPosition);
            previewTargetInstance.transform.localPosition = Vector3.zero;

            if (previewTargetInstance.TryGetComponent(out Rigidbody rigidbody))
            {
                rigidbody.useGravity = false;
            }

            OnPreviewTargetChanged();
        }

        protected virtual void OnPreviewTargetChanged()
        {
        }

        #endregion

        #region Save/Load
        /// <summary>
        /// Writes the whole config under SAVING_KEY, then runs the OnDataSaved hook.
        /// </summary>
        public virtual void SaveData()
        {
            DrillSaveSystem.SaveDrillConfig(config, SAVING_KEY);

            OnDataSaved();
        }

        /// <summary>
        /// Copies the public fields of the loaded data into the existing config object, then raises
        /// the difficulty event with the loaded value. CheckForConfigDifficultyStatus can then
        /// demote a preset to Custom. A missing save or any exception falls back to the default
        /// difficulty preset.
        /// </summary>
        public virtual void LoadData()
        {
            try
            {
                var data = DrillSaveSystem.LoadDrillConfig<ConfigData>(SAVING_KEY);

                if (data == null)
                {
                    LoadDefaultVals();
                    return;
                }

                var type = data.GetType();
                FieldInfo[] fields = type.GetFields();

                foreach (var field in fields)
                {
                    var val = field.GetMemberValue(data);
                    field.SetValue(config, val);
                }

                e_onDrillDifficultyChanged?.Invoke((int)this.config.DrillDifficulty);
                CheckForConfigDifficultyStatus();
                OnDataLoaded();
            }
            catch (Exception e)
            {
                MonoBehaviour.print("Failed loading " + DRILL_NAME + " data. Reverting to default");
                Debug.LogError("Failed loading drill data: " + e.Message);
                LoadDefaultVals();
            }
        }

        /// <summary>
        /// Applies the default difficulty preset, then runs the same OnDataLoaded hook as a
        /// successful load.
        /// </summary>
        internal virtual void LoadDefaultVals()
        {
            ChangeDrifficultyLevel(defaultDifficulty);
            OnDataLoaded();
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Counts the play and, when difficulties are in use, the play for the active difficulty.
        /// Failures are only logged, so a statistics problem cannot stop the round from starting.
        /// </summary>
        private void StatsOnDrillStart()
        {
            try
            {
                stats.AddToValue("TimesPlayed", 1);

                if (useDrillDifficulty)
                {
                    switch (activeDifficulty)
                    {
                        case DrillDifficulty.Custom:
                            {
                                stats.AddToValue("CustomPlayedTimes", 1);
                                break;
                            }
                        case DrillDifficulty.Easy:
                            {
                                stats.AddToValue("EasyPlayedTimes", 1);
                                break;
                            }
                        case DrillDifficulty.Normal:
                            {
                                stats.AddToValue("NormalPlayedTimes", 1);
                                break;
                            }
                        case DrillDifficulty.Expert:
                            {
                                stats.AddToValue("ExpertPlayedTimes", 1);
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {

                Debug.LogError("Statistics unsuccessful error " + e.Message);
            }
        }
        #endregion

        #region Config Compare


        // Returns true if all config fields are the same somehow (value comparison)
        public bool ConfigEquals(ConfigData A, ConfigData B)
        {
            // Compares ConfigData's public fields one by one with Equals, skipping any marked
            // DrillDoNotCompare, and returns false at the first difference. Boxed value types
            // compare by value, so two ints holding 5 are equal, while reference-type fields use
            // their own Equals.
            foreach(var field in typeof(ConfigData).GetFields().Where(x => x.GetCustomAttribute<DrillDoNotCompareAttribute>() == null).ToArray())
            {
                if(!field.GetMemberValue(A).Equals(field.GetMemberValue(B)))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
