/*
 * Runs a shooting-range settings panel that fills its toggles and selectors from the manager's
 * stored settings and turns each user change into a static settings event. Each event carries the
 * value's type, a member name, the value itself and whether it belongs to target or effects
 * settings. Init builds the selector lists and wires the listeners. Start and OnShow refill the
 * controls from ShootingRangeManager. Opening and closing also report the generic-menu state to
 * the manager, and a static instance reference, set in Awake and cleared in OnDestroy, backs IsOn.
 */
using AlraDor.Independent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;
using static AlraDor.Normetix.TargetShootRange;
using Michsky.MUIP;
using Sirenix.OdinInspector;

namespace AlraDor.Normetix
{
    public class ShootingRangeSettingsUI : ViewBase
    {
        public delegate void OnBottomPanelMoveStateChanged( bool x );

        public static event OnBottomPanelMoveStateChanged e_OnBottomPanelMoveStateChanged;
        public static event OnBottomPanelMoveStateChanged e_OnAnalyzablesStateChangedEvent;

        private static ShootingRangeSettingsUI _instance;

        /// <summary>
        /// Reports false whenever no panel instance exists, so callers can query it before the
        /// panel loads or after it is destroyed.
        /// </summary>
        public static bool IsOn
        {
            get {
                if ( _instance == null )
                    return false;

                return _instance.isActive;
            }
        }

        public enum SettingType
        {
            Target,
            Effects,
        }

        /// <summary>
        /// The isProperty parameter defaults to false, and only the cover-mode change passes true,
        /// together with the name "CoverMode".
        /// </summary>
        public delegate void OnSettingsUpdated( System.Type T, string variable, object value, SettingType type, bool isProperty = false );

        public static event OnSettingsUpdated e_OnSettingsUpdatedEvent;

        [SerializeField]
        private ShootingRangeManager manager = null;

        [SerializeField]
        private CustomToggle _popupTextToggle = null;

        [SerializeField]
        private CustomToggle _impactEffects = null;

        [SerializeField]
        private HorizontalSelector _showViewScreenSelector = null;

        [SerializeField]
        private CustomToggle _quickView = null;

        [SerializeField]
        private HorizontalSelector _targetCoverSelector = null;

        [SerializeField]
        private HorizontalSelector _targetMovementSelector = null;

        [SerializeField]
        private ButtonManager _exitButton = null;

        #region ViewBase

        protected override void Init()
        {
            _popupTextToggle.toggleObject.onValueChanged.AddListener( OnPopupToggled );

            _impactEffects.toggleObject.onValueChanged.AddListener( OnImpactEffectToggled );

            // Raises the event before asking the manager to refresh the quick-view UI, so any
            // listener that stores the value has already run when the refresh happens.
            _quickView.toggleObject.onValueChanged.AddListener(
                (x) => {
                    e_OnSettingsUpdatedEvent?.Invoke(
                        typeof( bool ),
                        "_quickViewActive",
                        x,
                        SettingType.Effects );

                    manager.UpdateAnalysisQuickViewUIState();
                } );

            _targetCoverSelector.onValueChanged.AddListener( TargetCoverChanged );
            _targetCoverSelector.enableIcon = false;
            _targetCoverSelector.items.Clear();

            // Titles are added in the enum's declaration order, so each selector index is the
            // name's position; the third name sits at index 2.
            foreach ( var item in System.Enum.GetNames( typeof( ShrTargetSettings.CoverModeEnm ) ) )
            {
                _targetCoverSelector.items.Add(
                    new HorizontalSelector.Item()
                    {
                        itemTitle = item,
                        itemIcon = null,
                    } );
            }

            // Shows the first item until FillBySettings replaces it with the stored value.
            _targetCoverSelector.index = 0;
            _targetCoverSelector.UpdateUI();

            _targetMovementSelector.enableIcon = false;
            _targetMovementSelector.onValueChanged.AddListener( TargetMovementChanged );
            _targetMovementSelector.items.Clear();

            foreach ( var item in System.Enum.GetNames( typeof( ShrTargetSettings.MovingVelocityMode ) ) )
            {
                _targetMovementSelector.items.Add(
                    new HorizontalSelector.Item()
                    {
                        itemTitle = item,
                        itemIcon = null,
                    } );
            }

            _targetMovementSelector.index = 0;
            _targetMovementSelector.UpdateUI();

            // The exit button hides this view through UIManager, which leads to OnHide and the
            // manager call with false.
            _exitButton.onClick.AddListener( UIManager.Hide<ShootingRangeSettingsUI> );

            // The three labels must keep this order, because the chosen index is sent as an int to
            // "_showViewScreen" and read back from settings.ShowViewScreen: 0 is None, 1 is Always
            // and 2 is Auto.
            _showViewScreenSelector.items.Clear();

            _showViewScreenSelector.items.Add(
                        new HorizontalSelector.Item()
                        {
                            itemTitle = "None",
                        } );

            _showViewScreenSelector.items.Add(
                        new HorizontalSelector.Item()
                        {
                            itemTitle = "Always",
                        } );

            _showViewScreenSelector.items.Add(
                        new HorizontalSelector.Item()
                        {
                            itemTitle = "Auto",
                        } );

            _showViewScreenSelector.index = 0;
            _showViewScreenSelector.UpdateUI();

            _showViewScreenSelector.onValueChanged.AddListener(
                ( x ) => {
                    e_OnSettingsUpdatedEvent?.Invoke(
                        typeof( int ),
                        "_showViewScreen",
                        x,
                        SettingType.Effects );
                } );
        }

