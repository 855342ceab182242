/*
 * Counts down from _countdownTime seconds while enabled, shows the remaining whole seconds in a
 * text element, and raises an event when it starts and when it ends. StartTimer enables counting
 * and shows the text. Update stops counting, hides the text and raises the ended event once the
 * time reaches zero. ResetCountdown only refills the time, so a restart needs
 * ResetCountdown(true), or ResetCountdown followed by StartTimer.
 */
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Used for tracking a countdown and invoking the appropriate event when countdown starts and ends.
    /// </summary>
    public class CountdownTimer : MonoBehaviour
    {
        #region SerializedVariables
        [SerializeField] private TMP_Text _text;
        [SerializeField] private float _countdownTime = 3f;
        #endregion

        #region Events
        public delegate void CountdownStarted();
        public event CountdownStarted e_CountdownStartedEvent;
        public delegate void CountdownEnded();
        public event CountdownEnded e_CountdownEndedEvent;
        #endregion

        #region Properties
        #endregion

        #region PrivateVariables

        private bool enableTimer;
        private float currentTime;
        #endregion

        #region PublicVariables
        #endregion

        #region UnityFunctions
        private void Awake()
        {
            ResetCountdown();
        }

        private void Update()
        {
            if (!enableTimer) return;

            // Time.deltaTime is scaled time, so the countdown halts while Time.timeScale is 0, as
            // the pause menu sets it.
            currentTime -= Time.deltaTime;

            if (currentTime <= 0)
            {
                PauseCountdown();
                _text.gameObject.SetActive(false);
                e_CountdownEndedEvent?.Invoke();
            }

            // Truncation toward zero plus one shows 3 with 2.3 s left and 1 with 0.4 s left. On
            // the ending frame, a small negative value such as -0.02 also gives 1, written to the
            // now hidden text.
            int roundedTime = (int)currentTime + 1;
            _text.text = roundedTime.ToString();
        }
        #endregion

        #region Functions

        /// <summary>
        /// Reset and disable timer
        /// </summary>
        /// <param name="startTimer"></param>
        public void ResetCountdown(bool startTimer = false)
        {
            // enableTimer is left as it is, so a running timer keeps counting from the full time.
            currentTime = _countdownTime;

            if (startTimer) StartTimer();
        }

        /// <summary>
        /// Start the timer
        /// </summary>
        public void StartTimer()
        {
            enableTimer = true;
            e_CountdownStartedEvent?.Invoke();
            _text.gameObject.SetActive(true);
        }

        /// <summary>
        /// Pause the countdown
        /// </summary>
        public void PauseCountdown()
        {
            enableTimer = false;
        }
        #endregion
    }
}
