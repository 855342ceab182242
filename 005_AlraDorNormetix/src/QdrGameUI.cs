/*
 * In-drill HUD. It toggles the runtime panel, formats the round and time-to-beat labels, and plays
 * intro and get-ready MMF_Player feedbacks. The holster prompt is shown by a coroutine for a given
 * number of seconds and then hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;
using TMPro;

namespace AlraDor.Normetix
{
    public class QdrGameUI : DrillGameUIBase<QdrManager, QdrTarget, QdrConfigurationManager, QdrAnalysisManager, QdrAnalysisObject, QdrEndMenuManager, QdrConfig,
        QdrAnalysisUIManager, QdrAnalysisManager.QdrAnalysisData, QdrGameUI, QdrStatistics>
    {
        [SerializeField] GameObject runtimeUI;
        [SerializeField] TMP_Text roundIndicatorText;
        [SerializeField] TMP_Text timeToBeatText;
        [SerializeField] TMP_Text gunToHolsterText;
        [SerializeField] MMF_Player roundIntroductionFeedback;
        [SerializeField] MMF_Player getReadyFeedback;

        #region UPDATE UI COMPONENTS
        protected override void Init()
        {
        }

        public void SetRuntimeUIState(bool active)
        {
            runtimeUI.SetActive(active);
        }

        public void UpdateRoundIndicator(int roundNumber)
        {
            roundIndicatorText.SetText($"Round: {roundNumber}");
        }

        public void UpdateTimeToBeat(float f)
        {
            // The float uses default formatting; for example, 1.5 shows "Time to beat: 1.5s".
            timeToBeatText.SetText($"Time to beat: {f}s");
        }

        public void PlayRoundIntroduction()
        {
            roundIntroductionFeedback.PlayFeedbacks();
        }

        public void PlayGetReady()
        {
            getReadyFeedback.PlayFeedbacks();
        }

        public void PutGunIntoHolsterCycle(float time)
        {
            // Each call starts its own coroutine. When calls overlap, an earlier one can hide the
            // prompt while a later wait is still running.
            StartCoroutine(HolsterWaiter(time));
        }

        IEnumerator HolsterWaiter(float time)
        {
            PutGunIntoHolsterStateChange(true);
            // WaitForSeconds uses scaled time, so a changed Time.timeScale changes how long the
            // prompt stays visible.
            yield return new WaitForSeconds(time);
            PutGunIntoHolsterStateChange(false);
        }

        public void PutGunIntoHolsterStateChange(bool active)
        {
            gunToHolsterText.gameObject.SetActive(active);
        }
        #endregion
    }
}
