/*
 * Replays recorded waves in an analysis view, showing one wave's targets and hit markers at a
 * time. Multi-target mode shows a wave's hits on its own targets. Single-target mode spawns a copy
 * of the wave's first selected target at a preview spot and puts clones of the wave's hits on it.
 * SetWaveData must be called before StartAnalysisView, because the mode switches and AnalyzeWave
 * index into waveData. During play, OnWaveStart and the hit counters fill SelAnalysisData, and
 * CompleteData turns those totals into per-wave averages. e_OnNewWaveAnalyzed lets the UI refresh
 * its wave label.
 */
using System.Collections.Generic;
using System.Linq;
using AlraDor.Utility;
using UnityEngine;
using System.Text;
using Cinemachine;
using Sirenix.OdinInspector;

namespace AlraDor.Normetix
{
    public class SelAnalysisManager : DrillAnalysisWithPenalties<
        SelAnalyzableObject,
        SelAnalysisManager.SelAnalysisData,
        SelTarget,
        SelAnalysisUIManager
    >
    {
        public class SelAnalysisData : DrillAnalysisDataPenalty
        {
            public bool firstHitReg;
            /// <summary>
            /// Stays -1 until CompleteData runs.
            /// </summary>
            public float averageTimeForWave = -1;
            public float waveCount;
            public float timeToFirstHit;
            public float correctTargetsHit;
            public float wrongTargetsHit;

            /// <summary>
            /// Both divisions are float divisions. With time = 30 and waveCount = 5,
            /// averageTimeForWave is 6. A waveCount of 0 gives Infinity or NaN rather than an
            /// exception.
            /// </summary>
            public void CompleteData()
            {
                averageTimeForWave = time / waveCount;
                timeToFirstHit /= waveCount;
            }
        }

        public delegate void GeneralDelegate();

        public static event GeneralDelegate e_OnNewWaveAnalyzed;

        public enum SelModes
        {
            MultiTarget,
            SingleTarget
        }

        [SerializeField] CinemachineVirtualCamera analysisCam;

        [SerializeField] Transform defaultAnalysisCamFollow;

        [SerializeField] Transform defaultAnalysisCamLookAt;

        [SerializeField] Transform previewTargetSpawnPos;


        /// <summary>
        /// One entry per recorded wave. analyzedWaveIndex indexes it and is kept in range by
        /// wrap-around.
        /// </summary>
        List<SelWaveData> waveData;

        int analyzedWaveIndex;
        SelModes currentMode;

        /// <summary>
        /// The copy spawned in single-target mode. It is destroyed on every mode switch.
        /// </summary>
        Transform previewTarget;



        public override bool StartAnalysisView()
        {
            bool status = base.StartAnalysisView();
            if (!status)
                return status;
            analysisCam.gameObject.SetActive(true);
            analysisCam.LookAt = defaultAnalysisCamLookAt;
            analysisCam.Follow = defaultAnalysisCamFollow;
            analyzedWaveIndex = 0;
            // Setting the opposite mode first makes the SwitchMode call below go past its early
            // return.
            currentMode = SelModes.SingleTarget;
            SwitchMode(SelModes.MultiTarget);
            AnalyzeWave();
            return status;
        }

        public override void EndAnalysisView()
        {
            // Forcing multi-target mode destroys the preview copy before the base teardown runs.
            SwitchMode(SelModes.MultiTarget, true);
            base.EndAnalysisView();
            analysisCam.gameObject.SetActive(false);
        }

        public void SetWaveData(List<SelWaveData> data)
        {
            waveData = data;
        }


        public void SwitchMode(SelModes mode, bool forceReload = false)
        {
            if (!forceReload && mode == currentMode)
                return;

            // Replay, hit lines, the preview copy and both lists are cleared first, so no state
            // from the previous mode or wave is carried over.
            CancelReplay();
            HitLines(false);
            currentMode = mode;

            if (previewTarget != null)
                Destroy(previewTarget.gameObject);

            previewTarget = null;

            selectedAnalyzables.Clear();
            targets.Clear();


            if (currentMode == SelModes.SingleTarget)
            {
                // The copy is spawned under previewTargetSpawnPos and moved to its local origin.
                SelTarget target = Instantiate(waveData[analyzedWaveIndex].selectedTargets[0].gameObject, previewTargetSpawnPos).GetComponent<SelTarget>();
                targets.Add(target);
                previewTarget = target.transform;
                previewTarget.gameObject.SetActive(true);
                previewTarget.transform.localPosition = Vector3.zero;
                var components = previewTarget.transform.GetComponentsInChildren<SelAnalyzableObject>();
                
                // The copied target may carry hit markers from the original. They are removed here
                // so that only the markers rebuilt by TransferHits stay.
                foreach (var copiedHit in components)
                {
                    Destroy(copiedHit.gameObject);
                }
                TransferHits();
                ValidateSelectedAnalyzables();
                avgHitHolder = previewTarget;
                uiManager.averageHitBtn.Interactable(true);
                uiManager.replayBtn.Interactable(true);
                uiManager.inspectAllBtn.Interactable(true);
            }
            else
            {
                // Each non-null analyzable in the session data must be a direct child of an object
                // with a SelTarget.
                foreach (var analyzable in data.analyzables)
                {
                    if (analyzable != null)
                        targets.Add(analyzable.transform.parent.GetComponent<SelTarget>());
                }

                selectedAnalyzables = new List<SelAnalyzableObject>(waveData[analyzedWaveIndex].analyzables);
                ValidateSelectedAnalyzables();

                uiManager.averageHitBtn.Interactable(false);
                uiManager.replayBtn.Interactable(false);
                uiManager.inspectAllBtn.Interactable(false);
            }

            // Resets the inspection position so inspection starts again from the first entry of
            // the new list.
            inspectedAnalyzable = -1;
            InspectNext();
            InspectObject(0);
            uiManager.UpdateModeSelector((int)mode);
        }

        /// <summary>
        /// Builds selectedAnalyzables in the same order as the wave's analyzables. A miss becomes
        /// null and a hit becomes a hidden clone at the same local position on the preview copy.
        /// Every clone takes the scale of the first hit. With no preview or no hit, the list stays
        /// empty.
        /// </summary>
        void TransferHits()
        {
            selectedAnalyzables.Clear();

            if (previewTarget == null)
                return;


            SelAnalyzableObject firstHit = waveData[analyzedWaveIndex].analyzables.FirstOrDefault(x => x.isHit);

            if (firstHit == null)
                return;

            foreach (var hit in waveData[analyzedWaveIndex].analyzables)
            {
                if (!hit.isHit)
                    selectedAnalyzables.Add(null);
                else
                {
                    var splash = Instantiate(hit, previewTarget.transform);
                    splash.transform.localPosition = hit.transform.localPosition;
                    splash.transform.localScale = firstHit.transform.localScale;
                    splash.Highlight(false);
                    splash.gameObject.SetActive(false);
                    selectedAnalyzables.Add(splash);
                }
            }
        }

        /// <summary>
        /// Only sets the first-hit flag and counts the hit. timeToFirstHit is not touched here.
        /// </summary>
        public void CorrectTargetHit()
        {
            if (!data.firstHitReg)
                data.firstHitReg = true;

            data.correctTargetsHit++;
        }

        public void WrongTargetHit()
        {
            data.wrongTargetsHit++;
        }
        
        /// <summary>
        /// waveCount is what CompleteData later divides by.
        /// </summary>
        public void OnWaveStart()
        {
            data.waveCount += 1;
            data.firstHitReg = false;
        }

        public void OnWaveEnded()
        {
        }

        public SelAnalysisData EndAnalysis()
        {
            data.CompleteData();
            return data;
        }

        /// <summary>
        /// Wraps around: with 3 waves, index 2 goes to 0.
        /// </summary>
        public void NextAnalyzedWave()
        {
            analyzedWaveIndex += 1;
            if (analyzedWaveIndex >= waveData.Count) analyzedWaveIndex = 0;
            if (analyzedWaveIndex < 0) analyzedWaveIndex = 0;
            AnalyzeWave();
        }

        /// <summary>
        /// Wraps around: with 3 waves, index 0 goes to 2.
        /// </summary>
        public void PrevAnalyzedWave()
        {
            analyzedWaveIndex -= 1;
            if (analyzedWaveIndex >= waveData.Count) analyzedWaveIndex = 0;
            if (analyzedWaveIndex < 0) analyzedWaveIndex = waveData.Count - 1;
            AnalyzeWave();
        }

        /// <summary>
        /// Hides the targets of every wave, then shows only those of the current wave. Skipping a
        /// wave with no hits goes through NextAnalyzedWave, so it always moves forward, even when
        /// it was reached from PrevAnalyzedWave.
        /// </summary>
        public void AnalyzeWave()
        {
            HitLines(false);

            foreach (var wave in waveData)
            {
                foreach (var target in wave.targets)
                {
                    target.gameObject.SetActive(false);
                }
            }


            foreach (var target in waveData[analyzedWaveIndex].targets)
            {
                target.gameObject.SetActive(true);
            }


            selectedAnalyzables = new List<SelAnalyzableObject>(waveData[analyzedWaveIndex].analyzables);

            // Waves with no hits are skipped, as long as some wave has a hit.
            if ((selectedAnalyzables.Count == 0 || !selectedAnalyzables.Any(x => x.isHit)) && waveData.Any(x => x.analyzables.Any(y => y.isHit)))
            {
                NextAnalyzedWave();
                return;
            }

            foreach (var analyzable in selectedAnalyzables)
            {
                analyzable.gameObject.SetActive(true);
                analyzable.Highlight(false);
            }


            // A forced reload rebuilds the lists and the preview copy for the new wave, even when
            // the mode is unchanged.
            SwitchMode(currentMode, true);


            e_OnNewWaveAnalyzed?.Invoke();
        }

        public override void InspectObject(int i)
        {
            base.InspectObject(i);
            // Searches up to 3 levels of parents for the owning SelTarget; without one, or with
            // no hit to inspect, the camera falls back to the default anchors.
            var lookAt = inspectedAnalyzable >= selectedAnalyzables.Count ? new List<SelTarget>() :
                TransformUtils.GetComponentsInSelfAndParents<SelTarget>(
                    selectedAnalyzables[inspectedAnalyzable].transform, 3);
            if (lookAt.Count == 0)
            {
                analysisCam.Follow = defaultAnalysisCamFollow;
                analysisCam.LookAt = defaultAnalysisCamLookAt;
                return;
            }


            analysisCam.Follow = lookAt[0].cameraFollow;
            analysisCam.LookAt = lookAt[0].cameraLookAt;
        }

       

        public int GetCurrentlyAnalyzedWaveIndex()
        {
            return analyzedWaveIndex;
        }


        /// <summary>
        /// Runs CompleteData first so that the average is computed. F2 gives two decimals, for
        /// example 6.333 becomes "6.33s".
        /// </summary>
        public override string GenerateGeneralDataText()
        {
            data.CompleteData();
            StringBuilder sb = new StringBuilder(base.GenerateGeneralDataText());

            sb.AppendLine("Average wave time: " + data.averageTimeForWave.ToString("F2") + "s");

            return sb.ToString();
        }
    }
}
