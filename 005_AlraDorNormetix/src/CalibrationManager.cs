/*
 * Runs the calibration scene by recording where each shot lands on screen and turning those hits
 * into a per-shooter offset. A round starts from input or the UI and subscribes OnShootReceived to
 * object registrations. After shootCount hits, or a forced end, StartEndMenu previews the averaged
 * offset, and SetOffset stores it for the chosen shooter in CalibrationHandler. The static
 * ShootingHandler flags are shared state: shooting is on only during a round, and offsets are off
 * while hits are measured. CalibrationSettings holds the round parameters, which the UI sliders
 * change by field name.
 */
using AlraDor.NormetixCore;
using Sirenix.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;

namespace AlraDor.Normetix
{
    public class CalibrationManager : MonoBehaviour
    {
        /// <summary>
        /// Default number of shots per round; Awake copies it into calibrationSettings.shootCount,
        /// so this Inspector value (1 to 10) applies until a slider changes it.
        /// </summary>
        [SerializeField,Range(1,10)] private int _defaultEvaluateAfterShoots = 3;
        //Calibration Data

        
        List<Vector2> screenPositions = new List<Vector2>();
        [SerializeField] private CalibrationUIMenuManger uiManager;
        [SerializeField] CalibrationSettings calibrationSettings = new CalibrationSettings();
        [SerializeField] GameObject hitObject;
        /// <summary>
        /// Every hit object recorded since the last clear; StartEndMenu re-shows them all and
        /// ClearAnalyazbleObjects destroys them.
        /// </summary>
        [SerializeField] List<GameObject> hits = new List<GameObject>();
        /// <summary>
        /// Most recent hit, kept visible during a round while each earlier one is hidden.
        /// </summary>
        GameObject lastHitObject;

        InputActions input;


        /// <summary>
        //Load in current callibraion offset if any , or show no callibration has been done
        //Start callibration mode 
        /// </summary>
        [SerializeField]
        int currentPlayerIndex = 0;
        /// <summary>
        /// Two triggers start a round: the StartGame input action and the UI's start event.
        /// Shooting stays off until StartCalibration, and offsets are off so raw hit positions are
        /// measured.
        /// </summary>
        void Awake()
        {
            input = new InputActions();
            input.GameManagments.StartGame.Enable();
            input.GameManagments.StartGame.performed += (ctx) =>
            {
                StartCalibration();
            };
            calibrationSettings.shootCount = _defaultEvaluateAfterShoots;

            CalibrationUIMenuManger.e_OnCalibrationStarted += StartCalibration;
            ShootingHandler.useOffset = false;
            ShootingHandler.canShoot = false;
        }


        /// <summary>
        /// Settings go to the UI before the menu is shown so the sliders start from the manager's
        /// values; the offset report and shooter selector are then filled from the stored offsets.
        /// </summary>
        void Start()
        {
            
            e_OnSendSettings?.Invoke(calibrationSettings);
            uiManager.UpdatePlayerOffsets(GenerateOffsetReport());
            Independent.UIManager.Show<CalibrationUIMenuManger>();
            uiManager.ChangePlayerCount(CalibrationHandler.ShooterOffsets.Count);
        }

        /// <summary>
        /// Restores offset use for the next scene and drops the static event subscriptions, which
        /// would otherwise keep calling this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            input.GameManagments.Disable();
            ShootingHandler.useOffset = true;
            CalibrationUIMenuManger.e_OnCalibrationStarted -= StartCalibration;
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= OnShootReceived;
        }

        internal void SetCurrentPlayer(int playerIndex)
        {
            currentPlayerIndex = playerIndex;
        }

        /// <summary>
        /// Ignored while the pause menu is open. Disabling StartGame stops a second press from
        /// subscribing OnShootReceived again mid-round, and StartCalibrationBtn(false) updates the
        /// UI without raising e_OnCalibrationStarted, which would call this method again.
        /// </summary>
        void StartCalibration()
        {
            
            if(PauseMenuManager.IsPauseMenuOn) { return; }
            input.GameManagments.StartGame.Disable();
            uiManager.StartCalibrationBtn(false);
            ClearAnalyazbleObjects();
            lastHitObject = null;
            screenPositions.Clear();
            ShootingHandler.canShoot = true;
            ShootingHandler.useOffset = false;

            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += OnShootReceived;
        }

