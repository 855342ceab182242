/*
 * Runs the drill's rounds. After the countdown it spawns targets at random points inside the four
 * borders, hands each its RtmTargetConfig and the border edges, and listens for hits. In
 * multi-target mode every target spawns at once and the round ends when none is active. In
 * single-target mode one target spawns at a time, with the next one appearing after the previous
 * is deactivated, until the spawn count is reached. The manager also returns a direction toward
 * the play-area centre when targets request redirection.
 */
using AlraDor.Utility;
using UnityEngine;




namespace AlraDor.Normetix
{
    public class RtmManager : DrillWithPenalties<
            RtmTarget,
            RtmConfigurationManager,
            RtmAnalysisManager,
            RtmAnalysisObject,
            RtmEndMenuManager,
            RtmConfig,
            RtmAnalysisUIManager,
            RtmAnalysisManager.RtmAnalysisBasicStats,
            RtmGameUI,
            RtmStatistics
        >
    {
        #region Config Variables

        /// <summary>
        /// Insets each spawn edge from its border. Example: borders at x -2 and 2 with 0.1 give
        /// spawn x values from -1.9 to 1.9.
        /// </summary>
        [SerializeField]
        [Min(0)]
        private float spawnBorderOffset= .1f;
        [SerializeField]
        private RtmScriptableConfig scriptableConfig;
        #endregion Config Variables
        #region Virtual functions

        public override string SAVING_KEY   { get { return "flt_config"; } }
        public override string SCOREBOARD_KEY { get { return "FLT"; } }

        public override string DRILL_NAME
        { get { return "Floating Targets"; } }


        #endregion Virtual functions
        #region References



        /// <summary>
        /// Parent of every spawned target; its z is the default spawn depth.
        /// </summary>
        [SerializeField]
        private Transform targetLine;
        [SerializeField]
        private GameObject leftBorder;
        [SerializeField]
        private GameObject rightBorder;
        [SerializeField]
        private GameObject topBorder;
        [SerializeField]
        private GameObject bottomBorder;





        #endregion References
        #region Private Variables




        //Target Limits during active game play
        private Vector2 XspawnThresholds;
        /// <summary>
        /// Both spawn ranges are computed once in Awake, so borders moved afterwards do not change
        /// where targets spawn.
        /// </summary>
        private Vector2 YspawnThresholds;

        private GameObject selectedTarget;

        #endregion Private Variables

        #region Unity Functions

        /// <summary>
        /// Subscribes to the static redirection event, and OnDestroy removes the handler so the
        /// static event no longer references this manager.
        /// </summary>
        private void Awake()
        {
            //setting initial limits accorindg to borders
            base.Awake();
            XspawnThresholds.x = leftBorder.transform.position.x + spawnBorderOffset;
            XspawnThresholds.y = rightBorder.transform.position.x-spawnBorderOffset;

            YspawnThresholds.x = bottomBorder.transform.position.y + spawnBorderOffset;
            YspawnThresholds.y = topBorder.transform.position.y - spawnBorderOffset;
            RtmTarget.e_OnCenterRedirection += CalculateCenterRedirection;
        }
        private void Start()
        {
            base.Start();
            // Pushes the current config into the settings menu once the base has started.
            configurationManager.UpdateUIFromSettings(config);
        }
        protected void OnDestroy()
        {
            base.OnDestroy();

            RtmTarget.e_OnCenterRedirection -= CalculateCenterRedirection;
        }






        #endregion Unity Functions
        #region CoreGameplay Functions
        /// <summary>
        /// RtmAnalysisManager instantiates this prefab as its single-target preview.
        /// </summary>
        public GameObject GetSelectedTarget()
        {
            return targetPrefabs[config.targetIndex].gameObject;
        }
        /// <summary>
        /// Only clears old targets; spawning waits until AfterCountdown.
        /// </summary>
        protected override void DrillStart()
        {
            if (isActive == false)
            {
                return;
            }

            ClearTargets();
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            SpawnTargets();
        }
        /// <summary>
        /// Targets receive the raw border positions, while spawn points come from the offset
        /// thresholds.
        /// </summary>
        public void SpawnTargets()
        {
            // set up borders for the target class
            Vector2 xPositions = new Vector2(leftBorder.transform.position.x,
                                            rightBorder.transform.position.x);
            Vector2 yPositions = new Vector2(bottomBorder.transform.position.y,
                                            topBorder.transform.position.y);
            BorderConfig border = new BorderConfig(xPositions, yPositions);


            if(config.mode == RTMDrillMode.MultiTarget)
            {
                ClearTargets();
                for (int i = 0; i < config.spawnTargetCount; i++)
                {
                    Vector3 spawnPos = GetRandomSpawnPosition();
                    // Staggers depth by spawn order, so the fifth target spawned (Count 4) sits at
                    // z 0.04, replacing the targetLine z.
                    spawnPos.z = .01f*targets.Count;
                    RtmTarget target = Instantiate(TargetPrefabs[config.targetIndex], spawnPos, TargetPrefabs[config.targetIndex].transform.rotation).GetComponent<RtmTarget>();
                    // SetParent keeps the world position by default, so the random spawn point is
                    // preserved.
                    target.transform.SetParent(targetLine);


                    targets.Add(target);
                }
                // Activation and hit subscription happen only after all targets are spawned, each
                // target getting its own config copy.
                foreach (var target in targets)
                {
                    target.Activate(config.GetTargetConfig(), border);
                    target.e_OnHitEvent += OnTargetHit;
                }

            }
            else
            {
                // Single-target mode never clears the list, so targets.Count equals the number
                // spawned so far. Example: with a spawn count of 3, the third deactivation ends
                // the round.
                Vector3 spawnPos = GetRandomSpawnPosition();
                spawnPos.z = .01f * targets.Count;
                RtmTarget target = Instantiate(TargetPrefabs[config.targetIndex], spawnPos, TargetPrefabs[config.targetIndex].transform.rotation).GetComponent<RtmTarget>();
                target.transform.SetParent(targetLine);

                target.Activate(config.GetTargetConfig(), border);
                target.e_OnHitEvent += OnTargetHit;
                targets.Add(target);
            }


        }


        public override void ChangeTarget()
        {
            base.ChangeTarget();


            config.targetIndex = config.targetIndex;

            CheckForConfigDifficultyStatus();
        }
        #endregion CoreGameplay Functions
        #region UI Application Functions
        /// <summary>
        /// Converts the menu preview the same way the analysis view converts its copy.
        /// </summary>
        protected override void OnPreviewTargetChanged()
        {
            previewTargetInstance.ConvertToAnalysisTarget();
        }
        #endregion UI Application Functions
        #region Action Event Functions
        /// <summary>
        /// Acts only once the hit target reports isActive as false; hits that leave it active
        /// change nothing here.
        /// </summary>
        private void OnTargetHit(IHittable hittable)
        {
            if (hittable == null)
            {
                return;
            }

            var convertedRef = hittable as RtmTarget;

            if( convertedRef == null)
            {
                return;
            }

            if (!convertedRef.isActive)
            {
                if (config.mode == RTMDrillMode.MultiTarget)
                {
                    bool allHit = true;
                    foreach (var target in targets)
                    {
                        if (target.isActive)
                        {
                            allHit = false;
                            break;
                        }
                    }

                    if (allHit)
                    {
                        // An exception while reading the analysis data is ignored, so the round
                        // still ends. A round with no missed shots adds one to FLAWLESS_ROUND.
                        try
                        {
                            //round is finished
                            if (analysisManager.data.totalShotsMissed == 0)
                            {
                                stats.AddToValue(RtmStatistics.FLAWLESS_ROUND, 1);
                            }
                        }
                        catch (System.Exception) { }
                        //This means the level is completed
                        StartCoroutine(EndGame(true));

                    }
                }
                else
                {
                    if (targets.Count >= config.spawnTargetCount)
                    {
                        //This means the level is completed
                        StartCoroutine(EndGame(true));
                        return;
                    }

                    SpawnTargets();

                }

            }
        }
        #endregion Action Event Functions


        /// <summary>
        /// z starts at the targetLine depth; SpawnTargets replaces it with a staggered value.
        /// </summary>
        public Vector3 GetRandomSpawnPosition()
        {
            return new Vector3(0, 0, targetLine.position.z)
            {
                x = Random.Range(XspawnThresholds.x, XspawnThresholds.y),
                y = Random.Range(YspawnThresholds.x, YspawnThresholds.y)
            };
        }

        /// <summary>
        /// Uses the current border positions, not the cached thresholds. Example: borders at x -2
        /// and 2 and y -1 and 1 give centre (0,0); a target at (1,0) gets (-1,0). A target exactly
        /// at the centre gets the zero vector.
        /// </summary>
        private Vector2 CalculateCenterRedirection( RtmTarget sender)
        {
            var middlePosition = Vector2.zero;
            {
                middlePosition = new Vector2 (
                    (leftBorder.transform.position.x + rightBorder.transform.position.x) / 2,
                    (bottomBorder.transform.position.y + topBorder.transform.position.y) / 2);
            }
            return (middlePosition - (Vector2)sender.transform.position).normalized;
        }


        /// <summary>
        /// Destroys only active targets and nulls their slots, then removes those slots.
        /// Deactivated targets stay in the list.
        /// </summary>
        private void DestroyActiveTargets()
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].isActive)
                {
                    Destroy(targets[i].gameObject);
                    targets[i] = null;
                }
            }

            targets.RemoveAll(x => x == null || x.gameObject == null || x.Equals(null));
        }
        protected override void DrillEnd()
        {
            DestroyActiveTargets();
        }


        /// <summary>
        /// Refreshes the menu from the loaded config, then reapplies the saved target index.
        /// </summary>
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            configurationManager.UpdateUIFromSettings(config);
            ChangeTarget(config.targetIndex);
        }
        protected override void OnDifficultyChanged()
        {
            base.OnDifficultyChanged();
            ChangeTarget(config.targetIndex);
        }
    }
}
