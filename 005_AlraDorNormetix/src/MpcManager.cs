/*
 * Runs a two-player split-screen drill. In configuration, one camera is active and the
 * TargetMovement input moves the target distance. DrillStart switches to two player cameras,
 * spawns one target per player on its own layer, and hooks ShootingHandler callbacks that pick a
 * camera by the screen half a shot lands in. Each registered analyzable counts toward its side's
 * total. A side that reaches numberOfShoots is stopped and reported to the analysis manager, and
 * EndGame runs once both sides are stopped. DrillEnd restores the configuration camera, and the
 * finalized analysis feeds win and draw counters.
 */
using System.Collections.Generic;
using UnityEngine;
using AlraDor.NormetixCore;

namespace AlraDor.Normetix
{
    public class MpcManager : DrillBase<MpcTarget, MpcConfigurationManager, MpcAnalysisManager, MpcAnalysisObject, MpcEndMenuManager, MpcManager.MpcConfigurationData,
        MpcAnalysisUIManager, MpcAnalysisManager.MpcAnalysisData, MpcGameUI, MpcStatistics>
    {
        /// <summary>
        /// Only numberOfShoots and targetDistance decide equality. Two configs that differ only in
        /// calibration indices count as equal.
        /// </summary>
        [System.Serializable]
        public class MpcConfigurationData : DrillConfigurationDataBase
        {
            public float targetDistance;
            /// <summary>
            /// Shots each player must have counted before that player is stopped.
            /// </summary>
            public int numberOfShoots = 10;
            /// <summary>
            /// Passed to CalibrationHandler.ChangeCalibrationProfile in DrillStart. The player-2
            /// index below is passed the same way.
            /// </summary>
            [DrillDoNotCompare]
            public int player1CalibrationIndex = 0;
            [DrillDoNotCompare]
            public int player2CalibrationIndex = 1;

            public override bool Equals(object obj)
            {
                if (!(obj is MpcConfigurationData toCompare))
                    return false;
                
                if (toCompare.numberOfShoots != numberOfShoots)
                    return false;
                
                if (toCompare.targetDistance != targetDistance)
                    return false;
                
                return true;
            }
        }

        // PUBLIC
        public override string SAVING_KEY => "config_mpc";
        public override string SCOREBOARD_KEY => "MPC";
        public override string DRILL_NAME => "Multiplayer Competition";
        public bool IsPlayer1Playing => isPlayer1Playing;
        public bool IsPlayer2Playing => isPlayer2Playing;

        // PRIVATE

        [SerializeField] float manualMovementSpeed = 5.0f;
        /// <summary>
        /// Bounds that Update clamps targetDistance into while the target is moved manually.
        /// </summary>
        [SerializeField, Min(0.0f)] float minPos = 0.0f;
        [SerializeField, Min(0.0f)] float maxPos = 10.0f;
        /// <summary>
        /// Added to minPos to get the z that DrillEnd sends every target to; for example, 0 + 2
        /// gives 2.
        /// </summary>
        [SerializeField, Range(0.0f, 10.0f)] float endMenuStopPosition = 2.0f;
        [SerializeField] Transform player1SpawnLine;
        [SerializeField] Transform player2SpawnLine;

        [SerializeField] Camera configurationCamera;
        [SerializeField] Camera player1Camera;
        [SerializeField] Camera player2Camera;

        /// <summary>
        /// Reset to true in DrillStart. Each flag turns false once its side reaches numberOfShoots,
        /// and from then on that side's shots are destroyed.
        /// </summary>
        bool isPlayer1Playing = true;
        bool isPlayer2Playing = true;

        /// <summary>
        /// Index 0 belongs to player 1 and index 1 to player 2. The list is rebuilt in DrillStart,
        /// so OnAnalyzableRegistered depends on DrillStart having run first.
        /// </summary>
        List<PlayerGamData> gameData = new List<PlayerGamData>();

        public class PlayerGamData
        {
            public int shooterIndex;
            public int shootsShot;
        }

        /// <summary>
        /// Time of the last counted shot, which OnAllowRegistrationRequest compares against. It
        /// starts at -1.
        /// </summary>
        float lastAllowedShotTime = -1.0f;

        #region BASE METHODS
        /// <summary>
        /// Movement starts enabled, so the target distance can be adjusted in configuration. The
        /// static events subscribed here keep a reference to this instance until OnDestroy removes
        /// them.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            input.BasicControls.TargetMovement.Enable();

            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += OnAnalyzableRegistered;
            MpcAnalysisManager.e_onAllowRegistrationForAnalyzable += OnAllowRegistrationRequest;
            MpcAnalysisManager.e_onAnalysisFinalized += DrillEndStatistics;
            MpcEndMenuManager.e_UpdateEndMenu += UpdateEndMenu;
        }

