/*
 * Runs the target-thrower drill. After the countdown it spawns config.targetCount targets, one
 * every config.spawnDelay seconds, at random points along spawnLine. Each target gets an upward
 * force and, optionally, a sideways force. Hits arrive through each target's e_OnHitEvent and
 * misses through the static TtrTarget.e_onTargetMissed; each target is counted once into the
 * analysis data and removed from activeTargets. The game ends once spawning has stopped and no
 * active target remains. Update drives the spawn timer, DrillEnd stops spawning, and the settings
 * UI is refreshed from config at Start and after data load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class TtrManager : DrillBase<TtrTarget, TtrConfigurationUIManager, TtrAnalysisManager,
        TtrAnalyzableObject, TtrEndMenuManager, TtrManager.TtrConfigurableData,
        TtrAnalysisUIManager, TtrAnalysisManager.TtrAnalysisData, 
        TtrGameUI, DrillWithDifficultyStatistics>
    {
        /// <summary>
        /// Field defaults are the initial drill settings. TtrConfigurationUIManager writes these
        /// fields by name through ChangeValueInManager.
        /// </summary>
        [Serializable]
        public class TtrConfigurableData : DrillConfigurationDataBase
        {
            public bool spawnNoShoot;
            public int targetCount = 10;
            public float spawnDelay = 1f;
            public float maxHorizontalForce = 3f;
            public bool randomizeUpwardsForce = true;
            public bool useHorizontalForce = true;
        }
        
        
        [Serializable]
        public class TtrSaveableConfig
        {
            public int _targetCount;
            public float _spawnDelay;
            public float _maxHorizontalForce;
            public bool _spawnNoShoot;
            public bool _randomizeUpwardsForce;
            public bool _useHorizontalForce;
        }
        
        public override string SAVING_KEY
        {
            get
            {
                return "config_ttr";
            }
        }
        
        
        public override string SCOREBOARD_KEY
        {
            get
            {
                return "TTR";
            }
        }

        public override string DRILL_NAME
        {
            get
            {
                return "Target Thrower";
            }
        }
        
        
        /// <summary>
        /// The spawn strip is centred on this transform's position and is as wide as its local x
        /// scale. Spawned targets become its children.
        /// </summary>
        [SerializeField] private Transform spawnLine;

        /// <summary>
        /// Upward force used when randomizeUpwardsForce is off. When it is on, randomizedForce.x
        /// and .y are the minimum and maximum of a random upward force.
        /// </summary>
        [SerializeField] private float singleForce = 7.4f;
        [SerializeField] private Vector2 randomizedForce;

        
        private bool spawningTargets;
        private float timeToNextSpawn;
        private int spawnedTargets;
        
        
        
        
        
        protected void Awake()
        {
            base.Awake();
            // The event is static, so it must be unsubscribed in OnDestroy; otherwise a destroyed
            // manager would keep receiving misses.
            TtrTarget.e_onTargetMissed += OnTargetMissed;
        }


        private void OnDestroy()
        {
            base.OnDestroy();
            TtrTarget.e_onTargetMissed -= OnTargetMissed;
        }

        private void Start()
        {
            base.Start();
            configurationManager.UpdateUIFromSettings(config);
        }

        
        

        /// <summary>
        /// The timer is re-armed only inside SpawnTarget, so it stops counting once the last target
        /// has spawned.
        /// </summary>
        private void Update()
        {
            base.Update();
            if(!spawningTargets) return;
            timeToNextSpawn -= Time.deltaTime;
            if (timeToNextSpawn <= 0f)
                SpawnTarget();
        }

      
        protected override void DrillStart()
        {
        }

        /// <summary>
        /// Resets the spawn count and spawns the first target at once. The rest follow through
        /// Update every config.spawnDelay seconds.
        /// </summary>
        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            spawningTargets = true;
            spawnedTargets = 0;
            SpawnTarget();
        }
        
        
        public void SpawnTarget()
        {
            
            // Does nothing outside the spawn phase, so calls after the last spawn or after
            // DrillEnd have no effect.
            if(!spawningTargets) return;
            spawnedTargets++;
            
            
            Vector3 pos;
            // For example, a spawnLine at x = 0 with a local x scale of 4 gives x between -2 and
            // 2. Only localScale is used, so any scale on the parent is ignored.
            float x = UnityEngine.Random.Range(spawnLine.position.x-spawnLine.localScale.x/2, spawnLine.position.x+spawnLine.localScale.x/2);
            pos = new Vector3(x, spawnLine.position.y,spawnLine.position.z);
            
            TtrTarget trg = Instantiate(targetPrefabs[config.targetIndex], pos, Quaternion.identity);
            // SetParent keeps the world position by default, so the target stays at pos.
            trg.transform.SetParent(spawnLine);
            Vector3 force;
            force = Vector3.zero;
            if (config.randomizeUpwardsForce)
            {
                force.y = UnityEngine.Random.Range(randomizedForce.x, randomizedForce.y);
            }
            else
            {
                force.y = singleForce;
            }
            if (config.useHorizontalForce)
            {
                float f = 0f;
                // The integer Range excludes its upper bound and yields 0 to 7, so about 1 target
                // in 8 gets no sideways force.
                if (UnityEngine.Random.Range(0, 8) != 0)
                {
                    f = UnityEngine.Random.Range(0f, config.maxHorizontalForce);
                    // A target spawned right of the strip's centre gets a negative force, pushing
                    // it back toward the centre. For example, with the centre at 0 and pos.x =
                    // 1.5, the difference is -1.5, so f is negated.
                    if (spawnLine.position.x - pos.x < 0f) f *= -1f;
                }

                force.x = f;
            }
            // The hit handler is subscribed before Activate, so a hit arriving during activation
            // is still counted.
            trg.e_OnHitEvent += OnTargetHit;

            trg.Activate(force);
            // targets keeps every spawned target, which the analysis view uses; activeTargets
            // keeps only those not yet hit or missed.
            targets.Add(trg);
            activeTargets.Add(trg);
            // For example, with targetCount = 3, the third spawn clears spawningTargets and leaves
            // the timer unset, so Update spawns nothing more.
            if (spawnedTargets >= config.targetCount)
                spawningTargets = false;
            else
                timeToNextSpawn = config.spawnDelay;
        }

        protected override void DrillEnd()
        {
            spawningTargets = false;
        }
        
        
        
        
        

        /// <summary>
        /// Ignores senders that are not TtrTargets and targets that are already resolved, so a
        /// second hit, or a hit after a miss, is not counted again.
        /// </summary>
        private void OnTargetHit(IHittable sender)
        {
            if (sender == null) return;
            if (!(sender is TtrTarget)) return;
            

            TtrTarget trg = sender as TtrTarget;
            if(!activeTargets.Contains(trg)) return;

            activeTargets.Remove(trg);
            // Requires analysisManager.data to exist while the drill runs.
            analysisManager.data.totalTargetsHit++;
            if(!spawningTargets && activeTargets.Count==0)
                StartCoroutine(EndGame(true));
        }


        /// <summary>
        /// The static event fires for every TtrTarget. The activeTargets check keeps this manager
        /// to its own unresolved targets, and a miss after a hit is not counted.
        /// </summary>
        private void OnTargetMissed(TtrTarget trg)
        {
            if (trg == null) return;
            if (!activeTargets.Contains(trg)) return;

            activeTargets.Remove(trg);
            analysisManager.data.totalTargetsMissed++;
            if(!spawningTargets && activeTargets.Count==0)
                StartCoroutine(EndGame(true));
        }


        /// <summary>
        /// Reapplies the loaded settings to the configuration controls once the base has loaded its
        /// data.
        /// </summary>
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            configurationManager.UpdateUIFromSettings(config);
        }
    }
}
