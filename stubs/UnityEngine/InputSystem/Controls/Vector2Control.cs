// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control (Unity Input System).
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue()
        {
            return value;
        }
    }
}
