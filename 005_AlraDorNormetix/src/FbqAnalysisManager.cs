/*
 * Records shots per stage of a course and lets the player review them afterwards. ResetForNewStage
 * appends a stage record, and OnShot files each shot as a hit or a miss into the most recently
 * appended record. For review, SelectStage picks a record, shows only its target, copies its shots
 * into the selected list and restarts inspection. ActivateOnlyCurrentTarget then scales and raises
 * that target and makes it the frame for the average-hit position. Awake wires two stage handler
 * events: one hides secondary analyzables when a stage finishes, and the other sums all records
 * into a course result.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqAnalysisManager : DrillAnalysisBase<FbqAnalysisObject, FbqAnalysisManager.FbqAnalysisData, FbqTarget, FbqAnalysisUIManager>
    {
        public delegate void FbqAnalysisEvent();
        [SerializeField] [Min(0.1f)]
        private Vector3 inspectionTargetScale = new Vector3(1f,1f,1f);
        [SerializeField]
        private Vector3 inspectionAnalyzableScale = new Vector3(0.04f, 0.04f, 0.04f);
        [SerializeField]
        private float targetInspectionElevation = 1.3f;

        /// <summary>
        /// This event is static, so its subscribers are shared across instances and are raised for
        /// hits recorded by any of them.
        /// </summary>
        public static event FbqAnalysisEvent e_OnTargetHit;

        /// <summary>
        /// The stage record being reviewed, set only by SelectStage. It differs from
        /// CurrentStageData, which is the latest appended record.
        /// </summary>
        private FbqStageAnalysisData currentStageData;



        private void Awake()
        {
            base.Awake();

            FbqStageHandler.e_OnRequestCourseResult += GetCourseResult;
            FbqStageHandler.e_OnStageFinished += GetOnStageFinished;
        }


        void OnDestroy()
        {
            base.OnDestroy();

            FbqStageHandler.e_OnRequestCourseResult -= GetCourseResult;
            FbqStageHandler.e_OnStageFinished -= GetOnStageFinished;
        }

       

       

        protected override void OnShot(FbqAnalysisObject analyzable)
        {
            base.OnShot(analyzable);

            // ResetForNewStage must have run at least once before this point, since
            // CurrentStageData is null while no stage record exists.
            if (analyzable.isHit)
            {             
                data.CurrentStageData.shotsHit++;
                
                if(e_OnTargetHit != null)
                {
                    e_OnTargetHit();
                }
                
            }
            else
            {
                data.CurrentStageData.shotsMissed++;
            }

            data.CurrentStageData.analyzables.Add(analyzable);
        }

        /// <summary>
        /// The index is a position in stageAnalysisData, the same order FillStageSelector uses to
        /// list stage names. It is turned into that record's stage and substage numbers.
        /// </summary>
        public void SelectStage(int analysisIndex)
        {
            SelectStage(this.data.stageAnalysisData[analysisIndex].stageIndex,
                        this.data.stageAnalysisData[analysisIndex].substageIndex);
        }

        public void SelectStage(int stageIndex, int substageIndex)
        {
            FbqStageAnalysisData chosenStage = null;

            // The first record matching both numbers wins, so a later duplicate cannot be selected
            // this way.
            foreach(var stageData in this.data.stageAnalysisData)
            {
                if(stageData.stageIndex == stageIndex && stageData.substageIndex == substageIndex)
                {
                    chosenStage = stageData;
                    break;
                }
            }

            if(chosenStage==null)
            {
                Debug.LogError("Stage not found");
                return;
            }

            this.currentStageData = chosenStage;
            
            selectedAnalyzables.Clear();
            // The selected list is a copy, so changing it does not alter the shots stored in the
            // stage record.
            selectedAnalyzables = new List<FbqAnalysisObject>(currentStageData.analyzables);
            

            // Targets are matched by their own stage and substage numbers, separately from the
            // records' target references.
            foreach (var target in targets)
            {
                if (target.stageIndex == stageIndex && target.substageIndex==substageIndex)
                {
                    target.gameObject.SetActive(true);
                }
                else
                {
                    target.gameObject.SetActive(false);
                }
            }

            this.ActivateOnlyCurrentTarget();

            // The inspected index is reset before InspectNext so that it does not carry over from
            // the previously selected stage.
            inspectedAnalyzable = -1;
            InspectNext();

            // Hit lines and the average hit are redrawn only if they were already showing, so they
            // follow the new selection.
            if(this.hitLinesAreActive)
            {
                HitLines(true);
            }

            if(averageHitObject!=null)
            {
                AverageHit(true);
            }
        }

        public override void OnNoAvailableAnalyzableForInspection()
        {
            base.OnNoAvailableAnalyzableForInspection();

            ActivateOnlyCurrentTarget();
        }

        void ActivateOnlyCurrentTarget()
        {
            // Every recorded stage's target is hidden before the current one is shown, so earlier
            // targets do not stay visible.
            foreach (var stageData in this.data.stageAnalysisData)
            {
                if (stageData.target != null)
                {
                    stageData.target.gameObject.SetActive(false);
                }
            }

            var currentTarget = this.currentStageData.target;
            
            currentTarget.gameObject.SetActive(true);

            if (currentTarget != null)
            {
                currentTarget.transform.localScale = this.inspectionTargetScale;
                
                //NOTE: This elevates the target so it is more easily inspected from the box.
                currentTarget.transform.position = new Vector3( 
                                                               currentTarget.transform.position.x,
                                                               this.targetInspectionElevation, 
                                                               currentTarget.transform.position.z 
                                                              );
            }

            currentTarget.ActivateAnalysisPosition();


            // Only the selected stage's analyzables get the inspection scale.
            foreach (var analyzable in selectedAnalyzables)
            {
                analyzable.SetScale(this.inspectionAnalyzableScale);
            }

            // The current target's transform becomes the reference frame that
            // GetHitAveragePosition works in.
            avgHitHolder = currentTarget.transform;
        }

        protected override Vector2 GetHitAveragePosition()
        {
            // Hit positions are averaged in the target's local space with z dropped; for example,
            // local points (1, 2) and (3, 0) give (2, 1). ActivateOnlyCurrentTarget must have set
            // avgHitHolder first.
            Vector2 averagePosition = Vector2.zero;

            foreach (var analyzable in selectedAnalyzables)
            {
                averagePosition += (Vector2)avgHitHolder.InverseTransformPoint(analyzable.transform.position);
            }

            averagePosition /= selectedAnalyzables.Count;

            return averagePosition;
        }


        /// <summary>
        /// Called by FbqStageHandler when it gets to a new substage.
        /// </summary>
        public void ResetForNewStage(string stageName, int stageIndex, int substageIndex, FbqTarget target)
        {    
            // Each call appends a record that becomes CurrentStageData, so later shots go to this
            // stage, and the elapsed time and the timer restart from zero.
            FbqStageAnalysisData analysisOfStage = new FbqStageAnalysisData();
            analysisOfStage.stageName = stageName;
            analysisOfStage.stageIndex = stageIndex;
            analysisOfStage.substageIndex = substageIndex;
            analysisOfStage.target = target;
            
            data.time = 0;
            timer = 0;

            data.stageAnalysisData.Add(analysisOfStage);
        }



        void GetOnStageFinished()
        {
           
            // Turns off the secondary analyzables gathered in the data once the stage handler
            // reports a finished stage.
            foreach (var item in data.secondaryAnalyzables)
            {
                item.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Returns the final result to determine if the shooter passed
        /// </summary>
        private CourseResult GetCourseResult()
        {
            // For example, one record with 4 hits and 1 miss and another with 3 hits and 2 misses
            // give 7 hits, 3 misses and 10 shots fired.
            CourseResult result = new CourseResult();

            foreach(var stage in this.data.stageAnalysisData )
            {
                result.shotsHit += stage.shotsHit;
                result.shotsMissed += stage.shotsMissed;
            }

            result.shotsFired = result.shotsMissed + result.shotsHit;

            return result;
        }



        public override void OnSelectedAnalyzableChanged(int index)
        {
            base.OnSelectedAnalyzableChanged(index);
        }

        public override string GenerateGeneralDataText()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"Total shots: {data.totalShots}");
            builder.AppendLine($"Total hits: {data.totalHits}");
            builder.AppendLine($"Total misses: {data.totalShotsMissed}");
            // For example, a HitPercentage of 0.8 is written as "80.00%".
            builder.AppendLine($"Hit percentage: {(data.HitPercentage*100f).ToString("F2")}%");

            return builder.ToString();
        }

        public class FbqAnalysisData : DrillAnalysisBaseData
        {
            /// <summary>
            /// The list that holds the data of all stages.
            /// </summary>
            public List<FbqStageAnalysisData> stageAnalysisData = new List<FbqStageAnalysisData>();

            /// <summary>
            /// Returns the latest appended record, or null before any stage has started; OnShot
            /// writes into it.
            /// </summary>
            public FbqStageAnalysisData CurrentStageData
            {
                get
                {
                    if (this.stageAnalysisData.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return this.stageAnalysisData[this.stageAnalysisData.Count - 1];
                    }
                }
            }
        }

        public class FbqStageAnalysisData
        {
            /// <summary>
            /// Computed on each read, so the value always equals the sum of the two counters.
            /// </summary>
            public int ShotsFired
            {
                get
                {
                    return this.shotsHit + this.shotsMissed;
                }
            }

            internal FbqTarget target;
            public string stageName;
            public int shotsHit;
            public int shotsMissed;

            internal int stageIndex;
            internal int substageIndex;

            /// <summary>
            /// Shots recorded in this stage, in the order they were made; SelectStage copies this
            /// list for review.
            /// </summary>
            internal List<FbqAnalysisObject> analyzables = new List<FbqAnalysisObject>();
        }
    }
}
