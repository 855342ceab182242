// Stand-in for UnityEngine.InputSystem.InputAction (Unity Input System).
using System;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputHost.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputHost.enabledActions.Remove(this);
        }

        // The value the host holds for this action's name; a disabled action reads the default.
        public TValue ReadValue<TValue>() where TValue : struct
        {
            object value = enabled ? InputHost.HeldValue(name) : null;
            if (value == null) return default;
            if (value is TValue typed) return typed;
            throw new InvalidOperationException($"Cannot read value of type {typeof(TValue).Name} from action '{name}' holding {value.GetType().Name}");
        }

        public bool IsPressed()
        {
            return enabled && InputHost.IsActuated(InputHost.HeldValue(name));
        }

        // One press and release: started, performed.
        internal void Press()
        {
            // Unity's InputAction also has a canceled event, raised when a button is released;
            // this one has none, so a press raises only started and performed.
            var context = new CallbackContext(this);
            EngineHost.Raise(started, context);
            EngineHost.Raise(performed, context);
        }

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }
        }
    }
}