        /// <summary>
        /// Converts the registered object's world position to screen pixels through the main camera
        /// and records it; the round ends by itself when the count reaches shootCount, e.g. on the
        /// third hit with shootCount 3.
        /// </summary>
        private void OnShootReceived(AnalyzableObjectBase sender)
        {
            if(sender == null) { return; }
            Vector2 pos = Camera.main.WorldToScreenPoint(sender.transform.position);
            // Hides the previous marker so only the latest hit shows while shooting.
            if(lastHitObject != null)
            {
                lastHitObject.SetActive(false);
            }
            lastHitObject = sender.gameObject;
            hits.Add(lastHitObject);
            screenPositions.Add(pos);
            if(screenPositions.Count >= calibrationSettings.shootCount)
            {
                StartEndMenu();
            }
        }

        /// <summary>
        /// Reached when enough shots are in or from the UI's force-end button, so there can be
        /// fewer shots than shootCount. Shooting is switched off and offsets switched back on
        /// before the preview evaluation.
        /// </summary>
        public void StartEndMenu()
        {
            input.GameManagments.StartGame.Enable();
            uiManager.CalibrationEnded();
            foreach(GameObject visualObject in hits)
            {
                if(visualObject == null)
                {
                    continue;
                }
                visualObject.SetActive(true);
            }
            ShootingHandler.canShoot = false;
            ShootingHandler.useOffset = true;
            // Preview only: resetShots false keeps the shots so ForceEval can evaluate the same set
            // later.
            uiManager.UpdateEvaluatedOffset(EvaluateOffset(false));
            // After this, hits are not recorded until StartCalibration runs again.
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= OnShootReceived;
        }
        // can be surbscribed to
        public delegate void OnOffsetEvaluated(Vector2 offset); 
        public static event OnOffsetEvaluated e_OnOffsetEvaluated;
        public delegate void OnSendSettings(CalibrationSettings settings);
        public static event OnSendSettings e_OnSendSettings;
        /// <summary>
        /// Returns unchanged for an index past the stored shooters or when no shots are recorded.
        /// The evaluation clears the shots, so a second call without a new round does nothing.
        /// </summary>
        public void ForceEval(int player)
        {
            if(CalibrationHandler.ShooterOffsets.Count <= player)
            {
                Debug.Log($"Shooter indexed {player} does not exist!");
                return;
            }
            if(screenPositions.Count == 0) { return; }
            var offset = EvaluateOffset();
            e_OnOffsetEvaluated?.Invoke(offset);
            CalibrationHandler.SetOffset(player, offset);
            ClearAnalyazbleObjects();
            // Any exception from the statistics update is swallowed so the preview reset below
            // still happens after the offset is stored.
            try
            {
                GeneralStatisticsManager.Instance.AddToValue("TimesCalibrated", 1);
            }
            catch(System.Exception)
            {
            }
            uiManager.UpdateEvaluatedOffset(Vector2.zero);
        }



        /// <summary>
        /// Averages the screen positions of the shots nearest the screen centre and returns that
        /// average relative to the centre. Example on 1920x1080 (centre 960,540) with bestShoots 2:
        /// shots (970,540), (960,560), (1000,540) lie 10, 20 and 40 away; the two nearest sum to
        /// (1930,1100), average (965,550), result (5,10).
        /// </summary>
        Vector2 EvaluateOffset(bool resetShots = true)
        {
            if(screenPositions.Count == 0) { return Vector2.zero; }
            List<float> distances = new List<float>();
            // Integer division, so an odd width such as 1921 gives a centre x of 960.
            Vector2 screenMid = new Vector2(Screen.width / 2, Screen.height / 2);
            foreach (Vector2 screenPos in screenPositions)
            {
                var dist = Vector2.Distance(screenPos, screenMid);
                distances.Add(dist);
            }

            distances.Sort(); //Sort from shortest to longest distance
            // bestShoots of 0 means every shot is used; values above the shot count are capped to
            // it.
            var limit = calibrationSettings.bestShoots;
            
            if (limit == 0)
            {
                limit = screenPositions.Count;
            }
            else if (limit >= screenPositions.Count) 
            {
                limit = screenPositions.Count;
            }

            // Drops the largest distances until only limit of the nearest remain.
            while (distances.Count > limit)
            {
                distances.RemoveAt(distances.Count-1);
            }
            
            var sum = new Vector2();
            var count = 0;
            // Shots are matched back by their distance value, taking at most limit of them in
            // recording order.
            foreach (var shoot in screenPositions)
            {
                var dist = Vector2.Distance(shoot, screenMid);
                if (distances.Contains(dist))
                {
                    sum += shoot;
                    count++;
                    if (count == limit)
                    {
                        break;
                    }
                }
            }
            // Divides by the number of kept distances, which equals limit at this point.
            sum /= distances.Count; //Average
            sum.x -= Screen.width / 2;
            sum.y -= Screen.height / 2;
            
            // Clearing the shots and destroying the last marker makes the result final; the
            // preview path passes false to keep them.
            if (resetShots)
            {
                screenPositions.Clear();
                if(lastHitObject != null) { Destroy(lastHitObject.gameObject); }
            }
            return sum;
        }

