// Stand-in for TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro and their enums (TextMeshPro).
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
        [SerializeField] protected string m_text = "";

        public virtual string text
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
            text = sourceText;
        }
    }

    // Text drawn on a canvas.
    public class TextMeshProUGUI : TMP_Text
    {
    }

    // Text drawn in the world.
    public class TextMeshPro : TMP_Text
    {
    }
}
