// The core's input actions, in the shape of the class the Input System generates from an action asset.
using System;
using UnityEngine.InputSystem;

/// <summary>
/// Four action groups switched as one set; unlike the drills' action class it has no Dispose, so
/// callers disable it explicitly.
/// </summary>
public class InputActionsCore
{
    /// <summary>
    /// One instance of each group per InputActionsCore; the getter-only properties cannot be
    /// reassigned, so references taken from them stay valid.
    /// </summary>
    public CalibrationActions Calibration { get; } = new CalibrationActions();
    public ManagmentKeysActions ManagmentKeys { get; } = new ManagmentKeysActions();
    public CinematicsActions Cinematics { get; } = new CinematicsActions();
    public ShootingActions Shooting { get; } = new ShootingActions();

    /// <summary>
    /// Enables Calibration, ManagmentKeys, Cinematics and Shooting in that order; Disable uses the
    /// same order.
    /// </summary>
    public void Enable()
    {
        Calibration.Enable();
        ManagmentKeys.Enable();
        Cinematics.Enable();
        Shooting.Enable();
    }

    public void Disable()
    {
        Calibration.Disable();
        ManagmentKeys.Disable();
        Cinematics.Disable();
        Shooting.Disable();
    }

    /// <summary>
    /// Ten numbered actions, No1 to No10, each a separate InputAction, so enabling this group
    /// switches all ten.
    /// </summary>
    public class CalibrationActions
    {
        public InputAction No1 { get; } = new InputAction("No1");
        public InputAction No2 { get; } = new InputAction("No2");
        public InputAction No3 { get; } = new InputAction("No3");
        public InputAction No4 { get; } = new InputAction("No4");
        public InputAction No5 { get; } = new InputAction("No5");
        public InputAction No6 { get; } = new InputAction("No6");
        public InputAction No7 { get; } = new InputAction("No7");
        public InputAction No8 { get; } = new InputAction("No8");
        public InputAction No9 { get; } = new InputAction("No9");
        public InputAction No10 { get; } = new InputAction("No10");

        /// <summary>
        /// Listed in numeric order from No1 to No10; an action added to the group needs an entry
        /// here to be switched.
        /// </summary>
        private InputAction[] all => new[] { No1, No2, No3, No4, No5, No6, No7, No8, No9, No10 };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    public class ManagmentKeysActions
    {
        /// <summary>
        /// Distinct objects from the Control and Shift actions of other action classes, though they
        /// share names.
        /// </summary>
        public InputAction Control { get; } = new InputAction("Control");
        public InputAction Shift { get; } = new InputAction("Shift");

        private InputAction[] all => new[] { Control, Shift };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    /// <summary>
    /// Eight camera and capture actions that are always switched together.
    /// </summary>
    public class CinematicsActions
    {
        public InputAction DisableCanvas { get; } = new InputAction("DisableCanvas");
        public InputAction CaptureMode { get; } = new InputAction("CaptureMode");
        public InputAction MovementSpeedIncrease { get; } = new InputAction("MovementSpeedIncrease");
        public InputAction MovementSpeedDecrease { get; } = new InputAction("MovementSpeedDecrease");
        public InputAction ResetRotation { get; } = new InputAction("ResetRotation");
        public InputAction LockTimeScale { get; } = new InputAction("LockTimeScale");
        public InputAction CinematicsCamMovement { get; } = new InputAction("CinematicsCamMovement");
        public InputAction CinematicsCamRotation { get; } = new InputAction("CinematicsCamRotation");

        /// <summary>
        /// The order only decides the order in which actions are enabled within the group.
        /// </summary>
        private InputAction[] all => new[] { DisableCanvas, CaptureMode, MovementSpeedIncrease, MovementSpeedDecrease, ResetRotation, LockTimeScale, CinematicsCamMovement, CinematicsCamRotation };
        public void Enable() => Array.ForEach(all, action => action.Enable());
        public void Disable() => Array.ForEach(all, action => action.Disable());
    }

    /// <summary>
    /// A single action, so Enable and Disable act on it directly without an array.
    /// </summary>
    public class ShootingActions
    {
        public InputAction Shoot { get; } = new InputAction("Shoot");

        public void Enable() => Shoot.Enable();
        public void Disable() => Shoot.Disable();
    }
}
