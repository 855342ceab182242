/*
 * Builds the two-player drill's settings controls and keeps them in step with
 * MpcConfigurationData. Init sets up the shots slider (whole numbers 1 to 20, default 10) and the
 * distance slider (0 to 12, default 0). Each slider writes its field by name, and distance changes
 * are also passed to the manager as they happen. Both calibration selectors get one "Player N"
 * entry per CalibrationHandler.ShooterOffsets entry, and a choice writes that player's calibration
 * index. UpdateUIFromSettings copies saved data back into the controls.
 */
using Michsky.MUIP;
using AlraDor.Utility;
using QFSW.QC;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using static AlraDor.Utility.TransformUtils;
using static AlraDor.Normetix.MpcManager;

namespace AlraDor.Normetix
{
    public class MpcConfigurationManager:DrillConfigurationBase<MpcManager, MpcTarget, MpcConfigurationManager, MpcAnalysisManager, MpcAnalysisObject,
        MpcEndMenuManager, MpcConfigurationData, MpcAnalysisUIManager, MpcAnalysisManager.MpcAnalysisData, MpcGameUI, MpcStatistics>
    {
        [SerializeField]
        protected HorizontalSelector player1CalibrationOffset;
        [SerializeField]
        protected HorizontalSelector player2CalibrationOffset;

        [SerializeField]
        private SliderManager numberOfShootsSlider, targetDistanceSlider;


        protected override void Init()
        {
            base.Init();

            numberOfShootsSlider.mainSlider.wholeNumbers = true;
            numberOfShootsSlider.mainSlider.minValue = 1;
            numberOfShootsSlider.mainSlider.maxValue = 20;
            // The default is set before any listener is attached, so it is not written into the
            // data here.
            numberOfShootsSlider.mainSlider.value = 10;

            numberOfShootsSlider.mainSlider.onValueChanged.AddListener(f =>
            {
                // The float is cast to int; wholeNumbers keeps it integral.
                ChangeValueInManager(nameof(MpcConfigurationData.numberOfShoots), (int)f);
            });
            numberOfShootsSlider.UpdateUI();

            targetDistanceSlider.mainSlider.wholeNumbers = false;
            targetDistanceSlider.mainSlider.minValue = 0;
            targetDistanceSlider.mainSlider.maxValue = 12;
            targetDistanceSlider.mainSlider.value = 0;

            targetDistanceSlider.mainSlider.onValueChanged.AddListener(f =>
            {
                ChangeValueInManager(nameof(MpcConfigurationData.targetDistance), f);
            });

            // A second listener on the same slider: after the value is stored, the manager is
            // updated at once.
            targetDistanceSlider.mainSlider.onValueChanged.AddListener(f =>
            {
                manager.UpdateTargetDistance(f);
            });

            // Clearing first stops a repeated Init from duplicating entries.
            player1CalibrationOffset.items.Clear();
            player2CalibrationOffset.items.Clear();

            var offsets = GetCalibrationPlayers();

            foreach (var item in offsets)
            {
                player1CalibrationOffset.items.Add(new HorizontalSelector.Item { itemTitle = item });
                player2CalibrationOffset.items.Add(new HorizontalSelector.Item { itemTitle = item });
            }

            player1CalibrationOffset.onValueChanged.AddListener( x =>
            {
                // Selector changes go straight to manager.ChangeValuesInData with the chosen
                // index.
                manager.ChangeValuesInData(nameof(MpcConfigurationData.player1CalibrationIndex), x);
            });

            player2CalibrationOffset.onValueChanged.AddListener(x =>
            {
                manager.ChangeValuesInData(nameof(MpcConfigurationData.player2CalibrationIndex), x);
            });

            // Player1 starts on the first entry and player2 on the second, so by default the
            // players use different calibrations.
            player1CalibrationOffset.index = 0;
            player2CalibrationOffset.index = 1;

            player1CalibrationOffset.UpdateUI();
            player2CalibrationOffset.UpdateUI();
        }

        public override void UpdateUIFromSettings(MpcConfigurationData data)
        {
            // When the value differs, setting a slider fires its listeners, so the data is
            // rewritten with the same value and the distance is passed to the manager.
            numberOfShootsSlider.mainSlider.value = data.numberOfShoots;
            numberOfShootsSlider.UpdateUI();

            targetDistanceSlider.mainSlider.value = data.targetDistance;
            targetDistanceSlider.UpdateUI();

            // The stored index is used as is, with no check against the number of selector items.
            player2CalibrationOffset.index = data.player2CalibrationIndex;

            player2CalibrationOffset.UpdateUI();

            player1CalibrationOffset.index = data.player1CalibrationIndex;

            player1CalibrationOffset.UpdateUI();
        }

        // HELPERS
        public List<string> GetCalibrationPlayers()
        {
            var list = new List<string>();

            // One 1-based label per offset: 3 offsets give "Player 1" to "Player 3", and none
            // gives an empty list.
            int numOfPlayers = CalibrationHandler.ShooterOffsets.Count;

            for (int i = 0; i < numOfPlayers; i++)
            {
                list.Add("Player " + (i + 1));
            }

            return list;
        }
    }
}
