/*
 * Records which appearing-target objects were hit during a drill and lets the player step through
 * them afterwards in an analysis view. Each object raised through the static registration event
 * gets the current timer value and is added once to data.analyzables, and the first one also sets
 * FirstShootTime. StartAnalysisView switches to multi-target mode, turns on the analysis camera
 * and shows the first hit. SwitchMode flips between showing the originals on their shelves and
 * showing copies parented to a spawned preview target. The inspect methods share
 * currentlyInspectedObject, inspectingAll and selectedAnalyzables, so the index must stay inside
 * the list the current mode uses.
 */
using System;
using System.Collections.Generic;
using AlraDor.Independent;
using AlraDor.Utility;
using Michsky.MUIP;
using TMPro;
using UnityEngine;
using AlraDor.Normetix.AppearingTargets;
using Cinemachine;
using static AlraDor.Independent.UIManager;


namespace AlraDor.Normetix.AppearingTargets
{
    /// <summary>
    /// Analysis component for the appearing targets drill.
    /// Use the <see cref="AptAnalysisObject"/> to record shot timing, effectively target object
    /// </summary>
    public class AptAnalysisManager : DrillAnalysisWithPenalties
        <AptAnalysisObject, AptAnalysisManager.AptAnalysisData, AptTarget, AptAnalysisUIManager>
    {
        #region Classes

        /// <summary>
        /// Analysis data to carry over with this analysis. Add any any fields with this class.
        /// </summary>
        public class AptAnalysisData : DrillAnalysisDataPenalty
        {
            #region PrivateRegion

            /// <summary>
            /// Set only when the first analysis object registers, so it stays 0 until something is
            /// hit.
            /// </summary>
            private float _firstShootTime;
            #endregion

            #region Properties

            public float FirstShootTime
            {
                get { return _firstShootTime; }
                set { _firstShootTime = value; }
            }

            private int _selfDeactivated;
            public int SelfDeactivatedTargets
            {
                get { return _selfDeactivated; }
                set { _selfDeactivated = value; }
            }

            #endregion

            public AptAnalysisData() : base()
            {
                // Each data instance starts with its own empty list, which the registration
                // handler appends to.
                analyzables = new List<AptAnalysisObject>();
            }
        }

        #endregion

        #region Delegate

        /// <summary>
        /// SwitchMode casts its int argument to this enum, so 0 is MultiTarget and 1 is
        /// SingelTarget; callers passing indices must keep this order.
        /// </summary>
        public enum AptAnalysisMode
        {
            MultiTarget,
            SingelTarget
        }

        #endregion

        #region SerializedFields

        [SerializeField] private List<GameObject> shelfLookAtPoints = new List<GameObject>();

        [SerializeField] private CinemachineVirtualCamera analysisCam;
        [SerializeField] private GameObject previewTarget;
        [SerializeField] private Transform previewSpawnPos;

        #endregion

        #region PublicVariables

        #endregion

        #region Events
        /// <summary>
        /// A handler returns the shelf object for a shelf index. Callers read .transform from the
        /// result to aim the analysis camera, so a listener returning a live object is needed
        /// whenever the camera is aimed.
        /// </summary>
        public delegate GameObject OnShelfLookatRequested(int index);
        public static event OnShelfLookatRequested e_OnShelfLookatRequested;

        #endregion

        #region PrivateVariables

        /// <summary>
        /// Currently inspected object index
        /// </summary>
        private int currentlyInspectedObject;

        /// <summary>
        /// Last inspected object
        /// </summary>
        private GameObject lastInspectedObject;

        /// <summary>
        /// In single-target mode the copies of the hit objects are parented to this instance, so
        /// destroying it removes the copies with it.
        /// </summary>
        private GameObject singleTargetInstance;

        /// <summary>
        /// Currently active mode
        /// </summary>
        private AptAnalysisMode currentMode;

        private bool countTime;

        #endregion
        #region UnityFunctions

        /// <summary>
        /// The subscription is to a static event, so OnDestroy removes it again to keep the event
        /// from calling a destroyed manager.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            //register for analysis objects
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += OnReceivedAnalysisObject;
        }

