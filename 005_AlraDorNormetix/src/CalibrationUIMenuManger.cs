/*
 * Calibration menu view. Init wires the buttons and sliders to CalibrationManager, and the manager
 * calls back to switch between the setup layout and the in-round layout and to show offset text.
 * Settings arrive through the static e_OnSendSettings event, and a start click goes out through
 * the static e_OnCalibrationStarted event, which the manager handles.
 */
using UnityEngine;
using TMPro;
using Michsky.MUIP;
using AlraDor.Independent;

namespace AlraDor.Normetix
{
    public class CalibrationUIMenuManger : ViewBase
    {
        [SerializeField] private CalibrationManager calManager;
        [SerializeField] private ButtonManager _startButton;
        [SerializeField] private ButtonManager _setIffsetBtn;
        [SerializeField] private ButtonManager addPlayerBtn;
        [SerializeField] private ButtonManager _loadMainMenu;
        [SerializeField] private ButtonManager _detectionAreaSelector;
        [SerializeField] private HorizontalSelector _playerSelector;
        [SerializeField] private SliderManager _shootCountSlider;
        [SerializeField] private SliderManager _useBestShootsSlider;
        [SerializeField] private ButtonManager _forceEnd;
        [SerializeField] private ButtonManager _resetOffsets;
        [SerializeField] private TMP_Text offsetCalculatorText;
        [SerializeField] private TMP_Text currentPlayer1OffsetText;
        [SerializeField] private TMP_Text currentPlayer2OffsetText;
        /// <summary>
        /// The same CalibrationSettings instance the manager sent, since a class is passed by
        /// reference.
        /// </summary>
        private CalibrationSettings settings;
        /// <summary>
        /// The slider listeners write the whole-number value into the manager's settings on every
        /// change. Each range is 1 to 10, and the starting value 5 is assigned after its listener
        /// is added, so that change goes through ChangeValuesInData like a user move.
        /// </summary>
        protected override void Init()
        {
            CalibrationManager.e_OnSendSettings += SettingsReciver;
            _startButton.checkForDoubleClick = false;
            _startButton.onClick.AddListener(delegate { StartCalibrationBtn(); });
            _shootCountSlider.mainSlider.onValueChanged.AddListener(delegate (float x) { calManager.ChangeValuesInData(nameof(CalibrationSettings.shootCount), (int)x); });
            _shootCountSlider.mainSlider.minValue = 1;
            _shootCountSlider.mainSlider.maxValue = 10;
            _shootCountSlider.mainSlider.wholeNumbers = true;
            _shootCountSlider.mainSlider.value = 5;

            _useBestShootsSlider.mainSlider.onValueChanged.AddListener(delegate (float x) { calManager.ChangeValuesInData(nameof(CalibrationSettings.bestShoots), (int)x); });
            _useBestShootsSlider.mainSlider.minValue = 1;
            _useBestShootsSlider.mainSlider.maxValue = 10;
            _useBestShootsSlider.mainSlider.wholeNumbers = true;
            _useBestShootsSlider.mainSlider.value = 5;

            _forceEnd.checkForDoubleClick = false;
            // Force end calls StartEndMenu directly, so a round can close with fewer hits than
            // shootCount.
            _forceEnd.onClick.AddListener(calManager.StartEndMenu);

            _setIffsetBtn.checkForDoubleClick = false;
            _setIffsetBtn.onClick.AddListener(() => calManager.SetOffset());

            addPlayerBtn.checkForDoubleClick = false;
            addPlayerBtn.onClick.AddListener(() => calManager.AddPlayer());

            _loadMainMenu.checkForDoubleClick = false;
            _loadMainMenu.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.MainMenu));

            _resetOffsets.checkForDoubleClick = false;
            _resetOffsets.onClick.AddListener(() => calManager.ResetOffsets());

            _detectionAreaSelector.checkForDoubleClick = false;
            _detectionAreaSelector.onClick.AddListener(() => calManager.ActivateDetectionAreaSelector());

