/*
 * Shows a temporary TextMeshPro popup. A throwaway helper object with a MonoBehaviour does the
 * instantiation and timed destruction, and a shared canvas is loaded once from Resources and
 * reused. The caller gets the text component back to adjust it further before it expires.
 */
using TMPro;
using UnityEngine;

public static class PopupManager
{
    private static Canvas popupCanvas;

    public static TMP_Text CreateTMPPopup(string text, TextAlignmentOptions textAlignment = TextAlignmentOptions.Center, float destroyAfterTime = 2f, Color? textColor = null, float fontSize = 55, FontStyles fontStyles = FontStyles.Normal, TMP_FontAsset font = null)
    {
        if (textColor == null)
        {
            textColor = Color.white;
        }

        GameObject helperObject = new GameObject("POPUP_RUNTIME_HELPER");
        TextCreator tc = helperObject.AddComponent<TextCreator>();
        // Unity's null check is also true for a destroyed canvas, so a canvas that was destroyed
        // is recreated on the next call.
        if (popupCanvas == null)
        {
            popupCanvas = tc.InitObject(Resources.Load<GameObject>("UI/Popup_Canvas")).GetComponent<Canvas>();
        }
        RectTransform textTransform = tc.InitObject(Resources.Load<GameObject>("UI/Popup"), popupCanvas.gameObject).GetComponent<RectTransform>();

        // The popup sits at its anchors, so its spot on screen comes from the prefab's anchor
        // settings.
        textTransform.anchoredPosition = new Vector2(0, 0);
        textTransform.gameObject.layer = LayerMask.NameToLayer("Default");
        TMP_Text tmpComponent = textTransform.GetComponent<TMP_Text>();
        tmpComponent.SetText(text);
        tmpComponent.alignment = textAlignment;
        tmpComponent.color = (Color)textColor;
        tmpComponent.fontSize = fontSize;
        tmpComponent.fontStyle = fontStyles;
        if (font != null)
        {
            tmpComponent.font = font;
        }
        tc.DestroyObjectIn(textTransform.gameObject, destroyAfterTime);
        // The helper outlives the text by one second: with the default 2 seconds, the text goes at
        // 2 and the helper at 3.
        tc.DestroyObjectIn(tc.gameObject, destroyAfterTime + 1f);
        return tmpComponent;
    }

    class TextCreator : MonoBehaviour
    {
        public GameObject InitObject(GameObject prefab, GameObject parent = null)
        {
            GameObject go = Instantiate(prefab);
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
            return go;
        }

        public void DestroyObjectIn(GameObject go, float time)
        {
            Destroy(go.gameObject, time);
        }
    }
}
