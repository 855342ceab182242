/*
 * Drives a statistics screen with one button per category. Each button loads that category's
 * indicator rows and an optional pie chart from the statistics store. A category is a
 * StatisticsCategorySO that may have a parent. Its rows are the visible indicators of its whole
 * ancestor chain, root first. Its chart comes from the nearest category in that chain that uses
 * one. Every stored value is looked up by a token made of the category prefix and a key. An
 * indicator either shows one value or combines several pointed values as a maximum, minimum or
 * sum. Missing keys are shown as a placeholder or skipped, never reported as errors. Wiping the
 * data asks for confirmation first, then reloads General.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Michsky.MUIP;
using AlraDor.Utility;
using MoreMountains.Feedbacks;
using System;
using UnityEngine.Events;
using System.Threading.Tasks;

namespace AlraDor.Independent
{
    public class StatisticsOverviewUI : ViewBase
    {
        /// <summary>
        /// Placeholder shown in a row when the indicator's value cannot be found in the store.
        /// </summary>
        public const string COULD_NOT_FOUND = "No data";
        /// <summary>
        /// Searched by CategoryPrefix in LoadCategory; a prefix with no matching entry makes
        /// LoadCategory throw.
        /// </summary>
        [SerializeField] private List<StatisticsCategorySO> categories = new List<StatisticsCategorySO>();
        /// <summary>
        /// Row slots: nameTexts and valueTexts are indexed by the same i, so they act as parallel
        /// rows. valueTexts.Count caps how many indicators can be shown.
        /// </summary>
        [SerializeField] private List<TMP_Text> nameTexts;
        [SerializeField] private List<TMP_Text> valueTexts;
        [SerializeField] private TMP_Text subtitleTMP;
        [SerializeField] private TMP_Text generalTextTMP;
        [SerializeField] private PieChart chartObject;
        [SerializeField] private CanvasGroup chartCG;
        [SerializeField] private ButtonManager wipeDataBtn;
        [SerializeField] private CanvasGroup dataCG;
        [SerializeField] private ButtonManager exitBtn;
        [SerializeField] private ButtonManager generalBtn;
        [SerializeField] private ButtonManager shrBtn;
        [SerializeField] private ButtonManager aptBtn;
        [SerializeField] private ButtonManager rrtBtn;
        [SerializeField] private ButtonManager fltBtn;
        [SerializeField] private ButtonManager ctsBtn;
        [SerializeField] private ButtonManager selBtn;
        [SerializeField] private ButtonManager spsBtn;
        [SerializeField] private ButtonManager casBtn;
        [SerializeField] private ButtonManager mpcBtn;
        [SerializeField] private ButtonManager qdrBtn;
        [SerializeField] private ButtonManager cqb1Btn;
        [SerializeField] private ButtonManager cqb2Btn;
        [SerializeField] private MMF_Player dataChangeFeedback;


        /// <summary>
        /// Prefix of the category now on screen. LoadCategory skips a request for the same prefix,
        /// so this is reset to "" whenever a reload must happen.
        /// </summary>
        private string activeStats = "";
        /// <summary>
        /// Maps each category prefix to its button, so the button of the shown category can be made
        /// non-interactive.
        /// </summary>
        private Dictionary<string, ButtonManager> buttonKeyPairs = new Dictionary<string, ButtonManager>();

        /// <summary>
        /// For example, prefix "SHR" and key "Wins" give the store key "SHR_Wins".
        /// </summary>
        private string BuildAccessToken(string categoryPrefix, string accessor) => categoryPrefix + "_" + accessor;

        /// <summary>
        /// Makes sure the store is loaded before any lookup, then wires every button. Each category
        /// button loads its prefix and is registered under that same prefix.
        /// </summary>
        protected override void Init()
        {
            StatisticsSaveSystem.Initialize();

            exitBtn.checkForDoubleClick = false;  
            exitBtn.onClick.AddListener(() => { UIManager.Hide<StatisticsOverviewUI>(); });

            wipeDataBtn.checkForDoubleClick = false;
            wipeDataBtn.onClick.AddListener(() => { WipeStatistics(); });

            generalBtn.checkForDoubleClick = false;
            generalBtn.onClick.AddListener(() => { LoadCategory("General"); });
            buttonKeyPairs.Add("General", generalBtn);

            shrBtn.checkForDoubleClick = false;
            shrBtn.onClick.AddListener(() => { LoadCategory("SHR"); });
            buttonKeyPairs.Add("SHR", shrBtn);

            aptBtn.checkForDoubleClick = false;
            aptBtn.onClick.AddListener(() => { LoadCategory("APT"); });
            buttonKeyPairs.Add("APT", aptBtn);

            fltBtn.checkForDoubleClick = false;
            fltBtn.onClick.AddListener(() => { LoadCategory("FLT"); });
            buttonKeyPairs.Add("FLT", fltBtn);

            rrtBtn.checkForDoubleClick = false;
            rrtBtn.onClick.AddListener(() => { LoadCategory("RRT"); });
            buttonKeyPairs.Add("RRT", rrtBtn);

            ctsBtn.checkForDoubleClick = false;
            ctsBtn.onClick.AddListener(() => { LoadCategory("CTS"); });
            buttonKeyPairs.Add("CTS", ctsBtn);

            selBtn.checkForDoubleClick = false;
            selBtn.onClick.AddListener(() => { LoadCategory("SEL"); });
            buttonKeyPairs.Add("SEL", selBtn);

            spsBtn.checkForDoubleClick = false;
            spsBtn.onClick.AddListener(() => { LoadCategory("SPS"); });
            buttonKeyPairs.Add("SPS", spsBtn);

            mpcBtn.checkForDoubleClick = false;
            mpcBtn.onClick.AddListener(() => { LoadCategory("MPC"); });
            buttonKeyPairs.Add("MPC", mpcBtn);

            casBtn.checkForDoubleClick = false;
            casBtn.onClick.AddListener(() => { LoadCategory("CAS"); });
            buttonKeyPairs.Add("CAS", casBtn);

            cqb1Btn.checkForDoubleClick = false;
            cqb1Btn.onClick.AddListener(() => { LoadCategory("CQB1"); });
            buttonKeyPairs.Add("CQB1", cqb1Btn);

            cqb2Btn.checkForDoubleClick = false;
            cqb2Btn.onClick.AddListener(() => { LoadCategory("CQB2"); });
            buttonKeyPairs.Add("CQB2", cqb2Btn);

            qdrBtn.checkForDoubleClick = false;
            qdrBtn.onClick.AddListener(() => { LoadCategory("QDR"); });
            buttonKeyPairs.Add("QDR", qdrBtn);
        }

        /// <summary>
        /// The screen always opens on General with its rows cleared first. This works because
        /// OnHide reset activeStats, so the General request is not skipped.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            ClearStatistics();
            LoadCategory("General");
        }

        protected override void OnHide()
        {
            base.OnHide();
            activeStats = "";
        }

        /// <summary>
        /// The prefix is recorded before the 0.25 s delay, so a repeat click on the same category
        /// during the wait returns at once.
        /// </summary>
        public async Task LoadCategory(string identifier)
        {
            if (activeStats == identifier) return;
            activeStats = identifier;

            // Enables every category button except this one, which acts as the selected tab.
            DisableButtonByAcronym(identifier);

            dataCG.alpha = 1;
            dataChangeFeedback.PlayFeedbacks();
            // The rows are cleared only after the change feedback has played for 0.25 s.
            // ConfigureAwait(true) resumes on the captured context so the UI calls that follow
            // stay on it.
            await WaitForAction.DelayThread(0.25f).ConfigureAwait(true);

            ClearStatistics();

            StatisticsCategorySO cat = null;
            foreach (var category in categories)
            {
                if(category.CategoryPrefix == identifier)
                {
                    cat = category;
                    break;
                }
            }
            // An identifier with no matching category stops the load here, after the rows have
            // already been cleared.
            if(cat == null) throw new Exception("Category name " + identifier + " could not be found!");

            var allIndicators = GetAllIndicators(cat);

            // Extra indicators beyond the row slots are dropped and an error is logged. With 14
            // indicators across the chain and 12 value rows, only the first 12 are shown, and
            // ancestor indicators come first.
            int indicatorsToRun = allIndicators.Count;
            if (allIndicators.Count > valueTexts.Count)
            {
                Debug.LogError("There are too many keys in " + identifier + ". Not all could be loaded");
                indicatorsToRun = valueTexts.Count;
            }

            for (int i = 0; i < indicatorsToRun; i++)
            {
                if (allIndicators[i].HideThis) continue;

                object value = null;
                try
                {
                    value = GetStatisticsValue(allIndicators[i], cat);
                }
                catch (KeyNotFoundException)
                {                 
                    value = COULD_NOT_FOUND;                 
                }
                finally
                {
                    nameTexts[i].SetText(allIndicators[i].DisplayedText);
                    valueTexts[i].SetText(value.ToString());
                }
            }

            generalTextTMP.SetText("Stats for: " + cat.CategoryFullName);
            // The pie chart gets the requested category, not the one that owns the chart, so
            // pointer keys resolve under the requested prefix.
            BuildPieChart(cat);
        }

        /// <summary>
        /// Walks up from cat to the first category in the chain with UsesPieChart. The chart and
        /// subtitle are hidden when none is found or when no slice could be read.
        /// </summary>
        public void BuildPieChart(StatisticsCategorySO cat) 
        {
            StatisticsCategorySO currentCat = cat;
            while(currentCat != null)
            {
                if (currentCat.UsesPieChart) break;

                currentCat = currentCat.ParentCategory;
            }

            if(currentCat == null)
            {
                chartCG.alpha = 0;
                subtitleTMP.gameObject.SetActive(false);
                return;
            }

            chartCG.alpha = 1;
            subtitleTMP.gameObject.SetActive(true);

            if (!currentCat.UsesPieChart) return;
            chartObject.chartData.Clear();
            subtitleTMP.SetText(currentCat.pieChartSubtitle);
            // Removes every indicator child except the one at index 0, working from the end so
            // removals do not shift the indices still to visit.
            for (int i = chartObject.indicatorParent.childCount - 1; i >= 1; i--)
            {
                Transform child = chartObject.indicatorParent.GetChild(i);
                // Detaching takes the child out of indicatorParent at once, because Destroy only
                // takes effect later in the frame. Without it, UpdateIndicators would still see it
                // below.
                child.SetParent(null);
                Destroy(child.gameObject);
            }

            foreach (var item in currentCat.pieChartItems)
            {
                // Keys resolve under the requested category's prefix unless the pointer names an
                // external source. If CQB1 inherits its parent's chart, key "Wins" reads
                // "CQB1_Wins".
                string categoryPrefix = cat.CategoryPrefix;
                if (item.pointer.hasExternalSource) categoryPrefix = item.pointer.externalSource.CategoryPrefix;
                string token = BuildAccessToken(categoryPrefix, item.pointer.key);

                try
                {                  
                    object value = GetRawDataFromToken(token, item.dataType);
                    // Stored ints are widened to the float slice value; any other stored type goes
                    // through a float cast, before the slice is added.
                    float sliceValue = value is int v ? v : (float)value;
                    chartObject.AddNewItem();
                    var slice = chartObject.chartData[chartObject.chartData.Count - 1];
                    slice.value = sliceValue;
                    slice.name = item.DisplayedText;
                    slice.color = item.ColorOptions;
                }
                catch (Exception)
                {}
            }

            if (chartObject.chartData.Count == 0) 
            { 
                chartCG.alpha = 0;
                subtitleTMP.gameObject.SetActive(false);
                return; 
            }
            chartObject.UpdateIndicators();
            // Called with the first slice's own value once the indicators have been rebuilt.
            chartObject.ChangeValue(0, chartObject.chartData[0].value);
        }

        /// <summary>
        /// Produces the display string for one indicator according to its GetData mode. Set reads a
        /// single key under cat's prefix. Max, Min and Add combine the indicator's pointers, and
        /// each pointer may read from an external category. When no pointer value exists, a
        /// KeyNotFoundException is thrown, which LoadCategory turns into the placeholder.
        /// </summary>
        public object GetStatisticsValue(StatisticsCategorySO.StatisticsIndicator statisticsValue, StatisticsCategorySO cat)
        {
            object destObj = null;

            if(statisticsValue.GetData == StatisticsCategorySO.DataGet.Set)
            {
                string key = statisticsValue.Key;
                string token = BuildAccessToken(cat.CategoryPrefix, key);
                // Set is the only mode that goes through GetStringFromToken, so only its floats
                // get two decimals.
                destObj = GetStringFromToken(token, statisticsValue.DataType, statisticsValue.valueSurfix);
            }
            else if(statisticsValue.GetData == StatisticsCategorySO.DataGet.Max)
            {              
                object maxValue = null;
                StatisticsCategorySO.ValuePointer pointer = new();
                foreach (var item in statisticsValue.pointers)
                {
                    string categoryPrefix = cat.CategoryPrefix;
                    if (item.hasExternalSource) categoryPrefix = item.externalSource.CategoryPrefix;
                    var token = BuildAccessToken(categoryPrefix, item.key);
                    object value = null;
                    // Pointers whose key is missing are skipped, so one absent statistic does not
                    // hide the others.
                    try { value = GetRawDataFromToken(token, statisticsValue.DataType);} catch (KeyNotFoundException) { continue; }

                    // The first value found seeds the maximum. A single string pointer is
                    // therefore returned as-is, while a second string reaches the
                    // TypeAccessException branch.
                    if (maxValue == null)
                    {
                        maxValue = value;

                        pointer = item;
                        continue;
                    }

                    if (value is int intValue)
                    {
                        // A strict comparison keeps the earlier pointer on ties: for values 3, 7,
                        // 7 the second pointer wins.
                        if (intValue > (int)maxValue) 
                        { 
                            maxValue = value;
                            pointer = item;
                        }
                    }
                    else if (value is float floatValue)
                    {
                        if (floatValue > (float)maxValue) 
                        { 
                            maxValue = value;
                            pointer = item;
                        }
                    }
                    else
                    {
                        throw new TypeAccessException();
                    }
                }
                if (maxValue == null) throw new KeyNotFoundException();
                
                // When the winning pointer overrides its text, its NewDisplayedText is shown
                // instead of the number, followed by the suffix.
                if(pointer.overrideText)
                    destObj = pointer.NewDisplayedText + statisticsValue.valueSurfix;
                else
                    destObj = maxValue.ToString() + statisticsValue.valueSurfix;
            }
            else if(statisticsValue.GetData == StatisticsCategorySO.DataGet.Min)
            {
                object minValue = null;
                StatisticsCategorySO.ValuePointer pointer = new();
                foreach (var item in statisticsValue.pointers)
                {
                    string categoryPrefix = cat.CategoryPrefix;
                    if (item.hasExternalSource) categoryPrefix = item.externalSource.CategoryPrefix;
                    var token = BuildAccessToken(categoryPrefix, item.key);
                    object value = null;
                    try { value = GetRawDataFromToken(token, statisticsValue.DataType); } catch (KeyNotFoundException) { continue; }

                    // Mirrors the Max branch with the comparisons reversed; ties again keep the
                    // earliest pointer.
                    if (minValue == null)
                    {
                        minValue = value;

                        pointer = item;
                        continue;
                    }

                    if (value is int intValue)
                    {
                        if (intValue < (int)minValue) 
                        { 
                            minValue = value;
                            pointer = item;
                        }
                    }
                    else if (value is float floatValue)
                    {
                        if (floatValue < (float)minValue) 
                        { 
                            minValue = value;
                            pointer = item;
                        }
                    }
                    else
                    {
                        throw new TypeAccessException();
                    }
                }

                if (minValue == null) throw new KeyNotFoundException();
                
                // For values 5, 2, 2 the second pointer wins, and its NewDisplayedText replaces
                // the number when it overrides text.
                if (pointer.overrideText)
                    destObj = pointer.NewDisplayedText + statisticsValue.valueSurfix;
                else
                    destObj = minValue.ToString() + statisticsValue.valueSurfix;
            }
            else if(statisticsValue.GetData == StatisticsCategorySO.DataGet.Add)
            {
                // Sums every pointer value that exists. For an int indicator reading 4, a missing
                // key and 6, the text is "10" plus the suffix.
                object totalValue = null;
                foreach (var item in statisticsValue.pointers)
                {
                    string categoryPrefix = cat.CategoryPrefix;
                    if (item.hasExternalSource) categoryPrefix = item.externalSource.CategoryPrefix;
                    var token = BuildAccessToken(categoryPrefix, item.key);
                    object value = null;
                    try { value = GetRawDataFromToken(token, statisticsValue.DataType); } catch (KeyNotFoundException) { continue; }

                    if (totalValue == null)
                    { 
                        totalValue = value;
                        continue;
                    }

                    // All values are fetched with the indicator's single DataType, so value and
                    // total normally share a type. Strings reach the TypeAccessException branch
                    // once a second one is found.
                    if (value is int intValue) 
                    { 
                        if(totalValue is int intTotal)
                            totalValue = intTotal + intValue;
                    }
                    else if (value is float floatValue)
                    { 
                        if(totalValue is float floatTotal)
                            totalValue = floatTotal + floatValue;
                    }
                    else
                    {
                        throw new TypeAccessException();
                    }
                }
                // The exception is thrown only when none of the pointers had a stored value.
                if (totalValue == null) throw new KeyNotFoundException();
                
                destObj = totalValue.ToString() + statisticsValue.valueSurfix;
            }


            return destObj;
        }

        /// <summary>
        /// Integers and strings use plain ToString. Floats use "F2", so 3.14159 becomes "3.14" with
        /// the current culture's decimal separator.
        /// </summary>
        private string GetStringFromToken(string token, StatisticsCategorySO.DataType type, string surfix)
        {
            switch (type)
            {
                case StatisticsCategorySO.DataType.Integer:
                    return GetRawDataFromToken(token, type).ToString() + surfix;
                case StatisticsCategorySO.DataType.Float:
                    return ((float)GetRawDataFromToken(token, type)).ToString("F2") + surfix;
                case StatisticsCategorySO.DataType.String:
                    return GetRawDataFromToken(token, type).ToString() + surfix;
            }
            throw new TypeAccessException("Invalid type");
        }

        /// <summary>
        /// Returns the value boxed as int, float or string. A missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private object GetRawDataFromToken(string token, StatisticsCategorySO.DataType type)
        {
            // A stored value of another type makes the cast inside GetObjectFromStatistics throw
            // InvalidCastException, not KeyNotFoundException.
            switch (type)
            {
                case StatisticsCategorySO.DataType.Integer:
                    return StatisticsSaveSystem.GetObjectFromStatistics<int>(token);
                case StatisticsCategorySO.DataType.Float:
                    return StatisticsSaveSystem.GetObjectFromStatistics<float>(token);
                case StatisticsCategorySO.DataType.String:
                    return StatisticsSaveSystem.GetObjectFromStatistics<string>(token);
            }
            throw new TypeAccessException("Invalid type");
        }

        /// <summary>
        /// Blanks every row and hides the chart; it loops over nameTexts.Count and uses the same
        /// index for valueTexts.
        /// </summary>
        private void ClearStatistics()
        {
            for (int i = 0; i < nameTexts.Count; i++)
            {
                nameTexts[i].SetText("");
                valueTexts[i].SetText("");
            }
            chartCG.alpha = 0;
        }

        /// <summary>
        /// Declared async void so it can run straight from the button listener. It does nothing
        /// further when the prompt is canceled.
        /// </summary>
        private async void WipeStatistics()
        {
            var result = ConfirmationWindowManager.OpenWindow("Wipe statistics", "You will permanently erase all statistics.");
            await result;
            if (result.Result == ConfirmationWindowManager.Confirmation.Canceled) return;
            StatisticsSaveSystem.ClearStatistics();
            // Resetting the prefix keeps LoadCategory from skipping General when General was
            // already on screen before the wipe.
            activeStats = "";
            LoadCategory("General");
        }

        /// <summary>
        /// Pushes the chain from cat up to its root, then pops it, so the root's indicators come
        /// first and cat's come last. For General then SHR, General's rows come first, then SHR's.
        /// Hidden indicators are left out.
        /// </summary>
        private List<StatisticsCategorySO.StatisticsIndicator> GetAllIndicators(StatisticsCategorySO cat)
        {
            var indicators = new List<StatisticsCategorySO.StatisticsIndicator>();
            StatisticsCategorySO currentCat = cat;
            Stack<StatisticsCategorySO> chain = new Stack<StatisticsCategorySO>();

            while (currentCat != null)
            {               
                chain.Push(currentCat);
                currentCat = currentCat.ParentCategory;
            }

            while (chain.Count > 0)
            {
                currentCat = chain.Pop();
                foreach (var indicator in currentCat.Indicators)
                {
                    if (indicator.HideThis) continue;

                    indicators.Add(indicator);
                }
            }
            StatisticsCategory.ForceReload();
            return indicators;
        }

        /// <summary>
        /// Re-enables every button, then disables only the one for this prefix. An unknown prefix
        /// leaves all buttons enabled.
        /// </summary>
        private void DisableButtonByAcronym(string acronym)
        {
            foreach(var button in buttonKeyPairs.Values)
            {
                button.Interactable(true);
            }

            if(buttonKeyPairs.ContainsKey(acronym))
                buttonKeyPairs[acronym].Interactable(false);
        }
    }
}
