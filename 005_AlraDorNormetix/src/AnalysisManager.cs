/*
 * Records every shot registered during a shooting-range run, keeps running totals and a run timer,
 * and after the run drives an analysis view of those shots. ShootingRangeManager events start and
 * stop the timer and reset the data at each new run, while AnalyzableObjectBase's registration
 * event appends each shot to two parallel lists. SwitchAnalysisState opens the view: it locks a
 * virtual camera on the target, gets a UI manager and steps through hit shots with highlighting,
 * paged shot times and summary text. It must run before the inspection methods, since they write
 * to that UI manager. The replay and hit-line buttons go through delegates that swap their own
 * handler after each call, so one button alternates between starting and stopping.
 */
using AlraDor.NormetixCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
	public class AnalysisManager : MonoBehaviour
    {
        /// <summary>
        /// Pause in seconds that each replayed hit stays shown; PlayReplay converts it to
        /// milliseconds, so 0.3 gives 300 ms.
        /// </summary>
        [SerializeField] private float _replayTimeBetweenHits = .3f;
        /// <summary>
        /// Page size of the shot-time text; with 8, shots 1 to 8 are on page 0 and shots 9 to 16 on
        /// page 1.
        /// </summary>
        [SerializeField] private int analyzablesPerPage = 8;
        [SerializeField] private int analyzablesPerBlock;

        private List<GameObject> hitLines = new List<GameObject>();
        /// <summary>
        /// Current visibility of shot markers; newly registered shots take this state.
        /// </summary>
        private bool areAnalyzablesOn = true;
        /// <summary>
        /// Saved when the analysis view opens and restored when it closes, because opening forces
        /// all markers on.
        /// </summary>
        private bool preAnalysisAnalyzablesState = true;
        /// <summary>
        /// When false, the analysis view shows only the inspected shot.
        /// </summary>
        private bool inspectingAll = true;
        /// <summary>
        /// Index into data.analyzables of the inspected shot; -1 when nothing is inspected.
        /// </summary>
        private int currentlyAnalyzedObject = -1;
        ShrAnalysisConfig config = new ShrAnalysisConfig();
        ShrAnalysisData data = new ShrAnalysisData();

        internal class ShrAnalysisConfig
        {
            public bool quickViewActive = true;
        }

        /// <summary>
        /// Per-run statistics; ResetAnalysis replaces the whole object, which zeroes every counter
        /// and the time.
        /// </summary>
        internal class ShrAnalysisData
        {
            public float AvgShootTime 
            {
                get
                {
                    // Guards against dividing by zero; for example 12 s over 4 shots gives 3 s.
                    if (totalShoots == 0) return 0;
                    return (time / totalShoots);
                }
            }
            public float AvgPoints 
            {
                get
                {
                    // For example 25 points over 4 shots gives 6.25.
                    if (totalShoots == 0) return 0;
                    return ((float)totalPoints / (float)totalShoots);
                }
            }
            public float HitPercentage 
            {
                get 
                {
                    // A ratio from 0 to 1, such as 3 hits of 4 giving 0.75;
                    // GenerateGeneralDataText multiplies it by 100.
                    if (totalShoots == 0) return 0;
                    return ((float)totalHits) / ((float)totalShoots); 
                }
            }
            /// <summary>
            /// Registered shots plus incrementToShoots, so the count can exceed the list length.
            /// </summary>
            public int totalShoots { get { return analyzables.Count + incrementToShoots; } }
            
            
            /// <summary>
            /// Copied from the manager's timer on each Update while the timer runs.
            /// </summary>
            public float time = 0;
            /// <summary>
            /// Timer value when the first shot of the run was registered.
            /// </summary>
            public float firstShootTime = 0;
            public int incrementToShoots = 0;
            public int totalHits = 0;
            public int totalShootMisses = 0;

            public int totalPoints = 0;

            /// <summary>
            /// Kept parallel with analyzablesData: the same index refers to the same shot in both
            /// lists.
            /// </summary>
            public List<AnalyzableObject> analyzables = new List<AnalyzableObject>();
            public List<AnalyzableObjectData> analyzablesData = new List<AnalyzableObjectData>();
        }

        /// <summary>
        /// Fixed snapshot of a shot: its list position and the timer value at registration,
        /// together with the shot itself.
        /// </summary>
        internal class AnalyzableObjectData
        {
            public readonly int index;
            public readonly float timeSinceStart;
            public readonly AnalyzableObject instance;
            public AnalyzableObjectData(int index, float timeSinceStart, AnalyzableObject instance)
            {
                this.index = index;
                this.timeSinceStart = timeSinceStart;
                this.instance = instance;
            }
        }


        [SerializeField] private Cinemachine.CinemachineVirtualCamera _analysisVCam;
        [SerializeField] private Transform _defCamPos;
		[SerializeField] private GameObject _centerPointObject;
        [SerializeField] private GameObject _hitLine;
        [SerializeField] private CanvasGroup _quickView;
        [SerializeField] ShootingRangeManager manager;
        [SerializeField] PerformanceShootingRangeUIHandler performanceUI;

        private bool isOn = false;

        public bool IsOn { get { return isOn; } }

		private void Awake()
		{
			// The static subscriptions made here are removed in OnDestroy so a destroyed manager
			// is not called.
			ShootingRangeSettingsUI.e_OnAnalyzablesStateChangedEvent += ToggleAnalyzables;
			BottomPanelSettingsManager.e_OnStartAnalysis += this.ToggleAnalysis;
			AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += this.RegisterAnalyzable;
            ShootingRangeManager.e_OnStartAnalysis += this.OnStartShotingRange;
            ShootingRangeManager.e_OnShootingRangeStartedEvent += this.ResetAnalysisHelper;
            ShootingRangeManager.e_OnShootingRangeEndedEvent += this.OnEndShootingRange;
            ShootingRangeManager.e_OnResetAnalysis += this.ResetAnalysis;
            ShootingRangeManager.e_OnGetAnalyzablesStateEvent += GetAnalazablesState;

            ShootingRangeManager.e_OnSettingsUpdateUI += SettingsUpdate;
            ShootingRangeManager.e_OnUpdateQuickViewState += UpdateQuickview;
            // Each delegate holds one handler at a time; seeding them here makes the first replay
            // or hit-line toggle start rather than stop.
            del_replayState += PlayReplayHelper;
            del_shootLines += DisplayHitLines;
		}
       
		private void OnDestroy()
        {
            BottomPanelSettingsManager.e_OnStartAnalysis -= this.ToggleAnalysis;
            ShootingRangeSettingsUI.e_OnAnalyzablesStateChangedEvent -= ToggleAnalyzables;
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= this.RegisterAnalyzable;

            ShootingRangeManager.e_OnShootingRangeStartedEvent -= this.ResetAnalysisHelper;

            ShootingRangeManager.e_OnStartAnalysis -= this.OnStartShotingRange;
            ShootingRangeManager.e_OnShootingRangeEndedEvent -= this.OnEndShootingRange;
            ShootingRangeManager.e_OnGetAnalyzablesStateEvent -= GetAnalazablesState;
            ShootingRangeManager.e_OnResetAnalysis -= this.ResetAnalysis;
            ShootingRangeManager.e_OnSettingsUpdateUI -= SettingsUpdate;
            ShootingRangeManager.e_OnUpdateQuickViewState -= UpdateQuickview;
        }
        /// <summary>
        /// Time accumulates only between the range start and end events.
        /// </summary>
        void Update()
        {
            if (!countTime) return;
			timer += Time.deltaTime;
            data.time = timer;
		}

        public void SettingsUpdate(ShootingRangeStartingConfig startingConfig, ShootingRangeSettings shrSettings, TargetShootRange.ShrTargetSettings targetSettings)
		{
            ToggleQuickView(shrSettings.QuickViewActive);
        }
        /// <summary>
        /// Subscribers return the UI manager to use; with several subscribers, a multicast invoke
        /// keeps only the last return value.
        /// </summary>
        public delegate ShrAnalysisUIManager ActivateUIManager();

        public  static event ActivateUIManager e_ActivateUIManagerEvent;

        public delegate void ShrAnalysisViewStart();

        public static event ShrAnalysisViewStart e_OnShrAnalysisViewStartEvent;

        public delegate Transform GetCurrentTarget();

        /// <summary>
        /// Supplies the target transform that the centre point and hit lines are parented to, so
        /// they move with it.
        /// </summary>
        public static event GetCurrentTarget e_OnGetCurrentTarget;
        
        ShrAnalysisUIManager uiManager;
        GameObject centerPoint;
        Transform currentTarget;

        /// <summary>
        /// toggles the state of the analysis
        /// </summary>
        public void ToggleAnalysis()
        {
            SwitchAnalysisState(!isOn);
		}

        /// <summary>
        /// switches the state of the analysis
        /// </summary>
        public void SwitchAnalysisState(bool start)
        {
            // Asking for the current state does nothing.
            if (isOn == start) return;
            isOn = start;
            if (start)
            {
                // Opening with no shots reverts isOn and only shows a popup.
                if (data.analyzables.Count == 0)
				{
                    isOn = false;
                    PopupManager.CreateTMPPopup("There is nothing to analyze.", TextAlignmentOptions.Center, 2, Color.red, 36);
                    return;
                }
                manager.NewGenericMenuState(true);

                preAnalysisAnalyzablesState = areAnalyzablesOn;
                // Inspection starts at index 0; InspectAnalyzableObject moves forward from there
                // to the first hit.
                currentlyAnalyzedObject = 0;
                // Every text update during the view goes to this returned manager.
                uiManager = e_ActivateUIManagerEvent?.Invoke();
              
				// Clears the live-run highlight of the latest shot so only the inspected shot is
				// highlighted.
				foreach (AnalyzableObject analyzable in data.analyzables)
				{
                    analyzable.Highlight(false);
				}

                currentTarget = e_OnGetCurrentTarget?.Invoke();
                InspectAnalyzableObject(currentlyAnalyzedObject);
                LockCamera();
                // Forces all markers visible; the user's previous choice was saved above.
                ToggleAnalyzables(true);
                inspectingAll = true;
                // -1 makes NextShootTimePage advance to page 0.
                currentPage = -1;
              
                uiManager.UpdateTimesText(NextShootTimePage());
                uiManager.UpdateGeneralDataText(this.GenerateGeneralDataText());
                // Shooting is blocked while the analysis view is open.
                ShootingHandler.canShoot = false;

                e_OnShrAnalysisViewStartEvent?.Invoke();

			}
			else
			{
                manager.NewGenericMenuState(false);
                _analysisVCam.gameObject.SetActive(false);

                // Removes the highlight of the shot that was being inspected.
                if (lastHighlightedObject != null)
                {
                    lastHighlightedObject.instance.Highlight(false);
                }
                if (uiManager == null)
                {
                    Debug.Log("No UI manager assigned to analysis manager");
                }
				else
				{
                    uiManager.OnDeactivate();

                }
                // Restoring the latest shot's highlight matches how the live run left it.
                if (data.analyzables.Count > 0)
                {
                    //we need to set the back the highlight only to the last object 
                    //activated at the end of the analysis process,
                    //besides this lastHighlighteObject will be reset by ResetAnalysis
                    data.analyzables[data.analyzables.Count - 1].Highlight(true);
                }
                // RemoveHitLines also re-arms the hit-line toggle to draw, and AbortReplay makes a
                // running replay stop and see isOn false.
                RemoveHitLines();
                AbortReplay();
                ToggleAnalyzables(preAnalysisAnalyzablesState);
                manager.OnAnalysisViewDeactivated();
			}
		}

        /// <summary>
        /// The camera follows the lock position from the ShootingRangeManager singleton; this local
        /// variable shadows the serialized field. LookAt is set only when a look-at object exists;
        /// otherwise the camera keeps its previous LookAt.
        /// </summary>
        public void LockCamera()
        {
            _analysisVCam.gameObject.SetActive(true);
            ShootingRangeManager manager = AlraDor.Utility.SingletonHandler.GetSingleton<ShootingRangeManager>();
            if (manager == null) return;
            manager.GetTargetCameraLockPositions(out GameObject cameraLockPos, out GameObject lookAt);
            _analysisVCam.Follow = cameraLockPos.transform;
            if(lookAt != null)
            {
                _analysisVCam.LookAt = lookAt.transform;
            }
        }

        /// <summary>
        /// Adapts the range-start event signature; the starting config is not used.
        /// </summary>
        private void ResetAnalysisHelper(ShootingRangeStartingConfig config)
        {
            this.ResetAnalysis();
        }

        public void ResetAnalysis()
		{
			// Hit lines and shot objects are destroyed before the lists are cleared, so nothing
			// stays in the scene.
			hitLines.ForEach(x => Destroy(x.gameObject));
			hitLines.Clear();

			data.analyzables.ForEach(x => Destroy(x.gameObject));
			data.analyzables.Clear();
			data.analyzablesData.Clear();

			// The fresh data object also zeroes the totals, time and first-shot time.
			data = new ShrAnalysisData();
            performanceUI.UpdateToDefault();
            if (centerPoint != null)
			{
                Destroy(centerPoint.gameObject);
                centerPoint = null;
			}
            // Clears the inspection so nothing refers to the destroyed shots.
            lastHighlightedObject = null;
            currentlyAnalyzedObject = -1;
        }

        /// <summary>
        /// main inspection of analysis ui
        /// analyze the next object (if the next option is true)
        /// else it will analyze the previous one
        /// </summary>
        /// <param name="next"></param>
        public void InspectNewAnalyzableObject(bool next)
        {
            if (data.analyzables.Count == 0)
                return;

			if (!next)
			{
                // Steps back over misses, wrapping from the first shot to the last. From the last
                // shot, "next" wraps to the first.
                int i = currentlyAnalyzedObject;
                // For example, with 5 shots, hits at 1 and 3, and the current shot 0: i wraps to 4
                // (a miss), then 3 (a hit). With no other hit, the loop ends back on the current
                // index.
                do i = i == 0 ? data.analyzables.Count - 1 : i - 1;
                while (!data.analyzables[i].isHit && i != currentlyAnalyzedObject);
                InspectAnalyzableObject(i);
            }
			else
			{

                // Forward moves wrap to 0; InspectAnalyzableObject then skips misses forward from
                // the given index and overwrites currentlyAnalyzedObject with the hit it finds.
                if (currentlyAnalyzedObject == data.analyzables.Count - 1)
                {
                    InspectAnalyzableObject(0);
                }
                else
                {
                    InspectAnalyzableObject(++currentlyAnalyzedObject);
                }
            }
        }
        // we need this index in order to update the last highlighted index during analysis
        AnalyzableObjectData lastHighlightedObject;
        /// <summary>
        /// Takes the requested index, searches forward for the first hit, and wraps to 0 once if it
        /// runs past the end. For example, with 5 shots, hits at 1 and 3, and index 4, it lands on
        /// 1. With no hit at all, it returns after clearing the old highlight and applying
        /// visibility.
        /// </summary>
        public void InspectAnalyzableObject(int index)
        {
            if (index < 0 || index >= data.analyzables.Count)
            {
                Debug.Log("Invalid index for analysis object");
                return;
            }

            if (lastHighlightedObject != null && lastHighlightedObject.instance != null)
                lastHighlightedObject.instance.Highlight(false);
            // Visibility follows inspectingAll before the chosen shot is forced visible below.
            foreach (AnalyzableObject analyzableObject in data.analyzables)
            {
                analyzableObject.gameObject.SetActive(inspectingAll);
            }
            while (!data.analyzables[index].isHit)
            {
                index++;
                if (index >= data.analyzables.Count)
                {
                    break;
                }
            }
            if (index >= data.analyzables.Count)
            {
                index = 0;
                while (!data.analyzables[index].isHit)
                {
                    index++;
                    if (index >= data.analyzables.Count)
                    {
                        break;
                    }
                }
                if (index >= data.analyzables.Count)
                {
                    return;
                }
            }

            data.analyzables[index].Highlight(true);
            data.analyzables[index].gameObject.SetActive(true);
            // Uses analyzablesData at the same index as data.analyzables, which relies on the two
            // lists staying parallel.
            lastHighlightedObject = data.analyzablesData[index];
            currentlyAnalyzedObject = index;

            // The UI shows a 1-based number, so index 3 displays as 4.
            uiManager.UpdateInspectedAnalyzableText(currentlyAnalyzedObject + 1);

        }

        /// <summary>
        /// register a new analyzable object
        /// Adds the object to the list of analyzables
        /// Updates this object values
        /// </summary>
        /// <param name="analyzable"></param>
        public void RegisterAnalyzable(AnalyzableObjectBase analyzable)
        {
            // A shot already in the list is not counted again, but the performance UI is still
            // refreshed.
            if (data.analyzables == null)
                return;

            AnalyzableObject analysisObject = analyzable as AnalyzableObject;
            if (!data.analyzables.Contains(analysisObject))
			{
                data.analyzables.Add(analysisObject);
                // The record's index is the shot's new position, so the third shot gets index 2.
                data.analyzablesData.Add(new AnalyzableObjectData(data.analyzables.Count - 1, timer, analysisObject));

                // Each new shot counts as exactly one hit or one miss, both here and in the shared
                // statistics.
                if (analyzable.isHit)
                {
                    data.totalHits++;
                    manager.statistics.AddToValue("TotalHits", 1);
                }
                else
                {
                    data.totalShootMisses++;
                    manager.statistics.AddToValue("TotalMisses", 1);
                }

                data.totalPoints += analyzable.points;
                // A new shot is visible only if markers are currently on.
                analyzable.gameObject.SetActive(areAnalyzablesOn);
                // Overwrites the shot's own time with this manager's run timer; the shot-time text
                // reads this value.
                analyzable.timeWhenHit = timer;
                // Only the newest shot stays highlighted during the run, because the one before it
                // loses its highlight.
                analysisObject.Highlight(true);

                //disable for the one before
                if (data.analyzables.Count > 1)
                {
                    data.analyzables[data.analyzables.Count - 2].Highlight(false);
                }

                if (data.analyzables.Count == 1)
                {
                    data.firstShootTime = timer;
                }

                manager.statistics.AddToValue("TotalShots", 1);
            }

            performanceUI.UpdateUI(data);

        }

        /// <summary>
        /// Removes the shot from both lists; totals and statistics are not changed, and the indices
        /// stored in the remaining records are not renumbered.
        /// </summary>
        public void UnregisterObject(AnalyzableObject analyzable)
        {
            if (analyzable == null)
                return;

            if (data.analyzables.Contains(analyzable))
            {
                data.analyzables.Remove(analyzable);
            }

            // Iterates over a ToList copy so removing items does not invalidate the enumeration.
            foreach (var analyzableData in data.analyzablesData.ToList())
            {
                if (analyzableData.instance == analyzable)
                {
                    data.analyzablesData.Remove(analyzableData);
                }

            }
        }

        /// <summary>
        /// toggles the state of showing all the objects
        /// </summary>
        public void ToggleAnalyzables()
        {
            ToggleAnalyzables(!areAnalyzablesOn);
        }

        /// <summary>
        /// toggles the state of showing all the objects
        /// </summary>
        public void ToggleAnalyzables(bool setState)
        {
            // Applies to every shot, including those hidden by inspection.
            areAnalyzablesOn = setState;
            for (int i = 0; i < data.analyzables.Count; i++)
            {
                data.analyzables[i].gameObject.SetActive(areAnalyzablesOn);
            }
        }

        /// <summary>
        /// Flips whether the non-inspected shots are shown; the inspected shot is always made
        /// visible again.
        /// </summary>
        public void InspectAllAnalzables()
        {
            inspectingAll = !inspectingAll;
            foreach (AnalyzableObject analyzableObject in data.analyzables)
            {
                analyzableObject.gameObject.SetActive(inspectingAll);
            }
            data.analyzables[currentlyAnalyzedObject].gameObject.SetActive(true);
        }

        /// <summary>
        /// Answers ShootingRangeManager's query about marker visibility.
        /// </summary>
        private bool GetAnalazablesState()
		{
            return areAnalyzablesOn;
		}

        public void UpdateQuickview(ShootingRangeSettings settings)
        {
            ToggleQuickView(settings.QuickViewActive);

        }
        /// <summary>
        /// The quick view is never deactivated; hiding it makes it transparent and stops it taking
        /// input.
        /// </summary>
        public  void ToggleQuickView(bool newVal)
        {
            config.quickViewActive = newVal;
			_quickView.alpha = config.quickViewActive ? 1 : 0;
			_quickView.blocksRaycasts = config.quickViewActive;
			_quickView.interactable = config.quickViewActive;
		}

		public void ToggleQuickView()
        {
            ToggleQuickView(!config.quickViewActive);
		}

        /// <summary>
        /// Works as a toggle: an existing marker is destroyed and the method returns. Otherwise it
        /// places a marker at the mean position of the hits only. For example, hits at (0,0,0) and
        /// (2,4,0) give (1,2,0).
        /// </summary>
        public void ShowCenterPoint()
        {
            if (data.analyzables.Count == 0)
                return;
            if (centerPoint != null)
            {
                Destroy(centerPoint);
                return;
            }

            Vector3 average = Vector3.zero;
            int hitCount = 0;
            for (int i = 0; i < data.analyzables.Count; i++)
            {
                if (data.analyzables[i].isHit)
                {
                    hitCount++;
                    average += data.analyzables[i].transform.position;
                }
            }
            if (hitCount <= 0)
            {
                PopupManager.CreateTMPPopup("No shoot hit target");
                return;
            }
            average /= hitCount;


            if (_centerPointObject == null)
            {
                PopupManager.CreateTMPPopup("Center point object is not assigned");
                return;
            }
            centerPoint = Instantiate(_centerPointObject, average, Quaternion.identity).gameObject;
            // Parented to the target so the marker moves with it.
            centerPoint.transform.parent = currentTarget;
        }

        /// <summary>
        /// Runs whichever handler is armed: PlayReplayHelper when idle, AbortReplay while a replay
        /// runs.
        /// </summary>
        public void ToggleReplay()
		{
            del_replayState?.Invoke();
		}

        public delegate void SimpleDel();

        public SimpleDel del_replayState;
        public SimpleDel del_shootLines;

        /// <summary>
        /// Starts the async replay without awaiting it, so the toggle returns at once.
        /// </summary>
        private void PlayReplayHelper()
		{
            this.PlayReplay();
		}

        /// <summary>
        /// Rearms the toggle to abort, hides all shots, then shows each hit in turn, highlighted
        /// for the configured pause, and hides it again. Afterwards it restores the shots and
        /// rearms the toggle to play.
        /// </summary>
        private async Task PlayReplay()
        {
            foreach (var item in del_replayState.GetInvocationList())
            {
                del_replayState -= item as SimpleDel;
            }
            del_replayState += AbortReplay;

            // A new source for each replay; AbortReplay cancels it.
            replayToken = new System.Threading.CancellationTokenSource();
            for (int i = 0; i < data.analyzables.Count; i++)
            {
                data.analyzables[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < data.analyzables.Count; i++)
            {
                // Skips misses; if only misses remain, the replay ends.
                while (!data.analyzables[i].isHit)
                {
                    i++;
                    if (i >= data.analyzables.Count)
                        break;
                }
                if (i >= data.analyzables.Count)
                    break;


                data.analyzables[i].gameObject.SetActive(true);
                data.analyzables[i].Highlight(true);
                // Cancellation is checked both before and after the delay. A cancel during the
                // delay throws TaskCanceledException, which is caught to leave the loop. The shot
                // the replay stops on stays visible and highlighted until the restore step below.
                if (replayToken.Token.IsCancellationRequested)
                    break;
                try
                {
                    // The cast truncates, so 0.3 s becomes 300 ms.
                    await Task.Delay((int)(_replayTimeBetweenHits * 1000), replayToken.Token);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                if (replayToken.Token.IsCancellationRequested)
                    break;
                data.analyzables[i].Highlight(false);
                data.analyzables[i].gameObject.SetActive(false);
            }
            // Whether the replay finished or was aborted, every shot is shown unhighlighted before
            // the first hit is inspected again, unless the view was closed, which has already
            // restored the shots' visibility and the last shot's highlight; then only the shot the
            // replay stopped on loses its highlight.
            if (isOn)
            {
                for (int i = 0; i < data.analyzables.Count; i++)
                {
                    data.analyzables[i].Highlight(false);
                    data.analyzables[i].gameObject.SetActive(true);
                }
                this.InspectAnalyzableObject(0);
            }
            else
            {
                // Stops before the last index, because closing the view re-highlighted the last
                // shot.
                for (int i = 0; i < data.analyzables.Count - 1; i++)
                    data.analyzables[i].Highlight(false);
            }
            // Once this is cleared, a later AbortReplay does nothing.
            replayToken = null;

            foreach (var item in del_replayState.GetInvocationList())
            {
                del_replayState -= item as SimpleDel;
            }
            del_replayState += PlayReplayHelper;
        }

        private void AbortReplay()
        {
            if (replayToken == null) return;
            replayToken.Cancel();
        }

        public void ToggleHitLines()
        {
            del_shootLines?.Invoke();
        }

        private void DisplayHitLines()
        {
            for (int i = 0; i < hitLines.Count; i++)
            {
                if (hitLines[i] != null)
                    Destroy(hitLines[i]);
            }
            hitLines.Clear();
            for (int i = 1; i < data.analyzables.Count; i++)
            {
                if (data.analyzables[i] == null || !data.analyzables[i].isHit) continue;
                int j = i - 1;
                GameObject from = null;
                // Walks back until it finds a hit; reaching -1 means there is no earlier hit, so
                // no line is drawn.
                while (data.analyzables[j] == null || !data.analyzables[j].isHit)
                {
                    j--;
                    if (j == -1)
                        break;
                }
                if (j != -1)
                    from = data.analyzables[j].gameObject;

                if (from == null)
                    continue;

                GameObject to = data.analyzables[i].gameObject;

                float distance = Vector3.Distance(from.transform.position, to.transform.position);
                GameObject line = Instantiate(_hitLine, from.transform.position, Quaternion.identity).gameObject;
                line.transform.LookAt(to.transform);
                line.transform.localScale = new Vector3(line.transform.localScale.x, line.transform.localScale.y, distance);
                line.transform.parent = currentTarget;
                hitLines.Add(line);
            }

            // Rearms the toggle so the next call removes the lines.
            foreach (var item in del_shootLines.GetInvocationList())
            {
                del_shootLines -= item as SimpleDel;
            }
            del_shootLines += RemoveHitLines;
        }

        /// <summary>
        /// Also rearms the toggle to draw, which is why closing the view, which calls this, leaves
        /// the next toggle ready to show lines.
        /// </summary>
        private void RemoveHitLines()
        {
            for (int i = 0; i < hitLines.Count; i++)
            {
                if (hitLines[i] != null)
                    Destroy(hitLines[i]);
            }
            hitLines.Clear();

            foreach (var item in del_shootLines.GetInvocationList())
            {
                del_shootLines -= item as SimpleDel;
            }
            del_shootLines += DisplayHitLines;
        }


        /// <summary>
        /// Every value is shown to two decimals; for example, HitPercentage 0.75 becomes 75.00%.
        /// </summary>
        public virtual string GenerateGeneralDataText()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Total shots: {0}", data.totalShoots));
            sb.AppendLine(string.Format("Total hits: {0}", data.totalHits));
            sb.AppendLine(string.Format("Total misses: {0}", data.totalShootMisses));
            sb.AppendLine($"Hit percentage: {(data.HitPercentage * 100).ToString("F2")}%");
            sb.AppendLine($"Total time: {data.time.ToString("F2")}s");
            sb.AppendLine($"Avg. shot time: {data.AvgShootTime.ToString("F2")}s");
            sb.AppendLine($"First shot time: {data.firstShootTime.ToString("F2")}s");
            sb.AppendLine(string.Format("Total points: {0}", data.totalPoints));
            sb.AppendLine($"Avg. points: {data.AvgPoints.ToString("F2")}");
            return sb.ToString();
        }
        /// <summary>
        /// Page shown in the shot-time text; -1 before the first request so that Next lands on 0.
        /// </summary>
        int currentPage = -1;
        public string RequestInitialTimeText()
        {
            currentPage = -1;
            return NextShootTimePage();
        }

        /// <summary>
        /// Lists the shots of one page with the time since the previous shot. updateOffset restarts
        /// at 0 for each page, so a page's first delta would be measured from zero. For that reason
        /// the "+" line is printed for a page's first entry only on page 0. For example, times 1.0
        /// and 2.5 print 0:00, + 1.00, shot 1, + 1.50, shot 2.
        /// </summary>
        protected string CalculateShootTimeTextForIndexes(int page)
        {
            if (data.analyzables.Count == 0) return "";
            StringBuilder sb = new StringBuilder();

            float updateOffset = 0;
            if (page == 0)
            {
				//the first value should be a parry so +-1 won't matter
				sb.AppendLine("     0:00");
            }
            for (int i = page * analyzablesPerPage; i < Math.Min((page +1) * analyzablesPerPage, data.analyzables.Count); i++)
            {

                float time = data.analyzables[i].timeWhenHit;
                int pts = data.analyzables[i].points;
                float delta = time - updateOffset;
                updateOffset = time;
				// True for every entry except the first entry of pages after page 0.
				if (i != page* analyzablesPerPage || i == 0)
				{
					sb.AppendLine("\t+ " + delta.ToString("F2"));

				}
				if (data.analyzables[i].isHit)
                {
                    sb.AppendLine($"{i + 1}:<color=\"green\"> {time.ToString("F2")} HIT {pts} Points</color>");
                }
                else
                {
                    sb.AppendLine($"{i + 1}:<color=\"red\"> {time.ToString("F2")} MISSED {pts} Points</color>");
                }
            }

            return sb.ToString();
            
        }
        /// <summary>
        /// Same layout with times taken from the given list; hit or miss is still read from
        /// data.analyzables at the same index, so the list must be in step with the shots.
        /// </summary>
        protected string CalculateShootTimeTextForIndexes(int page, List<float> collection)
        {
            if (collection.Count == 0) return "";
            StringBuilder sb = new StringBuilder();

            float updateOffset = 0;
			if (page == 0)
			{
				//the first value should be a parry so +-1 won't matter
				sb.AppendLine("     0:00");
			}
            for (int i = page * analyzablesPerPage; i < Math.Min((page + 1) * analyzablesPerPage, collection.Count); i++)
            {
                float time = collection[i];
                float delta = time - updateOffset;
                updateOffset = time;
                if (i != page * analyzablesPerPage || i == 0)
                {
                    sb.AppendLine("\t+ " + delta.ToString("F2"));

                }
                if (data.analyzables[i].isHit)
                {
                    sb.AppendLine($"{i + 1}:<color=\"green\"> {time.ToString("F2")} HIT</color>");
                }
                else
                {
                    sb.AppendLine($"{i + 1}:<color=\"red\"> {time.ToString("F2")} MISSED</color>");
                }
            }

            return sb.ToString();

        }

        /// <summary>
        /// will cicle the whole list of indexes for 
        /// analyzed objects, each will corespond to the current
        /// page, the first page is always 0
        /// </summary>
        public string NextShootTimePage()
        {
            // Clamped between page 0 and the last page, (count - 1) / page size. For example, 17
            // shots at 8 per page give pages 0 to 2, and Next stays on page 2. With no shots, the
            // integer division truncates -1/8 to 0 and the text is empty.
            currentPage++;
            currentPage = Mathf.Max(0, currentPage);
            currentPage = Mathf.Min(currentPage, (data.analyzables.Count - 1) / analyzablesPerPage);
            return CalculateShootTimeTextForIndexes(currentPage);
        }

        public string PrevShootTimePage()
        {
            // Clamped the same way, so Prev stays on page 0.
            currentPage--;
            currentPage = Mathf.Max(0, currentPage);
            currentPage = Mathf.Min(currentPage, (data.analyzables.Count - 1) / analyzablesPerPage);

            return CalculateShootTimeTextForIndexes(currentPage);
        }

        /// <summary>
        /// True only between the range start and end events.
        /// </summary>
        private bool countTime;
        private float timer;

        private void OnEndShootingRange()
        {
            countTime = false;
        }

        /// <summary>
        /// Each new run's timer restarts from zero.
        /// </summary>
        private void OnStartShotingRange()
        {
            timer = 0;
            countTime = true;

        }

        /// <summary>
        /// Zeroes the timer without starting or stopping it.
        /// </summary>
        public void ResetTimer()
        {
            timer = 0;
        }

        /// <summary>
        /// Non-null only while a replay runs.
        /// </summary>
        CancellationTokenSource replayToken;
    }
}