        private void OnDestroy()
        {
            base.OnDestroy();
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= OnReceivedAnalysisObject;
        }

        #endregion

        #region Functions

        /// <summary>
        /// When we receive a registered analysis object, record the time it was hit.
        /// <seealso cref="AnalyzableObjectBase"/>
        /// </summary>
        /// <param name="shootObject">registered analysis object, expected to be an <see cref="AptAnalysisObject"/></param>
        private void OnReceivedAnalysisObject(AnalyzableObjectBase shootObject)
        {
            // Registration is expected to pass AptAnalysisObject instances. The Contains check
            // stops a repeated registration from overwriting the hit time or adding a duplicate.
            var aptObject = shootObject as AptAnalysisObject;
            if (data.analyzables.Contains(aptObject)) return;
            aptObject.timeWhenHit = timer;

            data.analyzables.Add(aptObject);

            // A count of 1 means this is the first registered hit. For example, hits at timer 2.4
            // and 3.1 give FirstShootTime 2.4.
            if (data.analyzables.Count == 1)
            {
                data.FirstShootTime = timer;
            }
        }

        public void SwitchMode(int index)
        {
            currentMode = (AptAnalysisMode)index;
            //stop any transitions
            CancelReplay();
            HitLines(false);
            // A preview target left from an earlier single-target switch goes with its copies,
            // whichever mode is chosen.
            if(singleTargetInstance !=null)Destroy(singleTargetInstance.gameObject);
            if (currentMode == AptAnalysisMode.MultiTarget)
            {
                // In multi-target mode selectedAnalyzables holds the originals, not copies, so the
                // destroy loop destroys only copies left from single-target mode.
                foreach (var target in selectedAnalyzables)
                {
                    if (!data.analyzables.Contains(target))
                        Destroy(target.gameObject);
                }
                selectedAnalyzables.Clear();

                foreach (var target in data.analyzables)
                {
                    target.gameObject.SetActive(true);
                }

                uiManager.averageHitBtn.Interactable(false);
                // A new list holding the same originals, so a later Clear on selectedAnalyzables
                // leaves data.analyzables intact.
                selectedAnalyzables = new List<AptAnalysisObject>(data.analyzables);
            }
            else
            {
                foreach (var target in data.analyzables)
                {
                    target.gameObject.SetActive(false);
                }

                uiManager.averageHitBtn.Interactable(true);
                // Single-target mode always aims the camera at shelf 0.
                analysisCam.LookAt = e_OnShelfLookatRequested?.Invoke(0).transform;

                singleTargetInstance = Instantiate(previewTarget, previewSpawnPos);
                avgHitHolder = singleTargetInstance.transform;

                selectedAnalyzables.Clear();
                foreach (var target in data.analyzables)
                {
                    // Each copy keeps the original's local position, now relative to the preview
                    // target, so the hit pattern is laid out on the preview target. There is one
                    // copy per original, so both lists have the same count.
                    var copy = Instantiate(target, Vector3.zero, Quaternion.identity, singleTargetInstance.transform);
                    copy.transform.localPosition = target.transform.localPosition;
                    selectedAnalyzables.Add(copy);
                }
            }

            if (inspectingAll)
            {
                InspectAll();
            }
            else
            {
                // The view restarts at the first hit of the newly chosen list.
                currentlyInspectedObject = 0;
                InspectObject(currentlyInspectedObject);
            }

            uiManager.UpdateAnalysisMode(index);
        }

        public override void InspectAll()
        {
            // The flag flips on every call, so one button turns showing all on and off.
            inspectingAll = !inspectingAll;

            // The flag has already flipped, so with an empty list the call only toggles the state.
            if (selectedAnalyzables.Count == 0) return;

            // Every item is shown or hidden to match the new flag state and loses its highlight,
            // then the current item is shown and highlighted again.
            foreach (var item in selectedAnalyzables)
            {
                item.gameObject.SetActive(inspectingAll);
                item.Highlight(false);   //dont highlight all
            }

            // The null-conditional does not guard the index; an out-of-range
            // currentlyInspectedObject throws.
            selectedAnalyzables[currentlyInspectedObject]?.gameObject.SetActive(true);
            selectedAnalyzables[currentlyInspectedObject]?.Highlight(true);

            uiManager.UpdateAnalyzedHit(currentlyInspectedObject);
        }

