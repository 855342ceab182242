/*
 * Async helpers that run an action after a delay, once or repeatedly, timed in real time by
 * Task.Delay rather than by frames. A run is skipped once play mode has ended, and the
 * cancellation token is checked only after the delay finishes.
 */
using UnityEngine;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace AlraDor.Utility
{
    public static class WaitForAction
    {

        /// <summary>
        /// Repeat action after specified delay
        /// </summary>
        /// <param name="waitForSeconds"></param>
        /// <param name="timesRepeat"></param>
        /// <param name="actionToRepeat"></param>
        public static async Task RepeatActionAfterTime(float waitForSeconds, int timesRepeat, Action actionToRepeat, bool executeActionOnStart = false, CancellationToken ct = default)
        {
            int i = 0;
            if (executeActionOnStart)
            {
                i++;
                actionToRepeat();
            }

            // The action runs timesRepeat + 1 times either way. With timesRepeat 2 and no start
            // call, i goes 0, 1, 2; with the start call, it runs once now and then for i 1 and 2.
            for (; i <= timesRepeat; i++)
            {
                if(!Application.isPlaying)
                {
                    return;
                }
                await ActionOverTime(waitForSeconds, actionToRepeat, ct);
            }
        }

        /// <summary>
        /// Execute action after delay seconds
        /// </summary>
        /// <param name="waitForSeconds"></param>
        /// <param name="actionToExecute"></param>
        /// <param name="ct"></param>
        public static async Task ActionOverTime(float waitForSeconds, Action actionToExecute, CancellationToken ct = default)
        {
            await DelayThread(waitForSeconds);
            if (ct.IsCancellationRequested)
            {
                return;
            }

            if (!Application.isPlaying)
            {
                return;
            }

            actionToExecute();
        }

        public static async Task DelayThread(float delayForSeconds)
        {
            await Task.Delay((int)(delayForSeconds * 1000));
        }
    }
}
