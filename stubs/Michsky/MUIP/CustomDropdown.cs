// Stand-in for Michsky.MUIP.CustomDropdown (Modern UI Pack).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.MUIP
{
    public class CustomDropdown : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemName = "Dropdown Item";
            public Sprite itemIcon;
            public int itemIndex;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public List<Item> items = new List<Item>();
        public int selectedItemIndex;
        // The label that shows the chosen item's name, if the dropdown has one.
        public TMP_Text selectedText;

        public DropdownEvent onValueChanged = new DropdownEvent();

        // Builds the list from items and shows the chosen one.
        public void SetupDropdown()
        {
            if (items.Count == 0) return;
            if (selectedItemIndex >= items.Count) selectedItemIndex = 0;
            ChangeDropdownInfo(selectedItemIndex);
        }

        // Lays out the item list; drawn art only.
        public void UpdateItemLayout()
        {
        }

        // Shows the item at itemIndex as chosen, without raising onValueChanged.
        public void ChangeDropdownInfo(int itemIndex)
        {
            string shown = items[itemIndex].itemName;
            selectedItemIndex = itemIndex;
            if (selectedText != null) selectedText.text = shown;
        }

        public void SetDropdownIndex(int itemIndex)
        {
            ChangeDropdownInfo(itemIndex);
        }

        public void CreateNewItem(string title)
        {
            items.Add(new Item { itemName = title, itemIndex = items.Count });
        }
    }
}
