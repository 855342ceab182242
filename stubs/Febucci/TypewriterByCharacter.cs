// Stand-in for Febucci.UI.TypewriterByCharacter and Febucci.UI.Core.TypewriterCore (Text Animator): the text stays fully shown.
using UnityEngine;

namespace Febucci.UI.Core
{
    public abstract class TypewriterCore : MonoBehaviour
    {
        // The text component already shows its whole text, so there is nothing left to reveal.
        public void StartShowingText(bool restart = false)
        {
        }
    }
}

namespace Febucci.UI
{
    public class TypewriterByCharacter : Core.TypewriterCore
    {
    }
}
