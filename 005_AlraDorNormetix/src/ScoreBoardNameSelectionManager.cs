/*
 * Name entry window shown after a qualifying run. The user's choice goes out through the static
 * e_nameResult event: an empty string for skip, the trimmed name for save, or "__showBoard__" for
 * showing the board. After sending it, the window hides itself and its object is destroyed one
 * second later. The input is capped at maxNameLenght characters while it is typed.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using System;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ScoreBoardNameSelectionManager : ViewBase
    {
        [SerializeField] private CustomInputField inputField;
        [SerializeField] private ButtonManager skipBtn, saveBtn, showBtn;
        [SerializeField] private TMP_Text timeIndicator, pointIndicator;

        public delegate void NameResult(string name);

        public static event NameResult e_nameResult;

        [SerializeField] private int maxNameLenght = 20;

        private string selectedName = string.Empty;

        protected override void Init()
        {
            inputField.inputText.onValueChanged.AddListener(OnValueChanged);

            skipBtn.checkForDoubleClick = false;
            skipBtn.onClick.AddListener(Skip);

            saveBtn.checkForDoubleClick = false;
            saveBtn.onClick.AddListener(Save);

            showBtn.checkForDoubleClick = false;
            showBtn.onClick.AddListener(ShowBoard);
        }

        private void Skip()
        {
            e_nameResult?.Invoke("");
            UIManager.Hide<ScoreBoardNameSelectionManager>();
            Destroy(gameObject, 1f);
        }
        /// <summary>
        /// -1 marks an unused measure; times show two decimals and points use the default float
        /// format.
        /// </summary>
        public void FillIndicators(float time = -1, float points = -1)
        {
            if (time == -1)
            {
                timeIndicator.SetText("Time: Not measured");
            }
            else
            {
                timeIndicator.SetText("Time: " + time.ToString("F2"));
            }

            if (points == -1)
            {
                pointIndicator.SetText("Points: Not measured");
            }
            else
            {
                pointIndicator.SetText("Points: " + points.ToString());
            }
        }

        void Save()
        {


            // The name is cut to length before trimming; a name of only spaces ends up empty, so
            // Save returns without raising the event and the window stays open.
            if (selectedName.Length > maxNameLenght)
            {

                selectedName = selectedName.Substring(0, maxNameLenght);
            }

            selectedName = selectedName.TrimStart();
            selectedName = selectedName.TrimEnd();

            if (selectedName == string.Empty)
                return;

            e_nameResult?.Invoke(selectedName);

            UIManager.Hide<ScoreBoardNameSelectionManager>();

            Destroy(gameObject, 1f);

        }

        void ShowBoard()
        {
            e_nameResult?.Invoke("__showBoard__");

            UIManager.Hide<ScoreBoardNameSelectionManager>();

            Destroy(gameObject, 1f);
        }

        private void OnValueChanged(string arg0)
        {
            // Writing inputText.text below raises onValueChanged again; this check ends that
            // second call because the text already matches.
            if (arg0 == selectedName) return;

            selectedName.TrimStart();
            selectedName.TrimEnd();

            selectedName = arg0;
            if (selectedName.Length > maxNameLenght)
            {
                selectedName = selectedName.Substring(0, maxNameLenght);
            }

            inputField.inputText.text = selectedName;

        }

        /// <summary>
        /// Instantiates the UI/ScoreBoardNameSel prefab from Resources and then shows it through
        /// UIManager; the caller uses the returned instance to fill the indicators.
        /// </summary>
        static internal ScoreBoardNameSelectionManager ShowScoreboardNameSelection()
        {
            var manager = Instantiate(Resources.Load<GameObject>("UI/ScoreBoardNameSel")).GetComponent<ScoreBoardNameSelectionManager>();
            UIManager.Show<ScoreBoardNameSelectionManager>();
            return manager;
        }
    }
}
