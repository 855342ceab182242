/*
 * Controls one shootable target, whose three child objects show it as lit, idle or decoy; Activate
 * and Deactivate switch between them and track whether it is lit. A hit raises e_AptTargetHit, and
 * a target that runs out of time raises e_onSelfDeactivated; both events are static, so one
 * listener hears every target. Update counts down remTime, which is shared by the optional expiry
 * timer and the decoy decay time.
 */
using AlraDor.NormetixCore;
using UnityEngine;
using UnityEngine.Rendering;

namespace AlraDor.Normetix.AppearingTargets
{
    public class AptTarget : TargetBase
    {
        #region ShelfIndex

        public int ShelfIndex { get; private set; } = -1;

        #endregion

        [SerializeField] private GameObject _activeTarget;
        [SerializeField] private GameObject _inactiveTarget;
        [SerializeField] private GameObject _notHitTarget;


        public static event IHittable.OnHitDelegate e_AptTargetHit;
        public static event IHittable.OnHitDelegate e_onSelfDeactivated;

        private bool isActivated = false;

        public float timeToDeactivate = 1f;
        public bool deactivateAfterTime;
        /// <summary>
        /// Seconds left on whichever countdown is running; SetDeactivationTimer and the
        /// ImpostorDecayTime setter both overwrite it.
        /// </summary>
        private float remTime = 0f;

        public bool _isImpostor = false;
        public bool wasHit = false;

        public bool isImpostor
        {
            get { return _isImpostor; }
            // Setting true switches to the decoy visuals at once; setting false leaves the visuals
            // alone until the next Activate or Deactivate.
            set
            {
                _isImpostor = value;
                if (_isImpostor)
                    MarkAsImpostor();
            }
        }


        private float _impostorDecayTime = 0f;

        public float ImpostorDecayTime
        {
            get { return _impostorDecayTime; }
            set
            {
                _impostorDecayTime = value;
                remTime = value;
            }
        }

        private void Update()
        {
            if (!isActivated)
                return;
            // The expiry timer takes precedence over decoy decay, and it disarms itself when it
            // runs out, so it must be set again for the next activation.
            if (deactivateAfterTime)
            {
                remTime -= Time.deltaTime;
                if (remTime <= 0)
                {
                    deactivateAfterTime = false;
                    Deactivate(false);
                }
            }
            else if (isImpostor)
            {
                remTime -= Time.deltaTime;
                if (remTime <= 0)
                {
                    Deactivate(false);
                }
            }
        }

        public bool IsActivated
        {
            get { return isActivated; }
        }

        /// <summary>
        /// Besides the base check, rejects targets that are not lit and decoys.
        /// </summary>
        public override bool IsHit()
        {
            if (!base.IsHit())
                return false;
            if (!isActivated)
                return false;

            if (isImpostor)
                return false;
            return true;
        }

        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            base.OnHit(hit);
            // Set before the event is raised, so the listener sees a real hit and deactivates the
            // target.
            wasHit = true;
            e_AptTargetHit?.Invoke(this);
        }


        public void Activate()
        {
            if (isImpostor)
            {
                _activeTarget.SetActive(false);
                _inactiveTarget.SetActive(false);
                _notHitTarget.SetActive(true);
            }
            else
            {
                _notHitTarget.SetActive(false);
                _inactiveTarget.SetActive(false);
                _activeTarget.SetActive(true);
            }

            // Resets wasHit so that a hit from an earlier activation does not count for this one.
            isActivated = true;
            wasHit = false;
        }

        public void Deactivate(bool isHit = true)
        {
            // Raised before isActivated is cleared, so listeners still see the target as lit;
            // isHit false marks an unshot expiry.
            if (isHit == false)
                e_onSelfDeactivated?.Invoke(this);
            isActivated = false;
            _inactiveTarget.SetActive(true);
            _notHitTarget.SetActive(false);
            _activeTarget.SetActive(false);
        }

        public void SetHittableState(bool state)
        {
            canBeHit = state;
        }

        public void SetDeactivationTimer(float time)
        {
            timeToDeactivate = time;
            remTime = time;
        }

        public void SetShelfIndex(int index)
        {
            ShelfIndex = index;
        }


        private void MarkAsImpostor()
        {
            _activeTarget.SetActive(false);
            _inactiveTarget.SetActive(false);
            _notHitTarget.SetActive(true);
        }
    }
}
