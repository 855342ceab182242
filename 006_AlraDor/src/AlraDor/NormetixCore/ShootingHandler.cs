/*
 * Turns two input sources into one shot pipeline: mouse presses from the input actions and hit
 * points polled from the bridge every Update. Bridge points are scaled from detection-area size to
 * screen size, flipped in Y and shifted by a calibration offset. Both paths then pick a camera,
 * either an e_OnGetDifferentCamera result or MainShootingCamera, and raycast up to 300 units.
 * Shoot filters out cinematics, UI hits and the canShoot gate, passes the shot to every eligible
 * IHittable and raises e_OnShootEvent. The static flags and events are shared by all callers, and
 * Awake must run first so that Instance and the camera are set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AlraDor.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace AlraDor.NormetixCore
{
    public class ShootingHandler : MonoBehaviour
    {
        /// <summary>
        /// Found by the MainCamera tag in Awake and again on each active-scene change. Both shot
        /// paths fall back to it when no other camera is supplied.
        /// </summary>
        public static Camera MainShootingCamera { get; private set; }

        private InputActionsCore inputActions;
        /// <summary>
        /// Starts false. While false, Shoot reports every shot that passes the UI check as not
        /// correct and not valid, and no IHittable is called.
        /// </summary>
        public static bool canShoot = false;
        /// <summary>
        /// Holds a layer index from NameToLayer, not a bit mask. It is compared directly with
        /// gameObject.layer, and a missing "UI" layer gives -1, which matches nothing.
        /// </summary>
        private UnityEngine.LayerMask UIMask;

        /// <summary>
        /// Claimed by the first Awake. Any later handler destroys its own GameObject.
        /// </summary>
        public static ShootingHandler Instance;

        /// <summary>
        /// Subscribers can receive a null ShootObject, because DllShoot raises this event with null
        /// when a UI interaction handles the shot.
        /// </summary>
        public static event OnShootDelegate? e_OnShootEvent;

        /// <summary>
        /// correctHit is true when any IHittable returned true. valid is true only when the raycast
        /// hit something and the shot reached the hittables.
        /// </summary>
        public delegate void OnShootDelegate(bool correctHit, bool valid, ShootObject hit);

        /// <summary>
        /// Set true just before the canShoot check in Shoot, and cleared on every exit after that
        /// point, including the exception path.
        /// </summary>
        public static bool isInShootCalculationSequence = false;

        public class ShootObject
        {
            public bool isValid;
            public bool dllShoot;
            public bool isUIHit;
            public RaycastHit? raycastHit;
            public Vector2 screenCoords;
            public IHittable hittableObject;
            public Camera shootingCamera;
            /// <summary>
            /// Stays -1 until a shot path stamps it with Time.realtimeSinceStartup.
            /// </summary>
            public float timeWhenShot = -1;
        }

        /// <summary>
        /// Chooses a camera for a screen position. A null result means MainShootingCamera is used.
        /// If any subscriber throws, the whole invocation list is cleared.
        /// </summary>
        public static event OnGetDifferentCamera e_OnGetDifferentCamera;

        public delegate Camera OnGetDifferentCamera(Vector2 screenPos);

        /// <summary>
        /// When true, the calibration offset comes from the primary or secondary profile, depending
        /// on e_OnGetCurrectOffset. Otherwise the primary profile is always used.
        /// </summary>
        public static bool multiCameraIsUsed = false;

        /// <summary>
        /// The singleton check comes first so that a duplicate never enables a second set of
        /// shooting input actions.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            UIMask = UnityEngine.LayerMask.NameToLayer("UI");

            Instance = this;
            inputActions = new InputActionsCore();
            inputActions.Shooting.Enable();

            inputActions.Shooting.Shoot.performed += (context) => { MouseShoot(context); };

            SceneManager.activeSceneChanged += OnSceneChanged;
            // activeSceneChanged only fires on later scene changes, so the handler is called once
            // here with empty scenes to set MainShootingCamera for the current scene.
            OnSceneChanged(new Scene(), new Scene());
        }

        /// <summary>
        /// The returned value selects a calibration profile: 1 means primary, and any other value
        /// means secondary, but only when multiCameraIsUsed is true.
        /// </summary>
        public static event OnGetCurrectOffset e_OnGetCurrectOffset;

        public delegate int OnGetCurrectOffset(Vector2 screenPos);


        public static bool useOffset = true;

        public static bool allowUIShoots = true;

        /// <summary>
        /// FrameId of the last bridge hit point that produced a shot. A point fires only when its
        /// id differs from this and is non-zero, so each bridge frame shoots at most once.
        /// </summary>
        private long _LastFrameId = -1;
        /// <summary>
        /// Realtime stamp of the last mouse shot, used by MouseShoot to drop a second callback that
        /// arrives at the same realtime value.
        /// </summary>
        private double lastShootTime = -1f;
        /// <summary>
        /// Polls the bridge every frame. Nothing happens without a hit point or a license, and the
        /// FrameId checks keep a repeated point from firing again.
        /// </summary>
        private void Update()
        {
            hp = BridgeHandler.GetBridgeHitPoint();
            if (hp == null) return;

			if (! AlraDor.Independent.LicenseManager.IsLicensed) {
				return;
			}

            if (_LastFrameId != hp.FrameId)
            {
                if (hp.FrameId != 0)
                {
                    _LastFrameId = hp.FrameId;
                    BridgeHandler.HsrBridge.UpdateBridgeDetectionArea(); //Updates it to the correct values whenever a calculation started.

                    LTSDetectionArea detectionArea = BridgeHandler.DetectionArea;
                    int Width = detectionArea.Width;
                    int Height = detectionArea.Height;
                    // Scales from detection-area pixels to screen pixels. Example: a 640x480 area
                    // on a 1920x1080 screen with a hit at (320,120) gives X = 320 * 3 = 960.
                    int resultX = (int)(hp.X * ((float)Screen.width / Width));
                    // Same example: 120 * 2.25 = 270, negated and added to 1080 gives 810, so a
                    // bridge Y of 0 lands at the screen's top edge (Screen.height).
                    int resultY = (int)(hp.Y * ((float)Screen.height / Height) * -1 + Screen.height);  //Flipping Y

                    // Keeps the raw and recalculated values side by side so that a mapping error
                    // can be checked from the diagnostics data.
                    DiagnosticsManager.DiagnosticsData.detectionAreaHeight = Height;
                    DiagnosticsManager.DiagnosticsData.detectionAreaWidth = Width;
                    DiagnosticsManager.DiagnosticsData.lastFrameID = (int)hp.FrameId;
                    DiagnosticsManager.DiagnosticsData.screenSizeWidth = Screen.width;
                    DiagnosticsManager.DiagnosticsData.screenSizeHeight = Screen.height;
                    DiagnosticsManager.DiagnosticsData.receivedX = (int)hp.X;
                    DiagnosticsManager.DiagnosticsData.receivedY = (int)hp.Y;
                    DiagnosticsManager.DiagnosticsData.recalculatedX = resultX;
                    DiagnosticsManager.DiagnosticsData.recalculatedY = resultY;

                    Vector2 screenCoords = new Vector2(resultX, resultY);

                    if (useOffset)
                    {
                        // Is null when nothing is subscribed, and that case falls back to profile
                        // selector 1 (primary).
                        int? activeCalibrationProfileIndex = e_OnGetCurrectOffset?.Invoke(screenCoords);
                        if (!activeCalibrationProfileIndex.HasValue)
                            activeCalibrationProfileIndex = 1;
                        float xOffset = 0;
                        float yOffset = 0;

                        if (multiCameraIsUsed)
                        {
                            Vector2 offset =
                                CalibrationHandler.GetOffset(activeCalibrationProfileIndex == 1
                                    ? CalibrationHandler.PrimaryCalibrationProfileIndex
                                    : CalibrationHandler
                                        .SecondaryCalibrationProfileIndex);
                            xOffset = offset.x;
                            yOffset = offset.y;
                        }
                        else
                        {
                            Vector2 offset = CalibrationHandler.GetOffset(CalibrationHandler
                                .PrimaryCalibrationProfileIndex);
                            xOffset = offset.x;
                            yOffset = offset.y;
                        }

                        // The offset is truncated toward zero before it is subtracted. Example: an
                        // offset of (12.7, -3.4) moves the point by -12 in X and +3 in Y.
                        screenCoords.x -= (int)xOffset;
                        screenCoords.y -= (int)yOffset;
                    }

                    DllShoot(screenCoords);
                }
            }
        }

        /// <summary>
        /// Ignores both scene arguments. The active scene must contain an object tagged MainCamera
        /// that has a Camera component.
        /// </summary>
        private void OnSceneChanged(Scene arg0, Scene arg1)
        {
            MainShootingCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        }


        /// <summary>
        /// Checks run in this order: no raycast hit, cinematics mode, UI hit, canShoot. Only after
        /// all of them pass do the hittables run. A miss or an active cinematics mode returns
        /// without raising e_OnShootEvent.
        /// </summary>
        public void Shoot(bool valid, ShootObject hit)
        {
            try
            {
                if (!hit.raycastHit.HasValue) return;

                if (CinematicsManager.CinematicsModeActive)
                {
                    //Block shooting when CinematicsMode is used!
                    return;
                }

                if (allowUIShoots)
                {
                    // Projects the 3D hit point through Camera.main, not hit.shootingCamera, and
                    // tests that screen position against the EventSystem.
                    bool UIHit =
                        IsPointerOverUIElement(Camera.main.WorldToScreenPoint(hit.raycastHit.Value.point));
                    if (UIHit)
                    {
                        hit.isUIHit = true;
                        e_OnShootEvent?.Invoke(false, false, hit);
                        return;
                    }
                }

                isInShootCalculationSequence = true;
                if (!canShoot)
                {
                    e_OnShootEvent?.Invoke(false, false, hit);
                    isInShootCalculationSequence = false;
                    return;
                }

                bool correctHit = false;

                if (hit.raycastHit.HasValue)
                {
                    // Collects IHittable components from the hit collider's transform and its
                    // parents through the extension method.
                    IHittable[] hittables = hit.raycastHit.Value.collider.transform.GetComponentsInSelfAndParents<IHittable>(3).ToArray();
                    if (hittables.Length > 0)
                    {
                        foreach (IHittable hittable in hittables)
                        {
                            // A hittable without ShootInteractOptionsAttribute, or with the All or
                            // ShootOnly option, receives the shot. Any other option skips it.
                            ShootInteractOptionsAttribute interactOptionsAttribute = hittable.GetType().GetCustomAttribute<ShootInteractOptionsAttribute>();
                            if (interactOptionsAttribute == null || interactOptionsAttribute.Options ==
                                ShootInteractOptionsAttribute.InteractionOptions.All ||
                                interactOptionsAttribute.Options ==
                                ShootInteractOptionsAttribute.InteractionOptions.ShootOnly)
                            {
                                // Every eligible hittable is called even after one returns true.
                                // correctHit only latches to true and never goes back to false.
                                bool shootResult = hittable.HitReciever(hit);
                                if (!correctHit)
                                    correctHit = shootResult;
                            }
                        }
                    }

                    e_OnShootEvent?.Invoke(correctHit, valid, hit);
                    isInShootCalculationSequence = false;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the sequence flag is reset so that later shots
                // are not seen as still in progress.
                Debug.LogError($"Shoot error: {e.Message}");
                isInShootCalculationSequence = false;
            }
        }

        /// <summary>
        /// True when any EventSystem raycast result at this position lies on the UI layer.
        /// EventSystem.current must exist.
        /// </summary>
        public bool IsPointerOverUIElement(Vector2 screenPos)
        {
            return IsPointerOverUIElement(GetEventSystemRaycastResults(screenPos));
        }

        private bool IsPointerOverUIElement(List<RaycastResult>
            eventSystemRaycastResults)
        {
            for (int index = 0; index < eventSystemRaycastResults.Count; index++)
            {
                if (eventSystemRaycastResults[index].gameObject.layer == UIMask)
                    return true;
            }

            return false;
        }

        private static List<RaycastResult> GetEventSystemRaycastResults(Vector2 screenPos)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = screenPos;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            return raycastResults;
        }

        /// <summary>
        /// Runs from the Shoot input action's performed callback. Unlike DllShoot, it does not
        /// consult UIShootInteractionManager.
        /// </summary>
        public void MouseShoot(InputAction.CallbackContext context)
        {
            // Drops a second callback that reports the same realtime value as the previous shot,
            // so one press cannot fire twice at the same instant.
            if (Time.realtimeSinceStartup == lastShootTime)
            {
                return;
            }

            lastShootTime = Time.realtimeSinceStartup;

            ShootObject shootObject = new ShootObject();
            shootObject.timeWhenShot = Time.realtimeSinceStartup;

            Vector2 mousePosition = Mouse.current.position.ReadValue();

            Camera camera = null;
            try
            {
                camera = e_OnGetDifferentCamera?.Invoke(mousePosition);
            }
            catch (Exception e)
            {
                // Clearing the event removes every subscriber, not just the one that failed, so
                // later shots use MainShootingCamera until handlers subscribe again.
                e_OnGetDifferentCamera = null;
                Debug.LogError("Shooting Handler Diff Came Exception: " + e.Message);
            }

            if (camera == null)
                camera = MainShootingCamera;


            Ray ray = camera.ScreenPointToRay(mousePosition);

            shootObject.screenCoords = mousePosition;
            shootObject.shootingCamera = camera;

            // A miss still calls Shoot with valid false, but Shoot returns at once because
            // raycastHit is null.
            if (Physics.Raycast(ray, out RaycastHit hit, 300f))
            {
                shootObject.raycastHit = hit;
                Shoot(true, shootObject);
            }
            else
            {
                shootObject.raycastHit = null;
                Shoot(false, shootObject);
            }
        }

        /// <summary>
        /// Latest bridge hit point, replaced at the start of every Update.
        /// </summary>
        private HitPoint hp;

        /// <summary>
        /// Shot path for calibrated bridge coordinates coming from Update. There is no timing guard
        /// here, because Update already limits it to one shot per bridge frame.
        /// </summary>
        public void DllShoot(Vector2 screenCoords)
        {
            Camera camera = null;
            try
            {
                camera = e_OnGetDifferentCamera?.Invoke(screenCoords);
            }
            catch (Exception e)
            {
                e_OnGetDifferentCamera = null;
                Debug.LogError("Shooting Handler Diff Came Exception: " + e.Message);
            }

            if (camera == null)
                camera = MainShootingCamera;

            ShootObject shootObject = new ShootObject();
            shootObject.timeWhenShot = Time.realtimeSinceStartup;
            shootObject.screenCoords = screenCoords;
            shootObject.shootingCamera = camera;

            Ray ray = camera.ScreenPointToRay(screenCoords);

            // First we check if a UI interaction can be made
            if (UIShootInteractionManager.TryInteract(screenCoords))
            {
                // A consumed UI interaction is reported with a null ShootObject, and no raycast or
                // hittable runs.
                e_OnShootEvent?.Invoke(false, false, null);
                return;
            }

            if (Physics.Raycast(ray, out RaycastHit hit, 300f))
            {
                shootObject.raycastHit = hit;
                Shoot(true, shootObject);
                return;
            }

            // Sends the miss through Shoot for consistency, but Shoot returns immediately, so no
            // event is raised.
            shootObject.raycastHit = null;
            Shoot(false, shootObject);
        }
    }
}
