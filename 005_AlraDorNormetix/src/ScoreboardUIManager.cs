/*
 * Shows one leaderboard category as three columns: place, name and value. ShowScoreboard loads the
 * view from a Resources prefab, and InitScoreBoard then fills it. The first view shows either
 * points or times, and when the category has both, the switch button swaps between them halfway
 * through a dip feedback. The clear button asks for confirmation, then deletes the category data
 * and closes the view. Closing raises e_onScoreBoardClosed and destroys the object one second
 * later.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlraDor.Independent;
using AlraDor.NormetixCore;
using MoreMountains.Feedbacks;

namespace AlraDor.Normetix
{
    public class ScoreBoardUIManager : ViewBase
    {
        /// <summary>
        /// keys and values are parallel lists. The index of the category name in keys picks the
        /// display title from values.
        /// </summary>
        [SerializeField] AcronymsSO acronyms;

        [SerializeField] TMP_Text textObject;
        [SerializeField] TMP_Text categoryTitle;
        [SerializeField] TMP_Text difficultyText;
        [SerializeField] GameObject placeSorter;
        [SerializeField] GameObject nameSorter;
        [SerializeField] GameObject timeSorter;
        [SerializeField] TMP_Text valueTypeTMP;

        [SerializeField] Michsky.MUIP.ButtonManager continueButton;
        [SerializeField] Michsky.MUIP.ButtonManager clearDataButton;
        [SerializeField] Michsky.MUIP.ButtonManager switchCategoryButton;

        [SerializeField] MMF_Player cgDipFeedback;

        /// <summary>
        /// This stays null until InitScoreBoard runs, and SetData and ClearData return early while
        /// it is null.
        /// </summary>
        ScoreBoardManager.LeaderBoard category;
        ScoreBoardManager.ScoreboardActivationObject activationObject;
        ScoreBoardManager.ScoreboardCategory displayedCategory;

        DrillDifficulty difficulty;

        List<GameObject> uiSpawnedObjects = new List<GameObject>();


        public delegate void GeneralDelegate();
        public event GeneralDelegate e_onScoreBoardClosed;

        /// <summary>
        /// The caller must call InitScoreBoard on the returned component, because the instantiated
        /// view starts without any data.
        /// </summary>
        public static ScoreBoardUIManager ShowScoreboard()
        {
            GameObject obj = Instantiate(Resources.Load<GameObject>("UI/ScoreBoard"), null);
            var comp = obj.GetComponent<ScoreBoardUIManager>();
            UIManager.Show<ScoreBoardUIManager>();
            return comp;
        }

        protected override void Init()
        {
            clearDataButton.checkForDoubleClick = false;
            clearDataButton.onClick.AddListener(HandleClear);

            continueButton.checkForDoubleClick = false;
            continueButton.onClick.AddListener(Continue);

            switchCategoryButton.checkForDoubleClick = false;
            // The lambda discards the returned Task, so the switch runs without being awaited.
            switchCategoryButton.onClick.AddListener(() => { SwitchCategory(); });
        }

        private async Task SwitchCategory()
        {
            // The view only switches when both lists exist, which matches the button visibility
            // that InitScoreBoard sets.
            if (category.hasPoints && category.hasTimes)
            {
                cgDipFeedback.PlayFeedbacks();

                // Waits half of the feedback duration, converted from seconds to milliseconds, so
                // the rows change in the middle of the dip. For example, a duration of 0.6 gives
                // 300 ms. Resuming on the captured context keeps the UI calls on Unity's main
                // thread.
                await Task.Delay((int)(cgDipFeedback.TotalDuration * 1000 / 2)).ConfigureAwait(true);
                if (displayedCategory == ScoreBoardManager.ScoreboardCategory.Points) { SetData(ScoreBoardManager.ScoreboardCategory.Time); }
                else { SetData(ScoreBoardManager.ScoreboardCategory.Points); }
            }
        }

        private void Continue()
        {
            e_onScoreBoardClosed?.Invoke();
            // Destruction is delayed by one second.
            Destroy(this.gameObject, 1);
        }

        public void InitScoreBoard(ScoreBoardManager.LeaderBoard category, ScoreBoardManager.ScoreboardActivationObject activationObject)
        {
            this.category = category;
            this.activationObject = activationObject;

            difficulty = (DrillDifficulty)(activationObject.difficulty);
            // A stored difficulty of 0 is shown as Normal.
            if (difficulty == 0) { difficulty = DrillDifficulty.Normal; }

            difficultyText.SetText("Difficulty: " + difficulty.ToString());

            if(category.hasPoints && category.hasTimes) { switchCategoryButton.gameObject.SetActive(true); }
            else { switchCategoryButton.gameObject.SetActive(false); }

            // The view defaults to times when a time was registered, and to points otherwise.
            var displayCat = activationObject.registered_Time ? ScoreBoardManager.ScoreboardCategory.Time : ScoreBoardManager.ScoreboardCategory.Points;


            if (activationObject.registered_Time && activationObject.registered_Points)
            {
                // When both a time and points were registered, times are shown unless the time
                // placement is above 9. For example, placement 12 shows points instead.
                if(activationObject.timePlacement > 9) { displayCat = ScoreBoardManager.ScoreboardCategory.Points; }
                else { displayCat = ScoreBoardManager.ScoreboardCategory.Time; }
            }

            SetData(displayCat);
        }

        private void SetData(ScoreBoardManager.ScoreboardCategory cat)
        {
            if (category == null) { return; }

            displayedCategory = cat;

            string title = string.Empty;

            if (acronyms.keys.Contains(category.categoryName))
            {
                title = acronyms.values[acronyms.keys.IndexOf(category.categoryName)];
            }
            else
            {
                title = category.categoryName;
            }

            categoryTitle.SetText(title + " - " + cat.ToString());


            valueTypeTMP.SetText(cat.ToString());



            // Rows from the previous view are destroyed before the new ones are built, so a switch
            // does not stack up duplicates.
            foreach (var x in uiSpawnedObjects)
            {
                Destroy(x.gameObject);
            }
            uiSpawnedObjects.Clear();


            List<ScoreBoardManager.ScoreBoardRecord> entries = displayedCategory == ScoreBoardManager.ScoreboardCategory.Points ? category.points : category.times;
            string unit = displayedCategory == ScoreBoardManager.ScoreboardCategory.Points ? "" : "s";
            string formatString = displayedCategory == ScoreBoardManager.ScoreboardCategory.Points ? "F0" : "F2";

            // Places are dense: the place number only rises when a row's formatted value differs
            // from the previous row's. For example, 10.00s, 10.00s, 11.50s gives places 1, 1, 2.
            // Because the comparison is on formatted text, 10.001 and 10.004 share a place.
            // lastTimeVal is also used for points.
            int placeIncrement = 1;
            string lastTimeVal = "";
            foreach (var x in entries)
            {
                // Points use F0 and times use F2 with an "s" suffix, for example 12.345 becomes
                // "12.35s".
                string value = (displayedCategory == ScoreBoardManager.ScoreboardCategory.Time ? x.timeVal : x.pointVal).ToString(formatString) + unit;

                if (lastTimeVal != string.Empty && lastTimeVal != value) { placeIncrement++; }
                lastTimeVal = value;

                // Point Text
                var obj = Instantiate(textObject.gameObject, placeSorter.transform);
                // Each record creates three text copies, one per column, and all of them are
                // tracked so SetData can remove them later.
                obj.GetComponent<TMP_Text>().SetText(placeIncrement.ToString() + ".");
                uiSpawnedObjects.Add(obj);

                // Name Text
                obj = Instantiate(textObject.gameObject, nameSorter.transform);
                obj.GetComponent<TMP_Text>().SetText(x.name);
                uiSpawnedObjects.Add(obj);

                // Time / Points Text
                obj = Instantiate(textObject.gameObject, timeSorter.transform);
                obj.GetComponent<TMP_Text>().SetText(value);
                uiSpawnedObjects.Add(obj);
            }
        }

        private void HandleClear()
        {
            // OpenWindow returns a task that completes with the user's choice, and
            // WaitForConfirmation watches that task.
            var confirmation = ConfirmationWindowManager.OpenWindow("Clear category data", "Are you sure?");
            WaitForConfirmation(confirmation);
        }

        public async Task WaitForConfirmation(Task<ConfirmationWindowManager.Confirmation> confirmation)
        {
            // The task is polled once per yield instead of being awaited directly.
            while (!confirmation.IsCompleted)
            { await Task.Yield(); }
            // Only Confirmed clears the data. Any other result leaves the data and the view
            // unchanged.
            if (confirmation.Result == ConfirmationWindowManager.Confirmation.Confirmed)
            {
                ClearData();
                Continue();
            }
        }

        private void ClearData()
        {
            if (category == null) { return; }
            category.DeleteData();
            // After the data is deleted, the same category is rebuilt, and HandleClear's
            // confirmation path then closes the view.
            SetData(displayedCategory);
        }
    }
}
