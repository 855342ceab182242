// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and their enums (TextMeshPro).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center = 514
    }

    [System.Flags]
    public enum FontStyles
    {
        Normal = 0
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize = 36f;
        public FontStyles fontStyle = FontStyles.Normal;
        public TextAlignmentOptions alignment = TextAlignmentOptions.Center;
        public TMP_FontAsset font;

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            // Only stores the string; TextMeshPro also marks the text for rebuilding its mesh.
            text = sourceText;
        }
    }

    // Text drawn on a canvas.
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