            // Starts with one entry until ChangePlayerCount rebuilds the list from the stored
            // shooter count; the selector's zero-based index becomes the manager's current player.
            _playerSelector.items.Clear();
            _playerSelector.items.Add(new Michsky.MUIP.HorizontalSelector.Item() { itemTitle = "Shooter 1" });
            _playerSelector.onValueChanged.AddListener(delegate (int x) { calManager.SetCurrentPlayer(x); });
            _playerSelector.UpdateUI();
        }

        /// <summary>
        /// The static event would otherwise keep a reference to this destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            base.OnDestroy();
            CalibrationManager.e_OnSendSettings -= SettingsReciver;
        }

        private void SettingsReciver(CalibrationSettings settings)
        {
            this.settings = settings;
            // Both sliders show the manager's values.
            _shootCountSlider.mainSlider.value = settings.shootCount;
            _useBestShootsSlider.mainSlider.value = settings.bestShoots;
        }

        /// <summary>
        /// The whole multi-line report for every shooter goes into this single text field.
        /// </summary>
        public void UpdatePlayerOffsets(string offsetReport)
        {
            currentPlayer1OffsetText.SetText(offsetReport);
        }

        /// <summary>
        /// Rebuilds the entries from scratch; a count of 2 gives "Shooter 1" and "Shooter 2".
        /// </summary>
        public void ChangePlayerCount(int playerCount)
        {
            _playerSelector.items.Clear();
            for (int i = 0; i < playerCount; i++)
            {
                _playerSelector.items.Add(new Michsky.MUIP.HorizontalSelector.Item() { itemTitle = $"Shooter {i + 1}" });
            }
            _playerSelector.UpdateUI();
        }

        /// <summary>
        /// Hides every setup control and leaves only force end visible. The start button calls this
        /// with the default true to raise the event; the manager passes false because it is already
        /// starting the round, and raising the event there would call the manager again.
        /// </summary>
        public void StartCalibrationBtn(bool invokeEvent = true)
        {
            _startButton.gameObject.SetActive(false);
            _setIffsetBtn.gameObject.SetActive(false);
            addPlayerBtn.gameObject.SetActive(false);
            _resetOffsets.gameObject.SetActive(false);
            _detectionAreaSelector.gameObject.SetActive(false);
            _shootCountSlider.gameObject.SetActive(false);
            _useBestShootsSlider.gameObject.SetActive(false);
            _forceEnd.gameObject.SetActive(true);
            _loadMainMenu.gameObject.SetActive(false);
            _playerSelector.gameObject.SetActive(false);
            if (invokeEvent)
            {
                e_OnCalibrationStarted?.Invoke();
            }
        }

        private void CalibrationShootCountChanged(float val)
        {
            settings.shootCount = (int)val;
        }

        /// <summary>
        /// Reverses StartCalibrationBtn, bringing back the setup controls and hiding force end.
        /// </summary>
        public void CalibrationEnded()
        {
            _forceEnd.gameObject.SetActive(false);
            _startButton.gameObject.SetActive(true);
            _setIffsetBtn.gameObject.SetActive(true);
            addPlayerBtn.gameObject.SetActive(true);
            _detectionAreaSelector.gameObject.SetActive(true);
            _resetOffsets.gameObject.SetActive(true);
            _shootCountSlider.gameObject.SetActive(true);
            _useBestShootsSlider.gameObject.SetActive(true);
            _playerSelector.gameObject.SetActive(true);
            _loadMainMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// Rounds each axis to whole pixels; the manager passes zero after applying an offset to
        /// clear the preview.
        /// </summary>
        internal void UpdateEvaluatedOffset(Vector2 offset)
        {
            offsetCalculatorText.SetText("Evaluated Offset -> X: " + offset.x.ToString("F0") + " Y: " + offset.y.ToString("F0"));
        }

        public delegate void OnCalibrationStarted();
        public static event OnCalibrationStarted e_OnCalibrationStarted;
    }
}
