/*
 * Replays an MMF_Player feedback back to back while isLooping stays true, and can start
 * automatically in Start. Each cycle plays the feedback, waits its total duration, stops it, then
 * starts the next cycle.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using UnityEngine;

namespace AlraDor.Independent
{
    public class LoopFeedback : MonoBehaviour
    {
        [SerializeField] private MMF_Player feedback = null;

        public bool startOnStart = false;
        public bool isLooping = false;
        
        private void Awake()
        {
            // Initialization runs in Awake, so the player is ready before Start can begin the
            // loop.
            feedback.Initialization();
        }

        private void Start()
        {
            if (startOnStart)
                StartLoopingFeedback();
        }

        public void StartLoopingFeedback()
        {
            isLooping = true;
            
            StartCoroutine(Loop());
            
        }

        public void StopLoop()
        {
            isLooping = false;
        }

        IEnumerator Loop()
        {
            feedback.PlayFeedbacks();

            yield return new WaitForSeconds(feedback.TotalDuration);

            feedback.StopFeedbacks();
            
            // StopLoop takes effect only when the current cycle ends. Calling StartLoopingFeedback
            // while a loop is already running starts a second chain of cycles alongside it.
            if(isLooping)
                StartCoroutine(Loop());
        }
    }
}
