/*
 * Shows both players' final statistics on the end-of-drill menu. OnShow raises the static
 * e_UpdateEndMenu after the base show, so a subscriber can call SetValues with the two
 * PlayerAnalysisProfile objects; the menu holds no data itself. Accuracy is shown as a percentage
 * and times as seconds, both with two decimals, in the same format as the analysis UI.
 */
using Michsky.MUIP;
using UnityEngine;
using TMPro;
using Febucci.UI;
using Febucci.UI.Core;
using static AlraDor.Normetix.MpcAnalysisManager.MpcAnalysisData;

namespace AlraDor.Normetix
{
    public class MpcEndMenuManager : DrillEndMenuBase
    {
        [SerializeField]
        private TMP_Text
            player1TotalShoots, player1TotalHits, player1TotalMisses, player1Accuracy, player1TotalPoints,
            player1AveragePoints, player1TotalTime, player1TimePerShot, player1FirstShotTime;

        [SerializeField]
        private TMP_Text
            player2TotalShoots, player2TotalHits, player2TotalMisses, player2Accuracy, player2TotalPoints,
            player2AveragePoints, player2TotalTime, player2TimePerShot, player2FirstShotTime;

        /// <summary>
        /// Static, so handlers stay subscribed across menu instances until removed, and every show
        /// notifies all of them.
        /// </summary>
        public static event MpcUpdateEndMenu e_UpdateEndMenu;
        public delegate void MpcUpdateEndMenu();

        protected override void OnShow()
        {
            base.OnShow();
            // Raised after the base show runs.
            e_UpdateEndMenu?.Invoke();
        }

        /// <summary>
        /// Both profiles are read directly without null checks, so the caller must pass both, even
        /// for a player with no shots.
        /// </summary>
        public void SetValues(PlayerAnalysisProfile player1, PlayerAnalysisProfile player2)
        {
            player1TotalShoots.SetText(player1.totalShoots.ToString());
            player1TotalHits.SetText(player1.shootsHit.ToString());
            player1TotalMisses.SetText(player1.shootsMissed.ToString());
            // A fraction of 0.5 is shown as "50.00%".
            player1Accuracy.SetText((player1.accuracy * 100f).ToString("F2") + "%");
            player1TotalPoints.SetText(player1.totalPoints.ToString());
            player1TotalTime.SetText(player1.totalTime.ToString("F2") + "s");
            player1AveragePoints.SetText(player1.averagePoint.ToString("F2"));
            player1TimePerShot.SetText(player1.timePerShot.ToString("F2") + "s");
            player1FirstShotTime.SetText(player1.firstShotTime.ToString("F2") + "s");


            // Player2 uses the same formatting as player1.
            player2TotalShoots.SetText(player2.totalShoots.ToString());
            player2TotalHits.SetText(player2.shootsHit.ToString());
            player2TotalMisses.SetText(player2.shootsMissed.ToString());
            player2Accuracy.SetText((player2.accuracy * 100f).ToString("F2") + "%");
            player2TotalPoints.SetText(player2.totalPoints.ToString());
            player2TotalTime.SetText(player2.totalTime.ToString("F2") + "s");
            player2AveragePoints.SetText(player2.averagePoint.ToString("F2"));
            player2TimePerShot.SetText(player2.timePerShot.ToString("F2") + "s");
            player2FirstShotTime.SetText(player2.firstShotTime.ToString("F2") + "s");

        }
    }
}
