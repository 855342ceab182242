/*
 * Runs the course as a queue of substages. StartCourse fills the queue with all substages, or with
 * one chosen by ID, spawns the target for the head substage and asks for the intermission screen;
 * NextStage then dequeues and loads that substage. A loaded stage ends when OnShot reaches its
 * shot limit or Update runs out its time limit. FinishStage then either ends the course, when
 * nothing is queued, or swaps to the next target after a short pause. All outside communication
 * goes through static events, including the request for the course result.
 */
using AlraDor.NormetixCore;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqStageHandler : MonoBehaviour
    {
        public delegate void OnGeneralEvent();
        public delegate void OnRequestCourse(CourseResult courseResult);
        public delegate FbqTarget OnTargetSpawnRequest(FbqTargetSpawnOptions options);
        public delegate CourseResult OnRequestCourseResult();

        public static event OnTargetSpawnRequest e_OnTargetSpawnRequest;
        public static event OnRequestCourse e_OnAllStagesFinished;
        public static event OnGeneralEvent e_OnStageFinished;
        public static event OnGeneralEvent e_OnStageStarted;
        public static event OnGeneralEvent e_OnStageLoaded;
        public static event OnGeneralEvent e_OnShowIntermissionScreen;
        public static event OnRequestCourseResult e_OnRequestCourseResult;

        [SerializeField]
        private List<FbqStageConfig> stages = new List<FbqStageConfig>();
        [SerializeField]
        private AudioClipSettingSO startEndSound;

        /// <summary>
        /// Events of the loaded substage, sorted by triggerAfterShots; OnShot only ever looks at
        /// the head.
        /// </summary>
        public Queue<StageEvent> stageEvents = new Queue<StageEvent>();
        /// <summary>
        /// Substages still to play; while the intermission screen shows, the head is the substage
        /// whose target has already been spawned.
        /// </summary>
        public Queue<FbqStageConfig.SubStage> queuedStages = new Queue<FbqStageConfig.SubStage>();

        private FbqConfigurationManager.FbqConfigurationData config;
        private FbqStageConfig.SubStage currentStage;
        internal FbqTarget currentTarget;
        private int currentShots;
        private int shotLimit = -1;
        private float timeLimit;
        private float timer;
        private bool useTimer;
        [SerializeField]
        public bool delayedStart;
        /// <summary>
        /// Every target spawned in this run; they are destroyed when the next run is prepared.
        /// </summary>
        private List<FbqTarget> spawnedTargets = new List<FbqTarget>();
        [SerializeField]
        internal FbqSpawnHeightSO spawnHeightsSO;


        /// <summary>
        /// Empty string when no substage is loaded; otherwise, for example, "Stage 2-3".
        /// </summary>
        public string CurrentStageName { get => CurrentStageIndex >= 0 && CurrentSubstageIndex >= 0 ? currentStage.StageID : ""; }
        /// <summary>
        /// Zero-based form of the 1-based stageNumber: Stage 2-3 gives indexes 1 and 2, and with no
        /// current substage both are -1.
        /// </summary>
        public int CurrentStageIndex { get => currentStage == null ? -1 : currentStage.stageNumber - 1; }
        public int CurrentSubstageIndex { get => currentStage == null ? -1 : currentStage.substageNumber - 1; }

        internal float Timer { get => timer; }
        internal bool IsStageRunning { get; private set; }
        internal bool IsCourseRunning { get; private set; }

        /// <summary>
        /// Counts up only while useTimer is set; on reaching the limit it stops, plays the
        /// start/end sound and finishes the stage by the same path as reaching the shot limit.
        /// </summary>
        private void Update()
        {
            if (useTimer)
            {
                timer += Time.deltaTime;
                if (timer >= timeLimit)
                {
                    useTimer = false;
                    SoundManager.Instance.OnPlayNewAudio(startEndSound.audio);
                    StartCoroutine(FinishStage());
                }
            }
        }

        /// <summary>
        /// Clears the queue, refilling it unless the caller will enqueue a single stage, and
        /// destroys targets left from an earlier run.
        /// </summary>
        private void PrepareStages(FbqConfigurationManager.FbqConfigurationData config, bool queueAllStages = true)
        {
            this.config = config;
            queuedStages.Clear();
            if (queueAllStages)
            {
                QueueStages();
            }

            foreach (FbqTarget target in spawnedTargets)
            {
                Destroy(target.gameObject);
            }
            spawnedTargets.Clear();
        }

        /// <summary>
        /// The target for the first queued substage is spawned now, but nothing is dequeued or
        /// loaded until NextStage.
        /// </summary>
        public void StartCourse(FbqConfigurationManager.FbqConfigurationData config)
        {
            IsCourseRunning = true;
            PrepareStages(config, true);
            e_OnShowIntermissionScreen?.Invoke();
            SpawnTargetForStage(queuedStages.Peek());
        }

        /// <summary>
        /// GetSubstageByID returns null for an unknown ID, and that null is what gets queued.
        /// </summary>
        public void StartCourse(FbqConfigurationManager.FbqConfigurationData config, string stageID)
        {
            IsCourseRunning = true;
            PrepareStages(config, false);
            FbqStageConfig.SubStage stage = GetSubstageByID(stageID);
            queuedStages.Enqueue(stage);
            e_OnShowIntermissionScreen?.Invoke();
            SpawnTargetForStage(queuedStages.Peek());
        }

        private void StartFirstStage()
        {
            LoadStage(queuedStages.Dequeue());
        }

        /// <summary>
        /// When hasTimeLimit is set, the timer is zeroed but not counting, so the display shows the
        /// full limit until DelayedStart starts it. IsStageRunning is set before the coroutine
        /// starts, so a FinishStage during the wait makes DelayedStart drop the start.
        /// </summary>
        public void LoadStage(FbqStageConfig.SubStage substage)
        {
            currentStage = substage;
            QueueEvents(CurrentStageIndex, CurrentSubstageIndex);

            shotLimit = currentStage.shots;
            currentShots = 0;

            if (currentStage.hasTimeLimit)
            {
                timeLimit = currentStage.time;
                ResetTimer();
            }

            IsStageRunning = true;
            StartCoroutine(DelayedStart());

            e_OnStageLoaded?.Invoke();
        }

        /// <summary>
        /// Heights are indexed by zero-based stage and fall back to the last entry when the list is
        /// shorter: with 3 heights, stage 5 uses the third. The distance is multiplied by 0.9144,
        /// so 25 becomes 22.86. The returned target becomes currentTarget and is tracked for
        /// destruction; with no listener attached it is null.
        /// </summary>
        private void SpawnTargetForStage(FbqStageConfig.SubStage substage)
        {
            float worldHeight;
            if (substage.stageNumber - 1 >= spawnHeightsSO.worldHeight.Count)
            {
                worldHeight = spawnHeightsSO.worldHeight[spawnHeightsSO.worldHeight.Count - 1];
            }
            else
            {
                worldHeight = spawnHeightsSO.worldHeight[substage.stageNumber - 1];
            }
            FbqTargetSpawnOptions options = new FbqTargetSpawnOptions
            {
                height = worldHeight,
                stage = substage.stageNumber - 1,
                substage = substage.substageNumber - 1,
                targetDistance = stages[substage.stageNumber - 1].distance * 0.9144f//Convert to meters
            };
            currentTarget = e_OnTargetSpawnRequest?.Invoke(options);
            spawnedTargets.Add(currentTarget);
        }

        /// <summary>
        /// With rotateTarget, the target is hidden during the wait and shown once the stage starts;
        /// the IsStageRunning check drops the start if the stage was finished during the wait.
        /// </summary>
        private IEnumerator DelayedStart()
        {
            if (config.rotateTarget)
            {
                currentTarget.HideTarget();
            }

            if (delayedStart)
            {
                yield return new WaitForSeconds(1);
            }

            if (!IsStageRunning)
            {
                yield break;
            }

            e_OnStageStarted?.Invoke();
            if (currentStage.hasTimeLimit)
            {
                ResetTimer(true);
            }
            if (config.rotateTarget)
            {
                currentTarget.ShowTarget();
            }

            SoundManager.Instance.OnPlayNewAudio(startEndSound.audio);
        }

        /// <summary>
        /// Dequeues and loads the substage whose target the last StartCourse or FinishStage
        /// spawned.
        /// </summary>
        public void NextStage()
        {
            LoadStage(queuedStages.Dequeue());
        }

        /// <summary>
        /// Returns the configured distance without conversion, or 0 for an index past the end.
        /// </summary>
        public float GetStageDistance(int stageIndex)
        {
            if (stages.Count > stageIndex)
            {
                return stages[stageIndex].distance;
            }

            return 0;
        }

        private void ResetTimer(bool startNewTimer = false)
        {
            timer = 0;
            useTimer = startNewTimer;
        }

        /// <summary>
        /// Stops the stage and its timer at once. With nothing queued, it ends the course
        /// immediately. Otherwise it raises e_OnStageFinished, waits 1 s, hides a rotating target
        /// and waits 0.4 s more. Then, unless the course was ended meanwhile, it disables the old
        /// target, spawns the next queued one and shows the intermission screen.
        /// </summary>
        public IEnumerator FinishStage()
        {
            IsStageRunning = false;
            useTimer = false;
            if (queuedStages.Count == 0)
            {
                OnFinishCourse();
                yield break;
            }

            e_OnStageFinished?.Invoke();
            //showed targets
            yield return new WaitForSeconds(1);
            if (config.rotateTarget)
            {
                currentTarget.HideTarget();
            }

            //time for people to see targets
            yield return new WaitForSeconds(0.4f);
            if (!IsCourseRunning)
            {
                yield break;
            }

            if (currentTarget != null)
            {
                currentTarget.gameObject.SetActive(false);
            }

            SpawnTargetForStage(queuedStages.Peek());
            e_OnShowIntermissionScreen?.Invoke();
        }

        /// <summary>
        /// The result comes from whichever listener answers e_OnRequestCourseResult; with no
        /// listener it is null and is passed on unchanged.
        /// </summary>
        public void OnFinishCourse()
        {
            IsCourseRunning = false;

            Debug.Log("Last stage finished");
            if (currentTarget != null)
            {
                currentTarget.gameObject.SetActive(false);
            }

            CourseResult result = e_OnRequestCourseResult?.Invoke();
            e_OnAllStagesFinished?.Invoke(result);
        }

        /// <summary>
        /// Enqueues every substage in list order: all of the first stage's substages, then the
        /// second stage's, and so on.
        /// </summary>
        public void QueueStages()
        {
            queuedStages.Clear();
            foreach (FbqStageConfig stage in stages)
            {
                for (int i = 0; i < stage.substages.Count; i++)
                {
                    queuedStages.Enqueue(stage.substages[i]);
                }
            }
        }

        /// <summary>
        /// OrderBy is stable, so events with equal triggerAfterShots keep their configured order.
        /// </summary>
        public void QueueEvents(int stageIndex, int substageIndex)
        {
            stageEvents.Clear();
            foreach (StageEvent e in stages[stageIndex].substages[substageIndex].stageEvents.OrderBy(x => x.triggerAfterShots))
            {
                stageEvents.Enqueue(e);
            }
        }

        /// <summary>
        /// Finds a public static method of FbqStageEventFunctions by name and invokes it with
        /// parameters as its only argument, so event methods must take a single string; an unknown
        /// name is logged and skipped.
        /// </summary>
        public static void ExecuteEventFunction(string methodName, string parameters)
        {
            MethodInfo info = typeof(FbqStageEventFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(x => x.Name == methodName).FirstOrDefault();
            if (info == null)
            {
                Debug.LogError("Method not found");
                return;
            }
            info.Invoke(null, new object[] { parameters });
        }

        /// <summary>
        /// Re-reads the substage from stages by the current indexes; it returns null if nothing is
        /// loaded or the indexes fall outside the lists.
        /// </summary>
        public FbqStageConfig.SubStage GetCurrentStage()
        {
            if (currentStage == null)
            {
                return null;
            }
            return GetStage(CurrentStageIndex, CurrentSubstageIndex);
        }

        /// <summary>
        /// Compares against StageID strings such as "Stage 1-2" and returns null when nothing
        /// matches. The break leaves only the inner loop, so a match in a later stage replaces an
        /// earlier one.
        /// </summary>
        public FbqStageConfig.SubStage GetSubstageByID(string stageID)
        {
            FbqStageConfig.SubStage result = null;
            foreach (FbqStageConfig stage in stages)
            {
                foreach (FbqStageConfig.SubStage substage in stage.substages)
                {
                    if (stageID == substage.StageID)
                    {
                        result = substage;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when either index is past the end of its list.
        /// </summary>
        public FbqStageConfig.SubStage GetStage(int stageIndex, int substageIndex)
        {
            FbqStageConfig.SubStage result = null;
            if (stages.Count > stageIndex && stages[stageIndex].substages.Count > substageIndex)
            {
                result = stages[stageIndex].substages[substageIndex];
            }
            return result;
        }

        /// <summary>
        /// Reaching the shot limit finishes the stage before any event is checked, so an event set
        /// for the last shot or later never fires. Otherwise only the head event can fire, and only
        /// when its count equals the shots so far: with 3 shots and an event at 2, shot 2 fires it
        /// and shot 3 ends the stage.
        /// </summary>
        public void OnShot()
        {
            currentShots++;
            if (currentShots >= shotLimit)
            {
                StartCoroutine(FinishStage());
            }
            else if (stageEvents.Count != 0)
            {
                StageEvent upcomingEvent = stageEvents.Peek();
                StageEvent currentEvent = upcomingEvent.triggerAfterShots == currentShots ? stageEvents.Dequeue() : null;

                if (currentEvent != null)
                {
                    ExecuteEventFunction(currentEvent.eventName, currentEvent.eventParameters);
                }
            }
        }

        /// <summary>
        /// Limit minus elapsed time; a 3 s limit after 1.2 s gives 1.8.
        /// </summary>
        public float GetRemainingTime()
        {
            return timeLimit - timer;
        }


        /// <summary>
        /// IDs in queue order, for example "Stage 1-1", "Stage 1-2", "Stage 2-1".
        /// </summary>
        public string[] GetAllStageIDs()
        {
            List<string> idNames = new List<string>();
            foreach (FbqStageConfig stage in stages)
            {
                for (int j = 0; j < stage.substages.Count; j++)
                {
                    idNames.Add(stage.substages[j].StageID);
                }
            }

            return idNames.ToArray();
        }
    }
}
