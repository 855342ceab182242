/*
 * Analysis for this drill. When an analyzable registers, its timeWhenHit is set from whatever
 * answers e_onRequestCountingTime, so that event needs a subscriber first. Starting the analysis
 * view inspects the first target, points a Cinemachine camera at its follow and look-at points,
 * and uses it for the average-hit position. The general data text gains a lateness line when the
 * data is flagged.
 */
using System.Text;
using AlraDor.NormetixCore;
using Cinemachine;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class QdrAnalysisManager : DrillAnalysisBase<QdrAnalysisObject, QdrAnalysisManager.QdrAnalysisData, QdrTarget, QdrAnalysisUIManager>
    {
        public delegate float OnRequestCountingTime();
        public event OnRequestCountingTime e_onRequestCountingTime;

        [SerializeField] CinemachineVirtualCamera analysisCamera;

        public class QdrAnalysisData : DrillAnalysisBaseData
        {
            /// <summary>
            /// When set, the general text reports timeOfDeathShot as lateness in seconds.
            /// </summary>
            public bool caughtAfterDeadShit = false;
            public float timeOfDeathShot = -1.0f;
        }

        private void Awake()
        {
            base.Awake();
            analysisCamera.gameObject.SetActive(false);
        }

        public override void RegisterAnalyzable(AnalyzableObjectBase sender)
        {
            base.RegisterAnalyzable(sender);
            sender.timeWhenHit = e_onRequestCountingTime();
        }

        public override bool StartAnalysisView()
        {
            bool started = base.StartAnalysisView();

            if (!started)
                return started;

            // Only the first target is inspected, so targets must hold at least one entry once the
            // base view has started.
            inspectedTarget = targets[0];

            analysisCamera.gameObject.SetActive(true);
            avgHitHolder = targets[0].transform;

            InspectTarget();

            return started;
        }

        public override void EndAnalysisView()
        {
            base.EndAnalysisView();

            analysisCamera.gameObject.SetActive(false);
        }

        public void InspectTarget()
        {
            analysisCamera.Follow = inspectedTarget.analysisCamFollow;
            analysisCamera.LookAt = inspectedTarget.analysisCamLookAt;
        }

        protected override Vector2 GetHitAveragePosition()
        {
            Vector2 avgPos = Vector2.zero;
            int count = 0;

            // Averages the world x and y of selected analyzables that were hit, skipping null or
            // unhit entries. For example, hits at (1,2) and (3,4) give (2,3).
            foreach (var element in selectedAnalyzables)
            {
                if (element == null)
                    continue;

                if (element.isHit)
                {
                    avgPos += (Vector2)element.transform.position;
                    count++;
                }
            }

            // With no hits, this returns zero and does not divide by a count of 0.
            if (count == 0)
                return Vector2.zero;

            avgPos /= count;
            // The average is converted into the first target's local space. The Vector2 is treated
            // as z 0, and the result's z is dropped.
            avgPos = targets[0].transform.InverseTransformPoint(avgPos);

            return avgPos;
        }

        public override string GenerateGeneralDataText()
        {
            StringBuilder builder = new StringBuilder(base.GenerateGeneralDataText());

            if (data.caughtAfterDeadShit)
            {
                // F2 rounds to two decimals, so 0.456 prints "Late by 0.46s".
                builder.AppendLine($"Late by {data.timeOfDeathShot.ToString("F2")}s");
            }

            return builder.ToString();
        }

    }
}
