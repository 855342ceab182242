/*
 * Drives the analysis view that follows a target-thrower run. It places the recorded hit markers
 * either on one freshly instantiated preview target or on all thrown targets, and it steers a
 * Cinemachine virtual camera to the item being inspected. StartAnalysisView always opens in
 * SingleTarget mode, and ChangeMode, called from the UI selector, rebuilds selectedAnalyzables for
 * the other mode. Each Inspect override calls the base first, then aims the camera at
 * inspectedTarget's follow and lookAt points, or falls back to cameraBasePositon and
 * defaultLookAt. The preview target is destroyed when analysis ends, when the view closes, or when
 * the mode switches to MultiTarget.
 */
using System.Collections.Generic;
using Cinemachine;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class TtrAnalysisManager : 
        DrillAnalysisBase<TtrAnalyzableObject, TtrAnalysisManager.TtrAnalysisData, TtrTarget, TtrAnalysisUIManager>
    {
        /// <summary>
        /// Values equal the mode selector's indices, because TtrAnalysisUIManager builds its items
        /// from Enum.GetNames in this order and passes the index straight to ChangeMode.
        /// </summary>
        public enum AnalysisMode { SingleTarget = 0, MultiTarget = 1}
        
        [SerializeField] private TtrManager manager;
        
        [SerializeField] private Transform analyzablePreviewTarget;
        [SerializeField] private CinemachineVirtualCamera analysisVCam;
        [SerializeField] private Transform cameraBasePositon;

        /// <summary>
        /// A bare GameObject created in Awake. It is the camera's LookAt whenever no specific hit
        /// target is inspected.
        /// </summary>
        private GameObject defaultLookAt;
        
        
        private AnalysisMode analysisMode;
        /// <summary>
        /// A clone of the current target prefab, used only in SingleTarget mode. It carries cloned
        /// hit markers as children.
        /// </summary>
        public GameObject previewTarget;
        
        /// <summary>
        /// Adds hit and miss counters to the base data. TtrManager increments them once per
        /// resolved target in OnTargetHit and OnTargetMissed.
        /// </summary>
        public class TtrAnalysisData : DrillAnalysisBaseData
        {
            public int totalTargetsHit;
            public int totalTargetsMissed;
        }        
        

        private void Awake()
        {
            base.Awake();
            // Requires cameraBasePositon to be assigned. The point sits one unit further along z
            // than the base position; for example, a base at (0, 1.6, -5) gives a look-at point of
            // (0, 1.6, -4), so the fallback view faces straight along +z.
            defaultLookAt = new GameObject();
            defaultLookAt.transform.position = new Vector3(cameraBasePositon.position.x, cameraBasePositon.position.y,
                cameraBasePositon.position.z + 1f);
        }
        
        
        
        

        /// <summary>
        /// Returns early when the mode is already active, so reselecting the same selector item
        /// does not rebuild the markers or the preview. The cast is unchecked, and any value other
        /// than 0 takes the MultiTarget branch.
        /// </summary>
        internal void ChangeMode(int modeIndex)
        {
            if((int)analysisMode == modeIndex) return;
            analysisMode = (AnalysisMode)modeIndex;
            ChangeSelectedAnalyzables(analysisMode);
            
        }

        /// <summary>
        /// Rebuilds selectedAnalyzables for a mode. In SingleTarget mode it hides the thrown
        /// targets, spawns one preview target, freezes it, and clones every hit marker onto it. In
        /// MultiTarget mode it shows the real targets and markers. In both modes it then restarts
        /// inspection.
        /// </summary>
        private void ChangeSelectedAnalyzables(AnalysisMode mode)
        {
            analysisMode = mode;
            // With no analyzables the mode field is still updated, but the previous selection and
            // the camera are left as they were.
            if (data.analyzables.Count == 0) return;
            
            //reset the previous selected analyzables
            foreach (TtrAnalyzableObject analyzable in selectedAnalyzables)
                if (analyzable != null) analyzable.gameObject.SetActive(false);
            // Clones made in SingleTarget mode are only hidden and unlisted here. They are removed
            // with previewTarget, because destroying a GameObject also destroys its children.
            selectedAnalyzables.Clear();
            

            if (mode == AnalysisMode.SingleTarget)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = null;
                foreach (TtrTarget target in targets)
                {
                    if (target != null) target.gameObject.SetActive(false);
                }

                // Uses the same prefab index that TtrManager spawns with, so the preview matches
                // the thrown targets. It is placed as a child of analyzablePreviewTarget.
                previewTarget =
                    Instantiate(manager.TargetPrefabs[manager.config.targetIndex], analyzablePreviewTarget).gameObject;
                
                analysisVCam.LookAt = previewTarget.GetComponent<TtrTarget>().lookAt.transform;
                // Gravity, velocity and CustomGravity are all switched off so the preview stays
                // where it was placed.
                if (previewTarget.TryGetComponent(out Rigidbody rb))
                {
                    rb.useGravity = false;
                    rb.velocity = Vector3.zero;
                }
                if(previewTarget.TryGetComponent(out CustomGravity cG))
                    cG.useCustomGravity = false;

                // Keeps exactly one entry per analyzable so that indices line up with
                // data.analyzables. For example, markers [hit, miss, hit] become [clone, null,
                // clone], and the null slots make the Inspect methods show the fallback view.
                for (int i = 0; i < data.analyzables.Count; i++)
                {
                    if (data.analyzables[i].isHit)
                    {
                        TtrAnalyzableObject t =
                            Instantiate(data.analyzables[i], previewTarget.transform);
                        t.gameObject.SetActive(true);
                        // Reuses the original marker's local position as the clone's position
                        // relative to previewTarget.
                        t.transform.localPosition = data.analyzables[i].transform.localPosition;
                        selectedAnalyzables.Add(t);
                    }
                    else
                    {
                        selectedAnalyzables.Add(null);
                    }
                }
            }
            else
            {
                foreach (TtrTarget t in targets)
                {
                    t.gameObject.SetActive(true);
                    if (t.TryGetComponent(out CustomGravity cG))
                        cG.useCustomGravity = false;
                }
                foreach(TtrAnalyzableObject analyzable in data.analyzables)
                    analyzable.gameObject.SetActive(true);
                // A copy is made so that the Clear at the start of the next mode change does not
                // empty data.analyzables itself.
                selectedAnalyzables = new List<TtrAnalyzableObject>(data.analyzables);
                
                if (previewTarget != null) Destroy(previewTarget.gameObject);

            }
            
            // -1 puts the cursor before the first entry, and InspectNext steps on from there.
            inspectedAnalyzable = -1;
            InspectNext();
        }
        
        

        internal override void AnalysisOver()
        {
            base.AnalysisOver();
            if (previewTarget != null) Destroy(previewTarget.gameObject);
            

            
        }
        
        
        
        /// <summary>
        /// Work is done only when the base reports that the view started. The method calls
        /// ChangeSelectedAnalyzables directly, bypassing ChangeMode's same-mode check, so the
        /// preview is rebuilt on every opening.
        /// </summary>
        public override bool StartAnalysisView()
        {
            
            bool started = base.StartAnalysisView();
            if (started)
            {
                ChangeSelectedAnalyzables(AnalysisMode.SingleTarget);
                InspectObject(0);
                analysisVCam.gameObject.SetActive(true);
                analysisVCam.Follow = cameraBasePositon;
            }
            return started;
        }


        /// <summary>
        /// Closes the view by destroying the preview target and disabling the analysis camera.
        /// </summary>
        public override void EndAnalysisView()
        {
            base.EndAnalysisView();
            if (previewTarget != null) Destroy(previewTarget.gameObject);
            analysisVCam.gameObject.SetActive(false);
        }


        /// <summary>
        /// The camera rule used here is repeated in InspectPrev and InspectObject and must be
        /// changed in all three. A null slot (a miss in SingleTarget mode) or a marker that was not
        /// hit gives the fallback view; otherwise the camera follows the inherited inspectedTarget.
        /// </summary>
        public override void InspectNext()
        {
            base.InspectNext();
            if(selectedAnalyzables.Count==0) return;
            
            // Indexes directly with inspectedAnalyzable, so this relies on the base keeping it
            // between 0 and Count-1 once the list is non-empty.
            if(selectedAnalyzables[inspectedAnalyzable]==null)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
                return;
            }
            // In MultiTarget mode the list holds the original markers, misses included, so the
            // isHit test is what sends misses to the fallback view.
            if (!selectedAnalyzables[inspectedAnalyzable].isHit)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
                return;
            }
            
            if (inspectedTarget != null)
            {
                analysisVCam.Follow = inspectedTarget.follow.transform;
                analysisVCam.LookAt = inspectedTarget.lookAt.transform;
            }
            else
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
            }
        }
        
        /// <summary>
        /// Shows the overview: the camera goes to the base position and fallback look-at point, and
        /// in MultiTarget mode every thrown target is made visible.
        /// </summary>
        public override void InspectAll()
        {
            base.InspectAll();
            analysisVCam.Follow = cameraBasePositon;
            analysisVCam.LookAt = defaultLookAt.transform;
            if (analysisMode == AnalysisMode.MultiTarget)
            {
                foreach (TtrTarget ttrTarget in targets)
                {
                    ttrTarget.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Applies the same camera rule as InspectNext after the base steps backwards.
        /// </summary>
        public override void InspectPrev()
        {
            base.InspectPrev();
            
            if(selectedAnalyzables.Count==0) return;
            
            if(selectedAnalyzables[inspectedAnalyzable]==null)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
                return;
            }
            
            if (!selectedAnalyzables[inspectedAnalyzable].isHit)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
                return;
            }
            
            if (inspectedTarget != null)
            {
                analysisVCam.Follow = inspectedTarget.follow.transform;
                analysisVCam.LookAt = inspectedTarget.lookAt.transform;
            }
            else
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
            }
            
        }

        /// <summary>
        /// Applies the same camera rule as InspectNext after the base jumps to index i.
        /// StartAnalysisView uses it with index 0.
        /// </summary>
        public override void InspectObject(int i)
        {
            base.InspectObject(i);
            if(selectedAnalyzables.Count==0) return;
            
            if(selectedAnalyzables[inspectedAnalyzable]==null)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
                return;
            }
            if (!selectedAnalyzables[inspectedAnalyzable].isHit)
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
                return;
            }
            
            if (inspectedTarget != null)
            {
                analysisVCam.Follow = inspectedTarget.follow.transform;
                analysisVCam.LookAt = inspectedTarget.lookAt.transform;
            }
            else
            {
                analysisVCam.Follow = cameraBasePositon;
                analysisVCam.LookAt = defaultLookAt.transform;
            }
            
        }
    }
}
