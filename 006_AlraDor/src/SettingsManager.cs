/*
 * Keeps the user's settings in five category objects reached through Data. At startup it fills
 * them from a settings file, or from defaults when that fails, and it writes the whole set back
 * after every change. Init builds Data, loads it, sets up the registered settings menus and pushes
 * the current values into them. UI code changes one value at a time through OnValueChange, which
 * finds the field by name through reflection, stores the value, saves and then raises that
 * category's event. Saving and loading both go through SavableSettingsData, a flat copy mapped
 * field by field in SaveSettings and LoadSettings, so the two mappings must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFSW.QC;
using Sirenix.Utilities;
using UnityEngine;
using AlraDor.NormetixCore;
using static AlraDor.Independent.GenericSaveSystem;

public static class SettingsManager {
    public const  string               SAVING_KEY     = "Settings_data";
    public const  string               DIRECTORY_PATH = "Saves";
    /// <summary>
    /// Joined at compile time from the folder name, a backslash and the file name. SaveSettings and
    /// LoadSettings both pass it through GetPath before use.
    /// </summary>
    public const  string               FULL_PATH      = DIRECTORY_PATH + "\\settings.txt";
    /// <summary>
    /// Null until Init runs. SaveSettings returns early while it is null, but LoadSettings, Refresh
    /// and LoadDefaultSettings write into its members and so need Init to have run first.
    /// </summary>
    public static SettingsData         Data;
    /// <summary>
    /// Keyed by exact category type for GetSettingObject. Init fills it with one new instance per
    /// category, created separately from the instances it places in Data.
    /// </summary>
    private static Dictionary<Type, object>              settingsData = new Dictionary<Type, object>();
    /// <summary>
    /// Only menus registered before Init get Init and ApplyValues from it. Null entries are pruned
    /// while menus are initialized, loaded or applied.
    /// </summary>
    private static List<ISettingsUIMenu>                 menus        = new List<ISettingsUIMenu>();
    private static bool                didInit = false;

    /// <summary>
    /// Ignores null and anything Contains already finds, so registering the same menu twice has no
    /// effect.
    /// </summary>
    public static void RegisterMenu(ISettingsUIMenu menu) {
        if (menu == null) return;
        if (menus.Contains(menu)) return;
        menus.Add(menu);
    } 

    public static void Init() {
        // The flag is set before any work, so a repeated or nested call returns at once and the
        // body runs only on the first call.
        if (didInit) return;
        didInit = true;

        Data = new SettingsData() {
            General = new SettingsGeneralData(),
            Sound = new SettingsSoundData(),
            Rendering = new SettingsRenderingData(),
            Dimensions = new SettingsDimensionsData(),
            DizzyMode = new SettingsDizzyModeData()
        };
        // Cleared first so that none of the Add calls can throw on a key that is already present.
        settingsData.Clear();
        settingsData.Add(typeof(SettingsSoundData),     new SettingsSoundData());
        settingsData.Add(typeof(SettingsRenderingData), new SettingsRenderingData());
        settingsData.Add(typeof(SettingsDimensionsData), new SettingsDimensionsData());
        settingsData.Add(typeof(SettingsGeneralData),   new SettingsGeneralData());
        settingsData.Add(typeof(SettingsDizzyModeData), new SettingsDizzyModeData());
        // Must come after Data is built, because loading writes straight into Data's category
        // objects.
        LoadSettings();

        // Menus are initialized before values are applied, so ApplyValues sees menus that have
        // finished their own setup.
        InitUIManagers();
        ApplyValuesToUIManagers();
        
        ViewportRenderingManager.UpdateAll();
    }

    /// <summary>
    /// Looks the object up by the exact type T, so a base type or interface finds nothing. Returns
    /// null for an unregistered type and before Init.
    /// </summary>
    public static T GetSettingObject<T>() where T : class {
        if (settingsData.ContainsKey(typeof(T))) {
            return (T) settingsData[typeof(T)];
        }
        return null;
    }

    /// <summary>
    /// Writes one setting by field name. Control goes from the category switch to a reflection
    /// lookup, then the write, a full save and finally that category's event. The name must match
    /// the field's exact name, such as "projectionWidth", and val must fit the field's type.
    /// </summary>
    public static void OnValueChange(string name, object val, SettingType settingType) {
        
        Type t = null;
        object obj = null;
        OnSettingCategoryChanged categoryChanged = null;
        
        // Each SettingType picks the field-holding type, the live object in Data to write into and
        // the event to raise. Any value not listed throws before anything changes.
        switch (settingType) {
                case SettingType.General:
                    t = typeof(SettingsGeneralData);
                    obj = Data.General;
                    categoryChanged = e_GeneralSettingsChanged;
                    break;
                case SettingType.Sound:
                    t = typeof(SettingsSoundData);
                    obj = Data.Sound;
                    categoryChanged = e_SoundSettingChanged;
                    break;
                case SettingType.Rendering:
                    t = typeof(SettingsRenderingData);
                    obj = Data.Rendering;
                    categoryChanged = e_RenderingSettingChanged;
                    break;
                case SettingType.Dimensions:
                    t = typeof(SettingsDimensionsData);
                    obj = Data.Dimensions;
                    categoryChanged = e_OnDimensionSettingsChanged;
                    break;
                case SettingType.DizzyMode:
                    t = typeof(SettingsDizzyModeData);
                    obj = Data.DizzyMode;
                    categoryChanged = e_OnDizzyModeSettingsChanged;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(settingType));
            }
            
        // Searches instance fields, both public and non-public, but not properties. This is why
        // callers must pass internal field names like "measuringSystem" rather than the names of
        // the read-only properties.
        var member = t
                            .GetFields(System.Reflection.BindingFlags.Public |
                                       System.Reflection.BindingFlags.NonPublic |
                                       System.Reflection.BindingFlags.Instance)
                            .Where(x => x.Name == name).FirstOrDefault();
            
        // An unknown name is logged and then thrown, so nothing is saved and no event fires.
        if (member == null) {
            Debug.LogError("Could not find member " + name + " in type");
            throw new Exception("Could not find member via reflection");
        }
        
        // SetMemberValue comes from Sirenix.Utilities and writes val into the field on the Data
        // category object.
        member.SetMemberValue(obj, val);

        // The whole set is saved on every single change, and the save happens before the event, so
        // handlers run after the file write.
        SaveSettings();

        // categoryChanged is null when nothing has subscribed to that category's event.
        if (categoryChanged != null) categoryChanged.Invoke();
    }
    
    
    /// <summary>
    /// Public entry to the private save, for callers that change Data without going through
    /// OnValueChange.
    /// </summary>
    public static void ForceSaveSettings() {
        SaveSettings();
    }

    /// <summary>
    /// Copies every persisted field from Data into a new SavableSettingsData and writes it to
    /// FULL_PATH.
    /// </summary>
    private static void SaveSettings() {

        // Before Init there is nothing to save, so this returns without touching the file.
        if (Data == null) return;

        var toSave = new SavableSettingsData();

        toSave.hitsVisible                      = Data.General.hitsVisible;
        toSave.directAnalysis                   = Data.General.directAnalysis;
        toSave.showOffset                       = Data.General.showOffset;
        toSave.showFPS                          = Data.General.showFPS;
        // The stored field's name differs from the source field autoShowDrillGuide. LoadSettings
        // maps it back the same way, so renaming it means changing both methods.
        toSave.autoShotDrillGuide               = Data.General.autoShowDrillGuide;
        toSave.startMode                        = Data.General.startMode;
        toSave.shootToStart                     = Data.General.shootToStart;
        toSave.primaryHitColorIndex             = Data.General.primaryHitColorIndex;
        toSave.secondaryHitColorIndex           = Data.General.secondaryHitColorIndex;
        toSave.masterVolume                     = Data.Sound.MasterVolume;
        toSave.shootVolume                      = Data.Sound.ShootVolume;
        toSave.uiShootVolume                    = Data.Sound.UiShootVolume;
        toSave.sfxVolume                        = Data.Sound.SFXVolume;
        toSave.shootSoundIndex                  = Data.Sound.ShootSoundIndex;
        toSave.fullScreenMode                   = Data.Rendering.FullScreenMode;
        toSave.qualityLevelIndex                = Data.Rendering.qualityLevelIndex;
        toSave.resolutionIndex                  = Data.Rendering.resolutionIndex;
        toSave.monitorIndex                     = Data.Rendering.monitorIndex;
        toSave.postProcessing                   = Data.Rendering.postProcessing;
        toSave.projectionWidth                  = Data.Dimensions.ProjectionWidth;
        toSave.projectionDistance               = Data.Dimensions.ProjectionDistance;
        // The enum is stored as its int value, which LoadSettings copies back into measuringSystem
        // unchanged. For example, Imperial is stored as 1.
        toSave.measuringSystem                  = (int) Data.Dimensions.Measuring;
        toSave.dizzyModeEnabled                 = Data.DizzyMode.IsEnabled;
        toSave.dizzyModeShakeIntensity          = Data.DizzyMode.ShakeIntensityIndex;
        toSave.dizzyModeEffectIntensityIndex    = Data.DizzyMode.EffectIntensityIndex;

        // The saves folder is checked, with the flag set to true, before Save writes the file
        // inside it.
        CheckIfDirectoryExists(GetPath(FULL_PATH), GetPath(DIRECTORY_PATH), true);

        Save(toSave, "Settings", GetPath(FULL_PATH));
    }

    /// <summary>
    /// Copies a loaded SavableSettingsData into Data's internal fields directly. This bypasses
    /// OnValueChange, so no event fires and nothing is saved.
    /// </summary>
    public static void LoadSettings() {
        
        SavableSettingsData loaded = null;
        // Any exception from the folder check or from Load is caught. The method then falls back
        // to defaults in memory, without saving or updating menus.
        try {
            CheckIfDirectoryExists(GetPath(FULL_PATH), GetPath(DIRECTORY_PATH), true);

            loaded = Load<SavableSettingsData>("Settings", GetPath(FULL_PATH));
        }
        catch (Exception) {
            MonoBehaviour.print("Loading settings FAILED! Default was used instead");
            LoadDefaultSettings(false);
            return;
        }

        // A missing or empty result also falls back to defaults, with forceUpdate false.
        if (loaded == null) {
            LoadDefaultSettings(false);
            return;
        }
        
        // Loaded values are not range-checked. A color index outside 0 to 8, for example, only
        // fails later, when the color property reads the array.
        Data.General.shootToStart     = loaded.shootToStart;
        Data.General.hitsVisible     = loaded.hitsVisible;
        Data.General.primaryHitColorIndex     = loaded.primaryHitColorIndex;
        Data.General.secondaryHitColorIndex     = loaded.secondaryHitColorIndex;
        Data.General.directAnalysis     = loaded.directAnalysis;
        Data.General.showFPS     = loaded.showFPS;
        Data.General.autoShowDrillGuide = loaded.autoShotDrillGuide;
        Data.General.showOffset     = loaded.showOffset;
        Data.General.startMode     = loaded.startMode;
        Data.Sound.masterVolume         = loaded.masterVolume;
        Data.Sound.shootVolume          = loaded.shootVolume;
        Data.Sound.sfxVolume            = loaded.sfxVolume;
        Data.Sound.uiShootVolume        = loaded.uiShootVolume;
        Data.Sound.shootSoundIndex    = loaded.shootSoundIndex;
        Data.Rendering._fScreenMode        = loaded.fullScreenMode;
        Data.Rendering.qualityLevelIndex = loaded.qualityLevelIndex;
        Data.Rendering.resolutionIndex   = loaded.resolutionIndex;
        Data.Rendering.monitorIndex        = loaded.monitorIndex;
        Data.Rendering.postProcessing = loaded.postProcessing;
        Data.Dimensions.measuringSystem = loaded.measuringSystem;
        Data.Dimensions.projectionWidth = loaded.projectionWidth;
        Data.Dimensions.projectionDistance = loaded.projectionDistance;
        Data.DizzyMode.isEnabled = loaded.dizzyModeEnabled;
        Data.DizzyMode.shakeIntensityIndex = loaded.dizzyModeShakeIntensity;
        Data.DizzyMode.effectIntensityIndex = loaded.dizzyModeEffectIntensityIndex;

        // x == null on the interface compares references only. Equals(null) also drops entries
        // whose own Equals override reports them as null.
        menus.RemoveAll(x => x == null || x.Equals(null));
    }

    /// <summary>
    /// Exposed through the QFSW Quantum Console attribute. It always forces the save, the menu
    /// update and the viewport update.
    /// </summary>
    [CommandDescription("Loads default settings and updates everything")]
    public static void LoadDefaultSettingsConsole() {
        LoadDefaultSettings(true);
    }
    
    /// <summary>
    /// Resets every category in memory. Only when forceUpdate is true does it also save, push
    /// values to menus and update the viewports, in that order.
    /// </summary>
    public static void LoadDefaultSettings(bool forceUpdate = false) {
        Data.General.LoadDefault();
        Data.Sound.LoadDefault();
        Data.Rendering.LoadDefault();
        Data.Dimensions.LoadDefault();
        Data.DizzyMode.LoadDefault();

        if (forceUpdate) {
            SaveSettings();
            ApplyValuesToUIManagers();
            ViewportRenderingManager.UpdateAll();
        }
    }

    /// <summary>
    /// Re-reads the file into Data and, like LoadSettings, neither raises events nor updates menus.
    /// </summary>
    public static void Refresh() {
        LoadSettings();
    }
    
    private static void InitUIManagers() {
        // Loops over a copy of the list so that removing from menus inside the loop doesn't break
        // the enumeration. menus.Remove(null) drops one null entry each time. An exception from
        // m.Init is not caught here and leaves this method.
        foreach (var m in menus.ToArray()) {
            if (m == null) {
                menus.Remove(null);
                continue;
            }
            m.Init();
        }
    }
    
    /// <summary>
    /// Asks each registered menu to read the current values back out of Data.
    /// </summary>
    private static void ApplyValuesToUIManagers() {
        foreach (var m in menus.ToArray()) {
            if (m == null) {
                menus.Remove(null);
                continue;
            }
            // Each menu is wrapped on its own, so a menu that throws is logged and the remaining
            // menus still get their values.
            try {
                m.ApplyValues();
            }
            catch (Exception e) {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// Raised only by OnValueChange, after the save. Loading, defaults and direct field writes
    /// never raise them.
    /// </summary>
    public static event OnSettingCategoryChanged e_GeneralSettingsChanged;
    public static event OnSettingCategoryChanged e_SoundSettingChanged;
    public static event OnSettingCategoryChanged e_RenderingSettingChanged;
    public static event OnSettingCategoryChanged e_OnDimensionSettingsChanged;
    public static event OnSettingCategoryChanged e_OnDizzyModeSettingsChanged;

    /// <summary>
    /// Takes no arguments, so handlers read the new values from Data themselves.
    /// </summary>
    public delegate void OnSettingCategoryChanged();

    /// <summary>
    /// Each member picks one category in OnValueChange's switch. A new member needs its own case
    /// there, or it throws ArgumentOutOfRangeException.
    /// </summary>
    public enum SettingType {
        General,
        Sound,
        Rendering,
        Dimensions,
        DizzyMode
    }

    /// <summary>
    /// The setters are internal, so code outside the assembly can read the category objects but not
    /// replace them.
    /// </summary>
    public class SettingsData {
        public SettingsGeneralData  General   { get; internal set; }
        public SettingsSoundData    Sound     { get; internal set; }
        public SettingsRenderingData Rendering { get; internal set; }
        public SettingsDimensionsData Dimensions{ get; internal set; }
        public SettingsDizzyModeData  DizzyMode { get; internal set; }
    }
    
    public class SettingsRenderingData {
        /// <summary>
        /// Built once in the constructor from Screen.resolutions. resolutionIndex indexes into this
        /// list, so it depends on the list's order.
        /// </summary>
        internal List<Resolution> usedResolutions = new List<Resolution>();
        internal int resolutionIndex;
        internal int qualityLevelIndex;
        internal int monitorIndex;
        internal bool postProcessing;
        internal bool _fScreenMode;
        /// <summary>
        /// Recomputed on each read from the number of quality levels, as count minus 2. For
        /// example, 6 levels give index 4.
        /// </summary>
        private int DEF_QUALITY_LEVEL => QualitySettings.count - 2;
        private int DEF_RESOLUTION => 0;
        private const int DEF_MONITOR_INDEX = 0;
        private const bool DEF_FULLSCREEN_MODE = true;
        public bool FullScreenMode => _fScreenMode;

        public int ResolutionIndex => resolutionIndex;

        public int QualityIndex => qualityLevelIndex;

        public int MonitorIndex => monitorIndex;

        public List<Resolution> UsedResolutions => usedResolutions;

        /// <summary>
        /// Keeps one entry per width and height, holding the highest refresh rate seen. It prefers
        /// exact 16:9 sizes and uses every size only when none is 16:9.
        /// </summary>
        public SettingsRenderingData() {

            foreach (var item in Screen.resolutions) {
                // Requires the width to divide by 16, the height to divide by 9 and the two to
                // match. For example, 1920x1080 passes because 1920/16*9 is 1080, while 1920x1200
                // fails because 1200 doesn't divide by 9.
                if (item.width % 16 == 0 && item.height % 9 == 0 && 
                    item.width / 16 * 9 == item.height) {
                    // For 1920x1080 at 60 and then at 144: the 60 entry is removed and the 144 one
                    // appended. The next check then finds a match and adds nothing more.
                    if (usedResolutions.Any(x => x.width == item.width && x.height == item.height && x.refreshRate < item.refreshRate)) {
                        usedResolutions.RemoveAll(x => x.width == item.width && x.height == item.height && x.refreshRate < item.refreshRate);
                        usedResolutions.Add(item);
                    }
                    // Only adds a size not present yet. A same-size entry with an equal or higher
                    // rate stops both branches, so nothing is added.
                    if (usedResolutions.Where(x => x.width == item.width && x.height == item.height).Count() <= 0) {
                        usedResolutions.Add(item);
                    }
                }
            }

            // Same pass as above without the aspect filter. It runs only when the screen reports
            // no 16:9 size.
            if (usedResolutions.Count == 0) {
                foreach (var item in Screen.resolutions) {
                    
                    if (usedResolutions.Any(x => x.width == item.width && x.height == item.height && x.refreshRate < item.refreshRate)) {
                        usedResolutions.RemoveAll(x => x.width == item.width && x.height == item.height && x.refreshRate < item.refreshRate);
                        usedResolutions.Add(item);
                    }
                    
                    if (usedResolutions.Where(x => x.width == item.width && x.height == item.height).Count() <= 0) {
                        usedResolutions.Add(item);
                    }
                }
            }
            
            // Reverses the final order, so index 0, which LoadDefault picks, is the entry that
            // ended up last before this call.
            usedResolutions.Reverse();
        }

        /// <summary>
        /// postProcessing is not set here, so it keeps its current value.
        /// </summary>
        internal void LoadDefault() {
            resolutionIndex = DEF_RESOLUTION;
            qualityLevelIndex = DEF_QUALITY_LEVEL;
            _fScreenMode = DEF_FULLSCREEN_MODE;
            monitorIndex = DEF_MONITOR_INDEX;
        }
    }

    /// <summary>
    /// Holds the projection width and distance in meters. It converts them to centimeters, or
    /// inches and feet, for display, and back again in the setters.
    /// </summary>
    public class SettingsDimensionsData {
        private const float FeetToMeters = 0.3048f;
        private const float FeetToCentimeters = 30.48f;
        private const float FeetToMillimeters = 304.8f;

        private const float MetersToFeet = 3.28084f;

        private const float InchesToMeters = 0.0254f;
        private const float MetersToInches = 39.3701f;

        private const float MetersToYards = 1.093613f;
        private const float YardsToMeters = 0.9144f;
        
        private const float DEF_PROJECTION_WIDTH = 2f;
        private const float DEF_PROJECTION_DISTANCE = 2f;
        private const int DEF_MEASURING_SYSTEM = 0;
        
        internal float projectionWidth;
        internal float projectionDistance;
        internal int   measuringSystem;
        /// <summary>
        /// The cast applies to Screen.width, so the division is done in floats. For example,
        /// 1920x1080 gives about 1.778.
        /// </summary>
        public float Ratio => (float) Screen.width/Screen.height;
        public float ProjectionDiagonal => GetProjectionDiagonal(ProjectionHeight, ProjectionWidth);
        public float ProjectionDistance => projectionDistance;
        public float ProjectionWidth => projectionWidth;
        /// <summary>
        /// Derived from the stored width and the current screen ratio. For example, a 2 m width at
        /// 16:9 gives 1.125 m.
        /// </summary>
        public float ProjectionHeight => GetProjectionHeight(Ratio, ProjectionWidth);
        public MeasuringSystem Measuring => (MeasuringSystem) measuringSystem;

        /// <summary>
        /// A ratio of zero divides by zero, so this relies on a nonzero screen size.
        /// </summary>
        public float GetProjectionHeight(float ratio, float width) {
            return width / ratio;
        }

        public float GetProjectionWidth(float ratio, float diagonal) {
            GetProjectionSize(ratio, diagonal, out var w, out var h);
            return w;
        }

        /// <summary>
        /// Solves width = ratio*height together with width²+height² = diagonal². For example, a
        /// 2.2947 m diagonal at 16:9 gives a height of 1.125 m and a width of 2 m.
        /// </summary>
        public void GetProjectionSize(float ratio, float diagonal, out float width, out float height) {
            height = Mathf.Sqrt(Mathf.Pow(diagonal, 2) / (Mathf.Pow(ratio, 2) + 1));
            width = ratio * height;
        }

        /// <summary>
        /// The Pythagorean length of the projection. For example, 2 m by 1.125 m gives about
        /// 2.2947.
        /// </summary>
        public float GetProjectionDiagonal(float height, float width) {
            return Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
        }

        /// <summary>
        /// Unit choices that ConvertValue supports on the imperial side. Feet is its base unit.
        /// </summary>
        public enum Imperial {
            Feet,
            Inches,
            Yards
        }

        /// <summary>
        /// Stored as its int in measuringSystem. Metrics is 0, which is the default.
        /// </summary>
        public enum MeasuringSystem {
            Metrics,
            Imperial
        }

        public enum Metrics {
            Meters,
            Centimeters,
            Millimeters
        }

        public void LoadDefault() {
            projectionWidth = DEF_PROJECTION_WIDTH;
            projectionDistance = DEF_PROJECTION_DISTANCE;
            measuringSystem = DEF_MEASURING_SYSTEM;
        }

        internal string[] GetSystemNames() {
            return Enum.GetNames(typeof(MeasuringSystem));
        }

        /// <summary>
        /// Returns the diagonal in centimeters for Metrics, or in inches for Imperial. For example,
        /// a diagonal of about 2.2947 m shows as about 229.47 cm or about 90.34 inches.
        /// </summary>
        internal float GetProjectionDiagonal() {
            var shown = 0f;
            var meters = GetProjectionDiagonal(this.ProjectionHeight, this.projectionWidth);
            
            switch (Measuring) {
                case MeasuringSystem.Metrics:
                    shown = meters*100;
                    break;
                case MeasuringSystem.Imperial:
                    shown = ConvertValue(meters, true, Metrics.Meters, Imperial.Inches);
                    break;
            }
            
            return shown;
        }
        
        /// <summary>
        /// Distance is shown in meters for Metrics but in feet for Imperial. This differs from
        /// width and diagonal, which use centimeters and inches.
        /// </summary>
        internal float GetProjectionDistance() {
            var shown = 0f;
            
            switch (Measuring) {
                case MeasuringSystem.Metrics:
                    shown = projectionDistance;
                    break;
                case MeasuringSystem.Imperial:
                    shown = ConvertValue(projectionDistance, true, Metrics.Meters, Imperial.Feet);
                    break;
            }
            
            return shown;
        }

        /// <summary>
        /// Same units as the diagonal: the stored meters become centimeters for Metrics and inches
        /// for Imperial. For example, 2 m shows as 200 or about 78.74.
        /// </summary>
        internal float GetProjectionWidth() {
            var shown = 0f;
            var meters = this.ProjectionWidth;
            
            switch (Measuring) {
                case MeasuringSystem.Metrics:
                    shown = meters*100;
                    break;
                case MeasuringSystem.Imperial:
                    shown = ConvertValue(meters, true, Metrics.Meters, Imperial.Inches);
                    break;
            }
            
            return shown;
        }

        /// <summary>
        /// Takes the value in the unit shown by GetProjectionWidth. Imperial inches are first
        /// turned into centimeters, then every value is divided by 100 into meters. For example,
        /// 100 inches becomes 254 cm, which is stored as 2.54 m.
        /// </summary>
        internal void SetWidth(float f) {
            if (Measuring == MeasuringSystem.Imperial)
                f = ConvertValue(f, false, Metrics.Centimeters, Imperial.Inches);
            
            OnValueChange("projectionWidth", f/100,SettingType.Dimensions);
        }

        /// <summary>
        /// Takes the diagonal in the displayed unit and turns it into meters the same way as
        /// SetWidth. For example, 90.34 inches becomes 229.47 cm, or 2.2947 m, which at 16:9 is
        /// stored as a width of about 2 m.
        /// </summary>
        internal void SetDiagonal(float f) {
            if (Measuring == MeasuringSystem.Imperial)
                f = ConvertValue(f, false, Metrics.Centimeters, Imperial.Inches);
            
            // The diagonal is stored as the width it gives at the screen's ratio.
            OnValueChange("projectionWidth", GetProjectionWidth(Ratio, f/100), SettingType.Dimensions);
        }
        
        /// <summary>
        /// Takes meters for Metrics or feet for Imperial, matching GetProjectionDistance, and
        /// stores the result in meters.
        /// </summary>
        internal void SetDistance(float f) {
            if (Measuring == MeasuringSystem.Imperial)
                f = ConvertValue(f, false, Metrics.Meters, Imperial.Feet);
            
            OnValueChange("projectionDistance", f, SettingType.Dimensions);
        }

        /// <summary>
        /// Converts in two steps. First it brings the value to a base unit: meters when fromMetrics
        /// is true, feet when it is false. Then it converts that base into the target unit on the
        /// other side. For example, 2 meters to inches is 2*39.3701, about 78.74.
        /// </summary>
        public float ConvertValue(float value, bool fromMetrics, Metrics metrics, Imperial imperial) {
            // The metric unit goes to meters by dividing. For example, 250 centimeters becomes 2.5
            // meters.
            if (fromMetrics) {
                switch (metrics) {
                    case Metrics.Meters:
                        break;
                    case Metrics.Centimeters:
                        value /= 100;
                        break;
                    case Metrics.Millimeters:
                        value /= 1000;
                        break;
                }
            }
            else {
                switch (imperial) {
                    case Imperial.Feet:
                        break;
                    case Imperial.Inches:
                        value /= 12;
                        break;
                    case Imperial.Yards:
                        value *= 3;
                        break;
                }
            }

            // The base value is multiplied into the target unit. For example, 36 inches goes 36/12
            // = 3 feet and then 3*30.48 = 91.44 centimeters.
            if (fromMetrics) {
                switch (imperial) {
                    case Imperial.Feet:
                        value *= MetersToFeet;
                        break;
                    case Imperial.Inches:
                        value *= MetersToInches;
                        break;
                    case Imperial.Yards:
                        value *= MetersToYards;
                        break;
                }
            }
            else {
                switch (metrics) {
                    case Metrics.Meters:
                        value *= FeetToMeters;
                        break;
                    case Metrics.Centimeters:
                        value *= FeetToCentimeters;
                        break;
                    case Metrics.Millimeters:
                        value *= FeetToMillimeters;
                        break;
                }
            }

            return value;
        }
    }

    /// <summary>
    /// Values are set only by LoadDefault, LoadSettings and OnValueChange. The public side is
    /// read-only properties.
    /// </summary>
    public class SettingsSoundData {
        internal float masterVolume;
        internal float shootVolume;
        internal float sfxVolume;
        internal float uiShootVolume;
        internal int    shootSoundIndex;
        
        private const float DEF_MASTER_VOLUME = 1f;
        private const float DEF_SHOOT_VOLUME = 1f;
        private const float DEF_UI_SHOOT_SOUND = 0.75f;
        private const float DEF_SFX_VOLUME = 1f;
        private const int DEF_SHOOT_SOUND = 1;
        
        public float MasterVolume => masterVolume;

        public float ShootVolume => shootVolume;

        public float UiShootVolume => uiShootVolume;

        public float SFXVolume => sfxVolume;

        public int ShootSoundIndex => shootSoundIndex;

        /// <summary>
        /// Every volume defaults to full except the UI shoot sound, which defaults to 0.75. The
        /// shoot sound index defaults to 1.
        /// </summary>
        public void LoadDefault() {
            masterVolume = DEF_MASTER_VOLUME;
            shootVolume = DEF_SHOOT_VOLUME;
            sfxVolume = DEF_SFX_VOLUME;
            shootSoundIndex = DEF_SHOOT_SOUND;
            uiShootVolume = DEF_UI_SHOOT_SOUND;
        }
        
    }

    public class SettingsGeneralData {
        /// <summary>
        /// Works in parallel with colorNames, so index i names colors[i]. Both hit color indexes
        /// must stay between 0 and 8.
        /// </summary>
        private Color[] colors = new[] {
            Color.green,
            Color.yellow,
            Color.red,
            Color.blue,
            Color.cyan,
            Color.magenta,
            Color.black,
            Color.gray,
            Color.white
        };

        private string[] colorNames = new[] {
            "Green",
            "Yellow",
            "Red",
            "Blue",
            "Cyan",
            "Magenta",
            "Black",
            "Gray",
            "White"
        };
        
        private const bool DEF_HITS_VISIBLE = true;
        private readonly bool DEF_SHOOT_TO_START = true;
        private readonly int DEF_PRIMARY_HIT_COLOR_INDEX = 0;
        private readonly int DEF_SECONDARY_HIT_COLOR_INDEX = 1;
        private readonly bool DEF_AUTO_SHOW_DRILL_GUIDE = false;
        private readonly bool DEF_DIRECT_ANALYSIS = false;
        private readonly bool DEF_SHOW_OFFSET = false;
        private readonly bool DEF_SHOW_FPS = false;
        /// <summary>
        /// Stored as an int like the startMode field, so Standby gives 0.
        /// </summary>
        private readonly int DEF_START_MODE = (int) StartModeType.Standby;
        internal bool     hitsVisible;
        internal bool     shootToStart;
        internal bool     directAnalysis;
        internal bool     showOffset;
        internal bool     showFPS;
        internal int      primaryHitColorIndex;
        internal int      secondaryHitColorIndex;
        internal int      startMode;
        internal bool     autoShowDrillGuide;
        
        public bool      HitsVisible            => hitsVisible;
        public bool      ShootToStart           => shootToStart;
        public bool      DirectAnalysis         => directAnalysis;
        public bool      ShowOffset             => showOffset;
        public bool     ShowFPS                => showFPS;
        public StartModeType StartMode          => (StartModeType) startMode;
        /// <summary>
        /// Reads the array directly with the stored index, with no range check.
        /// </summary>
        public Color     PrimaryHitColor        => colors[primaryHitColorIndex];
        public Color     SecondaryHitColor      => colors[secondaryHitColorIndex];
        public bool      AutoShowDrillGuide     => autoShowDrillGuide;

        public void LoadDefault() {
            hitsVisible = DEF_HITS_VISIBLE;
            primaryHitColorIndex = DEF_PRIMARY_HIT_COLOR_INDEX;
            secondaryHitColorIndex = DEF_SECONDARY_HIT_COLOR_INDEX;
            shootToStart = DEF_SHOOT_TO_START;
            directAnalysis = DEF_DIRECT_ANALYSIS;
            showOffset     = DEF_SHOW_OFFSET;
            startMode      = DEF_START_MODE;
            showFPS        = DEF_SHOW_FPS;
            autoShowDrillGuide = DEF_AUTO_SHOW_DRILL_GUIDE;
        }

        public string[] GetStartTypes() {
            return Enum.GetNames(typeof(StartModeType));
        }

        /// <summary>
        /// Returns copies, so callers can't change the arrays this object reads from.
        /// </summary>
        public Color[] GetColors() {
            return colors.ToArray();
        }

        public string[] GetColorsNames() {
            return colorNames.ToArray();
        }
        
        public enum StartModeType {
            Standby,
            Counting
        }
    }

    public class SettingsDizzyModeData {
        public  const bool DEF_IS_ENABLED = false;
        public  const int DEF_SHAKE_INTENSITY = 1;
        public  const int DEF_EFFECT_INTENSITY = 1;

        internal bool isEnabled;
        /// <summary>
        /// The initializers give the same values LoadDefault sets. A fresh instance already carries
        /// default intensities before any load.
        /// </summary>
        internal int shakeIntensityIndex = DEF_SHAKE_INTENSITY;
        internal int effectIntensityIndex = DEF_EFFECT_INTENSITY;
        
        public bool IsEnabled => isEnabled;
        public int ShakeIntensityIndex => shakeIntensityIndex;
        public int EffectIntensityIndex => effectIntensityIndex;
        
        public void LoadDefault() {
            isEnabled = DEF_IS_ENABLED;
            shakeIntensityIndex = DEF_SHAKE_INTENSITY;
            effectIntensityIndex = DEF_EFFECT_INTENSITY;
        }
    }
    
    /// <summary>
    /// The flat form written to and read from the settings file. It has one public field per
    /// persisted setting and is filled only by SaveSettings.
    /// </summary>
    [Serializable]
    public class SavableSettingsData {
        public bool shootToStart;
        public bool hitsVisible;
        public bool directAnalysis;
        public bool showOffset;
        public bool showFPS;
        public bool autoShotDrillGuide;
        public int primaryHitColorIndex;
        public int secondaryHitColorIndex;
        public int startMode;
        public float masterVolume;
        public float shootVolume;
        public float uiShootVolume;
        public float sfxVolume;
        public int shootSoundIndex;
        public bool fullScreenMode;
        public int qualityLevelIndex;
        public int resolutionIndex;
        public bool postProcessing;
        public int monitorIndex;
        public float projectionWidth;
        public float projectionDistance;
        public int   measuringSystem;
        public bool dizzyModeEnabled;
        public int  dizzyModeShakeIntensity;
        public int  dizzyModeEffectIntensityIndex;
    }
}
