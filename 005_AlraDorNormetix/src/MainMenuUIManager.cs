/*
 * Main menu view. Init binds each button to opening another view, loading the calibration scene,
 * moving the exchangeable menu, or quitting after confirmation.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    public class MainMenuUIManager : ViewBase
    {
        [SerializeField] ButtonManager loadCalibration;
        [SerializeField] ButtonManager showSettings;
        [SerializeField] ButtonManager scoreboardBtn;
        [SerializeField] ButtonManager exitGameBtn;
        [SerializeField] ButtonManager userInfoBtn;
        [SerializeField] ButtonManager prevMenuBtn;
        [SerializeField] ButtonManager nextMenuBtn;
        [SerializeField] ExchangeableMenu menuManager;


        protected override void Init()
        {
            showSettings.checkForDoubleClick = false;
            showSettings.onClick.AddListener(delegate { UIManager.Show<SettingsUIManager>(); }) ;

            exitGameBtn.checkForDoubleClick = false;
            exitGameBtn.onClick.AddListener(delegate { HandleExit(); } );

            loadCalibration.checkForDoubleClick = false;
            // Loads the calibration scene asynchronously, where CalibrationManager takes over.
            loadCalibration.onClick.AddListener(delegate { SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.Calibration); });

            scoreboardBtn.checkForDoubleClick = false;
            scoreboardBtn.onClick.AddListener(delegate { UIManager.Show<ScoreBoardMainMenuManager>(); });

            userInfoBtn.checkForDoubleClick = false;
            userInfoBtn.onClick.AddListener(delegate { UIManager.Show<UserInfoMenu>(); });

            
            prevMenuBtn.checkForDoubleClick = false;
            prevMenuBtn.onClick.AddListener(delegate { menuManager.PrevMenu(); }) ;
            nextMenuBtn.checkForDoubleClick = false;
            nextMenuBtn.onClick.AddListener(delegate { menuManager.NextMenu(); }) ;

        }

        private void HandleExit()
        {

            // The window returns a task, which is passed to WaitForConfirmation without awaiting,
            // so the click handler returns at once.
            var confirmation = ConfirmationWindowManager.OpenWindow("Exit NORMETIX","Are you sure?");
            WaitForConfirmation(confirmation);
        }

        /// <summary>
        /// Yields until the confirmation task completes and quits only on Confirmed; any other
        /// result leaves the menu open. Application.Quit has no effect in the editor.
        /// </summary>
        public async Task WaitForConfirmation(Task<ConfirmationWindowManager.Confirmation> confirmation)
        {
            while (!confirmation.IsCompleted)
            {
                await Task.Yield();
            }
            if(confirmation.Result == ConfirmationWindowManager.Confirmation.Confirmed)
            {
                UnityEngine.Application.Quit();
            }
            
        }
    }
}
