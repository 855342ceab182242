// Stand-in for MoreMountains.Feedbacks.MMF_DestinationTransform (Feel): moves the target to the destination.
using System;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    [Serializable]
    public class MMF_DestinationTransform : MMF_Feedback
    {
        public Transform TargetTransform;
        public Transform Destination;

        public override void Play()
        {
            if (TargetTransform != null && Destination != null)
            {
                // Jumps at once, whereas Feel moves the target over the feedback's duration.
                TargetTransform.position = Destination.position;
            }
        }
    }
}
