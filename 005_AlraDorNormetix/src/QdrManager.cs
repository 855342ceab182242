/*
 * Runs a quick-draw duel against one spawned target. DrillStart spawns the target. After the
 * countdown, each round waits a random hold, then arms the target and enters Shootout, where
 * Update counts time against a round limit taken from the selected QdrTimeQueue. A valid hit
 * before the limit adds a point and starts the next round. A hit during the hold, or running out
 * of time, eliminates the player and ends the game. Update, the coroutines and the hit callback
 * all share the state field, currentRound and currentCountingTime, and currentGameID lets a hold
 * coroutine from an earlier game tell that it is stale.
 */
using System.Collections;
using System.Collections.Generic;
using Febucci.UI;
using AlraDor.Independent;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using static AlraDor.NormetixCore.ShootingHandler;
using Random = UnityEngine.Random;

namespace AlraDor.Normetix
{
    public class QdrManager : DrillBase<
        QdrTarget, QdrConfigurationManager, QdrAnalysisManager, QdrAnalysisObject, QdrEndMenuManager, QdrConfig,
        QdrAnalysisUIManager, QdrAnalysisManager.QdrAnalysisData, QdrGameUI, QdrStatistics>
    {
        [SerializeField] public QdrReadOnlyConfig readOnlyConfig;

        [SerializeField] private Transform defaultSpawnPoint;
        [SerializeField] public Vector2    spawnDistanceRange;

        [SerializeField] private MMF_Player onPlayerEliminatedFeedback;

        /// <summary>
        /// When true, each round first spends 0.75 s in HolsterPutting, plays the introduction and
        /// get-ready cues, then waits 2.25 s more before the random hold starts.
        /// </summary>
        [SerializeField] private bool holsterPutBackDelay = true;


        [SerializeField] private QdrState state = QdrState.NotInGame;

        [SerializeField] private float currentCountingTime;
        [SerializeField] private float currentRoundTime;
        [SerializeField] private int   currentRound;

        /// <summary>
        /// DrillStart increments this for every game; StartRoundWithHold copies it before its hold
        /// and drops the round if the value changed meanwhile.
        /// </summary>
        [SerializeField] private int currentGameID;
        
        /// <summary>
        /// For 1 s after the player is eliminated this flag is set and deadShotTime grows each
        /// frame, so OnShot can record whether the player still fired and how late.
        /// </summary>
        private bool catchDeadShot;
        private float deadShotTime;

        public override string SAVING_KEY    => "qdr_config";
        public override string SCOREBOARD_KEY => "QDR";
        public override string DRILL_NAME     => "Quick Draw";

        private void Awake()
        {
            base.Awake();

            currentGameID = 0;
            
            state = QdrState.NotInGame;

            // Lets the analysis manager read the elapsed shootout time of the current round;
            // OnDestroy removes the same handler.
            analysisManager.e_onRequestCountingTime += GetCountingTime;
        }

        private void OnDestroy()
        {
            base.OnDestroy();

            analysisManager.e_onRequestCountingTime -= GetCountingTime;
        }

        private void Start()
        {
            base.Start();

            SpawnPreviewTarget();
        }

        private void Update()
        {
            base.Update();

            // Counting only runs in Shootout, so the holster and hold phases never use up round
            // time.
            if (state == QdrState.Shootout)
            {
                currentCountingTime += Time.deltaTime;

                // Running past the limit is the loss case: the limit is overwritten with the time
                // reached and the player is eliminated.
                if (currentCountingTime > currentRoundTime)
                {
                    currentRoundTime = currentCountingTime;

                    EliminatePlayer();
                }
            }

            if (catchDeadShot)
            {
                deadShotTime += Time.deltaTime;
            }
        }

        private float GetCountingTime()
        {
            return currentCountingTime;
        }

        #region Drill Essentials

        protected override void DrillStart()
        {
            // Bumping the ID before the arena is rebuilt makes any hold coroutine still waiting
            // from a previous game exit without starting a round.
            currentGameID++;

            PrepareArena();
        }

        #endregion

        #region Logic

        protected override void DrillEnd()
        {
            state              = QdrState.NotInGame;
            currentCountingTime = 0f;

            gameUIManager.SetRuntimeUIState(false);
        }

        /// <summary>
        /// The indicator shows the given round, but the time to beat is looked up from the
        /// currentRound field clamped to at least 1. PrepareArena calls this with currentRound at
        /// 0, so the UI shows round 1 with the time of round 1 instead of asking the queue for
        /// round 0.
        /// </summary>
        private void UpdateUIForNextRound(int round)
        {
            // update round
            gameUIManager.UpdateRoundIndicator(round);

            // update time to beat for next round
            gameUIManager.UpdateTimeToBeat(
                readOnlyConfig.timeQueues[config.timeModeIndex].EvaluateTimeForRound(Mathf.Max(currentRound, 1)));
        }

        private void PrepareArena()
        {
            // destroy all targets
            foreach (var target in targets)
            {
                Destroy(target.gameObject);
            }

            var targetToSpawn = targetPrefabs[config.targetIndex];
            var del           = new OnPlayerHitTarget(OnTargetHit);

            // spawn a new one
            var spawnedTarget = Instantiate(targetToSpawn, defaultSpawnPoint);
            
            // move target to its position
            UpdateTargetPosition(spawnedTarget.transform);

            // The target calls OnTargetHit through this delegate and uses its result to decide
            // whether to ragdoll.
            spawnedTarget.Setup(del, config.bodyHit, config.enableVoiceLines);


            targets.Add(spawnedTarget);

            // The round stays 0 until AfterCountdown starts round 1 through StartNextRound.
            currentRound = 0;
            gameUIManager.SetRuntimeUIState(true);

            UpdateUIForNextRound(1);
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();

            // StartCurrentRound replaces this limit before Shootout begins, and Update reads it
            // only in that state.
            currentRoundTime = 5f;
            currentRound    = 0;

            StartNextRound();
        }

        /// <summary>
        /// Returns true when the hit ended the round, whichever side lost.
        /// </summary>
        public delegate bool OnPlayerHitTarget(BodyPart bodyPart);

        /// <summary>
        /// Only OnHold and Shootout can end a round. A hit in HolsterPutting or NotInGame, or on a
        /// part the body-hit mode rejects, returns false and changes nothing. For example, with
        /// mode HeadBody a body hit in Shootout eliminates the target, while the same hit with mode
        /// Head falls through to false.
        /// </summary>
        private bool OnTargetHit(BodyPart bodyPart)
        {
            // player was too early, targe is still on hold
            if (state == QdrState.OnHold)
            {
                EndRound(RoundCompletionType.PlayerEliminated);
                PopupManager.CreateTMPPopup("Shooter shot too early!!!");
                return true;
            }

            // check whether we're still in shootout
            if (state == QdrState.Shootout)
            {
                // if we're supposed to hit only head
                if (config.bodyHit == QdrBodyValidHit.Head && bodyPart == BodyPart.Head)
                {
                    EndRound(RoundCompletionType.TargetEliminated);
                    return true;
                }

                // if we're supposed to hit head and body
                if (config.bodyHit == QdrBodyValidHit.HeadBody)
                {
                    if (bodyPart == BodyPart.Body || bodyPart == BodyPart.Head)
                    {
                        EndRound(RoundCompletionType.TargetEliminated);
                        return true;
                    }
                }

                // if we're supposed to hit anything
                if (config.bodyHit == QdrBodyValidHit.Everything)
                {
                    EndRound(RoundCompletionType.TargetEliminated);
                    return true;
                }
            }

            // only enters here when hit body but not valid one

            return false;
        }

        private void EliminateTarget()
        {
            EndRound(RoundCompletionType.TargetEliminated);
        }

        /// <summary>
        /// Ends the round first, then plays the optional feedback and has the target fire, which
        /// plays its shot sound, muzzle flash and winning line.
        /// </summary>
        private void EliminatePlayer()
        {
            Debug.Log("Player eliminated");
            
            EndRound(RoundCompletionType.PlayerEliminated);

            onPlayerEliminatedFeedback?.PlayFeedbacks();
            
            targets[0].EliminatePlayer();
        }

        protected override void OnShot(ShootObject hit)
        {
            base.OnShot(hit);

            // Only the first shot inside the dead-shot window is recorded, because the flag is
            // cleared here.
            if (catchDeadShot)
            {
                catchDeadShot = false;
                
                analysisManager.data.caughtAfterDeadShit = true;
                analysisManager.data.timeOfDeathShot = deadShotTime;
            }

            Debug.Log("Shot detected");
        }
        
        /// <summary>
        /// The round is incremented before the UI update, so the indicator and time to beat show
        /// the round about to be played. The introduction cue runs 0.75 s later, alongside the
        /// hold.
        /// </summary>
        private void StartNextRound(bool delay = true)
        {
            currentRound++;
            
            UpdateUIForNextRound(currentRound);

            StartCoroutine(DelayedRoundIntroduction());
            
            if (delay)
            {
                StartCoroutine(StartRoundWithHold());
            }
            else
            {
                StartCurrentRound();
            }
        }

        private IEnumerator DelayedRoundIntroduction(float secondDelay = 0.75f)
        {
            yield return new WaitForSeconds(secondDelay);
            
            gameUIManager.PlayRoundIntroduction();
        }

        private IEnumerator StartRoundWithHold()
        {
            if (holsterPutBackDelay)
            {
                state = QdrState.HolsterPutting;

                yield return new WaitForSeconds(0.75f);

                gameUIManager.PlayRoundIntroduction();
                gameUIManager.PlayGetReady();

                yield return new WaitForSeconds(2.25f);
            }

            var roundHoldTimeMinimum = 1f;
            var roundHoldTimeMaximum = 5f;

            // Float Random.Range makes the hold any value from 1 to 5 seconds, so the shooter
            // cannot time the draw.
            var timeToWait = Random.Range(roundHoldTimeMinimum, roundHoldTimeMaximum);

            state = QdrState.OnHold;

            // This local copy shadows the field, so the check after the wait compares the game
            // that started this hold with the current one.
            var currentGameID = this.currentGameID;

            yield return new WaitForSeconds(timeToWait);

            // Skips starting the round if Shootout is already on, a new game began during the
            // wait, or the drill is no longer active.
            if (state == QdrState.Shootout || currentGameID != this.currentGameID || !IsActive)
            {
                yield break;
            }

            StartCurrentRound();
        }

        private void StartCurrentRound()
        {
            // currentRound is at least 1 here because StartNextRound increments it first; for
            // example, round 3 reads entry index 2 of the selected queue.
            currentRoundTime = readOnlyConfig.timeQueues[config.timeModeIndex].EvaluateTimeForRound(currentRound);

            // Counting restarts at zero at the same moment the state flips to Shootout, so Update
            // measures only this round.
            currentCountingTime = 0f;

            state = QdrState.Shootout;

            if (config.doBeep)
            {
                SoundManager.Instance.OnPlayNewAudio(buzzardSFX.audio);
            }
            
            // The target's aim rig rises from 0 to full weight over exactly the round limit, so it
            // lines up as the player's time runs out.
            targets[0].Arm(currentRoundTime);
        }

        public enum QdrBodyValidHit
        {
            Everything,
            HeadBody,
            Head,
        }

        /// <summary>
        /// Both enums use separate bit values, but the code only compares them for equality, so
        /// exactly one value is held at a time.
        /// </summary>
        public enum RoundCompletionType
        {
            TargetEliminated = 1 << 0,
            PlayerEliminated = 1 << 1,
        }

        public enum QdrState
        {
            NotInGame       = 1 << 0,
            HolsterPutting  = 1 << 1,
            OnHold          = 1 << 2,
            Shootout        = 1 << 3,
        }

        /// <summary>
        /// A player loss ends the game, opens the 1 s window for late shots and lowers the target's
        /// aim after 1.5 s. A target loss lowers the aim at once, adds a point and chains the next
        /// round with the hold.
        /// </summary>
        private void EndRound(RoundCompletionType roundCompletionType)
        {
            if (roundCompletionType == RoundCompletionType.PlayerEliminated)
            {
                EndGameHelper(true);
                
                // start catching late shots
                StartDeadShotTracing();
                
                // disarm target and end the game as target won
                WaitForAction.ActionOverTime(1.5f, () =>
                    {
                        targets[0].Disarm();
                    }
                );
            }
            else
            {
                targets[0].Disarm();

                analysisManager.data.points += 1;
                StartNextRound();
            }
        }
        
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            
            // refresh configuration manager on loading done
            configurationManager.UpdateUIFromSettings(config);
        }
        
