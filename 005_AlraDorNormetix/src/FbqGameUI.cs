/*
 * In-game interface for the course. Between stages it shows an intermission panel that describes
 * the next queued stage, reveals its text with typewriter effects, and offers a button that
 * advances the stage handler and hides the panel. A static announcer event puts timed messages on
 * screen while helpers are enabled, and UpdateTimer shows or hides the remaining-time readout.
 * Panels are shown and hidden by playing feedback players.
 */
using Febucci.UI;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqGameUI : DrillGameUIBase<FbqManager, FbqTarget,
            FbqConfigurationManager,
            FbqAnalysisManager,
            FbqAnalysisObject,
            FbqEndMenu,
            FbqConfigurationManager.FbqConfigurationData,
            FbqAnalysisUIManager,
            FbqAnalysisManager.FbqAnalysisData,
            FbqGameUI,
            FbqStatistics>
    {
        #region SERIALIZED FIELDS
        [SerializeField]
        GameObject nextStagePanel;
        [SerializeField]
        ButtonManager continueToNextStageBtn;
        [SerializeField]
        TMP_Text stageTitleText;
        [SerializeField]
        TMP_Text stageDescriptionText;
        [SerializeField]
        TMP_Text stageTimeLimitText;
        [SerializeField]
        TMP_Text stageShotLimitText;
        [SerializeField]
        TMP_Text stageDistance;

        [SerializeField]
        TMP_Text announcerText;

        [SerializeField]
        TMP_Text timeRemainingText;


        [SerializeField]
        MMF_Player showMenuFeedback;
        [SerializeField]
        MMF_Player hideMenuFeedback;
        #endregion

        List<TypewriterByCharacter> typewriters;
        /// <summary>
        /// Counts the announcements started; each message keeps its own number, so only the newest
        /// message hides the text when its wait ends.
        /// </summary>
        int announcements;

        protected new void Awake()
        {
            base.Awake();
            FbqStageEventFunctions.e_OnActivateAnnouncer += this.ActivateAnnouncer;
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();
            FbqStageEventFunctions.e_OnActivateAnnouncer -= this.ActivateAnnouncer;
        }

        protected override void Init()
        {
            continueToNextStageBtn.checkForDoubleClick = false;
            continueToNextStageBtn.onClick.AddListener(ContinueToNextStage);

            typewriters = new List<TypewriterByCharacter>();
            // Each of the five panel texts needs a typewriter component, because RunTypewriter
            // calls every entry in this list.
            typewriters.Add(stageDescriptionText.GetComponent<TypewriterByCharacter>() );
            typewriters.Add(stageTitleText.GetComponent<TypewriterByCharacter>() );
            typewriters.Add(stageTimeLimitText.GetComponent<TypewriterByCharacter>() );
            typewriters.Add(stageShotLimitText.GetComponent<TypewriterByCharacter>() );
            typewriters.Add(stageDistance.GetComponent<TypewriterByCharacter>() );
        }

      
        void ActivateAnnouncer( float time, string text)
        {
            StartCoroutine(this.Announcer(time, text));
        }

        /// <summary>
        /// Messages appear only while helpers are enabled, and each one is hidden after the given
        /// number of seconds unless a newer message replaced it.
        /// </summary>
        IEnumerator Announcer(float time, string text)
        {
            if(this.manager.config.displayHelpers)
            {
                // For example, message A takes number 1, then message B arrives and takes 2. When
                // A's wait ends, 1 differs from 2, so B stays visible.
                int announcement = ++announcements;
                this.announcerText.gameObject.SetActive(true);
                this.announcerText.SetText(text, true);
                yield return new WaitForSeconds(time);
                if (announcement == announcements)
                    this.announcerText.gameObject.SetActive(false);
            }
         
        }

        void ContinueToNextStage()
        {
            // The stage handler advances before the panel starts hiding.
            manager.stageHandler.NextStage();
            this.HideIntermissionScreen();
        }

        public void HideIntermissionScreen()
        {
            this.hideMenuFeedback.PlayFeedbacks();
        }

        public void ShowNextStageStarter()
        {
            this.showMenuFeedback.PlayFeedbacks();

            // Peek leaves the stage in the queue, so the title and description helpers, which peek
            // again, see the same stage.
            var nextStage = manager.stageHandler.queuedStages.Peek();

            this.SetStageTitle();
            this.SetStageDescription();


            // For example, a time of 12.5 becomes "12.50s"; a stage without a time limit shows
            // empty text instead.
            string limitText = nextStage.time.ToString("0.00") + "s";
            if (!nextStage.hasTimeLimit)
            {
                limitText = "";
            }

            this.stageTimeLimitText.SetText($"{limitText}", true);
            this.stageShotLimitText.SetText($"{nextStage.shots} shots", true);
            // Distances are looked up by zero-based position, so stage number 1 reads entry 0.
            this.stageDistance.SetText( $"{this.manager.stageHandler.GetStageDistance(nextStage.stageNumber-1)} yards", true);
            
     
            StartCoroutine( this.RunTypewriter() );
        }

        public void SetStageDescription()
        {
            
            stageDescriptionText.gameObject.SetActive(true);
            string newText = manager.stageHandler.queuedStages.Peek().description;
            stageDescriptionText.SetText(newText, true);          
        }

        public void SetStageTitle()
        {
            var nextStage = manager.stageHandler.queuedStages.Peek();
            stageTitleText.SetText($"STAGE {nextStage.stageNumber}-{nextStage.substageNumber}", true);
        }

        public void HideStartNextStageScreen()
        {

            this.hideMenuFeedback.PlayFeedbacks();
        }

        IEnumerator RunTypewriter()
        {
            // Waits one frame after the texts are set, then starts every typewriter.
            yield return 0;
            foreach (var tw in typewriters)
            {
                tw.StartShowingText(true);
            }
        }

        public void UpdateTimer(bool enableTimer, float timeToDisplay)
        {
            // The text is updated even while the readout is hidden; for example, 3.14159 is shown
            // as "3.14".
            this.timeRemainingText.gameObject.SetActive(enableTimer);
            this.timeRemainingText.SetText($"{timeToDisplay.ToString("F2")}", true);
        }
    }
}
