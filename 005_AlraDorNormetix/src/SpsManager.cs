/*
 * Runs the speed-shooting drill: after the countdown it spawns one target at a random offset
 * around the preview spawn point, pushed back by the configured distance, and counts config.time
 * seconds down in Update, showing the rest on the game UI. When the count reaches zero the drill
 * ends; DrillEnd shows a stop popup, copies the time into the analysis data and sets returnTarget,
 * so Update then moves the first target back toward the spawn point. Loading data and moving the
 * distance slider keep the preview target's depth equal to config.distance.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using System;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SpsManager : DrillBase<SpsTarget, SpsConfigurationUIManager, SpsAnalysisManager, SpsAnalyzableObject, SpsEndMenuManager, SpsManager.SpsConfigurationData, SpsAnalysisUI, SpsAnalysisManager.SpsAnalysisData, SpsGameUI, DrillWithDifficultyStatistics>
    {
        /// <summary>
        /// Equals compares distance, time and targetIndex; difficulty takes no part.
        /// </summary>
        [Serializable]
        public class SpsConfigurationData : DrillConfigurationDataBase
        {
            public int difficulty;
            public float distance;
            public float time;

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                SpsConfigurationData toCompare = obj as SpsConfigurationData;
                if (toCompare == null)
                    return false;
                if (distance != toCompare.distance)
                    return false;
                if (time != toCompare.time)
                    return false;
                if (targetIndex != toCompare.targetIndex)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Widens the horizontal spawn range in proportion to the configured distance.
        /// </summary>
        [SerializeField] private float distanceSpreadMultiplier = 1f;

        public bool returnTarget = false;

        /// <summary>
        /// Seconds left in the run, set from config.time when the countdown ends.
        /// </summary>
        public float endIn = 0;

        public override string SAVING_KEY
        {
            get
            {
                return "config_sps";
            }
        }
        public override string SCOREBOARD_KEY
        {
            get
            {
                return "SPS";
            }
        }
        public override string DRILL_NAME
        {
            get
            {
                return "Speed Shooting";
            }
        }

        private void Update()
        {
            base.Update();
            if (isActive == true)
            {
                endIn -= Time.deltaTime;
                gameUIManager.UpdateTime(endIn);
                if (endIn <= 0)
                {
                    StartCoroutine(EndGame(true));
                }
            }
            if(returnTarget == true && targets.Count > 0 && targets[0] != null)
            {
                // Moves the first target at 6 units per second toward the spawn point's x and y at
                // depth 0; MoveTowards lands exactly on its goal, so the depth check ends the
                // return.
                targets[0].transform.position = Vector3.MoveTowards(targets[0].transform.position, new Vector3(previewTargetSpawnPosition.position.x, previewTargetSpawnPosition.position.y, 0), 6 * Time.deltaTime);
                if(targets[0].transform.position.z == 0)
                {
                    returnTarget = false;
                }
            }
        }

        protected override void DrillEnd()
        {
            PopupManager.CreateTMPPopup("STOP", textColor: Color.red);
            returnTarget = true;
            analysisManager.data.time = config.time;
        }
        /// <summary>
        /// Cancels a return still running from the previous run.
        /// </summary>
        protected override void DrillStart()
        {
            if(returnTarget == true)
            {
                returnTarget = false;
            }
        }

        protected override void OnDifficultyChanged()
        {
            base.OnDifficultyChanged();
            ChangeTarget(config.targetIndex);
        }

        public override void ChangeTarget()
        {
            base.ChangeTarget();
            config.targetIndex = config.targetIndex;
        }

        public override void ChangeTarget(int index)
        {
            base.ChangeTarget(index);
            config.targetIndex = config.targetIndex;
        }

        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            SpawnTarget();
            endIn = config.time;
        }
        /// <summary>
        /// Replaces the preview with a live target. With distance 3 and a multiplier of 1 the
        /// spread is 3, so x is offset within [-5, 5], y within [-1, 1], and z lies 3 beyond the
        /// spawn point. The target is added to targets, where Update reads it as targets[0].
        /// </summary>
        internal void SpawnTarget()
        {
            if(previewTargetInstance != null)
            {
                Destroy(previewTargetInstance);
            }
            float spread = config.distance * distanceSpreadMultiplier;
            float shiftX = UnityEngine.Random.Range(-2 - spread, 2 + spread);
            float shiftY = UnityEngine.Random.Range(-1f, 1f);
            SpsTarget instance = Instantiate(TargetPrefabs[config.targetIndex], new Vector3(previewTargetSpawnPosition.position.x + shiftX, previewTargetSpawnPosition.position.y + shiftY, previewTargetSpawnPosition.position.z + config.distance), TargetPrefabs[config.targetIndex].transform.rotation);
            instance.Activate(); //activate target to be hit
            targets.Add(instance);
        }
        /// <summary>
        /// Keeps the preview target's x and y and sets its local depth to config.distance; does
        /// nothing without a preview.
        /// </summary>
        internal void UpdateTargetDistance()
        {
            if(previewTargetInstance != null)
            {
                previewTargetInstance.transform.localPosition = new Vector3(previewTargetInstance.transform.localPosition.x, previewTargetInstance.transform.localPosition.y, config.distance);
            }
        }
        public override void SpawnPreviewTarget()
        {
            base.SpawnPreviewTarget();
            UpdateTargetDistance();
        }
        protected override void OnPreviewTargetChanged()
        {
            base.OnPreviewTargetChanged();
            config.targetIndex = config.targetIndex;
            CheckForConfigDifficultyStatus();
        }
        /// <summary>
        /// Fills the configuration UI from the loaded values, then applies the distance to the
        /// preview and selects the saved target.
        /// </summary>
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            configurationManager.UpdateUIFromSettings(config);
            UpdateTargetDistance();
            ChangeTarget(config.targetIndex);
        }
    }
}
