using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Serialization;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Where a stage begins: from the draw or from the ready position.
    /// </summary>
    public enum FbqStageStartPosition
    {
        Draw,
        Ready
    }

    /// <summary>
    /// Placement data for one spawned target within a stage and substage.
    /// </summary>
    public struct FbqTargetSpawnOptions
    {
        public int stage;
        public int substage;
        public float targetDistance;
        public float height;
    }
}
