// Stand-in for MoreMountains.Feedbacks.MMF_Feedback (Feel): the base of the feedbacks an MMF_Player holds.
using System;

namespace MoreMountains.Feedbacks
{
    [Serializable]
    public abstract class MMF_Feedback
    {
        public float FeedbackDuration;

        public abstract void Play();
    }
}
