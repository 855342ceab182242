/*
 * Shows a debug panel of input diagnostics and keeps the shooter profile label and FPS counter in
 * line with the settings. Pressing the Debugging action with Shift and Control held toggles the
 * panel, and only while it is shown does Update copy the latest DiagnosticsManager.DiagnosticsData
 * values into the texts each frame. Static calibration and settings events update the profile
 * label and the visibility of that label and the FPS counter.
 */
using AlraDor.NormetixCore;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;


public class DiagnosticsUIManager : MonoBehaviour
{
    [SerializeField] private TMP_Text frameID;
    [SerializeField] private TMP_Text screenSizeWidthText;
    [SerializeField] private TMP_Text screenSizeHeightText;
    [SerializeField] private TMP_Text detectionAreaWidthText;
    [SerializeField] private TMP_Text detectionAreaHeightText;
    [SerializeField] private TMP_Text recivedXText;
    [SerializeField] private TMP_Text recivedYText;
    [SerializeField] private TMP_Text recalculatedYText;
    [SerializeField] private TMP_Text recalculatedXText;
    private InputActions input;
    [SerializeField] private GameObject assistant;
    [SerializeField] private TMP_Text activeShooterProfileText;
    [SerializeField] private TMP_Text fpsCounterFPS;
    /// <summary>
    /// Mirrors whether the assistant panel is shown; refreshed only when the Debugging action
    /// fires.
    /// </summary>
    private bool updateDebug = false;

    void Awake()
    {
        input = new InputActions();
        input.Enable();
        input.GameManagments.Debugging.performed += Debugging_performed;
        // Static events outlive this object, so both handlers are removed again in OnDestroy.
        CalibrationHandler.e_OnCalibrationProfileChanged += OnCalibrationProfileChanged;
        SettingsManager.e_GeneralSettingsChanged += OnGeneralSettingsChanged;
    }

    void OnDestroy()
    {
        CalibrationHandler.e_OnCalibrationProfileChanged -= OnCalibrationProfileChanged;
        SettingsManager.e_GeneralSettingsChanged -= OnGeneralSettingsChanged;
        
        input.Disable();
    }


    private void Debugging_performed(InputAction.CallbackContext obj)
    {
        // Without both modifiers held the panel is not toggled, but updateDebug still resyncs with
        // it.
        if (input.General.Shift.IsPressed())
        {
            if (input.General.Control.IsPressed())
            {
                assistant.SetActive(!assistant.activeSelf);
            }
        }

        updateDebug = assistant.activeSelf;
    }

    void Start()
    {
        // Applies the current profile and settings once at start, without waiting for either
        // event.
        OnCalibrationProfileChanged();
        OnGeneralSettingsChanged();
    }

    // Update is called once per frame
    void Update()
    {
        // Skipping while the panel is hidden avoids rebuilding nine strings every frame.
        if (!updateDebug)
            return;
        frameID.SetText("FrameID:" + DiagnosticsManager.DiagnosticsData.lastFrameID, true);
        screenSizeWidthText.SetText("Screen size width:" + DiagnosticsManager.DiagnosticsData.screenSizeWidth, true);
        screenSizeHeightText.SetText("Screen size height:" + DiagnosticsManager.DiagnosticsData.screenSizeHeight, true);
        detectionAreaWidthText.SetText(
            "Detection area width: " + DiagnosticsManager.DiagnosticsData.detectionAreaWidth, true);
        detectionAreaHeightText.SetText(
            "Detection area height: " + DiagnosticsManager.DiagnosticsData.detectionAreaHeight, true);
        recivedXText.SetText("Received X: " + DiagnosticsManager.DiagnosticsData.receivedX, true);
        recivedYText.SetText("Received Y: " + DiagnosticsManager.DiagnosticsData.receivedY, true);
        recalculatedXText.SetText("Recalculated X: " + DiagnosticsManager.DiagnosticsData.recalculatedX, true);
        recalculatedYText.SetText("Recalculated Y: " + DiagnosticsManager.DiagnosticsData.recalculatedY, true);
    }

    void OnCalibrationProfileChanged()
    {
        // The index is shown one-based: index 0 reads Shooter 1.
        activeShooterProfileText.SetText(
            $"Shooter {CalibrationHandler.PrimaryCalibrationProfileIndex + 1}", true);
    }

    private void OnGeneralSettingsChanged()
    {
        // The profile label follows the ShowOffset setting.
        activeShooterProfileText.gameObject.SetActive(SettingsManager.Data.General.ShowOffset);
        fpsCounterFPS.gameObject.SetActive(SettingsManager.Data.General.ShowFPS);
    }
}
