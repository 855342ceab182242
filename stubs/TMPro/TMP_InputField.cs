// Stand-in for TMPro.TMP_InputField (TextMeshPro).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        // Raised with the text when editing ends.
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        // The field is its own label here, so there is no separate drawing to bring up to date.
        public void ForceLabelUpdate()
        {
        }

        public void GraphicUpdateComplete()
        {
        }
    }
}
