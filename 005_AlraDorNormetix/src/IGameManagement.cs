/*
 * Runs a drill's life cycle as a base class. StartGame starts from a button, a hotkey or the
 * editor. It hides the end menu, calls the start hooks, optionally waits out a countdown, and then
 * marks the drill active, shows the game UI and sets ShootingHandler.canShoot. The countdown is
 * shared state: WaitForTimer sets remainingTime and polls it, while Update decrements it and
 * forwards it to an optional DrillCountdown. EndGame turns shooting off and waits endGameDelay. It
 * then either opens the scoreboard and waits for its close event, or goes straight to
 * CloseScoreboard, which shows the end menu. Time spent in the scene goes to analytics on destroy.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using static AlraDor.NormetixCore.ShootingHandler;
using NormetixServices;
using System;
using System.Collections;
using UnityEngine;

namespace AlraDor.Normetix
{
    public abstract class IGameManagement<GameUI, EndMenuUI> : MonoBehaviour where GameUI : ViewBase where EndMenuUI : ViewBase
    {
        [SerializeField] protected bool hasPointsScoreBoard = false;
        [SerializeField] protected bool hasStartDelay;
        [SerializeField] protected bool multiCameraGame;
        [SerializeField] protected bool dizzyModeCompatible;
        [SerializeField] protected bool useScoreboard = true;
        [SerializeField] protected bool useDifficultyInScoreboard = true;
        [SerializeField] protected bool hasTimeScoreBoard = true;
        /// <summary>
        /// Read by the default AfterCountdown. An override that skips base.AfterCountdown also
        /// skips the buzzer.
        /// </summary>
        [SerializeField] protected bool useInitialBuzzard = true;
        [Tooltip("Value which is passed to Shooting Handler to 'can Shoot' on start of a drill")]
        [SerializeField] protected bool startingShootingState = true;
        [SerializeField] protected float endGameDelay = 0.5f;
        [SerializeField] protected float startDelay = 3f;
        [SerializeField] protected AudioClipSettingSO buzzardSFX;

        protected bool isActive;
        protected bool isInStarterDelay;
        /// <summary>
        /// Set to startDelay by WaitForTimer and reduced only by Update, so the countdown advances
        /// only while this component updates.
        /// </summary>
        protected float remainingTime;
        protected InputActions input;
        protected DrillCountdown countdown;

        public abstract string SCOREBOARD_KEY { get; }
        public bool IsActive { get => isActive; }

        /// <summary>
        /// Seconds since Awake, accumulated every frame and reported to analytics in OnDestroy.
        /// </summary>
        private float timeFromDrillLoad;

        public abstract string DRILL_NAME { get; }

        protected void Awake()
        {
            input = new InputActions();
            input.GameManagments.StartGame.Enable();
            // The start hotkey stays enabled after StartGame. Repeated presses, during the
            // countdown too, are ignored by StartGame's checks.
            input.GameManagments.StartGame.performed += _ => StartGameByHotkey();
            // Pushes this drill's multiCameraGame setting into the static ShootingHandler flag.
            UpdateMultiCameraStatus();

            timeFromDrillLoad = 0f;

            // May be null when the scene has no DrillCountdown, so every use checks it first.
            this.countdown = FindAnyObjectByType<DrillCountdown>();
        }

        protected void OnDestroy()
        {
            input.GameManagments.StartGame.Disable();

            // The parameter names and values pair up by index: drill name, then time in scene.
            string[] param = { AnalyticsHandler.CustomParameters.drillname.ToString(),
                AnalyticsHandler.CustomParameters.timeinscene.ToString()};
            object[] value = { DRILL_NAME, timeFromDrillLoad};

            // An analytics failure is swallowed so destruction carries on.
            try
            {
                AnalyticsHandler.SendCustomEvent(AnalyticsHandler.CustomEvents.timeOnDrill.ToString(), param, value);
            }
            catch (Exception)
            {
                
            }
        }

        protected void Update()
        {
            timeFromDrillLoad += Time.deltaTime;

            if (isInStarterDelay)
            {
                // On the last frame of the countdown this can go below zero. For example, with
                // 0.01 left and a 0.016 frame it ends at -0.006.
                remainingTime -= Time.deltaTime;

                if (countdown != null)
                {
                    this.countdown.NewTime(this.remainingTime);
                }

                // Subclasses receive every per-frame value, including that final negative one.
                // WaitForTimer then sends 0 once more.
                OnCountdownTimeChanged(this.remainingTime);
                if (remainingTime < 0)
                {
                    if (countdown != null)
                    {
                        this.countdown.DeactivateTimer();
                    }
                }
            }
        }

        protected void UpdateMultiCameraStatus()
        {
            ShootingHandler.multiCameraIsUsed = multiCameraGame;
        }

        public void StartGameEditor()  // For editor purposes
        {
            StartCoroutine(StartGame());
        }

        public void StartGameHelper()
        {
            StartCoroutine(StartGame());
        }

        protected virtual void StartGameByHotkey()
        {
            StartCoroutine(StartGame());
        }

        protected IEnumerator StartGame()
        {
            // No start while the pause menu is open.
            if (PauseMenuManager.IsPauseMenuOn)
                yield break;

            // isActive is set only after the countdown, so a start during the countdown is
            // blocked by isInStarterDelay.
            if (isActive || isInStarterDelay)
                yield break;

            // OnGameStarted and BeforeCountdown run before any countdown. Shooting is allowed only
            // after the countdown, once isActive is set.
            UIManager.Hide<EndMenuUI>();

            OnGameStarted();

            BeforeCountdown();

            if (hasStartDelay)
            {
                yield return WaitForTimer();
            }

            AfterCountdown();
           
            isActive = true;
            UIManager.Show<GameUI>();
            ShootingHandler.canShoot = startingShootingState;
        }

        /// <summary>
        /// Yields one frame at a time until Update has brought remainingTime to 0 or below. For
        /// example, a startDelay of 3 at 60 frames per second waits about 180 frames.
        /// </summary>
        protected IEnumerator WaitForTimer()
        {
            remainingTime = startDelay;

            isInStarterDelay = true;
            while (remainingTime > 0)
            {
                yield return null;
            }
            isInStarterDelay = false;
            OnCountdownTimeChanged(0);
        }

        public void EndGameEditor() // For editor purposes
        {
            StartCoroutine(EndGame(true));
        }

        public void EndGameHelper(bool scoreboard)
        {
            StartCoroutine(EndGame(scoreboard));
        }

        protected IEnumerator EndGame(bool scoreboard = true)
        {
            // Clearing isActive at once makes a second EndGame during the delay exit here, so the
            // end sequence runs once per game.
            if (!isActive)
                yield break;

            isActive = false;
            ShootingHandler.canShoot = false;

            UIManager.Hide<GameUI>();

            OnGameEnded();

            // Shooting is already off and the game UI hidden during this pause before the
            // scoreboard or end menu.
            yield return new WaitForSeconds(endGameDelay);

            // Because useScoreboard is tested here directly, an AllowScoreboard override can only
            // block the scoreboard further, never bypass this flag.
            if (useScoreboard && AllowScoreboard() && scoreboard)
            {
                OnScoreboardOpen();

                ScoreBoardManager.ScoreboardActivationObject activationData = GetScoreboardActivationObject();

                // Subscribes before activating the scoreboard so its close event is not missed.
                // CloseScoreboard removes itself, so each handler fires once.
                ScoreBoardManager.e_onScoreBoardClosed += CloseScoreboard;
                ScoreBoardManager.ActivateScoreboard(activationData);
                yield break;
            }

            // Without a scoreboard, the end menu appears right after the delay.
            CloseScoreboard();
        }

        protected virtual ScoreBoardManager.ScoreboardActivationObject GetScoreboardActivationObject()
        {
            return new ScoreBoardManager.ScoreboardActivationObject(
                SCOREBOARD_KEY, GetTimeForScoreboard(), GetPointsForScoreboard(), hasTimeScoreBoard, 
                hasPointsScoreBoard, useDifficultyInScoreboard);
        }

        protected virtual float GetPointsForScoreboard() { return 0; }
        /// <summary>
        /// By default a drill reports 0 points and int.MaxValue as time. Subclasses override these
        /// to report real results.
        /// </summary>
        protected virtual float GetTimeForScoreboard() { return int.MaxValue; }

        protected void CloseScoreboard()
        {
            // Removing the handler here makes the subscription one-shot, and it is harmless when
            // no subscription was made.
            ScoreBoardManager.e_onScoreBoardClosed -= CloseScoreboard;

            input.GameManagments.StartGame.Enable();
            UIManager.Show<EndMenuUI>();
            OnScoreboardClosed();
        }

        protected virtual void OnScoreboardOpen() { }
        protected virtual void OnScoreboardClosed() { }
        protected virtual bool AllowScoreboard() { return useScoreboard; }

        protected abstract void OnGameStarted();
        protected abstract void OnGameEnded();
        protected virtual void OnCountdownTimeChanged(float newTime) { }
        protected virtual void BeforeCountdown() { }
        protected virtual void AfterCountdown()
        {
            if(useInitialBuzzard)
                PlayBuzzard();
        }

        protected void PlayBuzzard()
        {
            // Requires buzzardSFX to be assigned and SoundManager.Instance to exist.
            SoundManager.Instance.OnPlayNewAudio(buzzardSFX.audio);
        }
    }
}