        /// <summary>
        /// Sets a field of calibrationSettings by exact name, public or not, through reflection;
        /// the UI sliders pass names via nameof so they match. An unknown name logs an error and
        /// throws, and val must fit the field's type, an int for both current fields.
        /// </summary>
        public void ChangeValuesInData(string name, object val)
        {
            FieldInfo fieldInfo = calibrationSettings.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                   .Where(x => x.Name == name)
                                   .FirstOrDefault();

            // Check if member was found, if not throw an explicit exception.
            if (fieldInfo == null)
                {
                    Debug.LogError("Could not find member " + name + " in calibrationSettings");
                    throw new System.Exception("Could not find member via reflection");
                }

            // Set the value.
            fieldInfo.SetMemberValue(calibrationSettings, val);
        }

        /// <summary>
        /// Stores the evaluation for the shooter chosen in the selector, then refreshes the report
        /// so it shows the new value.
        /// </summary>
        internal void SetOffset()
        {
            ForceEval(currentPlayerIndex);
            uiManager.UpdatePlayerOffsets(GenerateOffsetReport());
        }

        internal void ResetOffsets()
        {
            CalibrationHandler.ClearOffsets();
            uiManager.UpdatePlayerOffsets(GenerateOffsetReport());
        }
        
        /// <summary>
        /// StartGame is off while the selector is open so the input that closes it does not also
        /// start a round; the close handler turns it back on and unsubscribes itself, so it runs
        /// once per opening.
        /// </summary>
        internal void ActivateDetectionAreaSelector()
        {
            input.GameManagments.StartGame.Disable();
            DetectionAreaSelector.e_OnClosed += DeactivateDetectionAreaSelector;
            Independent.UIManager.Show<DetectionAreaSelector>();
           
        }
        internal void DeactivateDetectionAreaSelector()
        {
            input.GameManagments.StartGame.Enable();
            DetectionAreaSelector.e_OnClosed -= DeactivateDetectionAreaSelector;
        }

        /// <summary>
        /// Adds a shooter with a zero offset, then rebuilds the selector entries and report for the
        /// new count.
        /// </summary>
        internal void AddPlayer()
        {
            CalibrationHandler.AddPlayer(new Vector2());
            uiManager.ChangePlayerCount(CalibrationHandler.ShooterOffsets.Count);
            uiManager.UpdatePlayerOffsets(GenerateOffsetReport());
        }

        /// <summary>
        /// Destroys each recorded hit that still exists; entries already destroyed are skipped.
        /// </summary>
        void ClearAnalyazbleObjects()
        {
            for (int i = 0; i < hits.Count; i++)
            {
                if(hits[i] != null)
                {
                    Destroy(hits[i]);
                }
            }
            hits.Clear();
        }

        /// <summary>
        /// One line per shooter with offsets rounded to whole pixels, e.g. "Shooter 1 offset -&gt;
        /// X: 5 Y: 10".
        /// </summary>
        string GenerateOffsetReport()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < CalibrationHandler.ShooterOffsets.Count; i++)
            {
                sb.AppendLine($"Shooter {i + 1} offset -> X: {CalibrationHandler.GetOffset(i).x.ToString("F0")} Y: {CalibrationHandler.GetOffset(i).y.ToString("F0")}");
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Round parameters: shootCount ends a round after that many hits, bestShoots sets how many
    /// nearest hits are averaged, with 0 meaning all. As a class it is shared by reference with the
    /// UI.
    /// </summary>
    [System.Serializable]

    public class CalibrationSettings
    {
        public int shootCount;
        public int bestShoots;
    }
}
