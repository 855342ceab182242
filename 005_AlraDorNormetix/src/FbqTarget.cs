/*
 * Spawned course target whose show and hide feedback players FbqStageHandler triggers when targets
 * rotate. It also records its zero-based stage and substage indexes and can turn its body to a
 * fixed analysis rotation.
 */
using AlraDor.NormetixCore;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqTarget : TargetBase
    {
        [SerializeField]
        private Transform rotatingBody;
        [SerializeField]
        private Vector3 analysisRotation;
        [SerializeField]
        private MMF_Player activateFeedback, deactivateFeedback;

        internal int stageIndex = 0;
        internal int substageIndex = 0;

        public void ShowTarget()
        {
            activateFeedback.PlayFeedbacks();
        }

        public void HideTarget()
        {
            deactivateFeedback.PlayFeedbacks();
        }

        internal void ActivateAnalysisPosition()
        {
            rotatingBody.localRotation = Quaternion.Euler(analysisRotation);
        }                                                              
    }
}
