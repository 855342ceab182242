// The drills' input actions, in the shape of the class the Input System generates from an action asset.
using System;
using UnityEngine.InputSystem;

/// <summary>
/// Switches four action groups as one set; Dispose only disables them, so a disposed instance can
/// be enabled again and keeps the same InputAction objects.
/// </summary>
public class InputActions : IDisposable
{
    /// <summary>
    /// Each group is created once per instance and the getter-only properties never swap it, so
    /// handlers attached to an action stay attached across Enable and Disable.
    /// </summary>
    public GameManagmentsActions GameManagments { get; } = new GameManagmentsActions();
    public BasicControlsActions BasicControls { get; } = new BasicControlsActions();
    public GeneralActions General { get; } = new GeneralActions();
    public EndMenuManagmentActions EndMenuManagment { get; } = new EndMenuManagmentActions();

    /// <summary>
    /// Enables the groups in declaration order; Disable walks the same order.
    /// </summary>
    public void Enable()
    {
        GameManagments.Enable();
        BasicControls.Enable();
        General.Enable();
        EndMenuManagment.Enable();
    }

    public void Disable()
    {
        GameManagments.Disable();
        BasicControls.Disable();
        General.Disable();
        EndMenuManagment.Disable();
    }

    /// <summary>
    /// Lets a using block disable every group when the block exits.
    /// </summary>
    public void Dispose() => Disable();

    public class GameManagmentsActions
    {
        public InputAction StartGame { get; } = new InputAction("StartGame");
        public InputAction Debugging { get; } = new InputAction("Debugging");

        /// <summary>
        /// A new array on each read, used only to walk the group; an action left out of it is not
        /// touched by Enable or Disable.
        /// </summary>
        private InputAction[] all => new[] { StartGame, Debugging };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    public class BasicControlsActions
    {
        public InputAction ToggleGuide { get; } = new InputAction("ToggleGuide");
        public InputAction LoadMainMenu { get; } = new InputAction("LoadMainMenu");
        public InputAction TargetNext { get; } = new InputAction("TargetNext");
        public InputAction TargetPrev { get; } = new InputAction("TargetPrev");
        public InputAction TargetMovement { get; } = new InputAction("TargetMovement");

        private InputAction[] all => new[] { ToggleGuide, LoadMainMenu, TargetNext, TargetPrev, TargetMovement };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    public class GeneralActions
    {
        /// <summary>
        /// Control and Shift here are separate InputAction objects from the same-named actions in
        /// other action classes, so enabling one set does not enable the other.
        /// </summary>
        public InputAction Control { get; } = new InputAction("Control");
        public InputAction Shift { get; } = new InputAction("Shift");
        public InputAction Any { get; } = new InputAction("Any");

        private InputAction[] all => new[] { Control, Shift, Any };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    public class EndMenuManagmentActions
    {
        public InputAction Analysis { get; } = new InputAction("Analysis");
        public InputAction Configuration { get; } = new InputAction("Configuration");
        public InputAction Restart { get; } = new InputAction("Restart");
        public InputAction Home { get; } = new InputAction("Home");

        /// <summary>
        /// Enable and Disable reach all four end-menu actions only because each one is listed here.
        /// </summary>
        private InputAction[] all => new[] { Analysis, Configuration, Restart, Home };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }
}
