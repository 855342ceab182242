using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.NormetixCore
{
    public class LoaderManager : MonoBehaviour
    {
        /// <summary>
        /// Update keeps calling LoadMainMenu while the load is pending. This flag makes sure the
        /// main menu scene is requested only once.
        /// </summary>
        bool loadMainMenuLock;
        void Start()
        {
            SeizureWarningUI.ShowWarning();
        }

        private void Update()
        {
            if (!SeizureWarningUI.isActive)
                LoadMainMenu();
        }

        void LoadMainMenu()
        {
            if (loadMainMenuLock)
                return;
            loadMainMenuLock = true;
            SceneManager.LoadScene((int)Normetix.SceneManagement.SceneIndexer.MainMenu);
        }
    }
}
