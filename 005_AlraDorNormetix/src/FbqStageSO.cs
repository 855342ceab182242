/*
 * Serializable stage layout for the inspector: each FbqStageConfig holds a shooting distance and
 * its substages, and each substage holds its time and shot limits plus events triggered by shot
 * count. FbqStageHandler reads these, and its list order must follow the 1-based stage numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
    [Serializable]
    public class FbqStageConfig
    {
        [Min(0)]
        public float distance;

        [Min(1)]
        [SerializeField]
        public int StageNumber = 1;

        public List<SubStage> substages = new List<SubStage>();

        [Serializable]
        public class SubStage
        {
            [Min(1)]
            [SerializeField]
            public int stageNumber;
            [Min(1)]
            [SerializeField]
            public int substageNumber;

            [TextArea]
            public string description;

            public FbqStageStartPosition startPosition;
            /// <summary>
            /// Built from the 1-based numbers, for example "Stage 3-2"; it must be unique for
            /// GetSubstageByID and individual-stage runs to pick the intended substage.
            /// </summary>
            public string StageID { get => string.Format("Stage {0}-{1}", stageNumber, substageNumber); }

            public bool hasTimeLimit = true;
            [Min(0)]
            public float time = 1;
            [Min(0)]
            public int shots = 3;

            [SerializeField]
            public List<StageEvent> stageEvents = new List<StageEvent>();
        }
    }

    [Serializable]
    public class StageEvent
    {
        [Min(1)]
        [SerializeField]
        public int stageNumber;
        [Min(1)]
        [SerializeField]
        public int substageNumber;
        [Min(1)]
        [SerializeField]
        public int eventNumber;
        [Sirenix.Serialization.OdinSerialize]
        [Tooltip("After how many fired shots will this event be triggered.")]
        public int triggerAfterShots;
        [SerializeField]
        [Tooltip("Name of the event action which will be executed if found.")]
        public string eventName;
        [SerializeField]
        [Tooltip("String which will be provided to executive function as a parameter")]
        public string eventParameters;

        /// <summary>
        /// Does nothing unless Application.isPlayer is true; otherwise it forwards the name and
        /// parameters to the reflective lookup in FbqStageHandler.
        /// </summary>
        public void ExecuteEventFunction()
        {
            if (!Application.isPlayer)
                return;
            FbqStageHandler.ExecuteEventFunction(eventName, eventParameters);
        }
    }
}
