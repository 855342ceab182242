/*
 * Counts app openings and accumulated time in the General category through a single registered
 * instance. Awake adds one opening and starts a 60-second countdown; each time Update runs it
 * down, one minute is added in hours and the category is saved. Scene changes also save, and
 * OnDestroy adds the part of the interval already elapsed, then saves everything.
 */
using AlraDor.Independent;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    public class GeneralStatisticsManager : MonoBehaviour
    {
        private static GeneralStatisticsManager instance;
        public static GeneralStatisticsManager Instance { get { return instance; } }

        private GeneralStatisticsCategory statistics;
        private const float TIME_BETWEEN_AUTOSAVES = 60f;

        [SerializeField] private float currentTime;
        [SerializeField] private bool countTime;



        private void Awake()
        {
            // A duplicate destroys itself before touching statistics, so an opening is not counted
            // twice.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;

            statistics = new GeneralStatisticsCategory();
            statistics.AddToValue(GeneralStatisticsCategory.TIMES_OPENED, 1);
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += OnNewSceneLoaded;

            currentTime = TIME_BETWEEN_AUTOSAVES;
            countTime = true;

        }

        private void OnDestroy()
        {
            // Duplicates return here, so only the registered instance records time.
            if (instance != this) return;
            countTime = false;
            // Adds only the part of the current interval that has run. The value is stored in
            // hours, so divide by 3600.
            statistics.AddToValue(GeneralStatisticsCategory.TOTAL_TIME_SPEND, (TIME_BETWEEN_AUTOSAVES - currentTime) / 3600);

            statistics.SaveAll();
            StatisticsSaveSystem.SaveStatistics();
        }
        private void Update()
        {
            if (!countTime) return;

            // Unscaled time keeps counting while Time.timeScale is paused or slowed.
            currentTime -= Time.unscaledDeltaTime;

            if (currentTime <= 0)
            {
                // Example: after 60 s this adds 60/3600 ≈ 0.0167 hours. Any overshoot past zero is
                // dropped by this reset.
                currentTime = TIME_BETWEEN_AUTOSAVES;
                statistics.AddToValue(GeneralStatisticsCategory.TOTAL_TIME_SPEND, TIME_BETWEEN_AUTOSAVES / 3600);
                statistics.SaveAll();
            }
        }

        private void OnNewSceneLoaded(Scene arg0, Scene arg1)
        {
            statistics.SaveAll();
        }

        public void AddToValue(string identifier, int value) => statistics.AddToValue(identifier, value);
        public void AddToValue(string identifier, float value) => statistics.AddToValue(identifier, value);
        public void AddToValue(string identifier, string value) => statistics.AddToValue(identifier, value);
    }
}
