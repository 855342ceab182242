/*
 * Shows the in-drill HUD for both players. Each frame while the manager is active, it writes the
 * base's CalculateTime text into the time label of every player still playing, so a finished
 * player's time stays at its last value. MpcManager calls the other methods to show one shared
 * countdown on both sides and to toggle each player's all-shots-done marker.
 */
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
    public class MpcGameUI : DrillGameUIBase<MpcManager, MpcTarget, MpcConfigurationManager, MpcAnalysisManager, MpcAnalysisObject, MpcEndMenuManager, MpcManager.MpcConfigurationData,
        MpcAnalysisUIManager, MpcAnalysisManager.MpcAnalysisData, MpcGameUI, MpcStatistics>
    {
        [SerializeField] TMP_Text player1Time;
        [SerializeField] TMP_Text player2Time;
        [SerializeField] TMP_Text player1Countdown;
        [SerializeField] TMP_Text player2Countdown;
        [SerializeField] TMP_Text player1AllShoots;
        [SerializeField] TMP_Text player2AllShoots;

        #region UPDATE UI COMPONENTS
        protected override void Init()
        {
        }

        void Update()
        {
            if(manager.IsActive)
            {
                var currentTime = CalculateTime();
                if (manager.IsPlayer1Playing)
                    player1Time.SetText(currentTime);
                if (manager.IsPlayer2Playing)
                    player2Time.SetText(currentTime);
            }
        }

        /// <summary>
        /// Index 0 is player 1. Any other index, not only 1, goes to player 2.
        /// </summary>
        public void SetPlayerAllDownState(int playerIndex, bool active)
        {
            if (playerIndex == 0)
                player1AllShoots.gameObject.SetActive(active);
            else
                player2AllShoots.gameObject.SetActive(active);
        }

        public void UpdateCountdown(float newTime)
        {
            // The cast truncates toward zero before adding 1, so 2.4 shows 3 and 0.3 shows 1.
            // Exactly 2.0 also shows 3.
            int intTime = (int)newTime + 1;
            player1Countdown.text = intTime.ToString();
            player2Countdown.text = intTime.ToString();
        }

        public void ActivateCountdownObjects(bool active)
        {
            player1Countdown.gameObject.SetActive(active);
            player2Countdown.gameObject.SetActive(active);
        }
        #endregion
    }
}
