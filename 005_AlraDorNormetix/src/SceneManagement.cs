/*
 * Routes scene loads through one registered instance that drives a loading screen. Static
 * LoadSceneAsync skips the scene that is already active and forwards the request to LSS on that
 * instance. LSS refuses to start while a load is running, fills the selected loading screen with
 * the matching scene description, and starts the load by scene path. The sceneLoaded event clears
 * the static loading flag.
 */
using Michsky.LSS;
using QFSW.QC;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    public class SceneManagement : MonoBehaviour
    {
        [SerializeField] private LoadingScreenManager lss;
        [SerializeField] List<SceneDescriptionSO> descriptions = new List<SceneDescriptionSO>();

        private InputActions inputAction;

        private static SceneManagement instance;
        /// <summary>
        /// Static and shared by all callers. It is set in LSS and cleared by the next sceneLoaded
        /// event.
        /// </summary>
        private static bool isLoading = false;

        private void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;

            inputAction = new InputActions();
            inputAction.BasicControls.LoadMainMenu.Enable();
            inputAction.BasicControls.LoadMainMenu.performed += LoadMainMenu;
            inputAction.General.Enable();
        }

        private void OnDestroy()
        {
            if (inputAction != null)
            {
                inputAction.Disable();
            }
        }

        private void LoadMainMenu(InputAction.CallbackContext obj)
        {
            // The main-menu action only loads the menu while the General Control action is also
            // held.
            if (!inputAction.General.Control.IsPressed())
                return;

            LoadSceneAsync(SceneIndexer.MainMenu);
        }

        [CommandDescription("Loads a desired scene by build index")]
        public void LoadScene(int buildIndex)
        {
            LoadSceneAsync(buildIndex);
        }

        [CommandDescription("Loads a desired scene by SceneIndexer property")]
        public void LoadScene(SceneIndexer sceneIndexer)
        {
            LoadSceneAsync(sceneIndexer);
        }

        public static void LoadSceneAsync(SceneIndexer buildIndex)
        {
            LoadSceneAsync((int)buildIndex);
        }

        public static void LoadSceneAsync(int buildIndex)
        {
            // Requires Awake to have registered an instance, since instance is used directly.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == buildIndex) return;
            instance.LSS(buildIndex);
        }

        public void LSS(int buildIndex)
        {
            if (isLoading) return;



            var dataHandler = lss.loadingScreens[lss.selectedLoadingIndex];
            var handler = dataHandler.GetComponent<LoadingScreen>();
            // Clears earlier previews so the screen shows only this scene's sprite.
            handler.ImageList.Clear();

            SceneDescriptionSO description = descriptions.Where(x => x.BuildIndex == buildIndex).FirstOrDefault();
            // The fallback uses index 0, so descriptions needs at least one entry for scenes that
            // have no description of their own.
            if (description == null) description = descriptions[0];


            isLoading = true;
            // Removing the handler before adding it keeps a single subscription, however many
            // loads run.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;

            handler.ImageList.Add(description.PreviewSprite);
            handler.titleObj.SetText(description.SceneName);
            handler.descriptionObj.SetText(description.SceneDescription);

            lss.LoadScene(SceneUtility.GetScenePathByBuildIndex(buildIndex));
        }

        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            isLoading = false;
        }

        /// <summary>
        /// Values are cast straight to build indexes for loading and description lookup, so they
        /// must follow the build settings order.
        /// </summary>
        public enum SceneIndexer
        {
            Loader = 0,
            MainMenu = 1,
            Calibration = 2,
            ShootingRange = 3,
            AptDrill = 4,
            SelDrill = 5,
            RtmDrill = 6,
            RrtDrill = 7,
            MpcDrill = 8,
            SpsDrill = 9,
            CtsDrill = 10,
            CasDrill = 11,
            QdrDrill = 12,
            CqbArena1 = 13,
            CqbArena2 = 14,
            FbqDrill = 15
        }
    }
}
