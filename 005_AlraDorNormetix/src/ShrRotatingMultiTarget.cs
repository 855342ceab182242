/*
 * Runs a rotating rack of knock-off plates. While locked, Update pins the rotating handle to its
 * default angles; the first plate hit unlocks it so physics can spin it. When every plate is down,
 * the rack waits waitTime, then blends the handle back to its default angles over returnTime.
 * After that it reactivates all plates with a buzzer. Plates report hits through OnTargetHit,
 * using the parent link set in Start.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrRotatingMultiTarget : TargetBase, IResettableTarget
    {
        [SerializeField] private float waitTime = 1;
        [SerializeField] private float returnTime = 1;
        [Min(0), SerializeField] private float activeAngularDrag = 1.5f;
        [Min(0), SerializeField] private float inactiveAngularDrag = 0.5f;

        [SerializeField] ShrRotatingMultiTargetChild[] _targets;
        [SerializeField] Transform _rotatingHandle;
        [SerializeField] Rigidbody _rotatingRB;
        [SerializeField] AudioClipSettingSO buzzardSO;

        private Vector3 _defaultRotation;
        private Vector3 _baseReturnRotation;
        /// <summary>
        /// False means the handle is held at its default angles every frame. OnTargetHit sets it to
        /// true and OnActivate clears it.
        /// </summary>
        private bool _notLocked;
        private float timeFromStart;

        private bool returnToDefault;
        private bool inWaitTime;

        private void Awake()
        {
            _defaultRotation = _rotatingHandle.localEulerAngles;
        }

        private void Start()
        {
            foreach (var target in _targets)
            {
                target.parent = this;
            }

            OnActivate(true);
        }

        private void Update()
        {
            if (!_notLocked)
            {
                _rotatingHandle.localEulerAngles = _defaultRotation;
            }
            else
            {

                if (returnToDefault)
                {
                    timeFromStart += Time.deltaTime;

                    if (inWaitTime)
                    {
                        // Once the wait ends, the timer restarts and the handle's current angles
                        // become the start point of the return blend.
                        if (timeFromStart >= waitTime)
                        {
                            inWaitTime = false;
                            timeFromStart = 0;

                            _baseReturnRotation = _rotatingHandle.transform.localEulerAngles;
                        }
                    }
                    else
                    {
                        // progress runs from 1 to 0, so the lerp moves from the captured angles to
                        // the default. Example: returnTime 1 and 0.25 s elapsed give progress
                        // 0.75, which is three quarters captured and one quarter default.
                        // Velocities are zeroed each frame so the rigidbody does not move the
                        // handle away from the blend.
                        float progress = 1 - (timeFromStart / returnTime);
                        _rotatingRB.velocity = Vector3.zero;
                        _rotatingRB.angularVelocity = Vector3.zero;

                        _rotatingHandle.transform.localEulerAngles = Vector3.Lerp(_defaultRotation, _baseReturnRotation, progress);

                        // Snaps exactly to the default angles and calls OnActivate. OnActivate
                        // locks the handle again and, because isInitial is false, plays the
                        // buzzer.
                        if (timeFromStart >= returnTime)
                        {
                            returnToDefault = false;
                            _rotatingHandle.transform.localEulerAngles = _defaultRotation;
                            OnActivate();
                        }
                    }
                }
            }
        }

        public void OnTargetHit(ShrRotatingMultiTargetChild child)
        {
            if (child == null)
            {
                return;
            }
            if (!_notLocked)
            {
                _notLocked = true;
            }

            bool allShot = true;

            foreach (var target in _targets)
            {
                // Gravity is switched on for every plate; any still-active one means not all are
                // shot.
                target.GetComponent<Rigidbody>().useGravity = true;
                if (target.isActivated)
                {
                    allShot = false;
                }
            }

            // The reset sequence starts only on the hit that leaves no plate active. The lower
            // inactive drag lets the handle keep spinning longer during the wait.
            if (allShot)
            {
                returnToDefault = true;
                inWaitTime = true;
                timeFromStart = 0;
                _rotatingRB.angularDrag = inactiveAngularDrag;
            }
        }

        /// <summary>
        /// Locks the handle, restores the active drag, stops all motion, snaps to the default
        /// angles and reattaches every plate. isInitial skips the buzzer for Start and
        /// ResetToDefaultPosition.
        /// </summary>
        private void OnActivate(bool isInitial = false)
        {
            _notLocked = false;
            _rotatingRB.angularDrag = activeAngularDrag;
            _rotatingRB.velocity = Vector3.zero;
            _rotatingRB.angularVelocity = Vector3.zero;
            _rotatingHandle.transform.localEulerAngles = _defaultRotation;

            foreach (var target in _targets)
            {
                target.Activate();
            }

            if (!isInitial) SoundManager.Instance.OnPlayNewAudio(buzzardSO.audio);

        }

        public void ResetToDefaultPosition()
        {
            OnActivate(true);
        }
    }
}
