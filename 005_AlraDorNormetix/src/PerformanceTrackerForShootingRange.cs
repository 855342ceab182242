/*
 * Keeps running statistics for the current range session, updated from LocalShootingManager's
 * per-shot events. After each update it republishes the whole profile. The profile is replaced by
 * a fresh one at Start, on range start, on the reset-analysis event and in OnDestroy. Each
 * replacement is broadcast as well, so listeners see the values drop back to zero.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// - fills a analysisShootingProfile all the time
    /// - sends the profile to the UI whenever it changes
    /// </summary>
    public class PerformanceTrackerForShootingRange : MonoBehaviour
    {
        public class AnalysisShootingProfile
        {
            public int numberOfShoots;
            public int numberOfHits;
            public int numberOfMisses;
            public float hitPercentage;
            public int totalScore;
            public float averageScore;
        }

        public delegate void UIUpdateRequested(AnalysisShootingProfile profile);
        /// <summary>
        /// Listeners receive the profile instance itself, which later shots keep modifying in
        /// place.
        /// </summary>
        public static event UIUpdateRequested e_UIUpdateRequestedEvenet;

        AnalysisShootingProfile analysisShootingProfile;

        private void Awake()
        {
            LocalShootingManager.e_OnShootAnalysisObjectSendEvent += OnAnalysisShootObjectRecived;
            ShootingRangeManager.e_OnShootingRangeStartedEvent += ResetAnalyisisSupport;
            ShootingRangeManager.e_OnResetAnalysis += ResetAnalysis;
        }

        private void Start()
        {
            ResetAnalysis();
        }

        private void OnDestroy()
        {
            ResetAnalysis();
                
            LocalShootingManager.e_OnShootAnalysisObjectSendEvent -= OnAnalysisShootObjectRecived;
            ShootingRangeManager.e_OnShootingRangeStartedEvent -= ResetAnalyisisSupport;
            ShootingRangeManager.e_OnResetAnalysis -= ResetAnalysis;
        }

        void ResetAnalyisisSupport(ShootingRangeStartingConfig config)
        {
            ResetAnalysis();
        }

        public void ResetAnalysis()
        {
            // A new object is created instead of zeroing the old one, so a listener that still
            // holds the old profile keeps its old values.
            analysisShootingProfile = new AnalysisShootingProfile();
            UpdateUI();
        }

        private void OnAnalysisShootObjectRecived(AnalysisShootObject shootObject)
        {
            analysisShootingProfile.numberOfShoots++;
            if (shootObject.wasHit)
            {
                analysisShootingProfile.numberOfHits++;
            }
            else
            {
                analysisShootingProfile.numberOfMisses++;  
            }

            // numberOfShoots has already been incremented and is at least 1, so the division is
            // defined. For example, 3 hits in 4 shots gives 75.
            analysisShootingProfile.hitPercentage = (float)analysisShootingProfile.numberOfHits / (float)analysisShootingProfile.numberOfShoots * 100f;
            analysisShootingProfile.totalScore += shootObject.points;
            // The average is taken over all shots, misses included. For example, a total of 25
            // over 4 shots gives 6.25.
            analysisShootingProfile.averageScore = (float)analysisShootingProfile.totalScore / (float)analysisShootingProfile.numberOfShoots;


            UpdateUI();
        }

        private void UpdateUI()
        {
            e_UIUpdateRequestedEvenet?.Invoke(analysisShootingProfile);
        }
    }

}
