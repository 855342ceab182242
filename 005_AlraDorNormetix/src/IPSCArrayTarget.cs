/*
 * Groups IPSC plates into one array. It listens to each child's destroy event and keeps the
 * still-standing plates in a list. One second after the last plate falls, it raises all plates
 * again and plays a buzzer.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class IPSCArrayTarget : TargetBase
    {
        [SerializeField] private IPSCArrayChild[] children;

        [SerializeField] private AudioClipSettingSO buzzardSfx;

        private List<IPSCArrayChild> activeChildren;

        private void Awake()
        {
            foreach (var child in children)
            {
                child.e_OnDestroyed += OnChildHit;
            }
            ActivateAll();
        }
        private void OnChildHit(IPSCArrayChild sender)
        {
            if (activeChildren.Contains(sender))
            {
                activeChildren.Remove(sender);
            }
            // Reaching zero schedules the reset through WaitForAction after one second.
            if (activeChildren.Count == 0)
            {
                WaitForAction.ActionOverTime(1f, () =>
                {
                    ActivateAll(true);
                });
            }
        }

        /// <summary>
        /// playBuzzard is false for the first activation in Awake and true for every later reset.
        /// </summary>
        private void ActivateAll(bool playBuzzard = false)
        {
            foreach (var child in children)
            {
                child.ActivateTarget();
            }
            // The list is rebuilt as a fresh copy of all children, so removals never touch the
            // serialized array.
            activeChildren = new List<IPSCArrayChild>(children);

            if (playBuzzard)
            {
                PlayBuzzard();
            }
        }

        private void PlayBuzzard()
        {
            SoundManager.Instance.OnPlayNewAudio(buzzardSfx.audio);
        }
    }
}
