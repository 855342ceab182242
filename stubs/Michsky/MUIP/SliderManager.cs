// Stand-in for Michsky.MUIP.SliderManager and SliderInput (Modern UI Pack).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.MUIP
{
    public class SliderManager : MonoBehaviour
    {
        public Slider mainSlider;
        // The label that shows the value, if the slider has one.
        public TMP_Text valueText;
        public bool usePercent;
        public bool useRoundValue;

        private void Awake()
        {
            if (mainSlider == null) mainSlider = GetComponent<Slider>();
            if (mainSlider != null) mainSlider.onValueChanged.AddListener(_ => UpdateUI());
        }

        public void UpdateUI()
        {
            if (valueText == null || mainSlider == null) return;
            float v = mainSlider.value;
            string shown = useRoundValue ? System.Math.Round(v).ToString() : v.ToString("F1");
            // A percent slider holds a 0 to 1 fraction: 0.4 shows as 40%.
            valueText.text = usePercent ? (v * 100f).ToString("F0") + "%" : shown;
        }
    }

    public class SliderInput : MonoBehaviour
    {
        public int decimals;
    }
}
