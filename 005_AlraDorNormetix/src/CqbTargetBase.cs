/*
 * Base for close-quarters targets driven by a CqbSector through a cycle. Initialize stores the
 * sector, ResetTarget clears state, PrepareTarget decides whether the target may activate and
 * shows either the no-shoot visual or one weighted-random normal target, and Activate arms it with
 * lives and starts optional back-and-forth movement that Update advances. Subclasses handle hits
 * and call TargetDown, which reports to the sector; Deactivate disarms it. Each step plays its
 * feedback player and then calls a virtual hook, and PrepareTarget must run before Activate since
 * it sets the flags Activate reads.
 */
using System;
using System.Collections.Generic;
using AlraDor.NormetixCore;
using static AlraDor.NormetixCore.ShootingHandler;
using MoreMountains.Feedbacks;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlraDor.Normetix
{
    public abstract class CqbTargetBase : TargetBase
    {
        /// <summary>
        /// PreviouslySerializedAs keeps values stored under the name activateEvent; this player
        /// runs in ShowTarget and, in Activate analysis mode, in ActivateAnalysisConfiguration.
        /// </summary>
        [PreviouslySerializedAs("activateEvent")]
        [Tooltip("Activate Event is called when target is activated. When target is activated is determined by its Activation Mode")]
        [SerializeField] private MMF_Player showEvent;
        /// <summary>
        /// Played by Deactivate, and skipped to its end when the analysis feedback starts.
        /// </summary>
        [Tooltip("Deactivate Event is called when target is deactivated. That happens when all targets are shot down in the same sector.")]
        [SerializeField] private MMF_Player deactivateEvent;
        [Tooltip("Reset Event is called when drill starts.")]
        [SerializeField] private MMF_Player resetEvent;
        [Tooltip("Shot Down Event is called when this target is shot down.")]
        [SerializeField] private MMF_Player shotDownEvent;

        /// <summary>
        /// Read only through ActivateMode in this class.
        /// </summary>
        [SerializeField] private TargetActivation activationMode;

        public enum TargetActivation
        {
            SectorActivate,
            TransitionComplete
        }

        public bool IsActive
        {
            get => _isActive;
        }

        public bool IsAlive
        {
            get => _isAlive;
        }

        public bool IsShotDown
        {
            get => _isShotDown;
        }

        public TargetActivation ActivateMode
        {
            get => activationMode;
        }

        /// <summary>
        /// Activate replays showEvent for analysis; Custom plays customAnalysisActivateFeedback
        /// instead.
        /// </summary>
        [Tooltip("Says which feedback will be played when this target is activate for analysis.")]
        [SerializeField] private TargetAnalysisShowMode analysisActivateMode;
        
        public enum TargetAnalysisShowMode
        {
            Activate,
            Custom
        }
        
        [Tooltip("Shot Down Event is called when this target is shot down.")]
        [SerializeField] private MMF_Player customAnalysisActivateFeedback;
        
        [SerializeField] public Transform analysisCamFollow;
        [SerializeField] public Transform analysisCamLookAt;
        
        [SerializeField] private bool chanceActivation;
        [SerializeField] private TargetChanceEnableSettings chanceEnableSettings;
        
        [Serializable]
        public class TargetChanceEnableSettings
        {
            /// <summary>
            /// When a chance draw fails, also switch the whole GameObject off; ResetTarget switches
            /// it back on.
            /// </summary>
            [SerializeField] public bool setInactive = false;
        }
        
        /// <summary>
        /// With movement on, movementObject travels A to B, then B to A, and so on, one leg per
        /// movementDuration seconds, from Activate until TargetDown.
        /// </summary>
        [SerializeField] private bool targetWithMovement = false;
        [SerializeField] private Transform movementObject;
        [SerializeField] private Transform movementPositionA;
        [SerializeField] private Transform movementPositionB;
        [SerializeField] private bool randomizeStartingMovementPosition;
        
        [SerializeField, HideInInspector]
        private int requiredHits = 1;
        /// <summary>
        /// One entry per normal target variant, at least one and at most 50; ActivateNormalTarget
        /// shows one of them.
        /// </summary>
        [SerializeField, RequiredListLength(1, 50)]
        private List<NormalTargetSettings> targetSettings = new List<NormalTargetSettings>();
        
        [Serializable]
        public class NormalTargetSettings
        {
            [SerializeField] public GameObject shootTargets;
            /// <summary>
            /// Relative weight of this variant: its chance is priority divided by the sum of all
            /// priorities.
            /// </summary>
            [SerializeField][Min(1)] public int priority = 1;
        }
        
        /// <summary>
        /// Compared as chance &lt; draw over 0 to 100, so 100 never blocks activation and 5 allows
        /// it only for draws 0 to 5, 6 of 101 values.
        /// </summary>
        [SerializeField, Range(5f, 100f)] private float activationChance = 100f;
        
        protected           bool   _isActive;
        protected           bool   _isAlive;
        private             bool   _isShotDown;
        private             bool   isMoving                      = false;
        /// <summary>
        /// Set by PrepareTarget when the no-shoot visual is shown; read by Activate and TargetDown.
        /// </summary>
        private             bool   noShootActivated              = false;
        /// <summary>
        /// Cleared by a failed chance draw in PrepareTarget and restored only by ResetTarget; while
        /// false, Activate does nothing.
        /// </summary>
        private             bool   allowActivation               = true;
        [SerializeField]    float  movementDuration              = 1f;
        [SerializeField]    AnimationCurve movementCurve         = AnimationCurve.EaseInOut(0, 0, 1, 1);
        /// <summary>
        /// Seconds into the current leg; movementDelta is that time over movementDuration, the
        /// leg's progress.
        /// </summary>
        private             float  movementTime                  = 0;
        private             float  movementDelta                 = 0;
        private             Transform movementDestinationPos;
        private             Transform movementStartPos;
        [SerializeField]    bool   isNoShootTarget               = false;
        [SerializeField]    bool   noShootChanceActivated        = false;
        /// <summary>
        /// Compared as chance &gt; draw over 0 to 99, so 100 always shows the no-shoot visual and
        /// 0 never does.
        /// </summary>
        [SerializeField][Range(0f, 100f)]    float  noShootTargetChance           = 100f;
        [SerializeField]    GameObject noShootTargetVisual;

        /// <summary>
        /// Must run before Activate or TargetDown, which both call into parentSector.
        /// </summary>
        public void Initialize(CqbSector sector)
        {
            parentSector = sector;
        }

        void Update()
        {
            if (!isMoving)
                return;

            // For example, with movementDuration 2, after 0.5 s movementDelta is 0.25.
            movementTime += Time.deltaTime;
            movementDelta = movementTime / movementDuration;
            MoveTarget();
        }

        public void PrepareTarget()
        {
            // chance activation
            if (chanceActivation)
            {
                // Integer Random.Range excludes its max, so the draw is 0 to 100.
                int randomInt = Random.Range(0, 101);
                if(activationChance < randomInt)
                {
                    allowActivation = false;
                    if(chanceEnableSettings.setInactive)
                        gameObject.SetActive(false);
                }
            }
            
            // Cleared on each preparation so a previous no-shoot outcome never carries over.
            noShootActivated = false;
            // no shoot targets
            if (isNoShootTarget)
            {
                var finalNoShootDecision = false;
                if (noShootChanceActivated)
                {
                    var randomInt = Random.Range(0, 100);
                    if (noShootTargetChance > randomInt)
                    {
                        finalNoShootDecision = true;
                    }
                }
                else
                {
                    finalNoShootDecision = true;
                }
                // Every visual is hidden first, so only the choice made by the branch below is
                // left showing.
                SetInactiveAllNormalTargets();
                noShootTargetVisual.SetActive(false);
                if (finalNoShootDecision)
                {
                    noShootTargetVisual.SetActive(finalNoShootDecision);
                }
                else  // activate a normal target
                {
                    ActivateNormalTarget();
                }
                noShootActivated = finalNoShootDecision;
            }
            else  // activate a normal target
            {
                // A target that cannot be no-shoot always shows a normal target, even when chance
                // activation blocked it.
                ActivateNormalTarget();
            }
            
            OnPrepareTarget();
        }

        /// <summary>
        /// Weighted pick: sum the priorities, draw rnd from 1 to the sum, then subtract each
        /// entry's priority in order until rnd reaches zero or below, and show that entry. With
        /// priorities 1 and 3 the sum is 4; rnd 1 picks the first, while rnd 2 to 4 fall through to
        /// the second, giving 1 in 4 against 3 in 4.
        /// </summary>
        public void ActivateNormalTarget()
        {
            // Entries are removed from a copy while stepping, so the serialized list stays intact.
            int sumOfPriorities = 0;
            
            // Make a shallow copy of the list
            List<NormalTargetSettings> copyOfTargetSettings = new List<NormalTargetSettings>(targetSettings);
            
            // get sum of priorities
            foreach (var targetSetting in targetSettings)
            {
                sumOfPriorities += targetSetting.priority;
                // All normal targets are hidden in the same pass, before the chosen one is shown.
                targetSetting.shootTargets.SetActive(false);
            }
            // generate random number from interval <1, sumOfPriorities>
            int rndTarget = Random.Range(1, sumOfPriorities+1);
            // in interval display target with probability based on priority
            while (rndTarget>0)
            {
                rndTarget -= copyOfTargetSettings[0].priority;
                if (rndTarget <= 0)
                {
                    copyOfTargetSettings[0].shootTargets.SetActive(true);
                    return;
                }
                copyOfTargetSettings.RemoveAt(0);
            }
        }
        
        public void SetInactiveAllNormalTargets()
        {
            foreach (var targetSetting in targetSettings)
            {
                targetSetting.shootTargets.SetActive(false);
            }
        }

        /// <summary>
        /// Undoes a failed chance draw by restoring allowActivation and re-enabling the GameObject.
        /// </summary>
        public void ResetTarget()
        {
            _isShotDown = false;
            _isAlive = false;
            _isActive = false;
            allowActivation = true;
            gameObject.SetActive(true);
            resetEvent?.PlayFeedbacks();
            OnReset();
        }

        protected override void OnHit(ShootObject hit)
        {
            base.OnHit(hit);
        }

        public void TargetDown()
        {
            // Repeated calls are ignored until Activate or ResetTarget clears _isShotDown, so the
            // sector hears of each knock-down once.
            if (_isShotDown)
                return;
            
            _isShotDown = true;
            _isAlive = false;
            // Movement stops where the object currently is.
            isMoving = false;
            shotDownEvent?.PlayFeedbacks();
            parentSector.OnSectorTargetDown();
            OnTargetDown();
            
            if (noShootActivated)
            {
                // Runs after OnSectorTargetDown, so the sector counts a no-shoot knock-down both
                // as a target down and as a no-shoot hit.
                parentSector.OnNoShootHit();
            }
        }

        protected int remLives;

        private CqbSector parentSector;
        
        public void Activate()
        {
            if (!allowActivation)
                return;
            
            remLives = requiredHits;
            _isActive = true;
            _isAlive = true;
            _isShotDown = false;
            canBeHit = true;

            if (targetWithMovement)
            {
                isMoving = true;

                if (randomizeStartingMovementPosition)
                {
                    // Random start point: movementTime is set to match movementDelta so Update
                    // continues from there; for example, delta 0.4 with duration 2 gives 0.8 s.
                    movementDelta = Random.Range(0f, 1f);
                }
                else
                {
                    movementDelta = 0;
                }

                movementStartPos = movementPositionA;
                movementDestinationPos = movementPositionB;
                movementTime = movementDelta * movementDuration;
                MoveTarget();
            }
            
            // Lives end up set from the sector's endurance, replacing requiredHits; a no-shoot
            // target gets one life and is not counted as alive.
            if (noShootActivated)
            {
                _isAlive = false;
                remLives = 1;
            }
            else
            {
                remLives = parentSector.GetTargetEndurance();
            }

            OnActivate();
        }

        public void ShowTarget()
        {
            showEvent?.PlayFeedbacks();
            OnShow();
        }

        public void Deactivate()
        {
            _isActive = false;
            _isShotDown = false;
            _isAlive = false;
            canBeHit = false;
            
            deactivateEvent?.PlayFeedbacks();
            OnDeactivate();
        }

        void MoveTarget()
        {
            
            // Clamps to [min, max], so an overshoot such as 1.03 is drawn at the end point.
            float Trim(float num, float min, float max) {
                if (num < min)
                    return min;
                else if (num > max)
                    return max;
                return num;
            }
            
            if (!targetWithMovement || movementStartPos == null || movementDestinationPos == null || !isMoving)
                return;

            Vector3 direction = movementDestinationPos.position - movementStartPos.position;
            movementObject.position = movementStartPos.position + direction * movementCurve.Evaluate(Trim(movementDelta, 0, 1));

            // Ending a leg swaps the ends and restarts from 0, which makes the motion ping-pong;
            // any time past 1 on the finished leg is dropped.
            if (movementDelta >= 1f)
            {
                Transform temp = movementStartPos;
                movementStartPos = movementDestinationPos;
                movementDestinationPos = temp;
                movementDelta = 0f;
                movementTime = 0f;
            }
        }
        
        /// <summary>
        /// Ends any running feedback before playing the chosen analysis feedback, so they do not
        /// overlap. Unassigned feedbacks are skipped.
        /// </summary>
        public void ActivateAnalysisConfiguration()
        {
            // A mode outside the two cases leaves this null, so nothing is played.
            MMF_Player analysisPlayer = null;
            // select analysis event mode
            switch (analysisActivateMode)
            {
                case TargetAnalysisShowMode.Activate:
                    analysisPlayer = showEvent;
                    break;
                case TargetAnalysisShowMode.Custom:
                    analysisPlayer = customAnalysisActivateFeedback;
                    break;
            }
        
            // stop feedbacks
            if (deactivateEvent != null && deactivateEvent.IsPlaying)
                deactivateEvent.SkipToTheEnd();
            if (resetEvent != null && resetEvent.IsPlaying)
                resetEvent.SkipToTheEnd();
            if (shotDownEvent != null && shotDownEvent.IsPlaying)
                shotDownEvent.SkipToTheEnd();
            // In Activate mode, showEvent is both skipped to its end here and then played again as
            // the analysis player.
            if (showEvent != null && showEvent.IsPlaying)
                showEvent.SkipToTheEnd();
            
            // feedback
            analysisPlayer?.PlayFeedbacks();
        }
        
        /// <summary>
        /// Hooks for subclasses, called after the state changes and feedback of ShowTarget,
        /// TargetDown, Activate, Deactivate, ResetTarget and PrepareTarget; the base versions do
        /// nothing.
        /// </summary>
        protected virtual void OnShow()
        {
            
        }

        protected virtual void OnTargetDown()
        {
            
        }
        
        protected virtual void OnActivate()
        {
            
        }
        
        protected virtual void OnDeactivate()
        {
            
        }
        
        protected virtual void OnReset()
        {
            
        }
        
        protected virtual void OnPrepareTarget()
        {
            
        }
    }
}
