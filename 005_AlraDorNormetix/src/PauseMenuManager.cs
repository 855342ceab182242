/*
 * Single pause-menu view. The first instance is kept, and later duplicates are destroyed before
 * they subscribe to anything. Showing the menu sets Time.timeScale to 0 and hiding it sets it back
 * to 1, so every way out goes through Hide. The profile selector lists one entry per shooter
 * offset in CalibrationHandler, applies a new choice back to it, and is rebuilt whenever the
 * calibration profile changes.
 */
using System.Linq;
using AlraDor.Independent;
using Michsky.MUIP;
using UnityEngine;
using static AlraDor.Independent.UIManager;

/// <summary>
/// Use this to manage your session PauseMenu. Inherits from the ViewBase class
/// </summary>
namespace AlraDor.Normetix
{
    public class PauseMenuManager : ViewBase
    {
        #region SerializedVariables

        [SerializeField] private HorizontalSelector profileSelector;
        [SerializeField] private ButtonManager showSettingsBTN;
        [SerializeField] private ButtonManager loadMainMenuBTN;
        [SerializeField] private ButtonManager resumeBTN;

        #endregion

        #region Events

        #endregion

        #region Actions

        #endregion

        #region StaticVariables

        private static PauseMenuManager _instance;
        #endregion

        #region Properties

        /// <summary>
        /// Reads from the stored instance, so it needs a PauseMenuManager to have woken first.
        /// </summary>
        public static bool IsPauseMenuOn => _instance.isPauseMenuOn;
        #endregion


        #region PrivateVariables

        #endregion

        #region PublicVariables

        public bool isPauseMenuOn;
        #endregion

        #region UnityFunctions

        private void Awake()
        {
            // A duplicate returns before subscribing. Its OnDestroy still removes both handlers,
            // which is harmless because removing a handler that was never added changes nothing.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            base.Awake();
            _instance = this;
            UIManager.e_OnPauseMenuStart += StartPauseMenu;
            CalibrationHandler.e_OnCalibrationProfileChanged += RefreshCalibrationSelector;
        }

        private void OnDestroy()
        {
            UIManager.e_OnPauseMenuStart -= StartPauseMenu;
            CalibrationHandler.e_OnCalibrationProfileChanged -= RefreshCalibrationSelector;
            base.OnDestroy();
        }
        #endregion

        #region Functions

        protected override void Init()
        {
            resumeBTN.checkForDoubleClick = false;
            resumeBTN.onClick.AddListener(() => Hide<PauseMenuManager>());

            loadMainMenuBTN.checkForDoubleClick = false;
            loadMainMenuBTN.onClick.AddListener(() =>
            {
                // Hiding first restores Time.timeScale to 1 before the main menu loads.
                Hide<PauseMenuManager>();
                SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.MainMenu);
            });

            showSettingsBTN.checkForDoubleClick = false;
            showSettingsBTN.onClick.AddListener(() => Show<SettingsUIManager>());

            RefreshCalibrationSelector();

            profileSelector.onValueChanged.AddListener(i => CalibrationHandler.ChangeCalibrationProfile(i,false,true,false));
            // The selector starts on the shooter profile already active in CalibrationHandler.
            profileSelector.index = CalibrationHandler.PrimaryCalibrationProfileIndex;
            // The index is set after the listener is attached and the items are built, and
            // UpdateUI shows the chosen entry.
            profileSelector.UpdateUI();
        }

        protected override void OnShow()
        {
            base.OnShow();
            isPauseMenuOn = true;
            // Scaled time stops, which freezes time-driven code such as CountdownTimer.
            Time.timeScale = 0;
        }

        protected override void OnHide()
        {
            base.OnHide();
            isPauseMenuOn = false;
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Start the pause menu
        /// </summary>
        public void StartPauseMenu()
        {
            Show<PauseMenuManager>();
        }
        /// <summary>
        /// Refresh the calibration selector
        /// </summary>
        public void RefreshCalibrationSelector()
        {
            // The list is rebuilt from scratch, so its entries always match the current number of
            // shooter offsets.
            profileSelector.items.Clear();
            for (int i = 0; i < CalibrationHandler.ShooterOffsets.Count; i++)
            {
                // Labels start at 1, so index 0 shows "Shooter 1".
                profileSelector.items.Add(new HorizontalSelector.Item{itemTitle = $"Shooter {i+1}",itemIcon = null});
            }

            // The index is set again after the rebuild so the selector shows the active profile.
            profileSelector.index = CalibrationHandler.PrimaryCalibrationProfileIndex;
            profileSelector.UpdateUI();
        }
        #endregion
    }
}
