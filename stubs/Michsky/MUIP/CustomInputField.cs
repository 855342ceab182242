// Stand-in for Michsky.MUIP.CustomInputField (Modern UI Pack).
using TMPro;
using UnityEngine;

namespace Michsky.MUIP
{
    public class CustomInputField : MonoBehaviour
    {
        public TMP_InputField inputText;

        private void Awake()
        {
            if (inputText == null) inputText = GetComponent<TMP_InputField>();
        }
    }
}
