/*
 * Holds the drill's settings. RtmConfig adds mode, spawn count, hits per target, velocity and
 * movement to the penalty base config. It packs the per-target subset into an RtmTargetConfig for
 * RtmManager to hand to each target. RtmSaveabelConfig is a flat serializable set of matching
 * underscore-prefixed fields, and BorderConfig carries the play-area edges.
 */
using System;

using UnityEngine;
namespace AlraDor.Normetix
{
    /// <summary>
    /// The list of modes current rtm drill supports
    /// </summary>
    public enum RTMDrillMode { MultiTarget, SingleTarget }

    [System.Serializable]
    public class RtmConfig : DrillConfigurationPenaltiesData
    {
        ///Mode of the drill
        public RTMDrillMode mode;

        ///number of target to spawn
        public int spawnTargetCount;

        ///number of successful hits required to destroy/deactivate the targets
        public int hitsRequired;

        ///Velocity of the targets
        public float targetVelocity;

        ///whether the targets move
        public bool moveTargets;
        



        /// <summary>
        /// Builds a new object on each call with the values copied, so a config change made after
        /// spawning does not reach targets that already exist.
        /// </summary>
        public RtmTargetConfig GetTargetConfig()
        {
            return new RtmTargetConfig
            {
                hitsRequired = hitsRequired,
                targetVelocity = targetVelocity,
                moveTargets = moveTargets
            };
        }
        [System.Serializable]
        public class RtmTargetConfig
        {
            public int hitsRequired;
            public float targetVelocity;
            public bool moveTargets;

        }

        /// <summary>
        /// Requires base equality first, then compares each drill field, including the inherited
        /// targetIndex. Velocity uses exact float equality, so 0.5 and 0.50001 count as different.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var rtmConfig = obj as RtmConfig;
            if (rtmConfig == null)
                return false;

            else if (mode != rtmConfig.mode)
                return false;

            else if (spawnTargetCount != rtmConfig.spawnTargetCount)
                return false;

            else if (targetIndex != rtmConfig.targetIndex)
                return false;

            else if (hitsRequired != rtmConfig.hitsRequired)
                return false;

            else if (targetVelocity != rtmConfig.targetVelocity)
                return false;

            else if (moveTargets != rtmConfig.moveTargets)
                return false;

            return true;
        }
    }

    /// <summary>
    /// RTM comfiguration that is serializable
    /// </summary>
    [System.Serializable]
    public class RtmSaveabelConfig
    {
        //ConfigurationMenu
        public int _difficulty;
        public int _spawnTargetCount;
        public int _targetIndex;

        public int _hitsRequired;
        public float _targetVelocity;
        public bool _moveTarget;




    }

    /// <summary>
    /// xThresholds holds the left and right x positions, and yThresholds the bottom and top y
    /// positions. RtmManager.SpawnTargets builds it from the raw border positions, without the
    /// spawn offset.
    /// </summary>
    public struct BorderConfig
    {
        public Vector2 xThresholds;
        public Vector2 yThresholds;

        public BorderConfig(Vector2 xThreshold, Vector2 yThreshold)
        {
            xThresholds = xThreshold;
            yThresholds = yThreshold;
        }
    };



}
