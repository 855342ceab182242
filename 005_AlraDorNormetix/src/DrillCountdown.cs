/*
 * Shows the pre-drill countdown as whole seconds rounded up, and hides the text once the time goes
 * negative.
 */
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
    public class DrillCountdown : MonoBehaviour
    {
        [SerializeField] private TMP_Text countdownText;

        internal void DeactivateTimer()
        {
            countdownText.gameObject.SetActive(false);
        }

        internal void NewTime(float remainingTime)
        {
            if (remainingTime < 0)
            {
                countdownText.gameObject.SetActive(false);
                return;
            }

            if (!countdownText.gameObject.activeSelf)
            {
                countdownText.gameObject.SetActive(true);
            }

            // Truncating and adding one rounds up. For example, 2.3 shows 3, and any value from 0
            // up to 1 shows 1.
            int newVal = (int)remainingTime;
            newVal++;
            countdownText.SetText(newVal.ToString(), true);
        }
    }
}
