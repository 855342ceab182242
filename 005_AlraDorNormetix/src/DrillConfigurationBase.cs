/*
 * Wires a drill's configuration screen to its manager. Init hooks the start, change-target and
 * default-values buttons, plus an optional main-menu button, to manager calls or a scene load. It
 * rebuilds the difficulty selector with four fixed entries. A selector change goes to the manager
 * first, and then the view reloads itself from manager.config through the abstract
 * UpdateUIFromSettings. Difficulty changes made elsewhere come back through the manager's
 * e_onDrillDifficultyChanged event, which is subscribed in Awake and removed in OnDestroy. The
 * data class below holds the target index and difficulty shared by all drill configurations.
 */
using Michsky.MUIP;
using UnityEngine;
using AlraDor.Independent;
using AlraDor.NormetixCore;

namespace AlraDor.Normetix
{
    public abstract class DrillConfigurationBase<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu,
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
        /// Must be assigned in the inspector, because Awake and OnDestroy dereference it.
        /// </summary>
        [SerializeField] protected Manager manager;
        [SerializeField] protected ButtonManager startGameBtn;
        [SerializeField] private ButtonManager goDefaultValsBtn;
        [SerializeField] private ButtonManager changeTargetBtn;
        [SerializeField] private ButtonManager mainMenuButton;
        [SerializeField] protected HorizontalSelector difficultySelector;

        /// <summary>
        /// Subclasses copy the values in data into their own controls. It runs after every selector
        /// change, with manager.config as its argument.
        /// </summary>
        public abstract void UpdateUIFromSettings(ConfigData data);

        private void Awake()
        {
            // Runs ViewBase's setup before subscribing to the manager.
            base.Awake();

            // Keeps the selector in step when the manager's difficulty changes for some other
            // reason. OnDestroy removes the handler again.
            manager.e_onDrillDifficultyChanged += UpdateDifficultySelector;
        }

        private void OnDestroy()
        {
            base.OnDestroy();

            manager.e_onDrillDifficultyChanged -= UpdateDifficultySelector;
        }

        protected override void Init()
        {
            startGameBtn.checkForDoubleClick = false;
            startGameBtn.onClick.AddListener(() => manager.StartGameHelper());

            changeTargetBtn.checkForDoubleClick = false;
            changeTargetBtn.onClick.AddListener(() => manager.ChangeTarget());

            goDefaultValsBtn.checkForDoubleClick = false;
            goDefaultValsBtn.onClick.AddListener(() => manager.LoadDefaultVals());

            // The main-menu button is optional. When it is left unassigned, this block is skipped.
            if (mainMenuButton != null)
            {
                mainMenuButton.checkForDoubleClick = false;
                mainMenuButton.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.MainMenu));
            }

            // The selector's index is the position in this list: Custom 0, Easy 1, Normal 2,
            // Expert 3. For example, choosing Normal passes 2 to ChangeDrifficultyLevel.
            difficultySelector.items.Clear();
            difficultySelector.items.Add(new HorizontalSelector.Item() { itemTitle = DrillDifficulty.Custom.ToString() });
            difficultySelector.items.Add(new HorizontalSelector.Item() { itemTitle = DrillDifficulty.Easy.ToString() });
            difficultySelector.items.Add(new HorizontalSelector.Item() { itemTitle = DrillDifficulty.Normal.ToString() });
            difficultySelector.items.Add(new HorizontalSelector.Item() { itemTitle = DrillDifficulty.Expert.ToString() });
            difficultySelector.onValueChanged.AddListener((x) => manager.ChangeDrifficultyLevel(x));
            // Listeners run in the order added, so the manager has already applied the new level
            // before the UI reads manager.config.
            difficultySelector.onValueChanged.AddListener((x) => UpdateUIFromSettings(manager.config));

            difficultySelector.UpdateUI();
        }

        /// <summary>
        /// Takes an index in the same Custom/Easy/Normal/Expert order and redraws the selector.
        /// </summary>
        public void UpdateDifficultySelector(int index)
        {
            difficultySelector.index = index;
            difficultySelector.UpdateUI();
        }

        /// <summary>
        /// Sends a field name and a new value to the manager. The penalties subclass, for example,
        /// passes "enablePenalties" with the toggle state.
        /// </summary>
        protected void ChangeValueInManager(string name, object val)
        {
            manager.ChangeValuesInData(name, val);
        }
    }

    public class DrillConfigurationDataBase
    {
        public int targetIndex;
        [SerializeField] public DrillDifficulty drillDifficulty;

        public DrillDifficulty DrillDifficulty { get => drillDifficulty; }

        public DrillConfigurationDataBase()
        {

        }

        /// <summary>
        /// Returns false for null or for an object that is not a DrillConfigurationDataBase.
        /// Otherwise two configs are equal when both targetIndex and drillDifficulty match.
        /// </summary>
        public override bool Equals(object obj)
        {
            DrillConfigurationDataBase d = obj as DrillConfigurationDataBase;
            if (d == null)
                return false;

            if (targetIndex != d.targetIndex)
                return false;

            if (drillDifficulty != d.drillDifficulty) 
                return false;

            return true;
        }
    }
}