        protected void Start()
        {
            base.Start();

            configurationManager.UpdateUIFromSettings(config);
        }

        protected void Update()
        {
            base.Update();

            if (input.BasicControls.TargetMovement.enabled)
            {
                // Axis value times speed times frame time. For example, axis 1 at speed 5 and 60
                // fps moves about 0.083 per frame.
                var direction = input.BasicControls.TargetMovement.ReadValue<float>() * manualMovementSpeed * Time.deltaTime;

                // Returning on zero input skips the UI refresh on idle frames.
                if (direction == 0.0f)
                    return;

                // Moves from the preview target's z, or from the set distance while no preview
                // target exists.
                config.targetDistance = Mathf.Clamp((previewTargetInstance != null ? previewTargetInstance.transform.position.z : config.targetDistance) + direction, minPos, maxPos);

                // The clamped value is written back into the preview target. Then the UI is
                // refreshed so the configuration controls show the new distance.
                if (previewTargetInstance != null)
                    previewTargetInstance.transform.position = new Vector3(previewTargetInstance.transform.position.x, previewTargetInstance.transform.position.y, config.targetDistance);

                configurationManager.UpdateUIFromSettings(config);
            }
        }

        /// <summary>
        /// The ShootingHandler handlers are normally added in DrillStart and removed in DrillEnd.
        /// They are removed here too in case the object is destroyed mid-drill. Removing a handler
        /// that was never added does nothing.
        /// </summary>
        protected void OnDestroy()
        {
            base.OnDestroy();

            input.Disable();

            MpcAnalysisManager.e_onAnalysisFinalized -= DrillEndStatistics;
            ShootingHandler.e_OnGetDifferentCamera -= EvaluateCamera;
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= OnAnalyzableRegistered;
            ShootingHandler.e_OnGetCurrectOffset -= EvaluateOffset;
            MpcEndMenuManager.e_UpdateEndMenu -= UpdateEndMenu;

            MpcAnalysisManager.e_onAllowRegistrationForAnalyzable -= OnAllowRegistrationRequest;
        }

        protected override void OnCountdownTimeChanged(float newTime)
        {
            base.OnCountdownTimeChanged(newTime);
            gameUIManager.UpdateCountdown(newTime);
        }

        protected override void BeforeCountdown()
        {
            base.BeforeCountdown();
            gameUIManager.ActivateCountdownObjects(true);
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            gameUIManager.ActivateCountdownObjects(false);
        }

        /// <summary>
        /// Returns to configuration mode with the same camera setup as DrillEnd, and lets the
        /// target be moved manually again.
        /// </summary>
        public override void Reconfigure()
        {
            base.Reconfigure();
            configurationCamera.gameObject.SetActive(true);
            player1Camera.gameObject.SetActive(false);
            player2Camera.gameObject.SetActive(false);

            input.BasicControls.TargetMovement.Enable();
        }

