// Stand-in for Michsky.MUIP.PieChart (Modern UI Pack).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Michsky.MUIP
{
    public class PieChart : MonoBehaviour
    {
        [Serializable]
        public class PieChartData
        {
            public string name = "Chart Item";
            public float value = 10f;
            public Color color = Color.white;
        }

        public List<PieChartData> chartData = new List<PieChartData>();
        public Transform indicatorParent;

        public void AddNewItem()
        {
            chartData.Add(new PieChartData());
        }

        // The legend entries under indicatorParent and the slices are drawn art; the data stays
        // in chartData.
        public void UpdateIndicators()
        {
        }

        public void ChangeValue(int itemIndex, float itemValue)
        {
            chartData[itemIndex].value = itemValue;
        }
    }
}
