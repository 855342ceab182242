// Stand-in for Michsky.MUIP.ButtonManager (Modern UI Pack).
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Michsky.MUIP
{
    public class ButtonManager : MonoBehaviour, IPointerClickHandler, ISubmitHandler
    {
        public string buttonText = "Button";
        public Sprite buttonIcon;
        // The label that shows buttonText, if the button has one.
        public TMP_Text normalText;

        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onHover = new UnityEvent();

        public bool isInteractable = true;
        public bool checkForDoubleClick = true;

        public void SetText(string text)
        {
            buttonText = text;
            UpdateUI();
        }

        public void SetIcon(Sprite icon)
        {
            buttonIcon = icon;
            UpdateUI();
        }

        /// <summary>
        /// Only the label is updated: the icon is stored but never shown and onHover is never
        /// raised, unlike Modern UI Pack.
        /// </summary>
        public void UpdateUI()
        {
            if (normalText != null) normalText.text = buttonText;
        }

        public void Interactable(bool value)
        {
            isInteractable = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            OnSubmit(eventData);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (!isInteractable || !isActiveAndEnabled) return;
            onClick.Invoke();
        }
    }
}
