/*
 * Binds the configuration screen to the manager's config. Init fills in the controls and wires
 * listeners that write changed values through ChangeValueInManager or the manager's
 * ChangeValuesInData. UpdateUIFromSettings pushes a config back into every control and then
 * repositions the preview target.
 */
using AlraDor.NormetixCore;
using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class QdrConfigurationManager : DrillConfigurationBase<QdrManager, QdrTarget, QdrConfigurationManager, QdrAnalysisManager, QdrAnalysisObject, QdrEndMenuManager,
        QdrConfig, QdrAnalysisUIManager, QdrAnalysisManager.QdrAnalysisData, QdrGameUI, QdrStatistics>
    {
        [SerializeField] SliderManager targetDistanceSlider;
        [SerializeField] protected HorizontalSelector bodyHitSelector;
        [SerializeField] protected HorizontalSelector timeModeSelector;
        [SerializeField] CustomToggle beepToggle;

        protected override void Init()
        {
            base.Init();

            // The slider range comes from manager.spawnDistanceRange, and it starts at the
            // midpoint; for example, (2,10) gives 6. The value is set before any listener is
            // added.
            targetDistanceSlider.mainSlider.minValue = manager.spawnDistanceRange.x;
            targetDistanceSlider.mainSlider.maxValue = manager.spawnDistanceRange.y;
            targetDistanceSlider.mainSlider.value = (manager.spawnDistanceRange.x + manager.spawnDistanceRange.y) / 2.0f;
            // Listeners are added in this order, so the distance is written to the config before
            // the preview is moved.
            targetDistanceSlider.mainSlider.onValueChanged.AddListener((float x) => ChangeValueInManager("spawnDistance", x));
            targetDistanceSlider.mainSlider.onValueChanged.AddListener((float x) => manager.UpdatePreviewTargetPosition());

            beepToggle.toggleObject.onValueChanged.AddListener((bool val) => manager.ChangeValuesInData("doBeep", val));
            beepToggle.toggleObject.isOn = true;
            beepToggle.UpdateState();

            // The selector index is cast straight to QdrBodyValidHit, so these titles must stay in
            // the enum's order.
            bodyHitSelector.items.Clear();
            bodyHitSelector.items.Add(new HorizontalSelector.Item { itemTitle = "Everything" } );
            bodyHitSelector.items.Add(new HorizontalSelector.Item { itemTitle = "Body and Head" } );
            bodyHitSelector.items.Add(new HorizontalSelector.Item { itemTitle = "Headshot Only" } );
            bodyHitSelector.onValueChanged.AddListener((int x) => ChangeValueInManager("bodyHit", (QdrManager.QdrBodyValidHit)x));
            // After bodyHit is written, the whole UI is refreshed from the config.
            bodyHitSelector.onValueChanged.AddListener( (int x) => UpdateUIFromSettings(manager.config));
            bodyHitSelector.UpdateUI();

            timeModeSelector.items.Clear();
            // One item per time queue, titled with its Name, so a selector index is also an index
            // into timeQueues.
            foreach (var element in manager.readOnlyConfig.timeQueues)
            {
                timeModeSelector.items.Add(new HorizontalSelector.Item { itemTitle = element.Name } );
            }
            timeModeSelector.onValueChanged.AddListener((int x) => ChangeValueInManager("timeModeIndex", x));
            timeModeSelector.UpdateUI();
        }

        public override void UpdateUIFromSettings(QdrConfig data)
        {
            targetDistanceSlider.mainSlider.value = data.spawnDistance;
            targetDistanceSlider.UpdateUI();
            
            beepToggle.toggleObject.isOn = data.doBeep;
            beepToggle.UpdateState();

            timeModeSelector.index = data.timeModeIndex;
            timeModeSelector.UpdateUI();

            bodyHitSelector.index = (int)data.bodyHit;
            bodyHitSelector.UpdateUI();
            
            // Runs after every control is set, so the preview matches the pushed spawnDistance.
            manager.UpdatePreviewTargetPosition();
        }
    }
}