        public override bool StartAnalysisView()
        {
            var result = base.StartAnalysisView();
            // If the base refuses to start, nothing here is changed.
            if (!result) return result;

            //start in multi target mode
            SwitchMode(0);
            // SwitchMode(0) activates all originals, and the loop below hides them again so that
            // only the first hit, shown by InspectObject(0), stays visible.
            analysisCam.gameObject.SetActive(true);

            foreach (var target in data.analyzables)
            {
                target.gameObject.SetActive(false);
            }

            if(data.analyzables.Count > 0)
                InspectObject(0);

            return result;
        }

        public override void EndAnalysisView()
        {
            base.EndAnalysisView();
            // The camera is aimed back at shelf 0 before it is turned off, so the next view starts
            // there.
            analysisCam.LookAt = e_OnShelfLookatRequested?.Invoke(0).transform;

            analysisCam.gameObject.SetActive(false);

            // In multi-target mode these are the originals, which are only hidden. In
            // single-target mode they are copies, which are destroyed with the preview target
            // below.
            foreach (var target in selectedAnalyzables)
            {
                target.gameObject.SetActive(false);
            }
            if (singleTargetInstance != null) Destroy(singleTargetInstance.gameObject);
            selectedAnalyzables.Clear();
        }

        /// <summary>
        /// Inspect the next object in the queue
        /// </summary>
        public override void InspectNext()
        {
            // Wraps forward. With 3 hits, index 2 becomes 3 and is reset to 0.
            currentlyInspectedObject += 1;
            if (currentlyInspectedObject >= data.analyzables.Count) currentlyInspectedObject = 0;
            if (currentlyInspectedObject < 0) currentlyInspectedObject = 0;

            InspectObject(currentlyInspectedObject);
        }

        /// <summary>
        /// Inspect the previous object in the queue
        /// </summary>
        public override void InspectPrev()
        {
            // Wraps backward. With 3 hits, index 0 becomes -1 and is set to 2. The count of
            // data.analyzables also fits the copies list, because it holds one copy per original.
            currentlyInspectedObject -= 1;
            if (currentlyInspectedObject >= data.analyzables.Count) currentlyInspectedObject = 0;
            if (currentlyInspectedObject < 0) currentlyInspectedObject = data.analyzables.Count - 1;

            InspectObject(currentlyInspectedObject);
        }

        /// <summary>
        /// Inspect the object at the given index and highlight it.
        /// When inspecting all, the other objects stay visible.
        /// </summary>
        public override void InspectObject(int index)
        {
            CancelReplay();

            List<AptAnalysisObject> items = null;
            // The same index names the same hit in both lists, because the copies are added in the
            // same order as the originals.
            if (currentMode == AptAnalysisMode.MultiTarget)
                items = data.analyzables;
            else
                items = selectedAnalyzables;

            // Unless all objects are being shown, the previous object and every other item are
            // hidden. Highlights are cleared in both cases, so only the chosen item ends up
            // highlighted.
            if (!inspectingAll)
                if (lastInspectedObject != null)
                    lastInspectedObject?.SetActive(false);


            foreach (var item in items)
            {
                if (!inspectingAll)
                    item.gameObject.SetActive(false);
                item.Highlight(false);
            }

            items[index].gameObject.SetActive(true);
            items[index].Highlight(true);

            lastInspectedObject = items[index].gameObject;
            // The camera follows the hit's shelf only in multi-target mode and only when
            // shelfIndex is not negative. Otherwise it keeps its current target.
            if (currentMode == AptAnalysisMode.MultiTarget
                && data.analyzables[index].shelfIndex >=0)
                    analysisCam.LookAt = e_OnShelfLookatRequested?.Invoke(data.analyzables[index].shelfIndex).transform;

            uiManager.UpdateAnalyzedHit(index);
        }

        #endregion

    }
}
