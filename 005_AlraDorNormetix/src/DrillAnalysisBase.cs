/*
 * Records shots during a timed drill, then lets the user step through, replay, connect and
 * summarize them. Awake subscribes to static registration events. While data.catchHits is true
 * (set by StartAnalysis), RegisterAnalyzable appends each new analyzable to data.analyzables,
 * stamps it with the running timer and counts it as a hit or a miss. StopAnalysis freezes the
 * timer and finalizes the data after a 0.1 second delay. StartAnalysisView then fills
 * selectedAnalyzables. The inspection, replay, hit line, average hit and time page code all read
 * that list, with inspectedAnalyzable as their shared cursor into it.
 */
using MoreMountains.Feedbacks;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using System.Linq;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using AlraDor.Independent;
using QFSW.QC;
using System.Text;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Derived classes pick the analyzable, data, target and view types. The data type must derive
    /// from the nested DrillAnalysisBaseData and have a parameterless constructor, because
    /// ResetData builds a fresh instance with new AnalysisData().
    /// </summary>
    public abstract class DrillAnalysisBase<AnalyzableType, AnalysisData, Target, AnalysisUI>
          : MonoBehaviour
          where AnalyzableType : AnalyzableObject
          where AnalysisData : DrillAnalysisBase<AnalyzableType, AnalysisData, Target, AnalysisUI>.DrillAnalysisBaseData, new()
          where Target : TargetBase
          where AnalysisUI : ViewBase
    {
        /// <summary>
        /// Raw counters and lists for one run; the averages and the shot total are computed from
        /// them on every read rather than stored.
        /// </summary>
        public class DrillAnalysisBaseData
        {
            /// <summary>
            /// Gate read by RegisterAnalyzable: it is true only between StartAnalysis and
            /// StopAnalysis, so registrations outside that window are dropped.
            /// </summary>
            public bool catchHits;
            public float time;
            /// <summary>
            /// Set once, in RegisterAnalyzable, at the moment totalShots reaches exactly 1.
            /// </summary>
            public float firstShootTime;
            /// <summary>
            /// Added to analyzables.Count to form totalShots. No method in this class writes it, so
            /// it stays 0 unless a derived class changes it.
            /// </summary>
            public int incrementToShoots;
            public int totalHits;
            public int totalShotsMissed;

            public int points;
            /// <summary>
            /// Seconds per shot; for example, time 12 with 4 shots gives 3. Zero shots return 0
            /// instead of dividing by zero.
            /// </summary>
            public float AvgShootTime => totalShots == 0 ? 0 : time / totalShots;
            /// <summary>
            /// A fraction from 0 to 1; for example, 3 hits out of 4 shots gives 0.75, which
            /// GenerateGeneralDataText prints as 75.00%.
            /// </summary>
            public float HitPercentage => totalShots == 0 ? 0 : (float)totalHits / totalShots;
            public float AvgPoints => totalShots == 0 ? 0 : (float)points / totalShots;
            public int totalShots => analyzables.Count + incrementToShoots;

            /// <summary>
            /// Kept in registration order with no duplicates. The time pages and the index labels
            /// follow this order.
            /// </summary>
            public List<AnalyzableType> analyzables = new List<AnalyzableType>();
            /// <summary>
            /// Filled by HandleSecondaryAnalyzable without the catchHits gate; these entries are
            /// not counted in any total.
            /// </summary>
            public List<AnalyzableType> secondaryAnalyzables = new List<AnalyzableType>();
        }

        [SerializeField]
        protected bool selectAllAnalyzablesOnStart;
        [SerializeField]
        protected bool inslectFirstAnalyzableOnStart;
        [SerializeField, Tooltip("Inspects all analyzables on analysis view start.")]
        protected bool inspectAllTargetsOnStart;

        [SerializeField, Tooltip("If true only selected analyzables are taken into account when creating time pages. If this is false all analyzables are used")]
        protected bool useSelectedAnalyzablesForTimes;
        /// <summary>
        /// Page size for the time text: page p covers indexes p*N up to (p+1)*N-1. It must be
        /// nonzero, because the page clamping divides by it.
        /// </summary>
        [SerializeField]
        protected int analyzablesPerPage = 8;

        [SerializeField]
        protected GameObject hitlineObject;

        /// <summary>
        /// Pause in milliseconds between replay steps; Task.Delay waits this long in real time, not
        /// in game time.
        /// </summary>
        [SerializeField, Min(0)]
        private int replayTimeInMs = 500;

        [SerializeField]
        protected GameObject averageHitObjectPrefab;
        /// <summary>
        /// When true, switching the inspected analyzable hides every target and shows only the one
        /// that holds the inspected hit.
        /// </summary>
        [SerializeField]
        protected bool disableTargetsOnAnalyzableSwitch = true;
        /// <summary>
        /// Added to each hit line's position after LookAt, so the offset does not change the line's
        /// direction.
        /// </summary>
        [SerializeField]
        protected Vector3 hitLineOffset;
        [SerializeField]
        protected bool allowNonMainCameraHits = true;

        [SerializeField]
        protected AnalysisUI uiManager;

        /// <summary>
        /// Only Update reads this; StartTimer and StopTimer switch it.
        /// </summary>
        protected bool useTimer;
        protected float timer;
        /// <summary>
        /// Index of the time page last produced; RequestInitialTimeText sets it to -1 so the next
        /// page call lands on 0.
        /// </summary>
        protected int currentPage;
        /// <summary>
        /// Lets one registration through after catchHits has been switched off. The first such
        /// registration clears it, and so does the delayed callback in StopAnalysis.
        /// </summary>
        protected bool registrationOverride;
        /// <summary>
        /// Cursor into selectedAnalyzables, not into data.analyzables. The inspect methods,
        /// InspectAll and Replay index the list with it.
        /// </summary>
        protected int inspectedAnalyzable;
        protected bool inspectingAll;
        protected bool hitLinesAreActive;
        protected bool replayIsActive;
        protected Target inspectedTarget;
        /// <summary>
        /// Non-null only while Replay runs; its finally block clears it again.
        /// </summary>
        protected CancellationTokenSource replayToken;

        protected GameObject averageHitObject;
        /// <summary>
        /// Parent for the average hit marker. No method here assigns it, so it must be set before
        /// AverageHit runs.
        /// </summary>
        protected Transform avgHitHolder;

        /// <summary>
        /// Public and replaced by ResetData, so any reference held to the old instance stops seeing
        /// updates.
        /// </summary>
        public AnalysisData data = new AnalysisData();

        protected List<Target> targets = new List<Target>();
        /// <summary>
        /// The subset used for inspection, replay, hit lines and the average. StartAnalysisView
        /// copies all analyzables into it when selectAllAnalyzablesOnStart is set.
        /// </summary>
        protected List<AnalyzableType> selectedAnalyzables = new List<AnalyzableType>();
        /// <summary>
        /// Instances created by HitLines(bool), which destroys and clears them all before each
        /// rebuild.
        /// </summary>
        protected List<GameObject> hitLines = new List<GameObject>();

        public float Timer => timer;
        public bool ReplayIsActive => replayIsActive;
        public int InspectedAnalyzableIndex => inspectedAnalyzable;

        public delegate void OnAnalysisViewExit();
        public event OnAnalysisViewExit e_OnAnalysisViewExit;
        /// <summary>
        /// Raised from the delayed callback in StopAnalysis, after OnAnalysisEndDelayed, once late
        /// registrations can no longer change the data.
        /// </summary>
        public event OnAnalysisViewExit e_OnAnalysisDataFinalized;

        public delegate void OnInspectedAnalyzableChanged(int i);
        /// <summary>
        /// Static, so it is shared by every instance of the same constructed generic type. It
        /// carries the inspected index for UI listeners.
        /// </summary>
        public static event OnInspectedAnalyzableChanged e_OnAnalyzableInspectIndexChanged;

        public delegate void OnHitReceived();
        public event OnHitReceived e_OnMissed;
        public event OnHitReceived e_OnHit;
        public event OnHitReceived e_OnShot;

        /// <summary>
        /// Subscribes to the static registration events for the component's whole lifetime;
        /// OnDestroy removes both handlers so that a destroyed component is not called.
        /// </summary>
        protected void Awake()
        {
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += RegisterAnalyzable;
            AnalyzableObjectBase.e_SecondaryAnalyzableObjectRegistartionEvent += HandleSecondaryAnalyzable;
        }

        protected void OnDestroy()
        {
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= RegisterAnalyzable;
            AnalyzableObjectBase.e_SecondaryAnalyzableObjectRegistartionEvent -= HandleSecondaryAnalyzable;
        }
        /// <summary>
        /// Adds scaled frame time, so a change in time scale also changes the measured drill times.
        /// </summary>
        protected void Update()
        {
            if (useTimer)
                timer += Time.deltaTime;
        }

        /// <summary>
        /// Adds the value whether or not the timer is running; a negative value lowers it.
        /// </summary>
        protected void ModifyTime(float timeModifier)
        {
            timer += timeModifier;
        }
        /// <summary>
        /// Does not clear earlier lists or counters; call ResetData first for a fresh run. Each
        /// call subscribes OnPointsReceived again, and only the delayed part of StopAnalysis
        /// removes it, so each start should be paired with one stop.
        /// </summary>
        public virtual void StartAnalysis()
        {
            // Collecting random hits, don't remove caught hits
            data.catchHits = true;

            timer = 0;
            data.points = 0;

            DrillPoints.e_OnPointsHit += OnPointsReceived;
            StartTimer();
        }
        /// <summary>
        /// Stays subscribed until 0.1 seconds after StopAnalysis, so points that arrive in that
        /// window still count.
        /// </summary>
        private void OnPointsReceived(int points)
        {
            data.points += points;
        }

        /// <summary>
        /// Leaves only hit entries in selectedAnalyzables, so the lists used for inspection, replay
        /// and the average contain no misses.
        /// </summary>
        public void ValidateSelectedAnalyzables()
        {
            foreach (AnalyzableType an in new List<AnalyzableType>(selectedAnalyzables))
            {
                if (an == null)
                    selectedAnalyzables.Remove(default);
            }

            // Remove non hits from selected analyzables 
            selectedAnalyzables.RemoveAll(x => !x.isHit);
        }

        /// <summary>
        /// Freezes the elapsed time into data.time first, so a late registration cannot lengthen
        /// the run. It then closes the gate but opens the one-shot override, so a single
        /// registration arriving during the delay is still recorded.
        /// </summary>
        public virtual void StopAnalysis()
        {
            StopTimer();
            data.catchHits = false;
            data.time = timer;
            registrationOverride = true;

            // After 0.1 seconds: close the override, stop collecting points, then run the end hook
            // and raise the finalized event, in that order.
            WaitForAction.ActionOverTime(.1F, () =>
             {
                 registrationOverride = false;
                 DrillPoints.e_OnPointsHit -= OnPointsReceived;
                 OnAnalysisEndDelayed();
                 e_OnAnalysisDataFinalized?.Invoke();
             });
        }

        /// <summary>
        /// Copies the list, so later changes to the caller's list do not affect which targets get
        /// hidden or shown.
        /// </summary>
        public void SetTargets(List<Target> trg)
        {
            targets = new List<Target>(trg);
        }

        /// <summary>
        /// Filters only by type: there is no duplicate check, and entries are accepted even when no
        /// analysis is running.
        /// </summary>
        public virtual void HandleSecondaryAnalyzable(AnalyzableObjectBase sender)
        {
            if (sender is not AnalyzableType)
                return;

            data.secondaryAnalyzables.Add(sender as AnalyzableType);
        }

        /// <summary>
        /// Invoked for every registered object of any type; objects of other analyzable types are
        /// ignored.
        /// </summary>
        public virtual void RegisterAnalyzable(AnalyzableObjectBase sender)
        {
            if (sender is not AnalyzableType)
                return;

            // With the override set, exactly one registration passes even though catchHits is
            // false, and that registration consumes the override. Without it, catchHits alone
            // decides.
            if (!registrationOverride)
            {
                if (!data.catchHits)
                    return;
            }
            else
                registrationOverride = false;

            AnalyzableType analyzable = sender as AnalyzableType;

            if (analyzable == null)
                return;

            // A duplicate registration of the same object is ignored, so it cannot be counted
            // twice.
            if (!data.analyzables.Contains(analyzable))
            {
                // Seconds since StartAnalysis reset the timer; the time pages show this value and
                // the gaps between these values.
                analyzable.timeWhenHit = timer;

                // Only the previous newest entry is unhighlighted, so the highlight follows the
                // latest shot.
                if (data.analyzables.Count > 0)
                    data.analyzables[data.analyzables.Count - 1].Highlight(false);

                data.analyzables.Add(analyzable);
                analyzable.Highlight(true);
                // For each shot the counter is updated first, then the matching hook, then its
                // event, and OnShot and e_OnShot always come last.
                if (analyzable.isHit)
                {
                    data.totalHits++;
                    OnHit(analyzable);
                    e_OnHit?.Invoke();
                }
                else
                {
                    data.totalShotsMissed++;
                    OnMissed(analyzable);
                    e_OnMissed?.Invoke();
                }

                OnShot(analyzable);
                e_OnShot?.Invoke();

                // Checked after the Add. If incrementToShoots is already 1, the first analyzable
                // makes totalShots 2, so this never fires and firstShootTime stays 0.
                if (data.totalShots == 1)
                    data.firstShootTime = timer;
            }
        }

        /// <summary>
        /// Called after totalHits has been incremented and before e_OnHit is raised.
        /// </summary>
        protected virtual void OnHit(AnalyzableType analyzable)
        {

        }

        /// <summary>
        /// Called after totalShotsMissed has been incremented and before e_OnMissed is raised.
        /// </summary>
        protected virtual void OnMissed(AnalyzableType analyzable)
        {

        }

        protected virtual void OnShot(AnalyzableType analyzable)
        {

        }

        public void StartTimer()
        {
            useTimer = true;
        }

        public void StopTimer()
        {
            useTimer = false;
        }

        /// <summary>
        /// Destroys the recorded analyzable objects, then replaces the data wholesale, so counters,
        /// points, lists and the inspected position all reset together.
        /// </summary>
        internal virtual void ResetData()
        {
            // The recorded objects are destroyed. selectedAnalyzables is not cleared, so its
            // entries then refer to destroyed objects.
            foreach (AnalyzableType analyzable in data.analyzables)
            {
                if (analyzable != null)
                    Destroy(analyzable.gameObject);
            }

            data = new AnalysisData();
            inspectedAnalyzable = 0;
            timer = 0;
        }

        /// <summary>
        /// Returns false after showing a popup and hiding the view when there were no shots or only
        /// misses; callers should open the view only on true.
        /// </summary>
        public virtual bool StartAnalysisView()
        {
            if (data.analyzables.Count == 0)
            {
                PopupManager.CreateTMPPopup("No shots were shot. There is nothing to analyze");
                UIManager.Hide<AnalysisUI>();
                return false;
            }

            bool containsHit = false;

            foreach (AnalyzableType analyzable in data.analyzables)
            {
                if (analyzable.isHit)
                {
                    containsHit = true;
                    break;
                }
            }

            if (!containsHit)
            {
                PopupManager.CreateTMPPopup("There was not a single hit. You can not analyze misses");
                UIManager.Hide<AnalysisUI>();
                return false;
            }

            // When the flag is off, the previous contents of selectedAnalyzables stay in place.
            if (selectAllAnalyzablesOnStart)
                selectedAnalyzables = new List<AnalyzableType>(data.analyzables);

            // Indexes selectedAnalyzables with inspectedAnalyzable, so that cursor must be in
            // range whenever the list is not empty.
            InspectAll(inspectAllTargetsOnStart);

            if (inslectFirstAnalyzableOnStart)
            {
                // Starting at -1 makes InspectNext's increment land on 0, so the scan begins at
                // the first entry.
                inspectedAnalyzable = -1;
                InspectNext();
            }

            return true;
        }

        public virtual void EndAnalysisView()
        {
            if (replayToken != null)
                replayToken.Cancel();

            HitLines(false);

            if (averageHitObject != null)
                Destroy(averageHitObject);
            e_OnAnalysisViewExit?.Invoke();
        }

        public virtual string GenerateGeneralDataText()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("Total shots: {0}", data.totalShots));
            builder.AppendLine(string.Format("Total hits: {0}", data.totalHits));
            builder.AppendLine(string.Format("Total misses: {0}", data.totalShotsMissed));
            builder.AppendLine("Hit percentage: " + (data.HitPercentage * 100).ToString("F2") + "%");
            builder.AppendLine("Total time: " + (data.time).ToString("F2") + "s");
            builder.AppendLine("Avg. shot time: " + (data.AvgShootTime).ToString("F2") + "s");
            builder.AppendLine("First shot time: " + (data.firstShootTime).ToString("F2") + "s");

            if (data.points > 0)
            {
                builder.AppendLine("Total points: " + data.points.ToString());
                builder.AppendLine("Avg. points: " + (data.AvgPoints).ToString("F2"));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Clears every highlight, moves one step forward with wrap-around, then skips null entries
        /// and misses until it finds a hit or comes back to where it started.
        /// </summary>
        public virtual void InspectNext()
        {
            if (selectedAnalyzables.Count == 0)
                return;

            foreach (AnalyzableType analyzable in selectedAnalyzables)
            {
                if (analyzable != null)
                    analyzable.Highlight(false);
            }

            // Wraps at the end; for example, with 5 entries, index 4 becomes 5 and then 0.
            inspectedAnalyzable++;
            if (inspectedAnalyzable >= selectedAnalyzables.Count)
                inspectedAnalyzable = 0;
            if (inspectedAnalyzable < 0)
                inspectedAnalyzable = 0;

            int startIndex = inspectedAnalyzable;
            bool noHitFound = false;

            // For example, [miss, hit, miss] starting at 2 checks 2, then 0, then 1 and inspects
            // 1. With no hit at all the cursor returns to its start and the no-hit hook runs
            // instead.
            while (selectedAnalyzables[inspectedAnalyzable] == null || !selectedAnalyzables[inspectedAnalyzable].isHit)
            {
                inspectedAnalyzable++;

                if (inspectedAnalyzable >= selectedAnalyzables.Count)
                    inspectedAnalyzable = 0;

                if (startIndex == inspectedAnalyzable)
                {
                    noHitFound = true;
                    break;
                }
            }

            if (!noHitFound)
                InspectObject(inspectedAnalyzable);
            else
                OnNoAvailableAnalyzableForInspection();

            // Hides every target and reshows inspectedTarget. When no hit was found, that is still
            // the target from the previous inspection.
            if (disableTargetsOnAnalyzableSwitch)
            {
                foreach (Target targ in targets)
                {
                    targ?.gameObject.SetActive(false);
                }

                if (inspectedTarget != null)
                    inspectedTarget.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Mirror of InspectNext that steps backward and wraps from the first entry to the last.
        /// </summary>
        public virtual void InspectPrev()
        {
            if (selectedAnalyzables.Count == 0)
                return;

            foreach (AnalyzableType analyzable in selectedAnalyzables)
            {
                if (analyzable != null)
                    analyzable.Highlight(false);
            }

            // For example, index 0 becomes -1 and is then wrapped to Count - 1.
            inspectedAnalyzable--;
            if (inspectedAnalyzable >= selectedAnalyzables.Count)
                inspectedAnalyzable = 0;
            if (inspectedAnalyzable < 0)
                inspectedAnalyzable = selectedAnalyzables.Count - 1;

            int startIndex = inspectedAnalyzable;
            bool noHitFound = false;

            while (selectedAnalyzables[inspectedAnalyzable] == null || !selectedAnalyzables[inspectedAnalyzable].isHit)
            {
                inspectedAnalyzable--;

                if (inspectedAnalyzable < 0)
                    inspectedAnalyzable = selectedAnalyzables.Count - 1;

                if (startIndex == inspectedAnalyzable)
                {
                    noHitFound = true;
                    break;
                }
            }

            if (!noHitFound)
                InspectObject(inspectedAnalyzable);
            else
                OnNoAvailableAnalyzableForInspection();

            if (disableTargetsOnAnalyzableSwitch)
            {
                foreach (Target targ in targets)
                {
                    if (targ != null)
                        targ?.gameObject.SetActive(false);
                }

                if (inspectedTarget != null)
                    inspectedTarget.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Toggles between showing all selected analyzables and showing only the inspected one.
        /// </summary>
        public virtual void InspectAll()
        {
            InspectAll(!inspectingAll);
        }

        /// <summary>
        /// The flag is stored before the empty check, so the choice also applies to later calls
        /// once the list is filled.
        /// </summary>
        public virtual void InspectAll(bool newState)
        {
            inspectingAll = newState;

            if (selectedAnalyzables.Count == 0)
                return;

            foreach (AnalyzableType analyzable in selectedAnalyzables)
            {
                if (analyzable != null)
                {
                    analyzable?.gameObject.SetActive(inspectingAll);
                    analyzable.Highlight(false);
                }
            }

            // Shows and highlights the inspected entry even when the others are hidden; this
            // throws if inspectedAnalyzable is out of range.
            if (selectedAnalyzables[inspectedAnalyzable] != null)
            {
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(true);
                selectedAnalyzables[inspectedAnalyzable].Highlight(true);
            }
        }

        /// <summary>
        /// Cancels a running replay first, because replay and manual inspection both toggle the
        /// same objects.
        /// </summary>
        public virtual void InspectObject(int i)
        {
            CancelReplay();

            inspectedAnalyzable = i;

            if (selectedAnalyzables.Count == 0)
                return;

            foreach (AnalyzableType analyzable in selectedAnalyzables)
            {
                // Hides everything unless in inspect-all mode; only the inspected entry is reshown
                // below.
                analyzable?.gameObject.SetActive(inspectingAll);
            }

            // An index past the end inspects the first entry instead.
            if (inspectedAnalyzable < selectedAnalyzables.Count)
            {
                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(true);
                selectedAnalyzables[inspectedAnalyzable]?.Highlight(true);
            }
            else
            {
                // The hooks below still receive the original i, not this reset index.
                inspectedAnalyzable = 0;
                selectedAnalyzables[0]?.Highlight(true);
            }

            // A null or missed entry leaves no target; for a hit, the target is found from the
            // analyzable's parents, hidden for the old entry and shown for the new one.
            if (disableTargetsOnAnalyzableSwitch)
            {
                if (inspectedTarget != null)
                    inspectedTarget.gameObject.SetActive(false);

                if (selectedAnalyzables[inspectedAnalyzable] == null)
                    inspectedTarget = default;
                else
                {
                    if (!selectedAnalyzables[inspectedAnalyzable].isHit)
                        inspectedTarget = default;
                    else
                    {
                        inspectedTarget = selectedAnalyzables[inspectedAnalyzable].transform.GetComponentInParent<Target>(3);
                    }
                }

                if (inspectedTarget != null)
                    inspectedTarget.gameObject.SetActive(true);
            }

            // Runs after all visual changes, so overrides see the final state.
            OnSelectedAnalyzableChanged(i);

            if (e_OnAnalyzableInspectIndexChanged != null)
                e_OnAnalyzableInspectIndexChanged(i);
        }

        /// <summary>
        /// last object in analyzable was not suitable to inspect, overridable
        /// </summary>
        public virtual void OnNoAvailableAnalyzableForInspection()
        {

        }

        /// <summary>
        /// Invoked whenever the selected analyzable is changed.
        /// Invoked after all visuals have been turned on
        /// </summary>
        public virtual void OnSelectedAnalyzableChanged(int index)
        {

        }

        #region Time
        /// <summary>
        /// Re-broadcasts the current cursor so that UI listeners can sync without a change of
        /// selection.
        /// </summary>
        public void UpdateUIInspectionIndex()
        {
            if (e_OnAnalyzableInspectIndexChanged != null)
            {
                e_OnAnalyzableInspectIndexChanged(inspectedAnalyzable);
            }
        }

        /// <summary>
        /// Resets paging so that the first page is returned.
        /// </summary>
        public string RequestInitialTimeText()
        {
            currentPage = -1;
            return NextShootTimePage();
        }

        /// <summary>
        /// Uses selectedAnalyzables when useSelectedAnalyzablesForTimes is set, otherwise every
        /// recorded analyzable.
        /// </summary>
        protected string CalculateShootTimeTextForIndexes(int page)
        {
            //Get Shootable Times
            //from start to end 
            List<AnalyzableType> analyzables = null;

            if (useSelectedAnalyzablesForTimes)
                analyzables = selectedAnalyzables;
            else
                analyzables = data.analyzables;

            return CalculateShootTimeTextForIndexes(page, analyzables);
        }

        /// <summary>
        /// Builds one page with a gap line between entries. For example, times 1.2 and 3.0 on page
        /// 0 give the 0:00 header, then + 1.20s, the first entry, + 1.80s and the second entry. On
        /// later pages lastTime starts at 0, so the page's first entry gets no gap line.
        /// </summary>
        protected string CalculateShootTimeTextForIndexes(int page, List<AnalyzableType> analyzables)
        {
            if (analyzables.Count == 0)
                return "";

            StringBuilder builder = new StringBuilder();

            float lastTime = 0;

            if (page == 0)
                builder.AppendLine("     0:00");

            // Checked over the whole list, not just this page, so every page shows a points column
            // or none does.
            bool shouldDisplayPoints = analyzables.Any(x => x.points > 0);

            for (int i = page * analyzablesPerPage; i < Math.Min((page + 1) * analyzablesPerPage, analyzables.Count); i++)
            {
                float currentTime = analyzables[i].timeWhenHit;
                float timeSinceLast = currentTime - lastTime;
                // Needs to be assigned before changing lastTime, else this will always return 0
                int currentPoints = analyzables[i].points;
                string pointsText = "";
                if (shouldDisplayPoints)
                    pointsText += currentPoints.ToString() + " points";
                lastTime = currentTime;

                // Skips the gap line only for the first entry of pages after the first, whose gap
                // from 0 would be meaningless.
                if (i != page * analyzablesPerPage || i == 0)
                    builder.AppendLine("\t+ " + (timeSinceLast).ToString("F2") + "s");

                if (analyzables[i].isHit)
                    builder.AppendLine(string.Format("{0}:<color=\"green\"> {1}s HIT {2}</color>", i + 1, currentTime.ToString("F2"), pointsText));
                else
                    builder.AppendLine(string.Format("{0}:<color=\"red\"> {1}s MISSED {2}</color>", i + 1, currentTime.ToString("F2"), pointsText));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Same layout for raw times, without the seconds suffix. The HIT or MISSED label comes
        /// from data.analyzables at the same index, so the collection must line up with that list
        /// and be no longer.
        /// </summary>
        protected string CalculateShootTimeTextForIndexes(int page, List<float> collection)
        {
            if (collection.Count == 0)
                return "";

            StringBuilder builder = new StringBuilder();

            float lastTime = 0;

            if (page == 0)
                builder.AppendLine("     0:00");

            for (int i = page * analyzablesPerPage; i < Math.Min((page + 1) * analyzablesPerPage, collection.Count); i++)
            {
                float currentTime = collection[i];
                float timeSinceLast = currentTime - lastTime;

                lastTime = currentTime;

                if (i != page * analyzablesPerPage || i == 0)
                    builder.AppendLine("\t+ " + (timeSinceLast).ToString("F2"));

                if (data.analyzables[i].isHit)
                    builder.AppendLine(string.Format("{0}:<color=\"green\"> {1} HIT</color>", i + 1, currentTime.ToString("F2")));
                else
                    builder.AppendLine(string.Format("{0}:<color=\"red\"> {1} MISSED</color>", i + 1, currentTime.ToString("F2")));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Clamps the page between 0 and the last page. For example, 17 entries with 8 per page
        /// give (17 - 1) / 8 = 2, so the pages are 0 to 2; an empty list gives (0 - 1) / 8 = 0 and
        /// empty text.
        /// </summary>
        public string NextShootTimePage()
        {
            currentPage++;

            //Get Shootable Times
            //from start to end 

            int checkCount = 0;

            if (useSelectedAnalyzablesForTimes)
                checkCount = selectedAnalyzables.Count;
            else
                checkCount = data.analyzables.Count;

            currentPage = Mathf.Max(0, currentPage);
            currentPage = Mathf.Min(currentPage, (checkCount - 1) / analyzablesPerPage);

            return CalculateShootTimeTextForIndexes(currentPage);
        }

        /// <summary>
        /// Mirror of NextShootTimePage that steps back and stops at page 0.
        /// </summary>
        public string PrevShootTimePage()
        {
            currentPage--;

            //Get Shootable Times
            //from start to end 
            int checkCount = 0;

            if (useSelectedAnalyzablesForTimes)
                checkCount = selectedAnalyzables.Count;
            else
                checkCount = data.analyzables.Count;

            currentPage = Mathf.Max(0, currentPage);
            currentPage = Mathf.Min(currentPage, (checkCount - 1) / analyzablesPerPage);

            return CalculateShootTimeTextForIndexes(currentPage);
        }

        #endregion

        /// <summary>
        /// Overridable. Called becuase the emitter has thrown all objects and all hits have been recorded.
        /// This call does not signify the end of analysis, only that all data has been gathered.
        /// </summary>
        internal virtual void AnalysisOver()
        {

        }

        #region Replay
        /// <summary>
        /// Shows each selected hit one at a time with a pause between them, then restores the
        /// inspection view; replayIsActive prevents overlapping runs.
        /// </summary>
        public async Task Replay()
        {
            if (replayIsActive)
                return;

            replayIsActive = true;

            try
            {
                // Hides everything first, so only the entry being replayed is visible.
                foreach (AnalyzableType analyzable in selectedAnalyzables)
                {
                    analyzable?.gameObject.SetActive(false);
                }

                AnalyzableObject lastInspected = null;

                replayToken = new CancellationTokenSource();

                int currentIndex = 0;
                foreach (AnalyzableType analyzable in selectedAnalyzables)
                {
                    // Hides the previous step's object before moving on, so at most one is shown
                    // at a time.
                    lastInspected?.gameObject.SetActive(false);
                    lastInspected = analyzable;
                    // Skipped entries still advance currentIndex, so the index given to the hook
                    // matches the position in selectedAnalyzables.
                    if (lastInspected == null)
                    {
                        currentIndex++;
                        continue;
                    }

                    if (!lastInspected.isHit)
                    {
                        currentIndex++;
                        continue;
                    }

                    lastInspected?.gameObject.SetActive(true);
                    lastInspected?.Highlight(true);

                    OnReplayInspectedNewAnalzable(currentIndex);

                    // Cancellation is checked only after the wait, so a cancel takes effect up to
                    // replayTimeInMs later and the current object stays shown until then.
                    await Task.Delay(replayTimeInMs);

                    lock (replayToken)
                    {
                        if(replayToken.Token.IsCancellationRequested)
                            break;
                    }
                    currentIndex++;
                }

                // Puts back the pre-replay view: all shown or all hidden by inspectingAll, plus
                // the inspected entry. Any exception from here or the loop is logged rather than
                // thrown.
                foreach (AnalyzableType analyzable in selectedAnalyzables)
                {
                    analyzable?.gameObject.SetActive(inspectingAll);
                    analyzable?.Highlight(false);
                }

                selectedAnalyzables[inspectedAnalyzable]?.gameObject.SetActive(true);
                selectedAnalyzables[inspectedAnalyzable]?.Highlight(true);

                lastInspected = null;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Exception while replaying: " + e.Message);
            }
            finally
            {
                // Runs after completion, a cancel or an exception alike, so the flag is always
                // cleared and OnReplayEnded is always called.
                replayToken = null;
                replayIsActive = false;
                OnReplayEnded();
            }
        }

        /// <summary>
        /// Overridable, called after the replay has replayed the next object
        /// </summary>
        protected virtual void OnReplayInspectedNewAnalzable(int currentIndex)
        {
        }

        /// <summary>
        /// Overridable, ended because the replay ended, was canceled or an exception was generated
        /// </summary>
        protected virtual void OnReplayEnded()
        {
        }

        /// <summary>
        /// Does nothing when no replay is running; otherwise it requests cancellation, which Replay
        /// notices after its current wait.
        /// </summary>
        public void CancelReplay()
        {
            if (replayIsActive)
            {
                lock (replayToken)
                {
                    if (replayToken != null)
                        replayToken.Cancel();
                }
            }
        }
        #endregion

        #region Hitlines
        /// <summary>
        /// Toggles the hit lines on or off.
        /// </summary>
        public void HitLines()
        {
            HitLines(!hitLinesAreActive);
        }

        /// <summary>
        /// Always destroys the existing lines first, then rebuilds them from selectedAnalyzables if
        /// activating, so repeated calls never stack duplicates.
        /// </summary>
        public void HitLines(bool activate)
        {
            hitLinesAreActive = activate;

            for (int i = 0; i < hitLines.Count; i++)
            {
                if (hitLines[i] != null)
                    Destroy(hitLines[i]);
            }
            hitLines.Clear();

            if (!hitLinesAreActive)
                return;

            // Starts at 1 because each line runs from an earlier hit to this one.
            for (int i = 1; i < selectedAnalyzables.Count; i++)
            {
                if (selectedAnalyzables[i] == null)
                    continue;
                if (!selectedAnalyzables[i].isHit)
                    continue;

                int last = i - 1;
                GameObject lastObject = null;

                // Walks back to the nearest earlier non-null hit. For example, [hit A, miss, hit
                // B] at i = 2 checks index 1, then 0, and links A to B; if there is none, no line
                // is drawn.
                while (selectedAnalyzables[last] == null || !selectedAnalyzables[last].isHit)
                {
                    last--;
                    if (last == -1)
                        break;
                }

                if (last != -1)
                    lastObject = selectedAnalyzables[last].gameObject;

                if (lastObject == null)
                    continue;

                GameObject currentObject = selectedAnalyzables[i].gameObject;

                if (lastObject == null)
                    lastObject = currentObject;

                // Used as the z scale, so a prefab one unit long along its local z axis spans
                // exactly from the earlier hit to the current one.
                float distance = Vector3.Distance(lastObject.transform.position, currentObject.transform.position);

                GameObject hitLine = Instantiate(hitlineObject, lastObject.transform.position, Quaternion.identity).gameObject;
                // Points the line's forward axis at the current hit, the axis that the distance
                // scaling stretches.
                hitLine.transform.LookAt(currentObject.transform);
                hitLine.transform.localPosition += hitLineOffset;
                hitLine.transform.localScale = new Vector3(hitLine.transform.localScale.x, hitLine.transform.localScale.y, distance);
                hitLines.Add(hitLine);
            }
        }

        #endregion

        #region Average Hit
        /// <summary>
        /// Acts as a toggle: an existing marker is destroyed and the method returns, unless
        /// forceSpawn is set, in which case a new marker is spawned.
        /// </summary>
        public virtual void AverageHit(bool forceSpawn = false)
        {
            if (selectedAnalyzables.Count == 0)
                return;

            if (averageHitObject != null)
            {
                Destroy(averageHitObject.gameObject);
                if (!forceSpawn)
                    return;
            }

            Vector2 averagePos = GetHitAveragePosition();
            // Parented to avgHitHolder before the local position is set, so the average lands in
            // the holder's space with z = 0.
            averageHitObject = Instantiate(averageHitObjectPrefab, Vector3.zero, averageHitObjectPrefab.transform.rotation);
            averageHitObject.transform.parent = avgHitHolder.transform;
            averageHitObject.transform.localPosition = averagePos;
            averageHitObject.SetActive(true);
        }

        /// <summary>
        /// Averages the x and y local positions of non-null hits; for example, hits at (0,0) and
        /// (2,4) give (1,2), and no hits give zero.
        /// </summary>
        protected virtual Vector2 GetHitAveragePosition()
        {
            Vector2 average = Vector2.zero;

            int count = 0;

            foreach (AnalyzableType analyzable in selectedAnalyzables)
            {
                if (analyzable == null)
                    continue;

                if (analyzable.isHit)
                {
                    average += (Vector2)analyzable.transform.localPosition;
                    count++;
                }
            }

            if (count == 0)
                return Vector2.zero;

            return average / count;

        }

        #endregion

        /// <summary>
        /// Called after the analysis has been stopped and the related delay has passed
        /// This delay ensures all objects registrated after the analysis has ended do not overwrite results
        /// </summary>
        protected virtual void OnAnalysisEndDelayed()
        {
        }
    }
}
