// Stand-in for Michsky.MUIP.CustomToggle (Modern UI Pack).
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.MUIP
{
    public class CustomToggle : MonoBehaviour
    {
        public Toggle toggleObject;

        private void Awake()
        {
            if (toggleObject == null) toggleObject = GetComponent<Toggle>();
        }

        // Brings the on/off look in line with toggleObject.isOn; the value itself lives in the
        // toggle, so there is nothing more to do here.
        public void UpdateState()
        {
        }
    }
}
