/*
 * Runs the rail-riding drill. Start hands the shared config to every rail. DrillStart clears old
 * rails and targets and applies the barriers. AfterCountdown spawns targets on the active rails
 * and sets them moving. Each hit goes through OnTargetHit, which counts down a target's hits and
 * ends the run once no spawned target stays active. DrillEnd removes targets still standing, and
 * OnGameEnded puts the rest in their analysis pose. On load, each rail gets its own per-rail
 * config, and ChangeRailConfig can then set those configs field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlraDor.Utility;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class RrtManager : DrillWithPenalties<RrtTarget, RrtConfigurationManager, RrtAnalysisManager,
        RrtAnalysisObject, RrtEndMenuManager, RrtManager.RrtConfigurableConfig, RrtAnalysisUIManager,
        RrtAnalysisManager.RrtAnalysisData, RrtGameUI, DrillWithPenaltyStatistics>
    {
        /// <summary>
        /// These are inspector references. The code indexes rails 0..2 directly, so the rails list
        /// needs at least three entries.
        /// </summary>
        [Serializable]
        public class RrtReadOnlyConfig
        {
            public List<RrtRail> rails = new List<RrtRail>();
            public List<GameObject> targets = new List<GameObject>();
            public List<RrtRailBarriers> barriers = new List<RrtRailBarriers>();
        }

        [SerializeField] private RrtReadOnlyConfig readOnlyConfig = new RrtReadOnlyConfig();

        /// <summary>
        /// The rails keep a reference to this object after Start, so they read its values at spawn
        /// and activation time.
        /// </summary>
        [Serializable]
        public class RrtConfigurableConfig : DrillConfigurationPenaltiesData
        {
            public int targetEndurance = 1;
            public int targetPerRail = 5;
            public bool randomizeVelocity = false;
            public float targetVelocity = 2;
            public int barrierIndex = 0;
            public bool rail1Active = true;
            public bool rail2Active = true;
            public bool rail3Active = false;

            public RrtRail.RrtRailConfigurableData rail1Config;
            public RrtRail.RrtRailConfigurableData rail2Config;
            public RrtRail.RrtRailConfigurableData rail3Config;

            public BarrierType barrierType
            {
                get { return (BarrierType) barrierIndex; }
                set { barrierIndex = (int) value; }
            }

            /// <summary>
            /// Fields are compared one by one on top of base.Equals, including the inherited
            /// targetIndex. The three per-rail configs are not compared, so configs that differ
            /// only there count as equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RrtConfigurableConfig settings))
                    return false;

                if (!base.Equals(obj))
                    return false;

                if (targetEndurance != settings.targetEndurance)
                    return false;

                if (targetPerRail != settings.targetPerRail)
                    return false;

                if (barrierIndex != settings.barrierIndex)
                    return false;

                if (targetVelocity != settings.targetVelocity)
                    return false;

                if (randomizeVelocity != settings.randomizeVelocity)
                    return false;
                
                if (targetIndex != settings.targetIndex)
                    return false;
                
                if (rail1Active != settings.rail1Active)
                    return false;
                
                if (rail2Active != settings.rail2Active)
                    return false;
                
                if (rail3Active != settings.rail3Active)
                    return false;

                return true;
            }
        }

        public override string SAVING_KEY => "config_rrt";
        public override string SCOREBOARD_KEY => "RRT";

        public override string DRILL_NAME => "Rail Riding Targets";

        [Serializable]
        public class RrtRailBarriers
        {
            /// <summary>
            /// One rail's group of barrier objects; SpawnBarrier shows Barriers[k] when
            /// barrierIndex is k+1.
            /// </summary>
            [SerializeField, Min(0)] public int railIndex;
            [SerializeField] public BarrierType type;

            public List<GameObject> Barriers => _barriers;

            [SerializeField] private List<GameObject> _barriers = new List<GameObject>();
        }

        public enum BarrierType
        {
            None,
            Light,
            Heavy
        }

        /// <summary>
        /// Ensures FirstShootTime is recorded only once per run; DrillStart clears it.
        /// </summary>
        private bool firstWasDestroyed = false;
        
        /// <summary>
        /// Every rail receives the same config object rather than values taken from it, so later
        /// edits to its fields reach the rails without calling Configure again.
        /// </summary>
        private void Start()
        {
            base.Start();

            foreach (var rail in readOnlyConfig.rails)
            {
                rail.Configure(config);
            }
        }

        /// <summary>
        /// Rails are emptied and old targets destroyed before barriers are refreshed. New targets
        /// appear only after the countdown, in AfterCountdown.
        /// </summary>
        protected override void DrillStart()
        {
            foreach (var rail in readOnlyConfig.rails)
            {
                rail.ResetRail();
            }

            DestroyAllTargets();
            SpawnBarrier();
            firstWasDestroyed = false;
            analysisManager.SetTarget(targetPrefabs[config.targetIndex]);
        }

        protected override float GetPointsForScoreboard()
        {
            return analysisManager.data.points;
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();

            // Spawning must come before ActivateRail, because activation only walks the rail
            // objects that already exist, giving each its endurance and starting movement.
            SpawnTargets();

            foreach (var rail in readOnlyConfig.rails)
            {
                rail.ActivateRail();
            }
        }

        /// <summary>
        ///     Spawn targets for all active rails
        /// </summary>
        public void SpawnTargets()
        {
            foreach (var rail in readOnlyConfig.rails)
            {
                rail.ResetRail();
            }
            
            targets.Clear();
            activeTargets.Clear();
            
            // Index it maps to rail1Active, rail2Active and rail3Active. With rails 1 and 3 on and
            // targetPerRail 5, this loop spawns 10 targets, each subscribed to OnTargetHit and
            // listed in both targets and activeTargets.
            for (int it = 0; it < 3; it++)
            {
                if (it == 0 && !config.rail1Active) continue;
                if (it == 1 && !config.rail2Active) continue;
                if (it == 2 && !config.rail3Active) continue;
                
                var newTargets = readOnlyConfig.rails[it].SpawnTargets(targetPrefabs[config.targetIndex].gameObject);

                foreach (var target in newTargets)
                {
                    target.e_OnHitEvent += OnTargetHit;
                    targets.Add(target);
                    activeTargets.Add(target);
                }
            }
        }

        protected override void OnPreviewTargetChanged()
        {
            base.OnPreviewTargetChanged();

            // targetIndex is a plain field, so assigning it to itself changes no value.
            config.targetIndex = config.targetIndex;
        }

        /// <summary>
        /// Each hit takes one from remainingHits, so with endurance 2 the second hit destroys the
        /// target.
        /// </summary>
        private void OnTargetHit(IHittable sender)
        {
            if (!(sender is RrtTarget))
                return;

            var target = sender as RrtTarget;

            target.remainingHits--;

            if (target.remainingHits == 0)
            {
                if (!firstWasDestroyed)
                {
                    firstWasDestroyed = true;
                    // The time of the first destruction in a run is taken from the analysis timer.
                    analysisManager.data.FirstShootTime = analysisManager.Timer;
                }

                target.TargetDestroyed();
                activeTargets.Remove(target);
            }

            // This check runs after every hit. isActive goes false only in TargetDestroyed, so
            // EndGame(true) starts once every spawned target has fallen.
            bool hasActiveTarget = false;

            foreach (var subTarget in targets)
            {
                if (subTarget.isActive)
                {
                    hasActiveTarget = true;
                    break;
                }
            }

            if (!hasActiveTarget)
            {
                StartCoroutine(EndGame(true));
            }
        }

        /// <summary>
        /// Destroys targets still standing and drops them from both lists, while fallen targets
        /// stay in targets so OnGameEnded can pose them. Slots are nulled first so that a single
        /// RemoveAll strips them.
        /// </summary>
        private void DestroyActiveTargets()
        {
            for (int it = 0; it < activeTargets.Count; it++)
            {
                if (activeTargets[it].isActive)
                {
                    Destroy(activeTargets[it].gameObject);
                    activeTargets[it] = null;
                }
            }

            targets.RemoveAll(x => x == null || x.gameObject == null || x.Equals(null));
            activeTargets.RemoveAll(x => x == null || x.gameObject == null || x.Equals(null));

            foreach (var rail in readOnlyConfig.rails)
            {
                rail.DestroyActiveRailTargets();
            }
        }

        protected override void OnGameEnded()
        {
            base.OnGameEnded();
            
            // Passes 0.75 and a callback that turns each listed target's anchor to its analysis
            // pose.
            WaitForAction.ActionOverTime(0.75f, () => { foreach (var target in targets) target.SetupForAnalysis(); });
        }

        /// <summary>
        /// Unlike DestroyActiveTargets, this also destroys fallen targets and leaves both lists
        /// empty.
        /// </summary>
        public void DestroyAllTargets()
        {
            foreach (var target in targets)
            {
                if (target != null)
                    Destroy(target.gameObject);
            }

            targets.Clear();
            activeTargets.Clear();
        }

        /// <summary>
        /// Stores the type on the barrier group at railIndex, then reapplies barrier visibility
        /// through SpawnBarrier.
        /// </summary>
        public void ChangeBarrierType(int railIndex, int value)
        {
            readOnlyConfig.barriers[railIndex].type = (BarrierType) value;

            SpawnBarrier();
        }

        /// <summary>
        /// Sets one field of a rail's config by name through reflection, whether the field is
        /// public or not. railIndex 0 and 1 pick rail1Config and rail2Config, and any other value
        /// picks rail3Config. An unknown name is logged and then thrown as an exception.
        /// </summary>
        public void ChangeRailConfig(int railIndex, object value, string memberName)
        {
            var configType = typeof(RrtRail.RrtRailConfigurableData);

            var field = configType
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == memberName)
                .FirstOrDefault();

            if (field == null)
            {
                Debug.LogError("Could not find member " + memberName + " in " + configType.Name);
                throw new Exception("Could not find member via reflection");
            }

            field.SetMemberValue(railIndex == 0 ? config.rail1Config : railIndex == 1 ? config.rail2Config : config.rail3Config, value);
        }

        /// <summary>
        /// Uses the same index mapping as ChangeRailConfig, so any index other than 0 or 1 returns
        /// rail3Config.
        /// </summary>
        public RrtRail.RrtRailConfigurableData GetRailConfig(int railIndex)
        {
            return railIndex == 0 ? config.rail1Config : railIndex == 1 ? config.rail2Config : config.rail3Config;
        }

        /// <summary>
        /// Reapplying the current target index makes the ChangeTarget override run
        /// CheckForConfigDifficultyStatus after a difficulty change.
        /// </summary>
        protected override void OnDifficultyChanged()
        {
            base.OnDifficultyChanged();
            ChangeTarget(config.targetIndex);
        }

        public override void ChangeTarget()
        {
            base.ChangeTarget();
            CheckForConfigDifficultyStatus();
        }

        public override void ChangeTarget(int index)
        {
            base.ChangeTarget(index);
            CheckForConfigDifficultyStatus();
        }

        /// <summary>
        /// Every barrier object is hidden first. Then, for barrierIndex k above 0, Barriers[k-1] is
        /// shown in each group: Light (1) shows index 0 and Heavy (2) shows index 1.
        /// </summary>
        public void SpawnBarrier()
        {
            foreach (var barrierRail in readOnlyConfig.barriers)
            {
                foreach (var barrier in barrierRail.Barriers)
                {
                    barrier.SetActive(false);
                }
            }

            if (config.barrierIndex == 0) return;

            foreach (var barrierRail in readOnlyConfig.barriers)
            {
                barrierRail.Barriers[config.barrierIndex - 1].SetActive(true);
            }
        }

        protected override void DrillEnd()
        {
            DestroyActiveTargets();
        }

        /// <summary>
        /// Rails receive their per-rail configs by position 0..2, and the UI refresh comes last so
        /// the controls show the loaded values.
        /// </summary>
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();

            ChangeTarget(config.targetIndex);
            
            readOnlyConfig.rails[0].LoadData(config.rail1Config);
            readOnlyConfig.rails[1].LoadData(config.rail2Config);
            readOnlyConfig.rails[2].LoadData(config.rail3Config);
            
            
            configurationManager.UpdateUIFromSettings(config);
        }
    }
}
