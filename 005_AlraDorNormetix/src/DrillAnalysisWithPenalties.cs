/*
 * Keeps a running total of penalty seconds next to the drill analysis data. AddPenalty records
 * each penalty in that total and also passes it to ModifyTime. The summary text then shows the
 * time without penalties and the penalty total apart.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using System.Text;
using UnityEngine;

namespace AlraDor.Normetix
{
    public abstract class DrillAnalysisWithPenalties<AnalyzableType, AnalysisData, Target, AnalysisUI> :
        DrillAnalysisBase<AnalyzableType, AnalysisData, Target, AnalysisUI>
        where AnalyzableType : AnalyzableObject
        where AnalysisData : DrillAnalysisWithPenalties<AnalyzableType, AnalysisData, Target, AnalysisUI>.DrillAnalysisDataPenalty, new()
        where Target : TargetBase
        where AnalysisUI : ViewBase
    {
        public class DrillAnalysisDataPenalty : DrillAnalysisBaseData
        {
            public float penaltyTime = 0;

            public DrillAnalysisDataPenalty() : base() { }
        }

        public override string GenerateGeneralDataText()
        {
            StringBuilder builder = new StringBuilder(base.GenerateGeneralDataText());
            // Raw time is Timer minus the penalty total. For example, Timer 12.5 with penaltyTime
            // 2 prints "Raw time: 10.50s" and then "Penalties: 2.00s".
            builder.AppendLine("Raw time: " + (Timer - data.penaltyTime).ToString("F2") + "s");
            builder.AppendLine("Penalties: " + data.penaltyTime.ToString("F2") + "s");

            return builder.ToString();
        }

        public void AddPenalty(float time)
        {
            data.penaltyTime += time;
            ModifyTime(time);
        }
    }
}
