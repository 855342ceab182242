// Stand-in for Michsky.LSS.LoadingScreenManager and LoadingScreen (Loading Screen Studio).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Michsky.LSS
{
    public class LoadingScreenManager : MonoBehaviour
    {
        public List<GameObject> loadingScreens = new List<GameObject>();
        public int selectedLoadingIndex;

        // The loading screen hands the load to the scene manager.
        public void LoadScene(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName);
        }
    }

    public class LoadingScreen : MonoBehaviour
    {
        public List<Sprite> ImageList = new List<Sprite>();
        public TMP_Text titleObj;
        public TMP_Text descriptionObj;
    }
}
