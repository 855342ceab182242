/*
 * Runs the analysis view of the RRT drill. Opening the view moves the hits to the top level and
 * spawns a preview copy of the target prefab with hidden copies of every hit marker. It then
 * enters single-target mode, where those copies are stepped through one at a time. Multi-target
 * mode instead rebuilds the target list from the real hits' parents and points the camera at
 * whichever target is inspected. Mode changes cancel any replay and rebuild the selected hit list,
 * and the analysis data only accepts a first-shot time between StartAnalysis and StopAnalysis.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class RrtAnalysisManager : DrillAnalysisWithPenalties<
        RrtAnalysisObject, RrtAnalysisManager.RrtAnalysisData, RrtTarget, RrtAnalysisUIManager>
    {
        [SerializeField] private Transform centerPointPrefab;
        [SerializeField] private Transform previewTargetSpawnPos;
        
        [SerializeField] private CinemachineVirtualCamera analysisVCam;

        [SerializeField] private GameObject defCameraFollow;
        [SerializeField] private GameObject defCameraLookAt;
        
        /// <summary>
        /// Prefab copied for the preview; SetTarget must run before the view opens, because
        /// SpawnTarget instantiates it.
        /// </summary>
        private RrtTarget targetPrefabToSpawn;

        private GameObject             previewTarget;
        private RrtAnalysisModes       currentMode;
        private GameObject             centerPointInstance;
        /// <summary>
        /// Clones of hit markers placed on the preview target; they are destroyed whenever the
        /// preview is rebuilt.
        /// </summary>
        private List<RrtAnalysisObject> previewHits = new List<RrtAnalysisObject>();

        public enum RrtAnalysisModes
        {
            SingleTarget = 0,
            MultiTarget
        }

        public class RrtAnalysisData : DrillAnalysisDataPenalty 
        {
            /// <summary>
            /// Gate for FirstShootTime: StartAnalysis sets it and StopAnalysis clears it.
            /// </summary>
            public bool canMakeModifications;

            private float _firstShootTime = 0;
            public float FirstShootTime
            {
                get => _firstShootTime;
                // Writes outside an analysis run are ignored, so the value written during the run
                // survives later writes.
                set
                {
                    if (!canMakeModifications)
                    {
                        return;
                    }

                    _firstShootTime = value;
                }
            }
            public RrtAnalysisData()
            {
                analyzables = new List<RrtAnalysisObject>();
            }
        }

        internal void SetTarget(RrtTarget targetToSpawn)
        {
            this.targetPrefabToSpawn = targetToSpawn;
        }

        public override void StartAnalysis()
        {
            base.StartAnalysis();
            data.canMakeModifications = true;
        }

        public override void StopAnalysis()
        {
            base.StopAnalysis();
            data.canMakeModifications = false;
        }

        public void ExitAnalysisView()
        {
            // Forcing single-target mode restores the default camera targets; it also spawns a
            // fresh preview, which the next step destroys.
            AnalysisModeChange(0, true);
            
            if (previewTarget != null)
            {
                Destroy(previewTarget.gameObject);
            } 
            
            analysisVCam.gameObject.SetActive(false);
        }

        public override bool StartAnalysisView()
        {
            var output = base.StartAnalysisView();

            // Returns early when the base refuses to open the view, leaving the camera and targets
            // as they were.
            if (!output)
            {
                return output;
            }

            currentPage = 0;
            analysisVCam.gameObject.SetActive(true);
            foreach (var target in targets)
            {
                target.MoveHitsToTopLevel();
            }

            // The preview is spawned here and then again by the forced mode change, which destroys
            // this copy first.
            SpawnTarget();

            AnalysisModeChange(0, true);
            InspectObject(0);

            return output;
        }

        private void SpawnTarget()
        {
            if (previewTarget != null)
            {
                Destroy(previewTarget);
            }
            
            foreach (var hit in previewHits)
            {
                if (hit != null)
                {
                    Destroy(hit.gameObject);
                }
            }

            previewHits.Clear();

            previewTarget = Instantiate(targetPrefabToSpawn.gameObject, previewTargetSpawnPos);

            // The first hit marker is the template for every copy; with no hit at all, the preview
            // stays bare and previewHits remains empty.
            var firstPreviewHit =
                data.analyzables.FirstOrDefault((RrtAnalysisObject x) => x.isHit);

            if (firstPreviewHit == null)
            {
                return;
            }

            foreach (var analyzable in data.analyzables)
            {
                if (analyzable == null)
                {
                    continue;
                }

                if (!analyzable.isHit)
                {
                    continue;
                }

                var newHit = Instantiate(firstPreviewHit, previewTarget.transform);

                // Each copy takes the original's local position under the preview target and the
                // template's scale, then starts hidden until InspectObject shows it.
                newHit.transform.localPosition = analyzable.transform.localPosition;
                newHit.transform.localScale = firstPreviewHit.transform.localScale;
                
                newHit.gameObject.SetActive(false);

                previewHits.Add(newHit);
            }
        }

        internal void AnalysisModeChange(int modeIndex, bool forceChange = false)
        {
            // validate mode change
            if ((int) currentMode == modeIndex && !forceChange)
            {
                return;
            }

            // cancel whatever the replay was doing
            CancelReplay();

            HitLines(false);

            currentMode = (RrtAnalysisModes) modeIndex;

            // hide old targets from the screen
            foreach (var target in targets)
            {
                if (target != null)
                {
                    target.gameObject.SetActive(false);
                }
            }
            // Hidden targets are removed from the list here, and multi-target mode refills the
            // list from the hits' parents.
            targets.Clear();

            // destroy old peview prefab if exists
            if (previewTarget != null)
            {
                Destroy(previewTarget.gameObject);
            }

            // spawn target
            if (currentMode == RrtAnalysisModes.SingleTarget)
            {
                // Single-target mode steps through the marker copies on the preview, so
                // inspect-all, replay and average hit are enabled and the average is drawn on the
                // preview.
                inspectingAll = false;

                analysisVCam.LookAt = defCameraLookAt.transform;
                analysisVCam.Follow = defCameraFollow.transform;
                
                SpawnTarget();

                // update selected hits
                selectedAnalyzables = new List<RrtAnalysisObject>(previewHits);

                // enable buttons
                uiManager.replayBtn.Interactable(true);
                uiManager.inspectAllBtn.Interactable(true);
                uiManager.averageHitBtn.Interactable(true);
                
                avgHitHolder = previewTarget.transform;
            }
            else if (currentMode == RrtAnalysisModes.MultiTarget)
            {
                // Each hit's parent is searched for an RrtTarget; a parent without one adds null,
                // which the hide loop above tolerates.
                foreach (var analyzable in data.analyzables)
                {
                    // Every hit adds its parent target to the list again, so one target may
                    // appear many times.
                    targets.Add(analyzable.transform.parent.GetComponent<RrtTarget>());
                }

                // update selected hits
                selectedAnalyzables = new List<RrtAnalysisObject>(data.analyzables);

                // disable some buttons
                uiManager.replayBtn.Interactable(false);
                uiManager.averageHitBtn.Interactable(false);
                uiManager.inspectAllBtn.Interactable(false);
            }

            // delegate data to inspected objects
            ValidateSelectedAnalyzables();

            // focus on first target, if there is a hit
            InspectObject(0);
            uiManager.UpdateModeSelector(modeIndex);
        }

        public override void InspectAll()
        {
            if (currentMode == RrtAnalysisModes.MultiTarget)
            {
                return;
            }

            base.InspectAll();
        }

        public override void InspectPrev()
        {
            // hide preview target if we are not inspecting all
            if (!inspectingAll)
            {
                // Hides the marker at the old index before the base moves it; InspectObject then
                // shows the new one.
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(false);
            }

            base.InspectPrev();
        }

        public override void InspectNext()
        {
            // hide preview target if we are not inspecting all
            if (!inspectingAll)
            {
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(false);
            }

            base.InspectNext();
        }

        public override void InspectObject(int index)
        {
            // The base chooses inspectedTarget and inspectedAnalyzable; this override then shows
            // the target and, in multi-target mode, points the camera at it.
            base.InspectObject(index);

            // handle target visibility changes
            if (inspectedTarget != null)
            {
                inspectedTarget.Show();

                // override camera targets
                if (currentMode == RrtAnalysisModes.MultiTarget)
                {
                    analysisVCam.LookAt = inspectedTarget.vCamLookAt.transform;
                    analysisVCam.Follow = inspectedTarget.vCamFollow.transform;
                }
            }

            // the list is empty when the round had no hit
            if (inspectedAnalyzable < selectedAnalyzables.Count)
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(true);
        }
    }
}
