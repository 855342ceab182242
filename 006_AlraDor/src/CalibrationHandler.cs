/*
 * Keeps a static list of per-shooter aim offsets and the indices of the primary and secondary
 * shooter profiles. Init must run before any key-invoked profile change, since it creates the
 * input actions and binds number keys 1 to 10 to select profiles 0 to 9 as primary with a popup.
 * Adding a shooter or changing the primary profile raises e_OnCalibrationProfileChanged, so
 * listeners can read the active offset again.
 */
using AlraDor.NormetixCore;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the per-shooter aim offsets and which profile is primary or secondary.
/// </summary>
public static class CalibrationHandler
{
    private static InputActionsCore inputActions;

    public static int PrimaryCalibrationProfileIndex { get => primaryCalibrationProfileIndex; }
    public static int SecondaryCalibrationProfileIndex { get => secondaryCalibrationProfileIndex; }
    /// <summary>
    /// Starts with two zero entries, so shooter indices 0 and 1 are valid before any AddPlayer
    /// call; index i is shown to users as Shooter i+1.
    /// </summary>
    public static List<Vector2> ShooterOffsets { get; private set; } = new List<Vector2> { Vector2.zero, Vector2.zero };

    public delegate void OnCalibrationProfileChanged();
    public static event OnCalibrationProfileChanged e_OnCalibrationProfileChanged;

    public const int MAX_PLAYERS = 10;

    private static int primaryCalibrationProfileIndex = 0, secondaryCalibrationProfileIndex = 0;

    internal static void Init()
    {
        inputActions = new InputActionsCore();
        inputActions.Calibration.Enable();
        inputActions.ManagmentKeys.Enable();

        inputActions.Calibration.No1.performed += (i) => ChangeCalibrationProfile(0, true, true, true);
        inputActions.Calibration.No2.performed += (i) => ChangeCalibrationProfile(1, true, true, true);
        inputActions.Calibration.No3.performed += (i) => ChangeCalibrationProfile(2, true, true, true);
        inputActions.Calibration.No4.performed += (i) => ChangeCalibrationProfile(3, true, true, true);
        inputActions.Calibration.No5.performed += (i) => ChangeCalibrationProfile(4, true, true, true);
        inputActions.Calibration.No6.performed += (i) => ChangeCalibrationProfile(5, true, true, true);
        inputActions.Calibration.No7.performed += (i) => ChangeCalibrationProfile(6, true, true, true);
        inputActions.Calibration.No8.performed += (i) => ChangeCalibrationProfile(7, true, true, true);
        inputActions.Calibration.No9.performed += (i) => ChangeCalibrationProfile(8, true, true, true);
        inputActions.Calibration.No10.performed += (i) => ChangeCalibrationProfile(9, true, true, true);

    }

    public static void ChangeCalibrationProfile(int newIndex, bool keyInvoked = false, bool primary = true, bool showPopup = false)
    {
        // Key-triggered calls only act while the Control key of the ManagmentKeys map is held, so
        // a bare number key does nothing.
        if (keyInvoked)
        {
            if (!inputActions.ManagmentKeys.Control.IsPressed())
                return;
        }
        // Out-of-range indices are ignored silently; with the default two offsets, pressing
        // Control+5 (index 4) changes nothing.
        if (newIndex < 0 || newIndex >= ShooterOffsets.Count)
            return;

        if (primary)
            primaryCalibrationProfileIndex = newIndex;
        else
            secondaryCalibrationProfileIndex = newIndex;

        // Only primary changes notify listeners and show the popup; a secondary change just stores
        // the index.
        if(primary)
        {
            e_OnCalibrationProfileChanged?.Invoke();
            if(showPopup)
            {
                PopupManager.CreateTMPPopup($"Shooter {primaryCalibrationProfileIndex + 1} is now active", TMPro.TextAlignmentOptions.Center, 2);
            }
        }
    }
    

    public static bool AddPlayer(Vector2 offset = new Vector2())
    {
        // Stops at ten entries: with Count at 10 the add is refused and false is returned.
        if (ShooterOffsets.Count > 9)
            return false;
        ShooterOffsets.Add(offset);
        e_OnCalibrationProfileChanged?.Invoke();
        return true;
    }

    public static bool CanAddPlayer() => ShooterOffsets.Count < MAX_PLAYERS;

    public static Vector2 GetOffset(int playerIndex) => ShooterOffsets[playerIndex];

    public static void SetOffset(int playerIndex, Vector2 offset) => ShooterOffsets[playerIndex] = offset;

    public static void ClearOffsets()
    {
        for (int i = 0; i < ShooterOffsets.Count; i++)
        {
            ShooterOffsets[i] = Vector2.zero;
        }
    }

    
}
