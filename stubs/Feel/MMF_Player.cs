// Stand-in for MoreMountains.Feedbacks.MMF_Player (Feel): plays its feedbacks, each applying its end state at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public List<MMF_Feedback> FeedbacksList = new List<MMF_Feedback>();

        private float _endTime = float.NegativeInfinity;

        public float TotalDuration => FeedbacksList.Count == 0 ? 0f : FeedbacksList.Max(f => f.FeedbackDuration);

        public bool IsPlaying => Time.time < _endTime;

        // The feedbacks here need no preparation before they play.
        public void Initialization()
        {
        }

        public void PlayFeedbacks()
        {
            _endTime = Time.time + TotalDuration;
            foreach (MMF_Feedback feedback in FeedbacksList)
            {
                feedback.Play();
            }
        }

        public void StopFeedbacks()
        {
            _endTime = float.NegativeInfinity;
        }

        /// <summary>
        /// Only clears IsPlaying here, since Play already set each end state; Feel's version jumps
        /// every feedback to its end.
        /// </summary>
        public void SkipToTheEnd()
        {
            _endTime = float.NegativeInfinity;
        }

        public List<T> GetFeedbacksOfType<T>() where T : MMF_Feedback
        {
            return FeedbacksList.OfType<T>().ToList();
        }
    }
}
