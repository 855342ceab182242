/*
 * Easy Save 3 type handlers for SettingsManager.SettingsData and arrays of it. On write, the
 * General, Sound and Rendering data is emitted twice: once under each auto-property's
 * backing-field name and once under the property name. On read, each stored name is matched back
 * to the member it came from, and unknown names are skipped. The array handler reuses the
 * single-object handler through its static Instance.
 */
using ES3Internal;
using ES3Types;

namespace AlraDor.NormetixCore.Saves
{
    [UnityEngine.Scripting.Preserve]
    [ES3Properties(
        "<General>k__BackingField",
        "<Sound>k__BackingField",
        "<Rendering>k__BackingField",
        "General",
        "Sound",
        "Rendering")]
    public class ES3UserType_SettingsData : ES3ObjectType
    {
        /// <summary>
        /// Set by the constructor, so it stays null until Easy Save creates this handler.
        /// </summary>
        public static ES3Type Instance;

        public ES3UserType_SettingsData() : base(typeof(SettingsManager.SettingsData))
        {
            Instance = this;
            priority = 1;
        }


        /// <summary>
        /// The six names written here must match the ES3Properties list and the case labels in
        /// ReadObject; otherwise saved data cannot be read back into the same member.
        /// </summary>
        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var instance = (SettingsManager.SettingsData)obj;
            writer.WritePrivateField("<General>k__BackingField", instance);
            writer.WritePrivateField("<Sound>k__BackingField", instance);
            writer.WritePrivateField("<Rendering>k__BackingField", instance);
            writer.WritePrivateProperty("General", instance);
            writer.WritePrivateProperty("Sound", instance);
            writer.WritePrivateProperty("Rendering", instance);
        }

        /// <summary>
        /// Fills an existing instance in whatever order the names appear in the reader. If a value
        /// appears under both the field and property name, the later one wins. Any other name is
        /// skipped, so a save with extra members still loads.
        /// </summary>
        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var instance = (SettingsManager.SettingsData)obj;
            foreach (string propertyName in reader.Properties)
            {
                switch (propertyName)
                {
                    case "<General>k__BackingField":
                        instance = (SettingsManager.SettingsData)reader.SetPrivateField("<General>k__BackingField",
                            reader.Read<SettingsManager.SettingsGeneralData>(), instance);
                        break;
                    case "<Sound>k__BackingField":
                        instance = (SettingsManager.SettingsData)reader.SetPrivateField("<Sound>k__BackingField",
                            reader.Read<SettingsManager.SettingsSoundData>(), instance);
                        break;
                    case "<Rendering>k__BackingField":
                        instance = (SettingsManager.SettingsData)reader.SetPrivateField("<Rendering>k__BackingField",
                            reader.Read<SettingsManager.SettingsRenderingData>(), instance);
                        break;
                    case "General":
                        instance = (SettingsManager.SettingsData)reader.SetPrivateProperty("General",
                            reader.Read<SettingsManager.SettingsGeneralData>(), instance);
                        break;
                    case "Sound":
                        instance = (SettingsManager.SettingsData)reader.SetPrivateProperty("Sound",
                            reader.Read<SettingsManager.SettingsSoundData>(), instance);
                        break;
                    case "Rendering":
                        instance = (SettingsManager.SettingsData)reader.SetPrivateProperty("Rendering",
                            reader.Read<SettingsManager.SettingsRenderingData>(), instance);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
        }

        /// <summary>
        /// Starts from a default SettingsData and fills it through the overload above, so members
        /// missing from the save keep their default values.
        /// </summary>
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var instance = new SettingsManager.SettingsData();
            ReadObject<T>(reader, instance);
            return instance;
        }
    }

    /// <summary>
    /// Handles SettingsData[] by using the single-object handler for each element.
    /// </summary>
    public class ES3UserType_SettingsDataArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Passes whatever ES3UserType_SettingsData.Instance holds at this moment, so that handler
        /// must be built first for the element type to be set.
        /// </summary>
        public ES3UserType_SettingsDataArray() : base(typeof(SettingsManager.SettingsData[]),
            ES3UserType_SettingsData.Instance)
        {
            Instance = this;
        }
    }
}
