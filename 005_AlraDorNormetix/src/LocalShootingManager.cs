/*
 * Handles each shot raised by ShootingHandler. It plays the shot sound and drops shots whose hit
 * point lies behind a UI element on screen. For a valid shot it spawns one hit marker per allowed
 * shooting camera, taking the main camera first. Only the main camera's marker is stored in
 * hitObjects, counted in the general statistics and published as an AnalysisShootObject. The shot
 * counter is compared with the limit taken from the range start config, and it is reset on range
 * start or through the static ResetShots. Stored markers are destroyed when a game starts, and
 * every subscription made in Awake is removed again in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlraDor.NormetixCore;
using MoreMountains.Feedbacks;
using System.Linq;
using AlraDor.Utility;
using UnityEngine.EventSystems;



namespace AlraDor.Normetix
{
    public class LocalShootingManager : MonoBehaviour
    {
        public delegate void OnGeneralEvent();
        /// <summary>
        /// This event is static, so ResetShots can reset the counter of every subscribed instance
        /// without holding a reference to any of them.
        /// </summary>
        public static event OnGeneralEvent e_OnForceResetShotCounter;


        /// <summary>
        /// OnShoot invokes this event with no argument, so overrideRestritions always arrives with
        /// its default value of false from this class.
        /// </summary>
        public delegate void OnShootLimitReached(bool overrideRestritions = false);
        public static event OnShootLimitReached e_OnShootLimitReachedEvent;

        /// <summary>
        /// Decides whether each valid shot is published to the analysis listeners.
        /// </summary>
        [SerializeField] bool analysisSHRIsOn = true;


        public delegate void OnShootAnalysisObjectSend(AnalysisShootObject shootObject);
        public static event OnShootAnalysisObjectSend e_OnShootAnalysisObjectSendEvent;
        /// <summary>
        /// This prefab is instantiated at every hit point. Its AnalyzableObjectBase component is
        /// used without a null check.
        /// </summary>
        [SerializeField] GameObject shootPointObj;

        [SerializeField] bool useFeedbacks = true;
        [SerializeField] bool alwaysPlaySound = true;

        [Header("Feedbacks")]
        [SerializeField] MMF_Player _onShootFedback;
        /// <summary>
        /// Together with hitsVisible, this decides whether the stored main-camera marker stays
        /// active.
        /// </summary>
        [SerializeField] bool keepShotObjectsEnabled = true;
        /// <summary>
        /// These cameras are each cast through for every shot. If more than one of them carries
        /// mainCameraTag, OnShoot throws.
        /// </summary>
        [SerializeField] List<Camera> shootingCameras = new List<Camera>();

        [SerializeField] string mainCameraTag = "MainCamera";
        /// <summary>
        /// Holds only the main-camera markers, and these are destroyed on game start.
        /// </summary>
        List<GameObject> hitObjects = new List<GameObject>();

        /// <summary>
        /// This holds a layer index from NameToLayer, not a bit mask, and it is compared directly
        /// with gameObject.layer.
        /// </summary>
        private int UIMask;
        int shootCounter = 0;
        /// <summary>
        /// The limit starts at int.MaxValue, so in practice the limit event cannot fire until a
        /// range config supplies maxShoots.
        /// </summary>
        int shootLimit = int.MaxValue;

        ShootingRangeSettings settings;

        /// <summary>
        /// The setting is read on each access, so a change takes effect on the next marker that is
        /// stored.
        /// </summary>
        bool hitsVisible => SettingsManager.Data.General.HitsVisible;

        /// <summary>
        /// This flag is cleared for one frame by DisallowSecondaryCamerasForFrame. While it is
        /// false, only the main camera spawns a marker.
        /// </summary>
        bool secondaryCamerasAllowed = true;
        public bool AllowSecondaryCameras => secondaryCamerasAllowed; 

        private void Awake()
        {
            UIMask = LayerMask.NameToLayer("UI");
            ShootingHandler.e_OnShootEvent += OnShoot;
            BottomPanelSettingsManager.e_OnGameStartEvent += ClearHitObjects;

            ShootingRangeManager.e_OnShootingRangeStartedEvent += OnConfigurationReceived;
            ShootingRangeManager.e_OnShootingRangeStartedEvent += ResetShootCounter;

            e_OnForceResetShotCounter += ResetShotCounter;

            // Makes sure a main-tagged camera is in the list. The inspector list is checked first,
            // then any tagged GameObject that has a Camera, and Camera.main is the last fallback.
            bool hasMainCamera = false;
            foreach (Camera cam in shootingCameras)
            {
                if (cam.tag == mainCameraTag)
                {
                    hasMainCamera = true;
                    break;
                }
            }
            if (!hasMainCamera)
            {
                // FindGameObjectsWithTag can return objects that have no Camera, so the Where
                // filter keeps only objects that can actually be used as one.
                GameObject camera = GameObject.FindGameObjectsWithTag(mainCameraTag).Where(x => x.GetComponent<Camera>() != null).FirstOrDefault();
                if (camera != null)
                {
                    shootingCameras.Add(camera.GetComponent<Camera>());
                }
                else
                {
                    shootingCameras.Add(Camera.main);
                }
            }
        }

        private void OnDestroy()
        {
            ShootingHandler.e_OnShootEvent -= OnShoot;
            BottomPanelSettingsManager.e_OnGameStartEvent -= ClearHitObjects;

            ShootingRangeManager.e_OnShootingRangeStartedEvent -= OnConfigurationReceived;
            ShootingRangeManager.e_OnShootingRangeStartedEvent -= ResetShootCounter;

            e_OnForceResetShotCounter -= ResetShotCounter;
        }

        private void OnConfigurationReceived(ShootingRangeStartingConfig config)
        {
            shootLimit = config.maxShoots;
        }

        private void ClearHitObjects()
        {
            foreach (var shot in hitObjects)
            {
                Destroy(shot);
            }
            hitObjects.Clear();
        }

        /// <summary>
        /// The flag is set back after the coroutine resumes on the next frame, so shots handled
        /// during the current frame skip every secondary camera.
        /// </summary>
        public void DisallowSecondaryCamerasForFrame()
        {
            StartCoroutine(DisallowSecondaryCamerasForOneFrame());
        }

        IEnumerator DisallowSecondaryCamerasForOneFrame()
        {
            secondaryCamerasAllowed = false;
            yield return null;
            secondaryCamerasAllowed = true;
        }

        /// <summary>
        /// goodHit marks each marker as a hit or a miss. valid decides whether anything beyond the
        /// sound happens.
        /// </summary>
        private void OnShoot(bool goodHit, bool valid, ShootingHandler.ShootObject hit)
        {
            bool didPlaySoundAlready = false;

            // A UI hit plays the sound at the UI volume before the early returns.
            // didPlaySoundAlready then prevents the normal sound below from playing as well.
            if (alwaysPlaySound && SoundManager.Instance != null && hit != null && hit.isUIHit)
            {
                didPlaySoundAlready = true;
                SoundManager.Instance.OnPlayNewAudio(SoundManager.Instance.Data.shootSounds[SettingsManager.Data.Sound.ShootSoundIndex].audio, SettingsManager.Data.Sound.UiShootVolume);
            }


            // After this check, raycastHit.Value is read. A shot that has no raycast hit would
            // throw, because reading Value on an empty nullable throws.
            if (hit == null) { return; }
            // The world hit point is projected back into main-camera screen space. The shot is
            // dropped if any EventSystem raycast at that position hits a UI-layer object.
            if (IsPointerOverUIElement(Camera.main.WorldToScreenPoint(hit.raycastHit.Value.point))) { return; }

            if (!didPlaySoundAlready && SoundManager.Instance != null)
            {
                SoundManager.Instance.OnPlayNewAudio(SoundManager.Instance.Data.shootSounds[SettingsManager.Data.Sound.ShootSoundIndex].audio);
            }


            if (valid)
            {
                if (useFeedbacks && _onShootFedback != null)
                {
                    _onShootFedback.PlayFeedbacks();
                }

                // The counter is incremented before the markers are created, so the first valid
                // shot carries shootIndex 1.
                shootCounter++;
                int points = 0;
                AnalyzableObjectBase ourvalidatedShot = null;



                // reorganize cameras (main cam first)
                Camera[] sortedShootingCameras = new Camera[shootingCameras.Count];
                // The main-tagged camera takes slot 0, and the other cameras fill slots from 1 in
                // list order. For example, [sideCam, main, topCam] becomes [main, sideCam,
                // topCam].
                int secondaryCamIndex = 1;
                for (int i = 0; i < shootingCameras.Count; i++)
                {
                    if (shootingCameras[i].tag == mainCameraTag)
                    {
                        if (sortedShootingCameras[0] != null)
                        {
                            // Two main-tagged cameras would both claim slot 0, so the shot is
                            // aborted with an exception instead.
                            throw new System.Exception("Main camera is already set");
                        }
                        sortedShootingCameras[0] = shootingCameras[i];
                    }
                    else
                    {
                        sortedShootingCameras[secondaryCamIndex] = shootingCameras[i];
                        secondaryCamIndex++;
                    }
                }



                // The main camera comes first, so its marker and ourvalidatedShot exist before any
                // secondary camera is skipped.
                foreach (Camera shootingCam in sortedShootingCameras)
                {
                    // skip blocked cameras
                    if (shootingCam.tag != mainCameraTag && !AllowSecondaryCameras)
                    {
                        Debug.Log("Secondary camera blocked");
                        continue;
                    }

                    Transform hitPoint = null;
                    Vector3 point = new Vector3();
                    if (shootingCam.tag == "MainCamera")
                    {
                        hitPoint = hit.raycastHit.Value.collider.transform;
                        point = hit.raycastHit.Value.point;
                    }
                    else
                    {
                        // A secondary camera casts its own ray through the screen position where
                        // the main camera saw the hit. It takes whatever surface that ray reaches
                        // from its own point of view.
                        Ray ray = shootingCam.ScreenPointToRay(Camera.main.WorldToScreenPoint(hit.raycastHit.Value.point));
                        if (Physics.Raycast(ray, out RaycastHit secondaryHit))
                        {
                            hitPoint = secondaryHit.collider.transform;
                            point = secondaryHit.point;
                        }
                    }

                    bool isMainCamera = false;
                    if (shootingCam.tag == mainCameraTag)
                    {
                        isMainCamera = true;
                    }

                    // Each camera that is not skipped spawns a marker. The marker is parented to
                    // the collider that was hit, with its world position kept, so it moves
                    // together with that object.
                    AnalyzableObjectBase validatedShot = Instantiate(shootPointObj, point, shootPointObj.transform.rotation).GetComponent<AnalyzableObjectBase>();
                    validatedShot.shootData = hit;
                    validatedShot.transform.SetParent(hitPoint, true);
                    validatedShot.isHit = goodHit;
                    validatedShot.isFromMainCamera = isMainCamera;

                    if (isMainCamera)
                    {
                        ourvalidatedShot = validatedShot;
                    }


                    // Points are always read from the main raycast's collider, so all markers of
                    // one shot get the same value. If several TargetPoints are found, the last one
                    // wins. If none is found, points stays 0.
                    var components = hit.raycastHit.Value.collider.transform.GetComponentsInSelfAndParents<IHittable>(3).ToArray();

                    foreach (var comp in components)
                    {
                        if (comp is TargetPoints pointSystem)
                        {
                            points = pointSystem.Points;
                            validatedShot.points = pointSystem.Points;
                        }
                    }

                    validatedShot.Activate();
                }

                // The shot is published once per shot, not once per camera.
                if (analysisSHRIsOn)
                {
                    e_OnShootAnalysisObjectSendEvent?.Invoke(new AnalysisShootObject(goodHit, points, shootCounter));
                }

                // Statistics are optional. Any exception thrown in this block is swallowed, so the
                // rest of the shot still completes.
                try
                {
                    GeneralStatisticsManager.Instance.AddToValue(GeneralStatisticsCategory.TOTAL_SHOTS, 1);
                    if (ourvalidatedShot.isHit)
                    {
                        GeneralStatisticsManager.Instance.AddToValue(GeneralStatisticsCategory.TOTAL_HITS, 1);
                    }
                    else
                    {
                        GeneralStatisticsManager.Instance.AddToValue(GeneralStatisticsCategory.TOTAL_MISSES, 1);
                    }
                }
                catch (System.Exception)
                {

                }




                // Only the main-camera marker is stored and has its visibility set. Secondary
                // markers are not tracked by this class.
                hitObjects.Add(ourvalidatedShot.gameObject);
                ourvalidatedShot.gameObject.SetActive(hitsVisible && keepShotObjectsEnabled);

                // The comparison is >=, so the event fires again on every later shot until the
                // counter is reset. For example, with maxShoots 10 it fires on shot 10, on shot 11
                // and so on.
                if (shootCounter >= shootLimit)
                {
                    e_OnShootLimitReachedEvent?.Invoke();
                }
            }
        }

        void ApplyHitVisibility(GameObject hitObject) { hitObject.SetActive(hitsVisible); }

        /// <summary>
        /// Invokes the static event, which resets the counter of every subscribed instance.
        /// </summary>
        public static void ResetShots()
        {
            e_OnForceResetShotCounter?.Invoke();
        }

        private void ResetShotCounter()
        {
            shootCounter = 0;
        }

        /// <summary>
        /// The optional config parameter lets this method subscribe to the range-start event and
        /// also be called directly with no argument.
        /// </summary>
        public void ResetShootCounter(ShootingRangeStartingConfig config = null)
        {
            shootCounter = 0;
        }

        /// <summary>
        /// The z component from WorldToScreenPoint is lost when the point is passed as a Vector2.
        /// </summary>
        public bool IsPointerOverUIElement(Vector2 screenPos)
        {
            return IsPointerOverUIElement(GetEventSystemRaycastResults(screenPos));
        }

        bool IsPointerOverUIElement(List<RaycastResult> eventSystemRaycastResults)
        {
            for (int index = 0; index < eventSystemRaycastResults.Count; index++)
            {
                RaycastResult curRaycastResult = eventSystemRaycastResults[index];
                // The raycast results are compared with a layer index, so the first result on the
                // UI layer makes the method return true.
                if (curRaycastResult.gameObject.layer == UIMask)
                    return true;
            }
            return false;
        }
        static List<RaycastResult> GetEventSystemRaycastResults(Vector2 screenPos)
        {
            // This requires an EventSystem in the scene, because EventSystem.current is used both
            // to build the event data and to run the raycast.
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = screenPos;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            return raycastResults;
        }
    }
}
