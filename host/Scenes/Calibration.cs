// Scene 2, calibration: a wall facing the camera to shoot at, the shot marker, the calibration view,
// the detection-area window, the pause menu and the settings view.
using AlraDor.Independent;
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        private static void BuildCalibration()
        {
            // The camera at z = -10 faces the wall 20 units away at z = 10.
            MainCamera(new Vector3(0f, 1f, -10f));
            var wall = new GameObject("CalibrationWall");
            wall.transform.position = new Vector3(0f, 1f, 10f);
            // The collider is 100 by 100, so shots across the whole view land on the wall.
            wall.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0.1f);

            Canvas canvas = MenuBasics("CalibrationCanvas");
            Transform root = canvas.transform;

            LocalShooting("Calibration/ShotMarker", typeof(AnalyzableObject)).gameObject.SetActive(true);

            var manager = new GameObject("CalibrationManager");
            // Kept inactive while it is wired. Unity runs no Awake or OnEnable on components of an
            // inactive object, so the manager starts only after uiManager is set.
            manager.SetActive(false);
            var calibration = manager.AddComponent<CalibrationManager>();
            var ui = View<CalibrationUIMenuManger>(root, "CalibrationMenu");
            // The manager and the menu reference each other; both fields are set before the
            // manager becomes active.
            SetField(ui, "calManager", calibration);
            SetField(calibration, "uiManager", ui);
            View<DetectionAreaSelector>(root, "DetectionAreaSelector");
            View<PauseMenuManager>(root, "PauseMenu");
            SettingsView(root);
            // The true argument includes inactive views, so every view built above gets its
            // widgets.
            foreach (ViewBase view in root.GetComponentsInChildren<ViewBase>(true)) Widgets(view);
            canvas.gameObject.SetActive(true);
            // Activated last, after the canvas and all the views exist.
            manager.SetActive(true);
        }
    }
}