        void OnAnalyzableRegistered(AnalyzableObjectBase sender)
        {
            // Screen.width / 2 is integer division, and the middle column counts as player 1. For
            // example, width 1920 puts x = 960 on the left.
            if (sender.shootData.screenCoords.x <= Screen.width / 2)
            {
                // The object is destroyed and the method returns early, so lastAllowedShotTime
                // still holds the last counted shot.
                if (!isPlayer1Playing)
                {
                    Destroy(sender.gameObject);
                    return;
                }

                gameData[0].shootsShot++;
                // Equality stops the player exactly at the limit, and the count cannot grow past
                // it afterwards. With numberOfShoots at 0 or below, the equality never holds.
                if (gameData[0].shootsShot == config.numberOfShoots)
                {
                    isPlayer1Playing = false;
                    analysisManager.PlayerEnded(0);
                    gameUIManager.SetPlayerAllDownState(0, true);
                }
            }
            else
            {
                if (!isPlayer2Playing)
                {
                    Destroy(sender.gameObject);
                    return;
                }

                gameData[1].shootsShot++;
                if (gameData[1].shootsShot == config.numberOfShoots)
                {
                    isPlayer2Playing = false;
                    analysisManager.PlayerEnded(1);
                    gameUIManager.SetPlayerAllDownState(1, true);
                }
            }

            // Recorded only for counted shots. OnAllowRegistrationRequest accepts only an object
            // whose shot time matches this value.
            lastAllowedShotTime = sender.shootData.timeWhenShot;

            // The game ends only after both players have used up their shots.
            if (!isPlayer1Playing && !isPlayer2Playing)
                StartCoroutine(EndGame(true));
        }

        protected override void OnPreviewTargetChanged()
        {
            base.OnPreviewTargetChanged();

            // x comes from the world position, y is zeroed, and the local z is the negated target
            // distance. UpdateTargetDistance uses the same formula.
            if (previewTargetInstance != null)
                previewTargetInstance.transform.localPosition = new Vector3(previewTargetInstance.transform.position.x, 0.0f, config.targetDistance * (-1));
        }

        /// <summary>
        /// Unhooking the ShootingHandler callbacks here means shots after the drill no longer get a
        /// player camera or offset from this manager.
        /// </summary>
        protected override void DrillEnd()
        {
            gameUIManager.SetPlayerAllDownState(0, false);
            gameUIManager.SetPlayerAllDownState(1, false);

            configurationCamera.gameObject.SetActive(true);
            player1Camera.gameObject.SetActive(false);
            player2Camera.gameObject.SetActive(false);

            ShootingHandler.e_OnGetDifferentCamera -= EvaluateCamera;
            ShootingHandler.e_OnGetCurrectOffset -= EvaluateOffset;

            // MoveTargetToPos only sets a goal. MpcTarget.Update then glides each target there
            // over the following frames.
            foreach (MpcTarget _target in targets)
            {
                _target.MoveTargetToPos(minPos + endMenuStopPosition);
            }
        }

