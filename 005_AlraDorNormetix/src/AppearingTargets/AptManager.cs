/*
 * Runs the appearing-targets drill: it builds each round from one shelf of targets, picks which
 * idle target lights up next, and reacts when a target is shot or runs out of time. DrillStart
 * wires per-mode callbacks into onTargetSpawned and onTargetHitAction, and SpawnTarget and
 * OnTargetHit invoke them. Through these callbacks the mode decides whether the next spawn happens
 * at once, after a delay counted down in Update, or on a repeating timer. Targets report back
 * through static AptTarget events, and runtimeData counts spawns and finished targets against
 * config.targetLimiter to decide when EndGame starts. Loaded settings arrive through OnDataLoaded,
 * which refreshes the UI, raises e_OnDataLoaded and repositions the shelf.
 */
using System;
using System.Collections.Generic;
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix.AppearingTargets
{
    [RequireComponent(typeof(AptAnalysisManager))]
    public class AptManager : DrillWithPenalties<
        AptTarget,
        AptConfigurationUIManager,
        AptAnalysisManager,
        AptAnalysisObject,
        AptPostGameAnalysisUIManager,
        AptManager.AptGameConfig,
        AptAnalysisUIManager,
        AptAnalysisManager.AptAnalysisData,
        AptGameUI,
        DrillWithPenaltyStatistics>
    {
        #region Saveable configuration

        public override string SAVING_KEY => "config_apt";

        #endregion

        #region Leaderboard stuff

        public override string SCOREBOARD_KEY => "APT";

        #endregion

        #region Info about Apt

        public override string DRILL_NAME => "Appearing Targets";

        #endregion

        #region Delegates and events

        /// <summary>
        /// Signature shared by the per-mode spawn and hit callbacks; a spawn callback can receive
        /// null when no idle target was found.
        /// </summary>
        public delegate void AptTargetSenderDelegate(AptTarget target);

        /// <summary>
        /// Per-mode reaction to a finished target, invoked by OnTargetHit after the penalty check
        /// and rebuilt in each DrillStart.
        /// </summary>
        private AptTargetSenderDelegate onTargetHitAction;
        /// <summary>
        /// Per-mode reaction invoked by SpawnTarget after a target is chosen but before it is
        /// activated, so callbacks can mark it as a decoy or set its timers first.
        /// </summary>
        private AptTargetSenderDelegate onTargetSpawned;
        /// <summary>
        /// While true, Update counts timeToNextSpawn down and calls SpawnTarget at zero, then
        /// clears itself, so each armed countdown yields one spawn.
        /// </summary>
        private bool countdownToNextSpawn = false;

        public delegate void OnDataLoadedEvent(AptGameConfig config);

        /// <summary>
        /// Raised from OnDataLoaded with the loaded config, after the configuration UI has been
        /// refreshed.
        /// </summary>
        public static event OnDataLoadedEvent e_OnDataLoaded;

        public delegate void GeneralDelegate();

        public static event GeneralDelegate e_onGameEnded;

        #endregion

        #region Shelfe stuff

        /// <summary>
        /// The only shelf this manager uses; its targets become the round's targets, and its
        /// cameraLookAt answers index 0 lookups.
        /// </summary>
        [SerializeField] private AptShelf shelf;
        /// <summary>
        /// These two markers bound the shelf's travel along z; OnShelfDistanceChanged interpolates
        /// between their positions.
        /// </summary>
        [SerializeField] private Transform shelfClosestPosition;
        [SerializeField] private Transform shelfFurthestPosition;

        #endregion
        /// <summary>
        /// Seconds left until the next scheduled spawn; written by the mode callbacks and only
        /// counted down while countdownToNextSpawn is set.
        /// </summary>
        [SerializeField] private float timeToNextSpawn;

        private void Awake()
        {
            base.Awake();
            // The self-deactivation and look-at handlers stay attached for the object's whole
            // life, unlike the hit handler, which is attached only between DrillStart and
            // DrillEnd.
            AptTarget.e_onSelfDeactivated += TargetSelfDeactivated;
            AptAnalysisManager.e_OnShelfLookatRequested += GetShelfLookAt;
            // Gives the shelf and each of its targets index 0, the only index GetShelfLookAt
            // answers.
            shelf.SetIndex(0);
        }

        private void Start()
        {
            base.Start();
            configurationManager.UpdateUIFromSettings(config);
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();
            AptTarget.e_AptTargetHit -= OnTargetHit;
            AptTarget.e_onSelfDeactivated -= TargetSelfDeactivated;
            AptAnalysisManager.e_OnShelfLookatRequested -= GetShelfLookAt;
        }

        private void Update()
        {
            base.Update();
            if (!countdownToNextSpawn)
                return;
            // Time.deltaTime makes the countdown frame-rate independent; a delay of 1.5 takes
            // about 90 frames at 60 fps.
            timeToNextSpawn -= Time.deltaTime;
            if (timeToNextSpawn <= 0)
            {
                countdownToNextSpawn = false;
                SpawnTarget();
            }
        }

        /// <summary>
        /// Lookup served to the analysis manager: index 0 maps to the shelf's look-at object, and
        /// any other index yields null.
        /// </summary>
        private GameObject GetShelfLookAt(int index)
        {
            if (index >= 1 || index < 0)
                return null;
            return shelf.cameraLookAt;
        }

        #region Game mode configuration

        /// <summary>
        /// All available apt game modes.
        /// WARNING: Should not be changed without changing player prefs datafile
        /// </summary>
        public enum AptGameMode
        {
            Normal,
            MultiTarget,
            Colored
        }

        #endregion

        [Serializable]
        public class AptGameConfig : DrillConfigurationPenaltiesData
        {
            /// <summary>
            /// Stored form of the mode; gameMode casts to and from it, so the enum's order defines
            /// what each saved number means.
            /// </summary>
            [HideInInspector] public int gameModeIndex = 0;

            public AptGameMode gameMode
            {
                get { return (AptGameMode)gameModeIndex; }
                set { gameModeIndex = (int)value; }
            }

            /// <summary>
            /// Seconds before the next Normal-mode spawn after a target finishes; 0 spawns within
            /// the same hit handler.
            /// </summary>
            [Min(0f), SerializeField]
            public float normDelay = 0f;


            [SerializeField]
            [Min(1f)]
            public int shelfsInUse = 1;

            /// <summary>
            /// Spawn count after which the modes stop scheduling new targets, and the number of
            /// finished targets at which the round may end.
            /// </summary>
            [SerializeField]
            [Min(1f)]
            public int targetLimiter = 10;

            /// <summary>
            /// Fraction of the way from the closest to the furthest shelf marker; only a lower
            /// bound of 0 is enforced, so values above 1 put the shelf past the furthest marker.
            /// </summary>
            [SerializeField]
            [Min(0f)]
            public float shelfDistance = 0.4f;

            /// <summary>
            /// MultiTarget settings: seconds between spawns, and whether each spawned target
            /// expires after mltDeactivateAfterTime100ms, the value passed to SetDeactivationTimer.
            /// </summary>
            [SerializeField] public float multiDelay = 1.5f;
            [SerializeField] public bool mltDeactivateAfterTime;
            [SerializeField] public float mltDeactivateAfterTime100ms = 10;

            /// <summary>
            /// Colored settings: the delay before the next spawn, whether spawns repeat on a timer
            /// or wait for a finished target, the percentage chance of a decoy, and how long a
            /// decoy stays up.
            /// </summary>
            [SerializeField] public float clrSpawnDealy = 1f;
            [SerializeField] public bool clrMultiSpawn;
            [SerializeField] public float clrImpostorSpawnChance = 40;
            [SerializeField] public float clrImpostorDecayTime = 2f;


            /// <summary>
            /// Equality covers only the mode, normDelay and shelfDistance, so configs that differ
            /// only in targetLimiter, the MultiTarget or the Colored fields still compare equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                AptGameConfig configToCompare = obj as AptGameConfig;

                if (configToCompare == null)
                    return false;

                if (this.gameModeIndex != configToCompare.gameModeIndex)
                    return false;

                if (this.normDelay != configToCompare.normDelay)
                    return false;

                if (this.shelfDistance != configToCompare.shelfDistance)
                    return false;

                return true;
            }
        }

        [Serializable]
        public class AptSaveableConfig
        {
            public int difficulty;
            public int shelfsInUse;
            public int targetLimiter;
            public int modeIndex;
            public float normDelay;
            public float multiDelay = 1f;
            public bool mltDeactivateAfterTime;
            public float mltDeactivateAfterTime100ms = 2f;
            public float clrSpawnDealy = 1.5f;
            public bool clrMultiSpawn;
            public float clrImpostorSpawnChance = 3f;
            public float clrImpostorDecayTime = 1f;
        }


        /// <summary>
        /// Empties both the shelf-target list and the list of targets still waiting to be hit or to
        /// expire.
        /// </summary>
        public override void ClearTargets()
        {
            targets.Clear();
            activeTargets.Clear();
        }

        #region Drill base

        /// <summary>
        /// Recent picks, kept to avoid lighting the same target again soon; Normal and Colored cap
        /// it at three entries, oldest first.
        /// </summary>
        List<AptTarget> lastThreeTargets = new List<AptTarget>();
        /// <summary>
        /// Checked before Activate in SpawnTarget; the mode callbacks and the end of SpawnTarget
        /// set it to true.
        /// </summary>
        bool allowTargetSpawn = true;

        [Serializable]
        class GameTimeProgressData
        {
            public int spawnedTargets;
            public int targetsShotDown;
        }

        GameTimeProgressData runtimeData = new GameTimeProgressData();

        protected override void DrillStart()
        {
            // A fresh instance each round, so counts from an earlier round do not carry over.
            runtimeData = new GameTimeProgressData();
            runtimeData.spawnedTargets = 0;
            AptTarget.e_AptTargetHit += OnTargetHit;

            // Cleared before wiring because the mode lambdas are added with +=; without this, a
            // second round would run every callback twice.
            onTargetHitAction = null;
            onTargetSpawned = null;

            // Adds the shelf's targets to the base target list and lets them be shot.
            foreach (AptTarget target in shelf.AptTargets)
            {
                targets.Add(target);
                target.SetHittableState(true);
            }

            switch (config.gameMode)
            {
                case AptGameMode.Normal:
                    onTargetHitAction += t =>
                    {
                        // No next target once the limit is spawned, so the round can end.
                        if (runtimeData.spawnedTargets >= config.targetLimiter)
                            return;

                        if (config.normDelay == 0)
                        {
                            SpawnTarget();
                            return;
                        }

                        countdownToNextSpawn = true;
                        timeToNextSpawn = config.normDelay;
                    };

                    onTargetSpawned += t => { allowTargetSpawn = true; };
                    break;

                case AptGameMode.MultiTarget:
                    // Hits do not drive spawning in this mode; spawns run on the multiDelay timer
                    // that onTargetSpawned re-arms.
                    onTargetHitAction += t => { };

                    onTargetSpawned += t =>
                    {
                        if (t != null)
                        {
                            // Once the limit is reached this returns before re-arming the timer,
                            // which ends the spawn chain; a null target skips the check and keeps
                            // the timer running, so spawning retries after multiDelay.
                            if (runtimeData.spawnedTargets >= config.targetLimiter)
                                return;

                            t.deactivateAfterTime = config.mltDeactivateAfterTime;

                            if (t.deactivateAfterTime)
                            {
                                t.SetDeactivationTimer(config.mltDeactivateAfterTime100ms);
                            }
                        }

                        countdownToNextSpawn = true;
                        timeToNextSpawn = config.multiDelay;

                        allowTargetSpawn = true;
                    };
                    break;

                case AptGameMode.Colored:

                    onTargetSpawned += t =>
                    {
                        // Random.Range(0, 100) gives an integer from 0 to 99, so a chance of 40
                        // makes a decoy on rolls 0 to 40, 41 in 100; setting ImpostorDecayTime
                        // also starts the decoy's countdown.
                        if (t != null && UnityEngine.Random.Range(0, 100) <= config.clrImpostorSpawnChance)
                        {
                            t.isImpostor = true;
                            t.ImpostorDecayTime = config.clrImpostorDecayTime;
                        }

                        allowTargetSpawn = true;

                        // Without clrMultiSpawn the next spawn waits for a finished target; with
                        // it, spawns repeat every clrSpawnDealy seconds until the limit is
                        // reached.
                        if (!config.clrMultiSpawn)
                            return;
                        if (runtimeData.spawnedTargets >= config.targetLimiter)
                            return;

                        countdownToNextSpawn = true;
                        timeToNextSpawn = config.clrSpawnDealy;

                        allowTargetSpawn = true;
                    };

                    onTargetHitAction += t =>
                    {
                        // Clears the flag so the target can be reused as a normal target; this
                        // happens after OnTargetHit checks isImpostor.
                        if (t.isImpostor)
                        {
                            t.isImpostor = false;
                        }

                        // With clrMultiSpawn the spawn timer already runs from onTargetSpawned, so
                        // a finished target schedules nothing more.
                        if (config.clrMultiSpawn)
                            return;
                        countdownToNextSpawn = true;

                        allowTargetSpawn = true;
                        timeToNextSpawn = config.clrSpawnDealy;
                    };
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            // The first spawn of a round happens here; later ones come from the mode callbacks and
            // the Update countdown.
            SpawnTarget();
        }

        /// <summary>
        /// Targets lit by SpawnTarget that have not yet been hit or expired; OnTargetHit ends the
        /// round only once this list is empty.
        /// </summary>
        private List<AptTarget> activeTargets = new List<AptTarget>();

        /// <summary>
        /// Picks a random idle target under the current mode's rules, lets onTargetSpawned adjust
        /// it, then activates it and records it as active; selectedTarget stays null when no target
        /// is idle.
        /// </summary>
        public void SpawnTarget()
        {
            // Counted before selection; MultiTarget and Colored take it back when no target is
            // free, Normal does not.
            runtimeData.spawnedTargets++;
            AptTarget selectedTarget = null;
            AptTarget randomTarget;
            List<AptTarget> availableTargets;
            switch (config.gameMode)
            {
                case AptGameMode.Normal:
                    bool allTargetsActive = true;
                    availableTargets = new List<AptTarget>();
                    foreach (AptTarget target in targets)
                    {
                        if (!target.IsActivated)
                        {
                            availableTargets.Add(target);
                            allTargetsActive = false;
                        }
                    }

                    // Every target is already lit, so nothing is spawned and the callback below
                    // receives null.
                    if (allTargetsActive)
                        break;

                    while (selectedTarget == null)
                    {
                        randomTarget = availableTargets[UnityEngine.Random.Range(0, availableTargets.Count)];
                        // Normal mode rejects any of the last three picks however many targets are
                        // free, then records the pick; with history A, B, C, choosing D drops A to
                        // leave B, C, D.
                        if (!randomTarget.IsActivated && !lastThreeTargets.Contains(randomTarget))
                        {
                            selectedTarget = randomTarget;
                            // Clears any leftover decoy flag before Activate chooses which visuals
                            // to show.
                            selectedTarget.isImpostor = false;
                            if (lastThreeTargets.Count >= 3)
                            {
                                lastThreeTargets.RemoveAt(0);
                            }

                            lastThreeTargets.Add(selectedTarget);
                            break;
                        }
                    }

                    break;

                case AptGameMode.MultiTarget:
                    bool noTargetsAvailable = true;
                    availableTargets = new List<AptTarget>();
                    foreach (AptTarget target in targets)
                    {
                        if (!target.IsActivated)
                        {
                            availableTargets.Add(target);
                            noTargetsAvailable = false;
                        }
                    }

                    if (noTargetsAvailable)
                    {
                        runtimeData.spawnedTargets--;
                        break;
                    }

                    while (selectedTarget == null)
                    {
                        randomTarget = availableTargets[UnityEngine.Random.Range(0, availableTargets.Count)];
                        // Recent picks are avoided only while more than five targets are free, and
                        // MultiTarget does not add its picks to the history.
                        if (randomTarget.IsActivated ||
                            (lastThreeTargets.Contains(randomTarget) && availableTargets.Count > 5))
                            continue;
                        selectedTarget = randomTarget;
                        selectedTarget.isImpostor = false;
                        break;
                    }

                    break;

                case AptGameMode.Colored:
                    bool noFreeTargets = true;
                    availableTargets = new List<AptTarget>();
                    foreach (AptTarget target in targets)
                    {
                        if (!target.IsActivated)
                        {
                            availableTargets.Add(target);
                            noFreeTargets = false;
                        }
                    }

                    if (noFreeTargets)
                    {
                        runtimeData.spawnedTargets--;
                        break;
                    }

                    while (selectedTarget == null)
                    {
                        randomTarget = availableTargets[UnityEngine.Random.Range(0, availableTargets.Count)];
                        // Same filter as MultiTarget, but the pick is recorded in the three-entry
                        // history as in Normal mode.
                        if (randomTarget.IsActivated ||
                            (lastThreeTargets.Contains(randomTarget) && availableTargets.Count > 5))
                            continue;


                        selectedTarget = randomTarget;
                        if (lastThreeTargets.Count >= 3)
                        {
                            lastThreeTargets.RemoveAt(0);
                        }
                        lastThreeTargets.Add(selectedTarget);
                        break;
                    }

                    break;


                default:
                    throw new NotImplementedException();
            }

            // Runs before Activate, so a Colored decoy is marked and a MultiTarget expiry timer is
            // set before the target is shown; a null target still reaches the callback.
            onTargetSpawned?.Invoke(selectedTarget);
            if (selectedTarget != null)
            {
                if (allowTargetSpawn)
                    selectedTarget.Activate();
                activeTargets.Add(selectedTarget);
            }

            allowTargetSpawn = true;
        }


        protected override void DrillEnd()
        {
            // Locks and hides every target; Deactivate's default isHit of true raises no
            // self-deactivation event, so no misses are counted here.
            foreach (AptTarget target in targets)
            {
                target.SetHittableState(false);
                target.Deactivate();
            }

            // Stops a pending spawn from firing after the round has ended.
            countdownToNextSpawn = false;

            AptTarget.e_AptTargetHit -= OnTargetHit;
        }

        #endregion

        /// <summary>
        /// Handles a target that expired unshot: counts it as missed unless it was a decoy, then
        /// runs the same finish path as a hit.
        /// </summary>
        void TargetSelfDeactivated(IHittable sender)
        {
            if ((sender as AptTarget).isImpostor == false)
                analysisManager.data.SelfDeactivatedTargets += 1;
            // Deactivate raises its event before clearing isActivated, so OnTargetHit's
            // IsActivated check still passes for an expiring target.
            OnTargetHit(sender);
        }

        private void OnTargetHit(IHittable sender = null)
        {
            // Ignores targets that are no longer lit, such as a second event for the same target.
            if ((sender as AptTarget).IsActivated == false)
                return;

            AptTarget target = sender as AptTarget;
            // Drops the oldest history entry and appends this target again; with history A, B, C,
            // a finished B leaves B, C, B.
            if (lastThreeTargets != null && lastThreeTargets.Contains(target))
            {
                lastThreeTargets.RemoveAt(0);
                lastThreeTargets.Add(target);
            }

            // Only a real hit deactivates here; an expiring target is already inside its own
            // Deactivate call.
            if (target.wasHit)
                target.Deactivate();

            activeTargets.Remove(target);

            // Counts hits and expiries alike, so targetLimiter is reached by finished targets, not
            // only by shots.
            runtimeData.targetsShotDown++;

            // A shot decoy is penalised; checked before the hit callback, which in Colored mode
            // clears isImpostor. A decoy that decays unshot is not penalised.
            if (target.isImpostor && target.wasHit)
                PenaltyActivated(PenaltySeverity.High);

            onTargetHitAction?.Invoke(target);

            // The first finished target of the round stamps the analysis timer as the first shot
            // time.
            if (runtimeData.targetsShotDown == 1)
                analysisManager.data.FirstShootTime = analysisManager.Timer;

            // The round ends only once the limit is reached and no spawned target is still lit; a
            // target still up delays the end until it too finishes.
            if (runtimeData.targetsShotDown >= config.targetLimiter)
            {
                if (activeTargets.Count == 0)
                {
                    StartCoroutine(EndGame(true));
                }
            }
        }

        /// <summary>
        /// Places the shelf along z at config.shelfDistance between the two markers, keeping its x
        /// and y; with closest z 2, furthest z 6 and a distance of 0.4, the shelf goes to 2 + 4 ×
        /// 0.4 = 3.6.
        /// </summary>
        internal void OnShelfDistanceChanged()
        {
            float distance = (shelfFurthestPosition.position.z - shelfClosestPosition.position.z) *
                             config.shelfDistance;
            float z = shelfClosestPosition.position.z + distance;
            shelf.transform.position =
                new Vector3(shelf.transform.position.x, shelf.transform.position.y, z);
        }

        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            // Applies freshly loaded settings in order: the UI first, then listeners of
            // e_OnDataLoaded, then the shelf position.
            configurationManager.UpdateUIFromSettings(config);
            e_OnDataLoaded?.Invoke(config);
            OnShelfDistanceChanged();
        }
    }
}
