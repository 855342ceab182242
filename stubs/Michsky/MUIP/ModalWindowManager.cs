// Stand-in for Michsky.MUIP.ModalWindowManager (Modern UI Pack).
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.MUIP
{
    public class ModalWindowManager : MonoBehaviour
    {
        public string titleText = "Title";
        public string descriptionText = "Description";
        public bool useCustomContent;
        public bool isOn;

        public TMP_Text windowTitle;
        public TMP_Text windowDescription;
        // Their clicks raise onConfirm and onCancel.
        public ButtonManager confirmButton;
        public ButtonManager cancelButton;

        public UnityEvent onConfirm = new UnityEvent();
        public UnityEvent onCancel = new UnityEvent();

        private CanvasGroup canvasGroup;

        private void Awake()
        {
            if (!TryGetComponent(out canvasGroup)) canvasGroup = gameObject.AddComponent<CanvasGroup>();
            if (confirmButton != null) confirmButton.onClick.AddListener(() => onConfirm.Invoke());
            if (cancelButton != null) cancelButton.onClick.AddListener(() => onCancel.Invoke());
            Show(isOn);
        }

        public void UpdateUI()
        {
            if (useCustomContent) return;
            if (windowTitle != null) windowTitle.text = titleText;
            if (windowDescription != null) windowDescription.text = descriptionText;
        }

        /// <summary>
        /// Opens and closes at once through the CanvasGroup, with no fade, where Modern UI Pack
        /// animates the window.
        /// </summary>
        public void Open()
        {
            Show(true);
        }

        public void Close()
        {
            Show(false);
        }

        // A closed window stays in place but is see-through and lets clicks pass.
        private void Show(bool open)
        {
            isOn = open;
            if (canvasGroup == null) return;
            canvasGroup.alpha = open ? 1f : 0f;
            canvasGroup.interactable = open;
            canvasGroup.blocksRaycasts = open;
        }
    }
}
