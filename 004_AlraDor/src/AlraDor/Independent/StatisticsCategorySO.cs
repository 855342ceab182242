/*
 * An asset authored in the editor that describes one statistics category: its identifying prefix
 * and full name, an optional parent asset, a list of indicators, and optional pie chart settings.
 * Each indicator holds a key, a data type, display text and a suffix, a DataGet mode and a list of
 * value pointers. Each pointer names a key, may refer to another category asset, and may carry
 * replacement text. The SerializedScriptableObject base from Sirenix.OdinInspector serializes
 * these fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using static AlraDor.Independent.StatisticsCategory;

namespace AlraDor.Independent
{

    /// <summary>
    /// Adds a menu item under ScriptableObjects/Statistics in Unity's Create menu, which makes a
    /// new asset with the default file name "Statistics SO".
    /// </summary>
    [CreateAssetMenu(fileName = "Statistics SO", menuName = "ScriptableObjects/Statistics/StatisticsSO")]
    public class StatisticsCategorySO : SerializedScriptableObject
    {
        [SerializeField, Tooltip("Parent is a on step up in the inheritance chain. None has to be provide")] 
        private StatisticsCategorySO parentCategory;

        [SerializeField, Tooltip("What is used to identify this category")] 
        private string categoryPrefix;

        [SerializeField, Tooltip("Full name of category. Something like 'AppearingTargets'.")]
        private string categoryFullName;

        [SerializeField]
        private List<StatisticsIndicator> indicators = new List<StatisticsIndicator> { };

        [SerializeField] 
        private bool usesPieChart;

        /// <summary>
        /// Unlike the other settings, the pie chart fields are public and have no read-only
        /// property.
        /// </summary>
        [SerializeField] 
        public string pieChartSubtitle;

        [SerializeField]
        public List<PieChartItem> pieChartItems = new List<PieChartItem>() { };

        public StatisticsCategorySO ParentCategory => parentCategory;
        
        public string CategoryPrefix => categoryPrefix;
        public string CategoryFullName => categoryFullName;
        
        public List<StatisticsIndicator> Indicators => indicators;
        public bool UsesPieChart => usesPieChart;

        [System.Serializable]
        public enum DataType
        {
            Integer,
            Float,
            String
        }

        public enum DataGet
        {
            Set,
            Add,
            Max,
            Min
        }

        [System.Serializable]
        public struct StatisticsIndicator
        {
            [SerializeField, Tooltip("If this value is visible in statistics window")]
            public bool HideThis;
            public DataType DataType;
            public string Key;
            public string valueSurfix;
            public string DisplayedText;

            public DataGet GetData;
            public List<ValuePointer> pointers;
        }
                      
        /// <summary>
        /// Each optional part is paired with a bool: hasExternalSource with externalSource, and
        /// overrideText with NewDisplayedText.
        /// </summary>
        [System.Serializable]
        public struct ValuePointer
        {
            public string key;
            public bool hasExternalSource;
            public StatisticsCategorySO externalSource;
            public bool overrideText;
            public string NewDisplayedText;

        }

        /// <summary>
        /// A pie chart slice, which reuses ValuePointer to locate its value and adds a data type, a
        /// colour and a label.
        /// </summary>
        [System.Serializable] 
        public struct PieChartItem
        {
            [SerializeField]
            public ValuePointer pointer;
            [SerializeField]
            public DataType dataType;
            public Color ColorOptions;
            [SerializeField] 
            public string DisplayedText;
        }
    }
}