        void DrillEndStatistics()
        {
            // Runs when analysis is finalized. Equal totals count as a draw; otherwise the higher
            // total wins. Any exception thrown while reading the data or adding to the stats is
            // caught and dropped here.
            try
            {
                if (analysisManager.data.player1.totalPoints == analysisManager.data.player2.totalPoints)
                {
                    stats.AddToValue(MpcStatistics.TIMES_DRAW, 1);
                }
                else if (analysisManager.data.player1.totalPoints > analysisManager.data.player2.totalPoints)
                {
                    stats.AddToValue(MpcStatistics.PLAYER_1_TIMES_WON, 1);
                }
                else
                {
                    stats.AddToValue(MpcStatistics.PLAYER_2_TIMES_WON, 1);
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Order matters. Cameras and callbacks are set up, calibration profiles are applied, and
        /// the per-player counts and flags are reset before the targets are spawned.
        /// </summary>
        protected override void DrillStart()
        {
            configurationCamera.gameObject.SetActive(false);
            player1Camera.gameObject.SetActive(true);
            player2Camera.gameObject.SetActive(true);

            input.BasicControls.TargetMovement.Disable();

            ShootingHandler.e_OnGetDifferentCamera += EvaluateCamera;
            ShootingHandler.e_OnGetCurrectOffset += EvaluateOffset;

            CalibrationHandler.ChangeCalibrationProfile(config.player1CalibrationIndex, false, true, false);
            CalibrationHandler.ChangeCalibrationProfile(config.player2CalibrationIndex, false, false, false);

            // Two fresh entries mean OnAnalyzableRegistered can index 0 and 1 safely for this run.
            gameData.Clear();
            gameData.Add(new PlayerGamData
            {
                shooterIndex = 0,
                shootsShot = 0
            });
            gameData.Add(new PlayerGamData
            {
                shooterIndex = 1,
                shootsShot = 0
            });

            gameUIManager.SetPlayerAllDownState(0, false);
            gameUIManager.SetPlayerAllDownState(1, false);

            isPlayer1Playing = true;
            isPlayer2Playing = true;

            SpawnTargets();
        }

        /// <summary>
        /// Uses the same screen split as OnAnalyzableRegistered: 1 for the left half including the
        /// middle, 2 for the right.
        /// </summary>
        int EvaluateOffset(Vector2 screenPos)
        {
            float halfWidth = Screen.width / 2;
            if (screenPos.x <= halfWidth)
                return 1;//left
            else
                return 2;//right
        }

        Camera EvaluateCamera(Vector2 screenCoords)
        {
            // While the drill is not active, every shot resolves through the configuration camera,
            // whatever its position on screen.
            if (!isActive)
                return configurationCamera;

            float halfWidth = Screen.width / 2;
            if (screenCoords.x <= halfWidth)
                return player1Camera;
            else
                return player2Camera;
        }

        void SpawnTargets()
        {
            // Both players get the same prefab, each parented to its own spawn line. Each target
            // is put on its own layer, "Player1" or "Player2".
            MpcTarget t1 = Instantiate<MpcTarget>(targetPrefabs[config.targetIndex], player1SpawnLine);
            t1.ChangeLayer("Player1");
            MpcTarget t2 = Instantiate<MpcTarget>(targetPrefabs[config.targetIndex], player2SpawnLine);
            t2.ChangeLayer("Player2");

            t1.Activate();
            t2.Activate();

            // Local z is relative to the spawn line, so both targets end up the same distance from
            // their line.
            t1.transform.localPosition = new Vector3(0.0f, 0.0f, config.targetDistance);
            t2.transform.localPosition = new Vector3(0.0f, 0.0f, config.targetDistance);

            // Added to the base list so DrillEnd can move them.
            targets.Add(t1);
            targets.Add(t2);
        }

        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            configurationManager.UpdateUIFromSettings(config);
            ChangeTarget(config.targetIndex);
        }

        /// <summary>
        /// Writes the distance straight into the config, with no clamping to minPos and maxPos.
        /// </summary>
        internal void UpdateTargetDistance(float f)
        {
            config.targetDistance = f;

            //Update preview target position
            if (previewTargetInstance != null)
                previewTargetInstance.transform.localPosition = new Vector3(previewTargetInstance.transform.position.x, 0.0f, config.targetDistance * (-1));
        }

        /// <summary>
        /// Rejects null, and accepts an object only when its shot time exactly equals the last
        /// counted shot time. Before any shot is counted, that time is -1.
        /// </summary>
        bool OnAllowRegistrationRequest(AnalyzableObjectBase sender)
        {
            if (sender == null)
                return false;

            if (sender.shootData.timeWhenShot == lastAllowedShotTime)
                return true;

            return false;
        }

        public void UpdateEndMenu()
        {
            // Data is validated before the per-player results are passed to the end menu.
            analysisManager.ValidateData();
            endMenuManager.SetValues(analysisManager.data.player1, analysisManager.data.player2);
        }
        #endregion
    }
}
