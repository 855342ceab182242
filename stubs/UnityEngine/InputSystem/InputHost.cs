// Host-side hook of the Input System stand-in: the start triggers actions by name, holds values and moves the pointer.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputHost
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        private static readonly Dictionary<string, object> heldValues = new Dictionary<string, object>();

        // Presses and releases every enabled action of that name; false when none is enabled.
        public static bool TriggerAction(string name)
        {
            bool found = false;
            foreach (InputAction action in enabledActions.ToArray())
            {
                if (action.name != name || !action.enabled) continue;
                found = true;
                action.Press();
            }
            return found;
        }

        // Holds a value (a float 1 for a held key, a float axis, a Vector2 or Vector3) for the actions
        // of that name to read and report as pressed until it is set again; null releases it.
        // Returns whether an enabled action of that name exists.
        public static bool SetActionValue(string name, object value)
        {
            if (value == null) heldValues.Remove(name);
            else heldValues[name] = value;
            return enabledActions.Exists(action => action.name == name);
        }

        public static void SetPointerPosition(Vector2 screenPoint)
        {
            Mouse.current.position.value = screenPoint;
        }

        internal static object HeldValue(string name)
        {
            return name != null && heldValues.TryGetValue(name, out object value) ? value : null;
        }

        internal static bool IsActuated(object value)
        {
            return value != null && !value.Equals(Activator.CreateInstance(value.GetType()));
        }
    }
}
