// The UI's input actions, in the shape of the class the Input System generates from an action asset.
using System;
using UnityEngine.InputSystem;

/// <summary>
/// Holds the General and UIControls groups as one set; Enable and Disable switch both groups,
/// General before UIControls.
/// </summary>
public class InputUI
{
    /// <summary>
    /// Getter-only properties with initializers, so each InputUI owns one fixed set of actions for
    /// its whole lifetime and every reader gets the same InputAction objects.
    /// </summary>
    public GeneralActions General { get; } = new GeneralActions();
    public UIControlsActions UIControls { get; } = new UIControlsActions();

    public void Enable()
    {
        General.Enable();
        UIControls.Enable();
    }

    public void Disable()
    {
        General.Disable();
        UIControls.Disable();
    }

    public class GeneralActions
    {
        public InputAction Enter { get; } = new InputAction("Enter");
        public InputAction Escape { get; } = new InputAction("Escape");

        /// <summary>
        /// A new array is built on every read and only iterated, so an action added to this group
        /// must also be listed here or Enable and Disable will skip it.
        /// </summary>
        private InputAction[] all => new[] { Enter, Escape };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    public class UIControlsActions
    {
        public InputAction Exit { get; } = new InputAction("Exit");

        public void Enable() => Exit.Enable();
        public void Disable() => Exit.Disable();
    }
}
