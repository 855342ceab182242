/*
 * Drives the main-menu scoreboard view. Each category button starts the ShowCategory coroutine
 * with an acronym key. ShowCategory resolves the full name through the acronyms asset, asks
 * ScoreBoardManager for a fresh LeaderBoard at the active difficulty, and rebuilds three parallel
 * columns of place, name and value texts. The time/points and difficulty selectors change shared
 * state (activeCategory, activeDifficulty) and then redraw through ChangeCategory, which recovers
 * the key from the stored full name. Clearing goes through a confirmation window and deletes the
 * files of the shown category at the shown difficulty.
 */
using Febucci.UI;
using AlraDor.Independent;
using AlraDor.NormetixCore;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using static AlraDor.Normetix.ScoreBoardManager;

namespace AlraDor.Normetix
{
    public class ScoreBoardMainMenuManager : ViewBase
    {


        /// <summary>
        /// Holds two parallel lists, keys (acronyms) and values (full names), paired by index; both
        /// ShowCategory and GetCategoryKeyByName depend on that alignment.
        /// </summary>
        [SerializeField] private AcronymsSO acronyms;

        [SerializeField] private ButtonManager exit,reset,statisticsBTN;
        [SerializeField] private ButtonManager aptBTN;
        [SerializeField] private ButtonManager rtmBTN;
        [SerializeField] private ButtonManager rrtBTN;
        [SerializeField] private ButtonManager selBTN;
        [SerializeField] private ButtonManager spsBTN;
        [SerializeField] private ButtonManager ctsBTN;
        [SerializeField] private ButtonManager casBTN;
        [SerializeField] private ButtonManager cqb1BTN;
        [SerializeField] private ButtonManager cqb2BTN;
        [SerializeField] private ButtonManager qdrBTN;


        [SerializeField] private TMP_Text textObject,valueIndicator,categoryTitle;
        [SerializeField] private GameObject placeSorter, nameSorter, timeSorter;

        [SerializeField] private HorizontalSelector timePointSelector,difficultySelector;

        [SerializeField] private MMF_Player categoryChangeFeedback;


        /// <summary>
        /// Every text instantiated into the three columns is kept here, so the next redraw, an
        /// empty category or a reset can destroy the previous rows before anything new is added.
        /// </summary>
        List<GameObject> uiSpawnedObjects = new();

        /// <summary>
        /// Maps each acronym to its button so DisableButtonByAcronym can mark the shown category;
        /// it is filled in Init, so a second Init would make Add throw on the duplicate keys.
        /// </summary>
        Dictionary<string, ButtonManager> buttonKeyPairs = new();

        /// <summary>
        /// Stores the full display name, not the key; ChangeCategory and ResetCategory turn it back
        /// into a key through the reverse acronym lookup.
        /// </summary>
        string categoryName;

        ScoreboardCategory activeCategory;

        /// <summary>
        /// Difficulty value sent to ScoreBoardManager; the difficulty selector index is this value
        /// minus one, so indexes 0, 1 and 2 (Easy, Normal, Expert) map to 1, 2 and 3.
        /// </summary>
        int activeDifficulty = (int)DrillDifficulty.Normal;

