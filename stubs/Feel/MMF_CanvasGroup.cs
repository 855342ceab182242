// Stand-in for MoreMountains.Feedbacks.MMF_CanvasGroup (Feel): sets the target group's alpha to its destination.
using System;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    [Serializable]
    public class MMF_CanvasGroup : MMF_Feedback
    {
        public CanvasGroup TargetCanvasGroup;
        public float ToDestinationAlpha = 1f;

        public void PrepareTargets()
        {
        }

        public override void Play()
        {
            if (TargetCanvasGroup != null)
            {
                TargetCanvasGroup.alpha = ToDestinationAlpha;
            }
        }
    }
}
