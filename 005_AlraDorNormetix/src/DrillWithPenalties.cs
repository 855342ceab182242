/*
 * Applies time penalties to a drill. When the drill's configuration enables penalties, a severity
 * is mapped to a serialized penalty time, counted in the statistics, passed to the analysis
 * manager and announced through e_OnPenalty. Missed shots become medium penalties only when the
 * Penalty flags include ShotMissed, in which case Awake subscribes to the analysis manager's miss
 * event. Other code can raise penalties directly through PenaltyActivated.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public abstract class DrillWithPenalties<Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, Statistics> :
             DrillBase<Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, Statistics>
            where Target : NormetixCore.TargetBase
            where Config : Independent.ViewBase
            where Analysis : DrillAnalysisWithPenalties<AnalyzableObj, AnalysisData, Target, AnalysisUI>
            where AnalyzableObj : DrillAnalyzableObject
            where EndMenu : DrillEndMenuBase
            where ConfigData : DrillConfigurationPenaltiesData, new()
            where AnalysisUI : AlraDor.Independent.ViewBase
            where AnalysisData : DrillAnalysisWithPenalties<AnalyzableObj, AnalysisData, Target, AnalysisUI>.DrillAnalysisDataPenalty, new()
            where GameUI : Independent.ViewBase
            where Statistics : DrillWithPenaltyStatistics, new()
    {
        /// <summary>
        /// Listeners receive the penalty time after it has been added to the statistics and to the
        /// analysis manager.
        /// </summary>
        public delegate void OnPenalty(float penaltyTime);
        public event OnPenalty e_OnPenalty;

        [SerializeField]
        private float lowPenalty = 0.5f;
        [SerializeField]
        private float mediumPenalty = 1f;
        [SerializeField]
        private float highPenalty = 2f;

        /// <summary>
        /// Flags value in which each set flag enables an automatic penalty source; ShotMissed is
        /// the only flag checked here.
        /// </summary>
        [SerializeField]
        private Penalty penalties;

        protected void Awake()
        {
            base.Awake();

            if (penalties.HasFlag(Penalty.ShotMissed))
            {
                analysisManager.e_OnMissed += OnShotMissedEventHelper;
            }
        }

        void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing happens unconditionally, because removing a handler that was never
            // added leaves a C# event unchanged.
            analysisManager.e_OnMissed -= OnShotMissedEventHelper;
        }

        void OnShotMissedEventHelper()
        {
            this.PenaltyActivated(PenaltySeverity.Medium);
        }

        public void PenaltyActivated(PenaltySeverity severity)
        {
            // With penalties disabled nothing is recorded and no event fires, so the statistics,
            // the analysis time and any listeners stay untouched.
            if (!config.enablePenalties )
            {
                return;
            }

            // With the default fields, Medium gives 1. A severity outside the three cases gives 0,
            // which is still counted as a penalty below.
            float FinalPenalty = this.GetPenaltyBySeverity(severity);
            
            try
            {
                stats.AddToValue(DrillWithPenaltyStatistics.TIMES_PENALIZED_STATS, 1);
                stats.AddToValue(DrillWithPenaltyStatistics.TOTAL_PENALTY_TIME_STATS, FinalPenalty);
            }
            catch(System.Exception)
            {
            }

            analysisManager.AddPenalty(FinalPenalty);

            if(e_OnPenalty!=null )
            {
                e_OnPenalty(FinalPenalty);
            }
        }

        public float GetPenaltyBySeverity(PenaltySeverity sev)
        {
            switch(sev)
            {
                case PenaltySeverity.Low: return this.lowPenalty;
                case PenaltySeverity.Medium: return this.mediumPenalty;
                case PenaltySeverity.High: return this.highPenalty;
                default: return 0f;

            }
        }
    }


}
