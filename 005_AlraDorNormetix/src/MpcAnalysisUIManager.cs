/*
 * Runs the two-player analysis screen's data tab. Init wires the tab button to ToggleData. It also
 * wires the four paging buttons to the analysis manager's Next and PrevTimesForPlayers, and each
 * click refreshes both players' time texts. ToggleData flips the tab and plays the show or hide
 * feedback. On show, it copies every statistic from analysisManager.data into the text fields.
 * Hiding the whole panel closes an open data tab, so the tab starts closed on the next show.
 */
using System;
using Febucci.UI;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using QFSW.QC;
using UnityEngine;
using TMPro;
using Object = UnityEngine.Object;
using static AlraDor.Utility.TransformUtils;
using static AlraDor.Normetix.MpcManager;

namespace AlraDor.Normetix
{
    public class MpcAnalysisUIManager : DrillAnalysisUIBase<MpcManager, MpcTarget, MpcConfigurationManager, MpcAnalysisManager, MpcAnalysisObject,
        MpcEndMenuManager, MpcConfigurationData, MpcAnalysisUIManager, MpcAnalysisManager.MpcAnalysisData, MpcGameUI, MpcStatistics>
    {
        [SerializeField]
        private ButtonManager showDataTabBTN;
        [SerializeField]
        private TMP_Text player1TimesText, player2TimesText;
        [SerializeField]
        private GameObject dataObject;
        
        /// <summary>
        /// True while the data tab is open. OnHide reads it to close the tab.
        /// </summary>
        private bool isDataActivated;

        /// <summary>
        /// One text field for each statistic and each shown score value (10, 9, 8, 7, 6, 5 and 0)
        /// per player. Other point values stored in pointValues have no field.
        /// </summary>
        [SerializeField]
        #region Persons
        private TMP_Text Player1TotalShots;
        [SerializeField]
        private TMP_Text Player1TotalHits;
        [SerializeField]
        private TMP_Text Player1TotalMisses;
        [SerializeField]
        private TMP_Text Player1TotalAccuracy;
        [SerializeField]
        private TMP_Text Player1TotalTime;
        [SerializeField]
        private TMP_Text Player1FirstShotTime;
        [SerializeField]
        private TMP_Text Player1TimePerShot;
        [SerializeField]
        private TMP_Text Player1TotalPoints;
        [SerializeField]
        private TMP_Text Player1AveragePoints;
        [SerializeField]
        private TMP_Text Player1_10Points;
        [SerializeField]
        private TMP_Text Player1_9Points;
        [SerializeField]
        private TMP_Text Player1_8Points;
        [SerializeField]
        private TMP_Text Player1_7Points;
        [SerializeField]
        private TMP_Text Player1_6Points;
        [SerializeField]
        private TMP_Text Player1_5Points;
        [SerializeField]
        private TMP_Text Player1_0Points;
        [SerializeField]
        private TMP_Text Player1TimeText;
        [SerializeField]
        private ButtonManager Player1TimesNext;
        [SerializeField]
        private ButtonManager Player1TimesPrev;

        [SerializeField]
        private TMP_Text Player2TotalShots;
        [SerializeField]
        private TMP_Text Player2TotalHits;
        [SerializeField]
        private TMP_Text Player2TotalMisses;
        [SerializeField]
        private TMP_Text Player2TotalAccuracy;
        [SerializeField]
        private TMP_Text Player2TotalTime;
        [SerializeField]
        private TMP_Text Player2FirstShotTime;
        [SerializeField]
        private TMP_Text Player2TimePerShot;
        [SerializeField]
        private TMP_Text Player2TotalPoints;
        [SerializeField]
        private TMP_Text Player2AveragePoints;
        [SerializeField]
        private TMP_Text Player2_10Points;
        [SerializeField]
        private TMP_Text Player2_9Points;
        [SerializeField]
        private TMP_Text Player2_8Points;
        [SerializeField]
        private TMP_Text Player2_7Points;
        [SerializeField]
        private TMP_Text Player2_6Points;
        [SerializeField]
        private TMP_Text Player2_5Points;
        [SerializeField]
        private TMP_Text Player2_0Points;
        [SerializeField]
        private TMP_Text Player2TimeText;
        [SerializeField]
        private ButtonManager Player2TimesNext;
        [SerializeField]
        private ButtonManager Player2TimesPrev;
        #endregion

        [SerializeField]
        private MMF_Player
            dataShowFeedback,
            dataHideFeedback;

        protected override void Init()
        {
            base.Init();

            // Double-click checking is turned off on this button before its click listener is
            // added.
            showDataTabBTN.checkForDoubleClick = false;
            showDataTabBTN.onClick.AddListener(() =>
            {
                ToggleData();
            });

            // Pages are shared by both players, so each of the four buttons moves both lists and
            // rewrites both texts.
            Player1TimesNext.onClick.AddListener(() =>
            {
                analysisManager.NextTimesForPlayers(out string p1t, out string p2t);
                UpdateTimes(p1t, p2t);
            });

            Player1TimesPrev.onClick.AddListener(() =>
            {
                analysisManager.PrevTimesForPlayers(out string p1t, out string p2t);
                UpdateTimes(p1t, p2t);
            });

            Player2TimesNext.onClick.AddListener(() =>
            {
                analysisManager.NextTimesForPlayers(out string p1t, out string p2t);
                UpdateTimes(p1t, p2t);
            });

            Player2TimesPrev.onClick.AddListener(() =>
            {
                analysisManager.PrevTimesForPlayers(out string p1t, out string p2t);
                UpdateTimes(p1t, p2t);
            });
        }
        private void ToggleData()
        {
            // Each call flips the state, so calling it twice returns the tab to where it was.
            isDataActivated = !isDataActivated;

            if (isDataActivated)
            {
                dataShowFeedback.PlayFeedbacks();

                // Values are read only when the tab opens, so changes made while it is open appear
                // only after reopening.
                var data = analysisManager.data;


                // player1
                int p10Points = data.player1.pointValues.ContainsKey(10) ? data.player1.pointValues[10] : 0;
                // A score value no shot reached has no key, and the check shows 0 instead of
                // throwing.
                int p9Points = data.player1.pointValues.ContainsKey(9) ? data.player1.pointValues[9] : 0;
                int p8Points = data.player1.pointValues.ContainsKey(8) ? data.player1.pointValues[8] : 0;
                int p7Points = data.player1.pointValues.ContainsKey(7) ? data.player1.pointValues[7] : 0;
                int p6Points = data.player1.pointValues.ContainsKey(6) ? data.player1.pointValues[6] : 0;
                int p5Points = data.player1.pointValues.ContainsKey(5) ? data.player1.pointValues[5] : 0;
                int p0Points = data.player1.pointValues.ContainsKey(0) ? data.player1.pointValues[0] : 0;

                // Each count is written to the text for its score value.
                Player1_10Points.SetText(p10Points.ToString());
                Player1_9Points.SetText(p9Points.ToString());
                Player1_8Points.SetText(p8Points.ToString());
                Player1_7Points.SetText(p7Points.ToString());
                Player1_6Points.SetText(p6Points.ToString());
                Player1_5Points.SetText(p5Points.ToString());
                Player1_0Points.SetText(p0Points.ToString());

                Player1TotalShots.SetText(data.player1.totalShoots.ToString());
                Player1TotalHits.SetText(data.player1.shootsHit.ToString());
                Player1TotalMisses.SetText(data.player1.shootsMissed.ToString());
                // Accuracy is stored as a 0–1 fraction, so 0.75 is shown as "75.00%".
                Player1TotalAccuracy.SetText((data.player1.accuracy * 100f).ToString("F2") + "%");
                // Times are in seconds with two decimals, so 12.5 is shown as "12.50s".
                Player1TotalTime.SetText(data.player1.totalTime.ToString("F2") + "s");
                Player1FirstShotTime.SetText(data.player1.firstShotTime.ToString("F2") + "s");
                Player1TimePerShot.SetText(data.player1.timePerShot.ToString("F2") + "s");
                Player1TotalPoints.SetText(data.player1.totalPoints.ToString());
                // The average point is shown with two decimals and no unit.
                Player1AveragePoints.SetText(data.player1.averagePoint.ToString("F2"));


                // player2
                p10Points = data.player2.pointValues.ContainsKey(10) ? data.player2.pointValues[10] : 0;
                p9Points = data.player2.pointValues.ContainsKey(9) ? data.player2.pointValues[9] : 0;
                p8Points = data.player2.pointValues.ContainsKey(8) ? data.player2.pointValues[8] : 0;
                p7Points = data.player2.pointValues.ContainsKey(7) ? data.player2.pointValues[7] : 0;
                p6Points = data.player2.pointValues.ContainsKey(6) ? data.player2.pointValues[6] : 0;
                p5Points = data.player2.pointValues.ContainsKey(5) ? data.player2.pointValues[5] : 0;
                p0Points = data.player2.pointValues.ContainsKey(0) ? data.player2.pointValues[0] : 0;

                Player2_10Points.SetText(p10Points.ToString());
                Player2_9Points.SetText(p9Points.ToString());
                Player2_8Points.SetText(p8Points.ToString());
                Player2_7Points.SetText(p7Points.ToString());
                Player2_6Points.SetText(p6Points.ToString());
                Player2_5Points.SetText(p5Points.ToString());
                Player2_0Points.SetText(p0Points.ToString());

                // Player2's fields are filled with the same formatting as player1's.
                Player2TotalShots.SetText(data.player2.totalShoots.ToString());
                Player2TotalHits.SetText(data.player2.shootsHit.ToString());
                Player2TotalMisses.SetText(data.player2.shootsMissed.ToString());
                Player2TotalAccuracy.SetText((data.player2.accuracy * 100f).ToString("F2") + "%");
                Player2TotalTime.SetText(data.player2.totalTime.ToString("F2") + "s");
                Player2FirstShotTime.SetText(data.player2.firstShotTime.ToString("F2") + "s");
                Player2TimePerShot.SetText(data.player2.timePerShot.ToString("F2") + "s");
                Player2TotalPoints.SetText(data.player2.totalPoints.ToString());
                Player2AveragePoints.SetText(data.player2.averagePoint.ToString("F2"));

                // Fetches the times for the manager's current page, so reopening shows the page
                // last stepped to.
                analysisManager.GetShootTimesForPlayers(
                       out string player1TimesText, out string player2TimesText);

                // Fills both time texts after the statistics.
                UpdateTimes(player1TimesText, player2TimesText);
            }
            else
                dataHideFeedback.PlayFeedbacks();
        }

        /// <summary>
        /// Writes both players' shot-time texts together. The paging listeners and ToggleData call
        /// it.
        /// </summary>
        public void UpdateTimes(string  player1Times, string player2Times)
        {
            Player1TimeText.SetText(player1Times);
            Player2TimeText.SetText(player2Times);
        }

        protected override void OnShow()
        {
            // Adds nothing to the base show.
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();

            // Closing through ToggleData resets isDataActivated and plays the hide feedback.
            if (isDataActivated)
                ToggleData();
        }
    }
}
