// Stand-in for Michsky.MUIP.HorizontalSelector (Modern UI Pack).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.MUIP
{
    public class HorizontalSelector : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemTitle = "Item Title";
            public Sprite itemIcon;
        }

        [Serializable]
        public class SelectorEvent : UnityEvent<int>
        {
        }

        public List<Item> items = new List<Item>();
        public int index;
        public int defaultIndex;
        public bool enableIcon = true;
        // The label that shows the chosen item's title, if the selector has one.
        public TMP_Text label;

        public SelectorEvent onValueChanged = new SelectorEvent();

        // Starts on defaultIndex.
        public void SetupSelector()
        {
            if (items.Count == 0) return;
            index = Mathf.Clamp(defaultIndex, 0, items.Count - 1);
            UpdateUI();
        }

        public void CreateNewItem(string title)
        {
            items.Add(new Item { itemTitle = title });
        }

        public void UpdateUI()
        {
            string title = items[index].itemTitle;
            if (label != null) label.text = title;
        }

        // One indicator per item, the current one lit; drawn art only.
        public void UpdateIndicators()
        {
        }

        // The arrows: step to the previous or next item, wrapping, and raise onValueChanged.
        public void PreviousItem()
        {
            if (items.Count == 0) return;
            index = index <= 0 ? items.Count - 1 : index - 1;
            UpdateUI();
            onValueChanged.Invoke(index);
        }

        public void NextItem()
        {
            if (items.Count == 0) return;
            index = index >= items.Count - 1 ? 0 : index + 1;
            UpdateUI();
            onValueChanged.Invoke(index);
        }
    }
}
