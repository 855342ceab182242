/*
 * Collects shot analyzables for a two-player drill and splits them by the screen half the shot
 * landed on. Running totals are kept in MpcAnalysisData. RegisterAnalyzable updates counts, the
 * points histogram, the average and the accuracy on every shot. PlayerEnded stores each player's
 * finish time from the base timer, and ValidateData then derives time per shot and accuracy.
 * Inspection walks both players' shot lists in lockstep with one shared index and highlights one
 * shot of each. The UI gets paged shot-time text through CalculateShootTimeTextForIndexes, using
 * the shared currentPage for both players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using static AlraDor.Utility.TransformUtils;


namespace AlraDor.Normetix {

    public class MpcAnalysisManager : DrillAnalysisBase<MpcAnalysisObject,
        MpcAnalysisManager.MpcAnalysisData, MpcTarget, MpcAnalysisUIManager>
    {
        // Overrides

        public override bool StartAnalysisView()
        {
            // Runs the base setup first, then highlights the first shot pair.
            var ret = base.StartAnalysisView();

            InspectObject(0);

            return ret;
        }

        /// <summary> Used to split up data and add points </summary>
        public override void RegisterAnalyzable(AnalyzableObjectBase sender)
        {
            // Senders of any other type are ignored silently. The allow check rejects a shot only
            // when the delegate returns false, so with no subscriber every shot is accepted.
            MpcAnalysisObject anObject = sender as MpcAnalysisObject;
            // check if right type,  if not return
            if (anObject == null) return;
            // stop registration if not allowed
            if (e_onAllowRegistrationForAnalyzable?.Invoke(sender) == false)
                return;

            // Runs only after both filters, so rejected shots never reach the base registration.
            base.RegisterAnalyzable(sender); // let base know we registered a shot

            // need to find out what player shot it

            MpcAnalysisData.PlayerAnalysisProfile playerProfile = null;
            // A shot at or left of half the screen width belongs to player1, and anything right of
            // it to player2. On a 1920-wide screen, x = 960 goes to player1. The integer division
            // means a width of 1921 also splits at 960.
            if (sender.shootData.screenCoords.x <= Screen.width / 2)
                playerProfile = data.player1;
            else
                playerProfile = data.player2;

            // adds up all the shots

            playerProfile.totalShoots++;
            // The first shot's time is taken from the base timer and kept.
            if (playerProfile.totalShoots == 1)
                playerProfile.firstShotTime = timer;

            // Lists keep registration order; that order is the inspection index and the page order
            // for shot times.
            playerProfile.anObjects.Add(anObject);

            if (anObject.isHit)
                playerProfile.shootsHit++;
            else
                playerProfile.shootsMissed++;

            // Total, histogram, average and accuracy are recomputed on every shot, and totalShoots
            // is at least 1 here. Shots scoring 10, 9 and 0 give 19 points and an average of 19 /
            // 3 ≈ 6.33.
            playerProfile.totalPoints += anObject.points;

            // counts up all the similar points
            if (playerProfile.pointValues.ContainsKey(anObject.points))
                playerProfile.pointValues[anObject.points] += 1;
            else
                playerProfile.pointValues.Add(anObject.points, 1);

            // calculates average
            playerProfile.averagePoint = (float)playerProfile.totalPoints / (float)playerProfile.totalShoots;

            // calculates accuracy
            playerProfile.accuracy = (float)playerProfile.shootsHit / playerProfile.totalShoots;
        }

        /// <summary>
        /// Moves the shared index and lets InspectObject clamp it. Stepping past the end wraps to
        /// 0.
        /// </summary>
        public override void InspectNext()
        {
            inspectedAnalyzable++;
            InspectObject(inspectedAnalyzable);
        }

        /// <summary>
        /// Stepping below 0 is clamped back to 0 by InspectObject, not wrapped to the end.
        /// </summary>
        public override void InspectPrev()
        {
            inspectedAnalyzable--;
            InspectObject(inspectedAnalyzable);
        }

        /// <summary>
        /// Highlights the shot at inspectedAnalyzable in each player's list, so callers move that
        /// field before calling.
        /// </summary>
        public override void InspectObject(int i)
        {
            // because it is separate
            // we need to zero them first

            foreach (var item in data.player1.anObjects)
                if (item != null)
                    item.Highlight(false);

            // Clears every highlight in both lists so that only the current pair stays lit.
            foreach (var item in data.player2.anObjects)
                if (item != null)
                    item.Highlight(false);

            // min/max overflow prevention

            if (inspectedAnalyzable >= Mathf.Max(data.player1.anObjects.Count, data.player2.anObjects.Count))
                inspectedAnalyzable = 0;

            // The limit is the longer list. With 5 and 3 shots, index 5 becomes 0.
            if (inspectedAnalyzable < 0)
                inspectedAnalyzable = 0;

            // check if there's player1 and player2 object to inspect

            bool player1Exists = true, player2Exists = true;

            // The shorter list may have no shot at this index. Index 4 with 3 player2 shots
            // highlights only player1's shot.
            if (data.player1.anObjects.Count <= inspectedAnalyzable)
                player1Exists = false;

            if (data.player2.anObjects.Count <= inspectedAnalyzable)
                player2Exists = false;

            // highlight if object exists in the list

            if (player1Exists)
                data.player1.anObjects[inspectedAnalyzable].Highlight(true);

            if (player2Exists)
                data.player2.anObjects[inspectedAnalyzable].Highlight(true);

            // update UI

            UpdateUIInspectionIndex();
        }

        // Event callers

        internal void PlayerEnded(int index)
        {
            // Index 0 sets player1's total time; any other index sets player2's.
            switch (index)
            {
                case 0:
                    data.player1.totalTime = timer;
                    break;
                default:
                    data.player2.totalTime = timer;
                    break;
            }
        }

        internal void ValidateData()
        {
            // Divides only when shots exist, and zero shots yields 0 for both values. totalTime 12
            // with 4 shots gives 3 s per shot. That time counts from the timer start, not from the
            // first shot.
            if (data.player1.totalShoots != 0)
            {
                data.player1.timePerShot = data.player1.totalTime / data.player1.totalShoots;
                data.player1.accuracy = (float)data.player1.shootsHit / data.player1.totalShoots;
            }
            else
            {
                data.player1.timePerShot = 0;
                data.player1.accuracy = 0;
            }

            if (data.player2.totalShoots != 0)
            {
                data.player2.timePerShot = data.player2.totalTime / data.player2.totalShoots;
                data.player2.accuracy = (float)data.player2.shootsHit / data.player2.totalShoots;
            }
            else
            {
                data.player2.timePerShot = 0;
                data.player2.accuracy = 0;
            }
        }

        internal void PrevTimesForPlayers(out string player1Times, out string player2Times)
        {
            // The last page is (max(count1, count2) - 1) / analyzablesPerPage in integer division.
            // With 12 shots and 5 per page that is 11 / 5 = 2, so pages run 0 to 2. Empty lists
            // give -1 / 5 = 0, so the page stays 0.
            currentPage--;
            currentPage = Mathf.Max(0, currentPage);

            currentPage = Mathf.Min(currentPage, Math.Max(
                data.player1.anObjects.Count - 1, data.player2.anObjects.Count - 1) / analyzablesPerPage);
            GetShootTimesForPlayers(out player1Times, out player2Times);
        }

        internal void NextTimesForPlayers(out string player1Times, out string player2Times)
        {
            // Uses the same clamp as PrevTimesForPlayers, so stepping past the last page stays on
            // it.
            currentPage++;
            currentPage = Mathf.Max(0, currentPage);

            currentPage = Mathf.Min(currentPage, Math.Max(
                data.player1.anObjects.Count - 1, data.player2.anObjects.Count - 1) / analyzablesPerPage);
            GetShootTimesForPlayers(out player1Times, out player2Times);
        }

        internal void GetShootTimesForPlayers(out string player1Times, out string player2Times)
        {
            // Both players are rendered from the same page index.
            player1Times = CalculateShootTimeTextForIndexes(currentPage, data.player1.anObjects);
            player2Times = CalculateShootTimeTextForIndexes(currentPage, data.player2.anObjects);
        }

        // EVENTS
        public static event OnAnalysisFinalized e_onAnalysisFinalized;
        /// <summary>
        /// Static, so subscribers hear every manager instance; it fires after the base delayed end.
        /// </summary>
        public delegate void OnAnalysisFinalized();

        /// <summary>
        /// A plain static delegate, not an event, so assigning it replaces earlier handlers. With
        /// several handlers chained, the last one's return value decides.
        /// </summary>
        public static OnAllowRegistrationForAnalyzable e_onAllowRegistrationForAnalyzable;
        public delegate bool OnAllowRegistrationForAnalyzable(AnalyzableObjectBase sender);

        protected override void OnAnalysisEndDelayed()
        {
            base.OnAnalysisEndDelayed();
            // Raised only after the base end handling has finished.
            e_onAnalysisFinalized?.Invoke();
        }


        // MPC SPECIFIC DATA [overrides base analysis data]

        public class MpcAnalysisData : DrillAnalysisBaseData
        {
            // PER PLAYER DATA

            public PlayerAnalysisProfile player1 = new PlayerAnalysisProfile();
            /// <summary>
            /// Two fixed profiles, filled by RegisterAnalyzable and PlayerEnded.
            /// </summary>
            public PlayerAnalysisProfile player2 = new PlayerAnalysisProfile();

            public class PlayerAnalysisProfile
            {
                public int playerIndex;
                public int totalShoots;
                public int shootsHit;
                public int shootsMissed;
                /// <summary>
                /// timePerShot and accuracy get their final values from ValidateData.
                /// </summary>
                public float timePerShot;
                public float totalTime;
                public float firstShotTime;
                public float accuracy;
                public int totalPoints;
                public float averagePoint;
                /// <summary>
                /// Maps a point value to the number of shots that scored it.
                /// </summary>
                public Dictionary<int, int> pointValues = new Dictionary<int, int>();
                /// <summary>
                /// The player's shots in registration order.
                /// </summary>
                public List<MpcAnalysisObject> anObjects = new List<MpcAnalysisObject>();
            }
        }
    }
}