        protected override void Init()
        {
            exit.checkForDoubleClick = false;
            // Only hides the view; the OnHide override then turns off interaction on the canvas
            // group.
            exit.onClick.AddListener(() =>
            {
                UIManager.Hide<ScoreBoardMainMenuManager>();
            });

            reset.checkForDoubleClick = false;
            reset.onClick.AddListener(() =>
            {
                HandleClear();
            });

            aptBTN.checkForDoubleClick = false;
            aptBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("APT"));
            });
            // The key registered here must equal the one passed to ShowCategory above, or the
            // button would stay enabled while its own category is shown.
            buttonKeyPairs.Add("APT",aptBTN);


            rtmBTN.checkForDoubleClick = false;
            rtmBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("FLT"));
            });
            buttonKeyPairs.Add("FLT", rtmBTN);


            rrtBTN.checkForDoubleClick = false;
            rrtBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("RRT"));
            });
            buttonKeyPairs.Add("RRT", rrtBTN);


            selBTN.checkForDoubleClick = false;
            selBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("SEL"));
            });
            buttonKeyPairs.Add("SEL", selBTN);


            spsBTN.checkForDoubleClick = false;
            spsBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("SPS"));
            });
            buttonKeyPairs.Add("SPS", spsBTN);

            ctsBTN.checkForDoubleClick = false;
            ctsBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("CTS"));
            });
            buttonKeyPairs.Add("CTS", ctsBTN);

            casBTN.checkForDoubleClick = false;
            casBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("CAS"));
            });
            buttonKeyPairs.Add("CAS", casBTN);

            cqb1BTN.checkForDoubleClick = false;
            cqb1BTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("CQB1"));
            });
            buttonKeyPairs.Add("CQB1", cqb1BTN);

            cqb2BTN.checkForDoubleClick = false;
            cqb2BTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("CQB2"));
            });
            buttonKeyPairs.Add("CQB2", cqb2BTN);

            qdrBTN.checkForDoubleClick = false;
            qdrBTN.onClick.AddListener(() =>
            {
                StartCoroutine(ShowCategory("QDR"));
            });
            buttonKeyPairs.Add("QDR", qdrBTN);

            statisticsBTN.checkForDoubleClick = false;
            statisticsBTN.onClick.AddListener(() =>
            {
                UIManager.Show<StatisticsOverviewUI>();   
            });

            // Item order fixes what the index means: 0 is Time and 1 is Points, matching the
            // ScoreboardCategory values the listener below casts to.
            timePointSelector.items.Clear();
            timePointSelector.CreateNewItem("Time");
            timePointSelector.CreateNewItem("Points");
            timePointSelector.onValueChanged.AddListener((x) =>
            {
                activeCategory = (ScoreboardCategory)x;
            });

            // UnityEvent listeners run in the order they were added, so activeCategory is already
            // updated when this redraw starts.
            timePointSelector.onValueChanged.AddListener((x) =>
            {
                ChangeCategory();
            });

            timePointSelector.SetupSelector();


            difficultySelector.items.Clear();

            difficultySelector.items.Add(new HorizontalSelector.Item
            {
                itemTitle = "Easy"
            });

            difficultySelector.items.Add(new HorizontalSelector.Item
            {
                itemTitle = "Normal"
            });

            difficultySelector.items.Add(new HorizontalSelector.Item
            {
                itemTitle = "Expert"
            });

            // Both default and current index are set before SetupSelector so the selector opens on
            // the difficulty held in activeDifficulty, which is Normal at first.
            difficultySelector.defaultIndex = activeDifficulty - 1;
            difficultySelector.index = activeDifficulty - 1;

            difficultySelector.onValueChanged.AddListener((x) =>
            {
                OnDifficultyWasChanged(x);
            });

            difficultySelector.SetupSelector();

        }

        /// <summary>
        /// Converts the zero-based selector index back to a difficulty value (index 2, Expert,
        /// becomes 3) and redraws the current category at that difficulty.
        /// </summary>
        private void OnDifficultyWasChanged(int difficultyIndex)
        {
            activeDifficulty = difficultyIndex + 1;
            ChangeCategory();
        }

        /// <summary>
        /// Redraws the shown category; this relies on categoryName having been set by an earlier
        /// ShowCategory, since the key is recovered from the full name.
        /// </summary>
        private void ChangeCategory()
        {
            StartCoroutine(ShowCategory(GetCategoryKeyByName(categoryName)));
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Re-enables the input that OnHide turned off, then shows the default APT category
            // with its transition.
            cg.interactable = true;
            cg.blocksRaycasts = true;
            StartCoroutine(ShowCategory("APT"));

        }

        protected override void PreShow()
        {
            base.PreShow();
            // Fills the view with APT without the feedback, so content is present before the view
            // becomes visible; OnShow also starts APT, that time with the animation.
            StartCoroutine(ShowCategory("APT", false));

        }

        protected override void OnHide()
        {
            base.OnHide();

            cg.interactable = false;
            cg.blocksRaycasts = false;
        }

        /// <summary>
        /// Performs a full redraw for one acronym key; with playAnim false there is no yield, so
        /// the whole redraw runs to completion inside StartCoroutine.
        /// </summary>
        private IEnumerator ShowCategory(string key,bool playAnim = true)
        {

            if (playAnim)
            {
                categoryChangeFeedback.PlayFeedbacks();
                // Waiting half of the feedback's total duration swaps the content at the midpoint
                // of the transition rather than at its start or end.
                yield return new WaitForSeconds(categoryChangeFeedback.TotalDuration / 2f);

            }

            // A key with no acronym entry is shown as its raw text; GetCategoryKeyByName cannot
            // map such a name back, so ChangeCategory and a reset then pass an empty key.
            if (acronyms.keys.Contains(key))
                categoryName = acronyms.values[acronyms.keys.IndexOf(key)];
            else
                categoryName = key;

            DisableButtonByAcronym(key);

            LeaderBoard category = ScoreBoardManager.GetLeaderBoard(key,activeDifficulty);

            // No LeaderBoardSO matched the key: the old rows are removed, only the name is shown,
            // the time/points selector component is disabled, and UpdateMenu is skipped.
            if (category == null)
            {
                foreach (var ui in uiSpawnedObjects)
                {
                    Destroy(ui.gameObject);
                }
                uiSpawnedObjects.Clear();
                categoryTitle.SetText(categoryName);
                timePointSelector.enabled = false;

                yield break;
            }

            // The selector only reacts when the board records both measures.
            timePointSelector.enabled = category.hasPoints && category.hasTimes;

            // The mode is forced when only one measure exists: times only gives Time, points only
            // gives Points, and a board with neither also falls to Time. With both measures the
            // previously chosen mode is kept.
            if(!category.hasPoints)
            {
                activeCategory = ScoreboardCategory.Time;
            }
            if(category.hasTimes && !category.hasPoints)
            {
                activeCategory = ScoreboardCategory.Time;
            }
            if(!category.hasTimes && category.hasPoints)
            {
                activeCategory = ScoreboardCategory.Points;
            }

            difficultySelector.gameObject.SetActive(category.hasDifficulty);

            // Only with both measures is the selector shown, and its index is synced to the kept
            // mode before it is repainted.
            if (category.hasTimes && category.hasPoints)
            {
                timePointSelector.gameObject.SetActive(true);

                if (activeCategory == ScoreboardCategory.Time)
                {
                    timePointSelector.index = 0;
                }
                else
                {
                    timePointSelector.index = 1;
                }
                timePointSelector.UpdateUI();

            }
            else
            {
                timePointSelector.gameObject.SetActive(false);
            }


            UpdateMenu(category, activeCategory);

        }

        /// <summary>
        /// Opens the confirmation window and hands its task to WaitForConfirmation without awaiting
        /// it, so the click handler returns at once.
        /// </summary>
        void HandleClear()
        {
            Task<ConfirmationWindowManager.Confirmation> trueFalseTask;
            trueFalseTask = ConfirmationWindowManager.OpenWindow("Clear category data", "Are you sure?");
            
            WaitForConfirmation(trueFalseTask);
        }

        /// <summary>
        /// Polls the window's task once per Task.Yield until it completes; only a Confirmed result
        /// clears the data, and any other result leaves it untouched.
        /// </summary>
        public async Task WaitForConfirmation(Task<ConfirmationWindowManager.Confirmation> confirmation)
        {
            while (!confirmation.IsCompleted)
            {
                await Task.Yield();
            }
            if(confirmation.Result == ConfirmationWindowManager.Confirmation.Confirmed)
            {
                ResetCategory();
            }

        }
        /// <summary>
        /// Deletes both files of the shown category at the active difficulty and empties the
        /// columns, leaving only the bare category title.
        /// </summary>
        void ResetCategory()
        {
            ScoreBoardManager.ClearCategory(GetCategoryKeyByName(categoryName), activeDifficulty);
            foreach (var ui in uiSpawnedObjects)
            {
                Destroy(ui.gameObject);
            }
            categoryTitle.SetText(categoryName);

            uiSpawnedObjects.Clear();

        }

        /// <summary>
        /// Picks points or times by mode, then writes one row per record in list order; points use
        /// no decimals, and times use two decimals with an s suffix.
        /// </summary>
        private void UpdateMenu(LeaderBoard category, ScoreBoardManager.ScoreboardCategory cat)
        {
            if (category == null) return;

            var data = cat == ScoreBoardManager.ScoreboardCategory.Points ? category.points : category.times;
            var format = cat == ScoreBoardManager.ScoreboardCategory.Points ? "F0" : "F2";
            var letter = cat == ScoreBoardManager.ScoreboardCategory.Time ? "s" : "";

            categoryTitle.SetText(categoryName + " - " + cat.ToString());
            valueIndicator.SetText(cat.ToString());
            //Destroy everything

            foreach (var ui in uiSpawnedObjects)
            {
                Destroy(ui.gameObject);
            }
            uiSpawnedObjects.Clear();

            // Places are dense: a new place starts only when the formatted value differs from the
            // previous row's. Times 12.341, 12.338 and 13.0 format to 12.34, 12.34 and 13.00 and
            // get places 1, 1 and 2.
            int index = 1;

            string lastTimeValueString = "";

            foreach (var record in data)
            {
                string newTimeValueString = string.Empty;

                if(cat == ScoreboardCategory.Time)
                {
                    newTimeValueString = record.timeVal.ToString(format);
                }
                else
                {
                    newTimeValueString = record.pointVal.ToString(format);
                }

                // The first row has no previous value to compare against, so it keeps place 1.
                if (lastTimeValueString != string.Empty)
                {
                    if (lastTimeValueString != newTimeValueString)
                    {
                        ++index;
                    }
                }

                lastTimeValueString = newTimeValueString;

                // The three columns are separate parents; rows line up only because every record
                // adds exactly one text to each column.
                var place = Instantiate(textObject.gameObject, placeSorter.transform);
                place.GetComponent<TMP_Text>().SetText(index.ToString() + ".");
                uiSpawnedObjects.Add(place);

                var name = Instantiate(textObject.gameObject, nameSorter.transform);
                name.GetComponent<TMP_Text>().SetText(record.name);
                uiSpawnedObjects.Add(name);

                // The suffix is added after the comparison above, so it has no effect on ranking.
                newTimeValueString += letter;

                var time = Instantiate(textObject.gameObject, timeSorter.transform);
                time.GetComponent<TMP_Text>().SetText(newTimeValueString);
                uiSpawnedObjects.Add(time);
            }

        }


        #region UI buttons
        /// <summary>
        /// Reverse acronym lookup from full name to key; returns an empty string when the name is
        /// not among the values.
        /// </summary>
        private string GetCategoryKeyByName(string categoryFullName)
        {
            string key = "";

            if (acronyms.values.Contains(categoryFullName))
                key = acronyms.keys[acronyms.values.IndexOf(categoryFullName)];

            return key;
        }

        /// <summary>
        /// Re-enables every category button, then disables only the one for the shown acronym; an
        /// acronym without a button leaves all of them enabled.
        /// </summary>
        private void DisableButtonByAcronym(string acronym)
        {
            foreach (var key in buttonKeyPairs.Values)
            {
                key.Interactable(true);
            }


            if (buttonKeyPairs.ContainsKey(acronym))
                buttonKeyPairs[acronym].Interactable(false);

        }

        #endregion
    }
}
