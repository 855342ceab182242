/*
 * Base class for the in-game HUD. An exit button asks the manager to end the drill with the
 * scoreboard flag set to false. When showTimer is set, Update writes the analysis timer into a
 * text field every frame as minutes, seconds and hundredths. Awake sets the timer's visibility
 * once, on the holder object if one is assigned or else on the text itself.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using Michsky.MUIP;
using System.Text;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public abstract class DrillGameUIBase<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu,
                ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics> :
        ViewBase, IDrillSystem<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI,
            AnalysisData, GameUI, DrillStatistics>
        where Manager : DrillBase<Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI,
            AnalysisData, GameUI, DrillStatistics>
        where Target : TargetBase
        where Config : ViewBase
        where Analysis : DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>
        where AnalyzableObj : DrillAnalyzableObject
        where EndMenu : DrillEndMenuBase
        where ConfigData : DrillConfigurationDataBase, new()
        where AnalysisUI : ViewBase
        where AnalysisData : DrillAnalysisBase<AnalyzableObj, AnalysisData, Target, AnalysisUI>.DrillAnalysisBaseData, new()
        where GameUI : ViewBase
        where DrillStatistics : DrillStatisticsBase, new()

    {
        /// <summary>
        /// Controls both the timer's visibility in Awake and whether Update writes it each frame.
        /// </summary>
        [SerializeField] private bool showTimer = false;
        [SerializeField] protected Manager manager;
        [SerializeField] protected Analysis analysisManager;
        [SerializeField] private ButtonManager instaExitBTN;
        [SerializeField] private TMP_Text timerText;
        [SerializeField] private GameObject timerTextHolder;

        protected void Awake()
        {
            base.Awake();

            instaExitBTN.checkForDoubleClick = false;
            // Passing false sends the scoreboard flag as off for this exit.
            instaExitBTN.onClick.AddListener(() => manager.EndGameHelper(false));

            // If a holder is assigned it is hidden or shown as a whole. Otherwise only the text
            // object is toggled.
            if(timerTextHolder == null)
                timerText.gameObject.SetActive(showTimer);
            else
                timerTextHolder.SetActive(showTimer);
        }

        protected void Update()
        {
            if (!showTimer)
                return;

            timerText.SetText(CalculateTime(), true);
        }

        /// <summary>
        /// For example, 75.456 seconds gives minutes 1, seconds 15 and hundredths 45 (7545.6 mod
        /// 100), so it returns "1:15:45". Below a minute the minutes part is dropped, so 5.5 gives
        /// "5:50". Seconds are not zero-padded, but hundredths are, so 65.5 gives "1:5:50". With no
        /// analysisManager it returns an empty string.
        /// </summary>
        protected string CalculateTime()
        {
            if (analysisManager != null)
            {
                float time = analysisManager.Timer;

                int minutes = (int)(time / 60);
                int seconds = (int)(time % 60);
                int hundredths = (int)((time * 100) % 100);

                StringBuilder stringBuilder = new StringBuilder();

                if (minutes > 0)
                {
                    stringBuilder.Append(minutes.ToString() + ":");
                }

                stringBuilder.Append(seconds.ToString() + ":");

                string hundredthsText = hundredths.ToString();
                if (hundredthsText.Length == 1)
                    hundredthsText = "0" + hundredthsText;

                stringBuilder.Append(hundredthsText);

                return stringBuilder.ToString();
            }

            return string.Empty;
        }
    }
}
