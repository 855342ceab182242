/*
 * Analysis for the speed-shooting drill, adjusting the shared drill analysis in four places.
 */
using AlraDor.Normetix;
using UnityEngine;


namespace AlraDor.Normetix
{
    public class SpsAnalysisManager: DrillAnalysisBase<SpsAnalyzableObject, SpsAnalysisManager.SpsAnalysisData, SpsTarget, SpsAnalysisUI>
    {
        public class SpsAnalysisData:DrillAnalysisBaseData
        {

        }

        /// <summary>
        /// Shows every selected analyzable when inspecting all, otherwise hides them, and then
        /// always shows the inspected one.
        /// </summary>
        public override void InspectObject(int i)
        {
            base.InspectObject(i);
            foreach (var analyzable in selectedAnalyzables)
                analyzable.gameObject.SetActive(inspectingAll);
            selectedAnalyzables[inspectedAnalyzable].gameObject.SetActive(true);
        }


        /// <summary>
        /// On success, hit averages are anchored to the first target.
        /// </summary>
        public override bool StartAnalysisView()
        {
            bool success = base.StartAnalysisView();
            if(success == false)
                return success;
            avgHitHolder = targets[0].transform;
            return success;
        }
        public override void EndAnalysisView()
        {
            base.EndAnalysisView();
            if(replayToken != null)
            {
                replayToken.Cancel();
            }
        }

        /// <summary>
        /// The timer value at the first registration is stored as the first shot time.
        /// </summary>
        public override void RegisterAnalyzable(AnalyzableObjectBase sender)
        {
            base.RegisterAnalyzable(sender);
            if (data.analyzables.Count == 1)
                data.firstShootTime = timer;
        }
    }
}
