/*
 * Runs the qualification-course drill on top of the generic drill base. It listens to
 * FbqStageHandler's static events to spawn and size targets, show the between-stage screen, switch
 * shooting on and off, drive the analysis timer and report the course result. DrillStart runs
 * either the whole course or one stage, according to drillStartOptions, which StartEntireCourse,
 * StartIndividualStage and StartGameByHotkey set beforehand. While a course waits between stages,
 * a non-UI shot or the StartGame input starts the next queued stage. Two flags, each cleared by a
 * coroutine, briefly suppress impact effects after a hit and stage starts after a stage boundary.
 */
using AlraDor.NormetixCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace AlraDor.Normetix
{
    public class FbqManager : DrillBase<FbqTarget, FbqConfigurationManager, FbqAnalysisManager, FbqAnalysisObject, FbqEndMenu, FbqConfigurationManager.FbqConfigurationData, FbqAnalysisUIManager, FbqAnalysisManager.FbqAnalysisData, FbqGameUI, FbqStatistics>
    {
        public override string SAVING_KEY { get => "fbq_config"; }
        public override string SCOREBOARD_KEY { get => "FBQ"; }
        public override string DRILL_NAME { get => "FBI Qualification Course"; }

        [SerializeField]
        public FbqStageHandler stageHandler;
        private LocalShootingManager localShootingManager;
        /// <summary>
        /// Returned to impact-effect permission requests; it is false only for the frame after a
        /// target hit (see BlockImpactEffects).
        /// </summary>
        private bool allowImpactEffect = true;
        /// <summary>
        /// While true, TryGoNextStage ignores shots and the StartGame input;
        /// BlockShortcutStageStarting sets and clears it.
        /// </summary>
        private bool blockNextStageStart = false;
        /// <summary>
        /// Chosen start mode; DrillStart and OnAllStagesFinished treat null as the entire course.
        /// </summary>
        private StartSageOptions drillStartOptions;

        /// <summary>
        /// Subscribes to the stage handler's static events once per instance; OnDestroy removes the
        /// same handlers, so a destroyed manager is not called by later stages.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            FbqStageHandler.e_OnTargetSpawnRequest += SpawnTarget;
            FbqStageHandler.e_OnAllStagesFinished += OnAllStagesFinished;
            FbqStageHandler.e_OnShowIntermissionScreen += ShowIntermissionScreen;
            FbqStageHandler.e_OnStageFinished += OnStageFinished;
            FbqStageHandler.e_OnStageStarted += OnStageStarted;
            FbqStageHandler.e_OnStageLoaded += OnStageLoaded;
            // The StartGame action is an input path to the same stage advance that a non-UI shot
            // triggers.
            input.GameManagments.StartGame.performed += (InputAction.CallbackContext ctx) => TryGoNextStage();
            localShootingManager = FindObjectOfType<LocalShootingManager>();
        }

        /// <summary>
        /// Besides the stage events, it also removes the analysis handlers that DrillStart adds;
        /// removing a handler that was never added has no effect in C#.
        /// </summary>
        private void OnDestroy()
        {
            base.OnDestroy();
            input.Disable();
            input.Dispose();
            FbqStageHandler.e_OnTargetSpawnRequest -= SpawnTarget;
            FbqStageHandler.e_OnAllStagesFinished -= OnAllStagesFinished;
            FbqStageHandler.e_OnShowIntermissionScreen -= ShowIntermissionScreen;
            FbqStageHandler.e_OnStageFinished -= OnStageFinished;
            FbqStageHandler.e_OnStageStarted -= OnStageStarted;
            FbqStageHandler.e_OnStageLoaded -= OnStageLoaded;
            FbqAnalysisManager.e_OnTargetHit -= OnTargetHit;
            analysisManager.e_OnShot -= OnAnalysisRegisteredShot;
            FbqAnalysisObject.e_OnRequestImpactEffectPermission -= OnRequestImpactEffectPermission;
        }

        /// <summary>
        /// Refreshes the timer display every frame while a stage runs; outside a running stage,
        /// only OnStageLoaded refreshes it.
        /// </summary>
        private void LateUpdate()
        {
            if (stageHandler.IsCourseRunning && stageHandler.IsStageRunning)
            {
                UpdateTimer();
            }
        }

        /// <summary>
        /// StartCoroutine runs FinishStage synchronously up to its first yield. With an empty
        /// queue, FinishStage calls OnFinishCourse itself, and the later IsCourseRunning check is
        /// then false, so the course is not finished twice. With stages still queued,
        /// OnFinishCourse runs here, and FinishStage stops at its own IsCourseRunning check after
        /// its 1.4 s wait.
        /// </summary>
        protected override void DrillEnd()
        {
            if (stageHandler.IsStageRunning)
            {
                StartCoroutine(stageHandler.FinishStage());
            }

            if (stageHandler.IsCourseRunning)
            {
                stageHandler.OnFinishCourse();
            }

            // Removes the per-run analysis handlers that DrillStart adds, so shots after the end
            // no longer count toward stage shot limits.
            analysisManager.e_OnShot -= OnAnalysisRegisteredShot;
            FbqAnalysisManager.e_OnTargetHit -= OnTargetHit;
            FbqAnalysisObject.e_OnRequestImpactEffectPermission -= OnRequestImpactEffectPermission;
            gameUIManager.HideStartNextStageScreen();
            StartCoroutine(BlockShortcutStageStarting());
        }

        /// <summary>
        /// A hotkey start while the end menu is closed always runs the whole course; while the end
        /// menu is open, the previous choice is kept.
        /// </summary>
        protected override void StartGameByHotkey()
        {
            if (!endMenuManager.IsActive())
            {
                drillStartOptions = new StartSageOptions()
                {
                    startEntireCourse = true
                };
            }
            base.StartGameByHotkey();
        }

        /// <summary>
        /// Raised by the analysis manager on a hit; impact effects are refused for the rest of this
        /// frame.
        /// </summary>
        private void OnTargetHit()
        {
            StartCoroutine(BlockImpactEffects());
        }

        /// <summary>
        /// Clears allowImpactEffect, waits one frame and sets it again, so only permission requests
        /// made in the same frame as the hit are refused.
        /// </summary>
        IEnumerator BlockImpactEffects()
        {
            allowImpactEffect = false;
            yield return null;
            allowImpactEffect = true;
        }

        /// <summary>
        /// Null options or startEntireCourse queue every substage; otherwise only the substage
        /// whose ID equals individualStage is queued. Analysis handlers are attached here and
        /// removed in DrillEnd, so they are live only during a run.
        /// </summary>
        protected override void DrillStart()
        {
            if (drillStartOptions == null || drillStartOptions.startEntireCourse)
            {
                stageHandler.StartCourse(config);
            }
            else
            {
                stageHandler.StartCourse(config, drillStartOptions.individualStage);
            }
            analysisManager.e_OnShot += OnAnalysisRegisteredShot;
            FbqAnalysisManager.e_OnTargetHit += OnTargetHit;
            FbqAnalysisObject.e_OnRequestImpactEffectPermission += OnRequestImpactEffectPermission;

            // Blocks stage starts until the next frame, so a TryGoNextStage in the same frame,
            // such as from the shot being handled, does not immediately begin the first stage.
            StartCoroutine(BlockShortcutStageStarting());
        }

        /// <summary>
        /// Records an individual-stage run for DrillStart; stageID must match a SubStage.StageID
        /// such as "Stage 2-1".
        /// </summary>
        internal void StartIndividualStage(string stageID)
        {
            drillStartOptions = new StartSageOptions()
            {
                startEntireCourse = false,
                individualStage = stageID
            };
            StartGameHelper();
        }

        internal void StartEntireCourse()
        {
            drillStartOptions = new StartSageOptions()
            {
                startEntireCourse = true
            };
            StartGameHelper();
        }

        /// <summary>
        /// A time of -1 means one frame; any other value blocks for that many seconds.
        /// </summary>
        IEnumerator BlockShortcutStageStarting(float time = -1)
        {
            blockNextStageStart = true;
            if (time == -1)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(time);
            }
            blockNextStageStart = false;
        }

        /// <summary>
        /// Advances only when the ShootToStart setting is on and a course is between stages; it
        /// hides the intermission screen before NextStage dequeues and loads the next substage.
        /// </summary>
        protected void TryGoNextStage()
        {
            if (blockNextStageStart)
            {
                return;
            }
            if (SettingsManager.Data.General.ShootToStart)
            {
                if (stageHandler.IsCourseRunning && !stageHandler.IsStageRunning)
                {
                    gameUIManager.HideIntermissionScreen();
                    stageHandler.NextStage();
                }
            }
        }

        /// <summary>
        /// Handler for the analysis object's permission request; it returns false only during the
        /// frame after a target hit.
        /// </summary>
        private bool OnRequestImpactEffectPermission()
        {
            return allowImpactEffect;
        }

        /// <summary>
        /// Base handling runs first, and UI hits never advance a stage.
        /// </summary>
        protected override void OnShot(ShootingHandler.ShootObject hit)
        {
            base.OnShot(hit);
            if (hit.isUIHit)
                return;

            TryGoNextStage();

        }

        private void ShowIntermissionScreen()
        {
            gameUIManager.ShowNextStageStarter();
        }

        /// <summary>
        /// Refreshes the display as soon as a stage loads, before DelayedStart starts the
        /// countdown.
        /// </summary>
        private void OnStageLoaded()
        {
            UpdateTimer();
        }

        /// <summary>
        /// Time is shown only when the substage has a limit and config.displayTime is set; for
        /// example, a 3 s limit with 1.2 s elapsed shows 1.8. Nothing is updated when no substage
        /// is loaded.
        /// </summary>
        private void UpdateTimer()
        {
            FbqStageConfig.SubStage currentStage = stageHandler.GetCurrentStage();
            if (currentStage == null)
            {
                return;
            }
            gameUIManager.UpdateTimer(currentStage.hasTimeLimit && config.displayTime, stageHandler.GetRemainingTime());
        }

        /// <summary>
        /// Every shot that the analysis registers counts toward the stage's shot limit and its
        /// events.
        /// </summary>
        private void OnAnalysisRegisteredShot()
        {
            stageHandler.OnShot();
        }

        /// <summary>
        /// Ends the drill; a full-course run then shows the course result, while an
        /// individual-stage run only hides indicators.
        /// </summary>
        private void OnAllStagesFinished(CourseResult result)
        {
            EndGameHelper(true);
            if (drillStartOptions == null || drillStartOptions.startEntireCourse)
            {
                endMenuManager.DisplayCourseResult(result);
                return;
            }
            endMenuManager.HideIndicators(result);
        }

        /// <summary>
        /// Handles the stage handler's spawn request, and the returned target becomes the handler's
        /// currentTarget. FbqSizeManager computes the size from fixed dimensions 0.5842 by 0.889,
        /// the target distance and the projection settings. The prefab is placed at the preview
        /// spawn point, scaled to that width and height, and moved to options.height on y. A
        /// NullReferenceException here is logged, and whatever target exists at that point,
        /// possibly null, is returned.
        /// </summary>
        public FbqTarget SpawnTarget(FbqTargetSpawnOptions options)
        {
            FbqSizeResult result = null;
            FbqTarget target = null;
            try
            {
                result = FbqSizeManager.GetTargetSize(0.5842f,
                                                             0.889f,
                                                             options.targetDistance,
                                                             SettingsManager.Data.Dimensions.ProjectionWidth,
                                                             SettingsManager.Data.Dimensions.ProjectionHeight,
                                                             SettingsManager.Data.Dimensions.ProjectionDistance);

                target = Instantiate(GetTargetToSpawn(), previewTargetSpawnPosition.position, Quaternion.identity);
                target.stageIndex = options.stage;
                target.substageIndex = options.substage;
                target.transform.localScale = new Vector3(result.XScale, result.YScale, 1.0f);
                target.transform.position = new Vector3(target.transform.position.x, options.height, target.transform.position.z);
            }
            catch (System.NullReferenceException e)
            {
                Debug.LogError(e.StackTrace);
                Debug.LogError("Error while spawning target: " + e.Message);
            }

            return target;
        }

        /// <summary>
        /// Index 0 is the prefab with highlights and index 1 the one without, so TargetPrefabs
        /// needs at least two entries.
        /// </summary>
        private FbqTarget GetTargetToSpawn()
        {
            if (config.useTargetWithHighlights)
            {
                return TargetPrefabs[0];
            }
            else
            {
                return TargetPrefabs[1];
            }
        }

        /// <summary>
        /// Stops shooting and the analysis timer, and blocks stage starts for 2 s, which outlasts
        /// the 1.4 s that FinishStage waits before spawning the next target and showing the
        /// intermission screen.
        /// </summary>
        protected void OnStageFinished()
        {
            ShootingHandler.canShoot = false;
            analysisManager.StopTimer();
            StartCoroutine(BlockShortcutStageStarting(2));
        }

        /// <summary>
        /// Raised when DelayedStart finishes its wait: shooting is enabled, and analysis is reset
        /// with the current stage name, zero-based indexes and target before its timer starts.
        /// </summary>
        protected void OnStageStarted()
        {
            Debug.Log("Stage started");

            ShootingHandler.canShoot = true;
            analysisManager.ResetForNewStage(
                stageHandler.CurrentStageName,
                stageHandler.CurrentStageIndex,
                stageHandler.CurrentSubstageIndex,
                stageHandler.currentTarget
            );
            analysisManager.StartTimer();
        }

        /// <summary>
        /// After stored data loads, copies the loaded config into the configuration UI.
        /// </summary>
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            configurationManager.UpdateUIFromSettings(config);
        }
    }

    /// <summary>
    /// Start choice passed from the menu or hotkey entry points to DrillStart; individualStage is
    /// read only when startEntireCourse is false.
    /// </summary>
    public class StartSageOptions
    {
        public bool startEntireCourse;
        public string individualStage;
    }

    public enum FbqStageStartPosition
    {
        Draw,
        Ready
    }

    /// <summary>
    /// Built by FbqStageHandler.SpawnTargetForStage, with zero-based stage and substage indexes, a
    /// distance already multiplied by 0.9144, and the world y for the target.
    /// </summary>
    public struct FbqTargetSpawnOptions
    {
        public int stage;
        public int substage;
        public float targetDistance;
        public float height;
    }
}
