/*
 * Drives the post-round analysis view, which has two modes. In single-target mode, one copy of the
 * selected target prefab is spawned and each hit of the round is cloned onto it. In multi-target
 * mode, the round's real targets and analysis objects are reused. StartAnalysisView turns on the
 * virtual camera and forces single-target mode. AnalysisModeChanged rebuilds the shared targets
 * and selectedAnalyzables lists. InspectNext and InspectPrev switch which clone is visible, and
 * InspectObject aims the camera. TransferHits needs previewTarget to exist first, because it
 * parents the clones to it.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Cinemachine;

using Sirenix.OdinInspector;
using Michsky.MUIP;
using AlraDor.Utility;

namespace AlraDor.Normetix
{
    public class RtmAnalysisManager : DrillAnalysisWithPenalties<
        RtmAnalysisObject,
        RtmAnalysisManager.RtmAnalysisBasicStats,
        RtmTarget,
        RtmAnalysisUIManager>
    {

        #region Custom Datatypes


        /// <summary>
        /// Declares no fields of its own, so all round data lives in the penalty base. This type
        /// gives the generic parameters a drill-specific stats type.
        /// </summary>
        public class RtmAnalysisBasicStats : DrillAnalysisDataPenalty
        {

            #region Basic Constructor

            /// <summary>
            /// Default Constructor of AnalysisData
            /// </summary>
            public RtmAnalysisBasicStats() : base() { }

            #endregion Basic Constructor

        }

        #endregion Custom Datatypes
        #region Analysis virtual functions



        #endregion Analysis virtual functions

        #region Public Variables

        #endregion Public Variables
        #region Public Functions



        /// <summary>
        /// The values match indices 0 and 1 of the analysis UI mode selector, which lists "Single
        /// target" then "Multi target". AnalysisModeChanged(int) casts that index straight to this
        /// enum.
        /// </summary>
        public enum RtmAnalysisType { SingleTarget, MultiTarget}

        /// <summary>
        /// Active only between StartAnalysisView and EndAnalysisView; InspectObject retargets its
        /// Follow and LookAt.
        /// </summary>
        [SerializeField]
        private CinemachineVirtualCamera analysisVCam;
        /// <summary>
        /// Parent transform for the single-target preview copy.
        /// </summary>
        [SerializeField]
        private GameObject targetSpawnPosition;
        /// <summary>
        /// Together with defaultCamPosLookAt, this is the camera framing used when nothing is
        /// inspected or the inspected entry is a miss.
        /// </summary>
        [SerializeField]
        private GameObject defaultCamPos;
        [SerializeField]
        private GameObject defaultCamPosLookAt;
        [SerializeField]
        private Transform showAllPosition;
        [SerializeField]
        private Transform showAllLookAt;

        /// <summary>
        /// Supplies the prefab for the single-target preview through GetSelectedTarget.
        /// </summary>
        [SerializeField]
        private RtmManager manager;

        /// <summary>
        /// Holds the spawned copy in single-target mode and is null in multi-target mode;
        /// TransferHits returns without cloning while it is null.
        /// </summary>
        public GameObject previewTarget;
        /// <summary>
        /// AnalysisModeChanged returns early when the requested mode equals this, so
        /// StartAnalysisView sets it to MultiTarget first to force a rebuild.
        /// </summary>
        private RtmAnalysisType currentAnalysisType;

        /// <summary>
        /// Entry point for the UI selector: index 0 maps to SingleTarget and 1 to MultiTarget.
        /// </summary>
        public void AnalysisModeChanged(int i)
        {
            AnalysisModeChanged((RtmAnalysisType)i);
        }
        public void AnalysisModeChanged(RtmAnalysisType type)
        {
            if ( type == currentAnalysisType)
            {
                return;
            }

            // Stops any replay and hides hit lines before the targets and analyzables they were
            // shown for are replaced.
            CancelReplay();
            HitLines(false);


            currentAnalysisType = type;

            if (previewTarget != null)
            {
                Destroy(previewTarget.gameObject);
            }

            // Earlier targets are only deactivated, not destroyed; in multi-target mode they are
            // the round's own targets.
            foreach (RtmTarget target in targets)
            {
                if(target != null)
                {
                    target.gameObject.SetActive(false);

                }
            }
            targets.Clear();
            previewTarget = null;
            selectedAnalyzables.Clear();




            if(currentAnalysisType == RtmAnalysisType.SingleTarget)
            {
                // The copy is converted to its analysis form and becomes the only entry in
                // targets. avgHitHolder is then pointed at it.
                previewTarget = Instantiate(manager.GetSelectedTarget(), targetSpawnPosition.transform);

                previewTarget.GetComponent<RtmTarget>().ConvertToAnalysisTarget();
                targets.Add(previewTarget.GetComponent<RtmTarget>());
                // Fills selectedAnalyzables index-for-index with data.analyzables, with clones for
                // hits and nulls for misses.
                TransferHits();
                avgHitHolder = previewTarget.transform;


                // The average-hit, replay, hit-line and inspect-all buttons are enabled only in
                // single-target mode and disabled in the multi-target branch below.
                uiManager.averageHitBtn.Interactable(true);
                uiManager.replayBtn.Interactable(true);
                uiManager.hitlinesBtn.Interactable(true);
                uiManager.inspectAllBtn.Interactable(true);
            }
            else
            {
                // One entry is added per analyzable, not per target, so a target hit three times
                // appears three times. An entry is null when a parent has no RtmTarget.
                foreach (RtmAnalysisObject analyzable in data.analyzables)
                {
                    targets.Add( analyzable.transform.parent.GetComponent<RtmTarget>());
                }
                // A new list is made so that later clears of selectedAnalyzables leave
                // data.analyzables untouched.
                selectedAnalyzables = new List<RtmAnalysisObject>(data.analyzables);
                uiManager.averageHitBtn.Interactable(false);
                uiManager.replayBtn.Interactable(false);
                uiManager.hitlinesBtn.Interactable(false);
                uiManager.inspectAllBtn.Interactable(false);

            }


            // Resets the inspected index before InspectNext picks the entry to show.
            inspectedAnalyzable = -1;


            InspectNext();



        }
        /// <summary>
        /// After the base teardown, turns off the analysis camera and destroys the single-target
        /// copy if one exists.
        /// </summary>
        public override void EndAnalysisView()
        {
            base.EndAnalysisView();
            analysisVCam.gameObject.SetActive(false);

            if(previewTarget != null)
            {
                Destroy(previewTarget);
            }
        }

        /// <summary>
        /// Returns false unchanged when the base refuses to start. Otherwise it always opens in
        /// single-target mode and sets the selector to index 0 so the UI matches.
        /// </summary>
        public override bool StartAnalysisView()
        {
            bool analysisStarted = base.StartAnalysisView();

            if (!analysisStarted)
            {
                return analysisStarted;
            }

            analysisVCam.gameObject.SetActive(true);


            currentAnalysisType = RtmAnalysisType.MultiTarget;
            AnalysisModeChanged(RtmAnalysisType.SingleTarget);
            uiManager.modeSelector.index = 0;
            uiManager.modeSelector.UpdateUI();

            return true;
        }

        /// <summary>
        /// Builds selectedAnalyzables from data.analyzables, leaving it empty when there is no
        /// preview or no hit at all. Example: [miss, hit, hit] becomes [null, clone, clone]. Each
        /// clone is parented to the preview, keeps its original local position and takes the scale
        /// of the first hit. It starts unhighlighted and hidden until inspected.
        /// </summary>
        public void TransferHits()
        {
            selectedAnalyzables.Clear();

            if(previewTarget == null)
            {
                return;
            }


            RtmAnalysisObject refTarget = data.analyzables.FirstOrDefault(x => x.isHit);
            if(refTarget == null)
            {
                return;
            }

            foreach (RtmAnalysisObject analyzable in data.analyzables)
            {
                if (!analyzable.isHit)
                {
                    selectedAnalyzables.Add(null);
                    continue;
                }

                // spawn copy inside target canvas singleTargetHolder 
                RtmAnalysisObject clone = Instantiate(analyzable,
                        previewTarget.transform);
                clone.transform.localPosition = analyzable.transform.localPosition;
                clone.transform.localScale = refTarget.transform.localScale;
                clone.Highlight(false);
                clone.gameObject.SetActive(false);
                selectedAnalyzables.Add(clone);
            }
        }


        /// <summary>
        /// After base registration, stores the current timer on the analyzable. When the list then
        /// holds exactly one entry, that time also becomes firstShootTime.
        /// </summary>
        private void RegisterAnalyzable(AnalyzableObjectBase sender)
        {
            base.RegisterAnalyzable(sender);
            RtmAnalysisObject analyzable = null;


            if (sender == null)
            { return; }


            if (sender is RtmAnalysisObject)
            {
                analyzable = sender as RtmAnalysisObject;
            }

            analyzable.timeWhenHit = timer;
            if (data.analyzables.Count == 1)
            {
                data.firstShootTime = timer;
            }

        }
        /// <summary>
        /// Destroys the previous round's analysis objects, empties their list, sets data to null
        /// and zeroes the timer.
        /// </summary>
        public void ActivateAnalysis()
        {
            foreach (RtmAnalysisObject analyzable in data.analyzables)
            {
                if (analyzable != null)
                {
                    Destroy(analyzable.gameObject);
                }
            }

            data.analyzables.Clear();
            data = null;
            timer = 0;

        }
        public void DeactivateAnalysis()
        {
            registrationOverride = true;
        }





        /// <summary>
        /// After the base step, hides every clone unless all are being inspected, and reactivates
        /// the targets in single-target mode. It then shows the clone at the current index. Null
        /// entries stand for misses, so nothing becomes visible for them.
        /// </summary>
        public override void InspectPrev()
        {
            base.InspectPrev();


            if (!inspectingAll)
            {
                foreach (RtmAnalysisObject obj in selectedAnalyzables)
                {
                    obj?.gameObject.SetActive(false);
                }

            }

            if(currentAnalysisType == RtmAnalysisType.SingleTarget)
            {
                foreach (RtmTarget target in targets)
                {
                    target?.gameObject.SetActive(true);
                }

            }



            if (selectedAnalyzables.Count > 0)
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(true);

        }
        /// <summary>
        /// Same visibility handling as InspectPrev, applied after the base steps forward.
        /// </summary>
        public override void InspectNext()
        {

            base.InspectNext();


            if (!inspectingAll)
            {

                foreach (RtmAnalysisObject obj in selectedAnalyzables)
                {
                    obj?.gameObject.SetActive(false);
                }

            }

            if (currentAnalysisType == RtmAnalysisType.SingleTarget)
            {
                foreach (RtmTarget target in targets)
                {
                    target?.gameObject.SetActive(true);
                }

            }

            if (selectedAnalyzables.Count > 0)
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(true);


        }

        /// <summary>
        /// Does nothing in multi-target mode, where the inspect-all button is also disabled.
        /// </summary>
        public override void InspectAll()
        {
            if (currentAnalysisType == RtmAnalysisType.MultiTarget)
            { return; }
            base.InspectAll();
        }
        #endregion Public Functions
        #region Unity functions



        #endregion Unity functions
        #region Private Functions


        /// <summary>
        /// Returns the live data object itself, so changes made by the caller affect the analysis.
        /// </summary>
        internal RtmAnalysisBasicStats GetStats()
        {
            return data;
        }
        /// <summary>
        /// With nothing inspected, or a miss, the camera falls back to its default position and
        /// look-at point. Otherwise it frames the inspected target through that target's own follow and look-at
        /// anchors.
        /// </summary>
        public override void InspectObject(int i)
        {
            base.InspectObject(i);

            if (inspectedTarget == null)
            {
                analysisVCam.Follow = defaultCamPos.transform;
                analysisVCam.LookAt = defaultCamPosLookAt.transform;
                return;
            }

            // selectedAnalyzables is read at inspectedAnalyzable, so it must hold an entry at that
            // index whenever a target is inspected.
            if (selectedAnalyzables[inspectedAnalyzable] == null || !selectedAnalyzables[inspectedAnalyzable].isHit)
            {
                analysisVCam.Follow = defaultCamPos.transform;
                analysisVCam.LookAt = defaultCamPosLookAt.transform;
                return;
            }

            // Frames the shot through anchors provided by the target itself.
            analysisVCam.Follow = inspectedTarget.vCamFollow.transform;
            analysisVCam.LookAt = inspectedTarget.vCamLookAt.transform;
        }

        #endregion Private Functions


    }
}