        #endregion ViewBase

        private void Awake()
        {
            base.Awake();

            // Each Awake overwrites the reference, and OnDestroy clears it unconditionally, so
            // IsOn follows the most recent panel.
            _instance = this;
        }

        private void OnDestroy()
        {
            base.OnDestroy();

            _instance = null;
        }

        private void Start()
        {
            // Fills the controls once at startup so they show the stored settings even before the
            // panel is first shown.
            FillBySettings( ShootingRangeManager.GetSettings(), ShootingRangeManager.GetTargetSettings() );
        }

        protected override void OnHide()
        {
            base.OnHide();

            manager.NewGenericMenuState( false );
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Pairs with the false call in OnHide, so the manager sees the menu as open exactly
            // while the view is shown.
            manager.NewGenericMenuState( true );

            FillBySettings( ShootingRangeManager.GetSettings(), ShootingRangeManager.GetTargetSettings() );
        }

        private void FillBySettings( ShootingRangeSettings settings, ShrTargetSettings targetSettings )
        {
            // Casting the enum to an index matches the selector only while the enum values run 0,
            // 1, 2 in declaration order, as the names were added in Init.
            _targetMovementSelector.index = (int)targetSettings.velocityMode;
            _targetMovementSelector.UpdateUI();

            _targetCoverSelector.index = (int)targetSettings.CoverMode;
            _targetCoverSelector.UpdateUI();

            _showViewScreenSelector.index = settings.ShowViewScreen;
            _showViewScreenSelector.UpdateUI();

            // Setting isOn on a Unity Toggle raises onValueChanged when the value differs, so
            // filling can re-send the stored value through OnPopupToggled; UpdateState then
            // refreshes the custom toggle's visuals.
            _popupTextToggle.toggleObject.isOn = settings.UsePopups;
            _popupTextToggle.UpdateState();

            _impactEffects.toggleObject.isOn = settings.UseImpactEffect;
            _impactEffects.UpdateState();

            _quickView.toggleObject.isOn = settings.QuickViewActive;
            _quickView.UpdateState();
        }

        /// <summary>
        /// Casts the selector index back to the enum; this holds because the items were built from
        /// the same enum's names in order.
        /// </summary>
        private void TargetMovementChanged( int val )
        {
            e_OnSettingsUpdatedEvent?.Invoke(
               typeof( ShrTargetSettings.MovingVelocityMode ),
               "velocityMode",
               (ShrTargetSettings.MovingVelocityMode)val,
               SettingType.Target );
        }

        private void TargetCoverChanged( int val )
        {
            // This is the only sender that flags the change as a property, passing true for
            // isProperty.
            e_OnSettingsUpdatedEvent?.Invoke(
               typeof( ShrTargetSettings.CoverModeEnm ),
               "CoverMode",
               (ShrTargetSettings.CoverModeEnm)val,
               SettingType.Target,
               true );
        }

        /// <summary>
        /// Public so it can be wired to the toggle; Init already adds it as the toggle's listener.
        /// </summary>
        public void OnPopupToggled( bool val )
        {
            e_OnSettingsUpdatedEvent?.Invoke(
                typeof( bool ),
                "_usePopupText",
                val,
                SettingType.Effects );
        }

        public void OnImpactEffectToggled( bool val )
        {
            e_OnSettingsUpdatedEvent?.Invoke(
                typeof( bool ),
                "_useImpactEffect",
                val,
                SettingType.Effects );
        }
    }
}
