/*
 * Runs a free-flying capture camera driven by the Cinematics input map. Awake creates the input
 * actions and wires each action to a handler. Control, Shift and the capture action spawn a copy
 * of cameraToSpawn at the main camera's position and set the static flag that Update, LockTime and
 * ResetRotation check before doing anything. Update moves and turns that camera each frame, while
 * ChangeSpeed adjusts the shared currentSpeed. Because the flag is static, other code can read
 * CinematicsModeActive without a reference to this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using System;
using QFSW.QC;
namespace AlraDor.NormetixCore
{
    public class CinematicsManager : MonoBehaviour
    {
        private InputActionsCore inputActions;

        /// <summary>
        /// Extra factor applied only to rotation, on top of currentSpeed, so turning can be faster
        /// than moving.
        /// </summary>
        [SerializeField] private float cameraRotationSpeedMagnifier = 10;

        /// <summary>
        /// x is the lowest and y the highest movement speed; currentSpeed starts at their midpoint
        /// and ChangeSpeed clamps it into this range.
        /// </summary>
        [SerializeField] private Vector2 minMaxSpeed;

        private static bool cinematicsModeActive;
        public static bool CinematicsModeActive { get { return cinematicsModeActive; } }


        [SerializeField] private GameObject cameraToSpawn;
        [SerializeField] private float currentSpeed;
        /// <summary>
        /// Instance spawned in capture mode; it is destroyed when the mode is exited.
        /// </summary>
        private GameObject activeCamera;
        private void Awake()
        {
            inputActions = new InputActionsCore();

            inputActions.ManagmentKeys.Enable();
            inputActions.Cinematics.Enable();

            inputActions.Cinematics.DisableCanvas.performed += a => OnDisableCanvas();
            inputActions.Cinematics.CaptureMode.performed += a => ToggleCaptureMode();
            inputActions.Cinematics.MovementSpeedIncrease.performed += a=>ChangeSpeed(true);
            inputActions.Cinematics.MovementSpeedDecrease.performed += a=>ChangeSpeed(false);
            inputActions.Cinematics.ResetRotation.performed += a => ResetRotation();
            inputActions.Cinematics.LockTimeScale.performed += a => LockTime();
            // Start halfway through the range, e.g. minMaxSpeed (2, 20) gives 11.
            currentSpeed = (minMaxSpeed.x + minMaxSpeed.y) / 2;
        }
        /// <summary>
        /// Toggles pause while in capture mode: a time scale of 0 becomes 1, and any other value,
        /// slow motion included, becomes 0.
        /// </summary>
        private void LockTime()
        {
            if (!CinematicsModeActive)
                return;
            if (Time.timeScale == 0)
            {
                Time.timeScale = 1;
                return;
            }
            Time.timeScale = 0;
        }
        /// <summary>
        /// Disables both action maps enabled in Awake so they stop firing once this component is
        /// gone.
        /// </summary>
        private void OnDestroy()
        {
            this.inputActions.Cinematics.Disable();
            this.inputActions.ManagmentKeys.Disable();
        }
        private void ResetRotation()
        {
            // Requires Shift so the plain key press does nothing, and a capture camera still there.
            if (!CinematicsModeActive || activeCamera == null || !inputActions.ManagmentKeys.Shift.IsPressed())
                return;
            activeCamera.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        private void Update()
        {
            if (CinematicsModeActive == false)
                return;

            // Both values are read every frame; with no input they are zero, so the camera stays
            // still.
            var translationValue = inputActions.Cinematics.CinematicsCamMovement.ReadValue<Vector3>();
            var rotationValue = inputActions.Cinematics.CinematicsCamRotation.ReadValue<Vector2>();


            if (activeCamera != null)
            {
                // Unscaled delta time keeps the camera moving while LockTime has set the time
                // scale to 0.
                activeCamera.transform.Translate(translationValue * Time.unscaledDeltaTime * currentSpeed);
                activeCamera.transform.Rotate(rotationValue * Time.unscaledDeltaTime * currentSpeed * cameraRotationSpeedMagnifier);
                // Rotating around local axes can build up roll; rebuilding the rotation with z set
                // to 0 keeps the horizon level.
                activeCamera.transform.rotation = Quaternion.Euler(activeCamera.transform.eulerAngles.x, activeCamera.transform.eulerAngles.y, 0);
            }
        }

        void ChangeSpeed(bool increase)
        {
            // Each step is 10% of the maximum, e.g. a maximum of 20 gives steps of 2, so 11 goes
            // to 13, and after 19 the next press gives 21, which is clamped to 20.
            var delta = minMaxSpeed.y * 0.1f;
            if (increase)
                currentSpeed += delta;
            else
                currentSpeed -= delta;
            currentSpeed=Mathf.Clamp(currentSpeed, minMaxSpeed.x, minMaxSpeed.y);
        }
        private void ToggleCaptureMode()
        {
            // Ignored unless Control and Shift are both held, so the bare key does not toggle the
            // mode.
            if (!inputActions.ManagmentKeys.Control.IsPressed())
                return;
            if (!inputActions.ManagmentKeys.Shift.IsPressed())
                return;
            string popupText = String.Empty;

            if (CinematicsModeActive == false)
            {
                // The new camera takes the main camera's position but an identity rotation, and is
                // detached from any parent so it moves in world space.
                activeCamera = Instantiate(cameraToSpawn, Camera.main.transform.position, Quaternion.identity);
                activeCamera.SetActive(true);
                activeCamera.transform.SetParent(null);
                cinematicsModeActive = true;
                popupText = "Entered Capture mode";
            }
            else
            {              
                Destroy(activeCamera);
                cinematicsModeActive = false;
                popupText = "Exited Capture mode";
            }
            // Shows the entered or exited message through PopupManager.
            PopupManager.CreateTMPPopup(popupText, TMPro.TextAlignmentOptions.Center, 2, null, 55, TMPro.FontStyles.Normal, null);
        }

        private void OnDisableCanvas()
        {
            if (!inputActions.ManagmentKeys.Control.IsPressed())
                return;
            if (!inputActions.ManagmentKeys.Shift.IsPressed())
                return;
            // Passing true includes inactive canvases, so a second press finds the canvases hidden
            // by the first and shows them again; world-space canvases are left alone.
            foreach (var canvas in FindObjectsOfType<Canvas>(true))
            {
                if (canvas.renderMode == RenderMode.WorldSpace)
                    continue;
                canvas.gameObject.SetActive(!canvas.gameObject.activeSelf);
            }
        }
    }
}
