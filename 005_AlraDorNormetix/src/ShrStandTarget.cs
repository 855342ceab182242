/*
 * Controls a stand of fall-down plates that all share one settings object. When the last plate
 * falls, a countdown of activationTime starts. When it runs out, the iron rod is animated and
 * every plate is raised again; the rod's turn-point event plays the buzzer. ResetToDefaultPosition
 * raises the plates at once without the rod.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using System;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrStandTarget : TargetBase, IResettableTarget
    {
        [Serializable]
        public class ShrStandTargetSettings
        {
            [SerializeField] public Vector3 activeRotation;
            [SerializeField] public Vector3 inactiveRotation;
            [SerializeField] public float resetAfterTime = 1;
            [SerializeField] public float shootTransitTime = 0.3f;
            [SerializeField] public float activationTime = 1;
        }

        [SerializeField] ShrStandTargetSettings _targetSettings = new ShrStandTargetSettings();
        [SerializeField] ShrStandTargetChild[] _targets;
        [SerializeField] ShrStandTargetRodAnim _ironRod;
        [SerializeField] AudioClipSettingSO buzzardSO;

        /// <summary>
        /// Starts at 1, but is set to activationTime whenever a countdown is armed.
        /// </summary>
        float remTimeToActivation = 1;
        bool isOnCountdown;

        private void Awake()
        {
            foreach (var targetChild in _targets)
            {
                // Every child gets the same settings instance, so a change to it affects all
                // plates.
                targetChild.settings = _targetSettings;
            }

            // The buzzer is tied to the rod's animation event rather than to reactivation.
            // OnDestroy removes the handler.
            _ironRod.e_OnAnimationEnd += PlayBuzzar;

            ActivateAll();
        }

        void OnDestroy()
        {
            _ironRod.e_OnAnimationEnd -= PlayBuzzar;
        }

        void PlayBuzzar()
        {
            SoundManager.Instance.OnPlayNewAudio(buzzardSO.audio);
        }

        private void Update()
        {
            if (isOnCountdown)
            {
                remTimeToActivation -= Time.deltaTime;

                // activationTime sets both the countdown and the rod animation. Example:
                // activationTime 1 waits 1 s, then the rod reaches its armed pose in 1 s and
                // returns in 0.5 s.
                if (remTimeToActivation < 0)
                {
                    isOnCountdown = false;
                    _ironRod.Animate(_targetSettings.activationTime);
                    ActivateAll();
                }
            }
        }

        public void OnTargetHit(IHittable sender)
        {
            var child = sender as ShrStandTargetChild;
            if (child == null)
                return;

            // The scan stops at the first plate still up, so the countdown is armed only when none
            // are up.
            bool allDown = true;
            foreach (var target in _targets)
            {
                if (target.isActivated)
                {
                    allDown = false;
                    break;
                }
            }
            if (!allDown)
                return;

            isOnCountdown = true;
            remTimeToActivation = _targetSettings.activationTime;
        }

        private void ActivateAll()
        {
            foreach (var child in _targets)
            {
                child.Activate();
            }
        }

        /// <summary>
        /// A countdown already running is left as it is and will still fire.
        /// </summary>
        public void ResetToDefaultPosition()
        {
            ActivateAll();
        }
    }
}