        protected void StartDeadShotTracing()
        {
            // Resets the late-shot clock; the scheduled callback closes the window after 1 s even
            // if no shot came.
            catchDeadShot = true;
            deadShotTime = 0f;
            WaitForAction.ActionOverTime(1f, () => { catchDeadShot = false; });
        }

        #endregion

        #region Preview target

        protected override void OnPreviewTargetChanged()
        {
            base.OnPreviewTargetChanged();

            UpdatePreviewTargetPosition();
        }

        public override void SpawnPreviewTarget()
        {
            base.SpawnPreviewTarget();

            UpdatePreviewTargetPosition();
        }

        public void UpdatePreviewTargetPosition()
        {
            if (previewTargetInstance == null)
            {
                return;
            }

            UpdateTargetPosition(previewTargetInstance.transform);
        }

        /// <summary>
        /// Sets the local position, so the offset is measured from whatever parent the transform
        /// has, the spawn point in the case of the live target.
        /// </summary>
        private void UpdateTargetPosition(Transform targetTransform)
        {
            targetTransform.transform.localPosition = new Vector3(0,0, config.spawnDistance);
        }
        
        #endregion
        
        #region Analysis view

        /// <summary>
        /// Each hit is validated against the active body-hit mode before the base finalization
        /// runs, so the finalized data already reflects which hits counted; null entries are
        /// skipped.
        /// </summary>
        protected override void OnAnalysisDataFinalized()
        {
            // validate each hit
            foreach (var hit in analysisManager.data.analyzables)
            {
                if (hit != null)
                {
                    hit.Validate(config.bodyHit);
                }
            }
            
            base.OnAnalysisDataFinalized();
        }

        #endregion
    }
}
