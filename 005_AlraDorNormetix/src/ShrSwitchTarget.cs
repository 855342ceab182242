/*
 * Owns a set of switch plates and subscribes to each plate's hit event. A plate hit while active
 * is deactivated. Once every plate is inactive, a countdown of timeBetweenSpawns starts, after
 * which all plates are activated again with a buzzer. The buzzer is skipped while
 * ShootingHandler.canShoot is false and is held off for half a second after each play.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrSwitchTarget : TargetBase, IResettableTarget
    {
        [SerializeField] AudioClipSettingSO buzzardSFX;
        [SerializeField] float timeBetweenSpawns = 1;
        [SerializeField] ShrSwitchChild[] _children;

        bool onCountdown;
        float remTime;
        bool isBlocked;

        private void Awake()
        {
            isSpecialTarget = true;
            foreach (var child in _children)
            {
                child.e_OnHitEvent += ChildObjectHit;
            }
            // The first activation passes false, so no buzzer sounds at startup.
            Activate(false);// Initial activation
        }

        void OnDestroy()
        {
            foreach (var child in _children)
            {
                child.e_OnHitEvent -= ChildObjectHit;
            }
        }

        private void Update()
        {
            if (onCountdown)
            {
                remTime -= Time.deltaTime;

                // Example: with timeBetweenSpawns 1, reactivation happens on the first frame at
                // which the summed frame times reach 1 s.
                if (remTime <= 0)
                {
                    onCountdown = false;
                    Activate(true);
                }
            }
        }

        public void PlayBuzzar()
        {
            if (isBlocked)
            {
                return;
            }
            if (!ShootingHandler.canShoot)
                return;

            // isBlocked stays set for 0.5 s through WaitForAction. Calls within that window are
            // dropped, not queued.
            isBlocked = true;
            WaitForAction.ActionOverTime(0.5f, () =>
            {
                isBlocked = false;
            });

            SoundManager.Instance.OnPlayNewAudio(buzzardSFX.audio);
        }

        private void Activate(bool playBuzzard = false)
        {
            foreach (var child in _children)
            {
                child.Activate();
            }

            if (playBuzzard)
            {
                PlayBuzzar();
            }
        }

        private void ChildObjectHit(IHittable sender)
        {
            var child = sender as ShrSwitchChild;
            // A hit reported by a plate that is already inactive changes nothing here.
            if (!child.IsActivated)
                return;

            child.Deactivate();

            // The scan stops at the first plate still active, so the countdown is armed only when
            // none remain.
            bool allDeactivated = true;
            foreach (var innerChild in _children)
            {
                if (innerChild.IsActivated)
                {
                    allDeactivated = false;
                    break;
                }
            }

            if (allDeactivated)
            {
                onCountdown = true;
                remTime = timeBetweenSpawns;
            }
        }
        protected override void OnHit(ShootingHandler.ShootObject hit)
        {
            //Target hide mechanic hack
            //Don't remove for some reason
        }

        /// <summary>
        /// Reactivates without a buzzer; a running reactivation countdown is dropped.
        /// </summary>
        public void ResetToDefaultPosition()
        {
            onCountdown = false;
            foreach (var item in _children)
            {
                item.Activate();
            }
        }
    }
}
