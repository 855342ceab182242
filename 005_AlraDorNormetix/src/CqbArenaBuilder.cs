/*
 * Builds a camera-transition arena in the scene and edits its tracks afterwards. CreateArenaPrefab
 * gives the scene's CqbTransitionController a fresh config and creates a root object with a
 * "Transitions" child. It instantiates a master virtual camera with a tracked-dolly body under
 * that root, then adds the configured number of sectors. Each sector is a CqbCameraBlend appended
 * to the config's blends list, holding a camera track, an aim track and a dolly cart riding the
 * aim track. ConnectPaths then makes each sector's camera track start where the previous one
 * ended, and the height and copy helpers reshape waypoints later. The testing members put the
 * master camera on one sector, picked by a 1-based number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class CqbArenaBuilder : MonoBehaviour
    {
        /// <summary>
        /// CreateArenaPrefab assigns this from the controller's config, so sectors added here end
        /// up in the blends list the controller holds.
        /// </summary>
        public TransitionArenaConfigurableData _config;
        //cameras
        [SerializeField]
        CinemachineVirtualCamera _cameraPrefab;

        //arena build configuration
        [SerializeField]
        CqbArenaBuildSettings buildConfiguration;

        //testing
        [SerializeField] bool enableTesting;
        /// <summary>
        /// 1-based: every use reads blends[testingSector - 1], so the value 1 selects the first
        /// sector.
        /// </summary>
        [SerializeField] int testingSector = 1;
        /// <summary>
        /// Written both to the master dolly's path position and to the aim cart's position. Both
        /// use normalized units, so 0 is the start of a track and 1 its end.
        /// </summary>
        [SerializeField] float testingSectorPosition = 0;
        /// <summary>
        /// Mirrors the selected blend's duration: UpdateTestingCamera copies the duration into this
        /// field, and OnSectorTimeUpdated writes it back.
        /// </summary>
        [SerializeField] [Min(0)] float testingSectorTime = 0;

        GameObject rootObject;
        GameObject transitionsParent;

        /// <summary>
        /// Gates AddSector. It is set only by CreateArenaPrefab and is not marked for
        /// serialization.
        /// </summary>
        bool hasCreatedPrefab = false;
        
        /// <summary>
        /// Re-reads the config from the transition controller's Config property. It then fetches
        /// the dolly component from the master camera again, so masterDolly matches the camera
        /// actually stored in that config.
        /// </summary>
        public void ReconnectReferences()
        {
            _config = FindObjectOfType<CqbTransitionController>().Config;
            _config.masterDolly = _config.masterCamera.GetCinemachineComponent<CinemachineTrackedDolly>();
        }

        public void CreateArenaPrefab()
        {
            var sectorController = FindObjectOfType<CqbTransitionController>();
            // Replacing the config drops whatever blends, camera and dolly the controller held
            // before; building always starts from an empty sector list.
            sectorController._config = new TransitionArenaConfigurableData();
            
            _config = sectorController._config;
            
            // The root holds the master camera and the "Transitions" object; every sector object
            // is parented under "Transitions".
            rootObject = new GameObject("Arena Builder");
            transitionsParent = new GameObject("Transitions");
            transitionsParent.transform.parent = rootObject.transform;

            _config.masterCamera = Instantiate(_cameraPrefab);
            _config.masterCamera.gameObject.name = "Master Camera";
            _config.masterCamera.transform.parent = rootObject.transform;
            // The tracked dolly becomes the master camera's body, so the camera's position is
            // driven by a path position along whatever path the dolly is given.
            _config.masterDolly = _config.masterCamera.AddCinemachineComponent<CinemachineTrackedDolly>();
            // Normalized units, as the aim carts and the runtime controllers use.
            _config.masterDolly.m_PositionUnits = CinemachinePathBase.PositionUnits.Normalized;

            // Set before the sector loop, because AddSector returns null without building anything
            // while this is false.
            hasCreatedPrefab = true;

            ReconnectReferences();

            for (int i = 0; i < buildConfiguration.sectorCount; i++)
            {
                AddSector();
            }

            // With the default arguments only camera tracks are joined; the aim tracks keep their
            // own start points.
            ConnectPaths();
        }

        /// <summary>
        /// Returns the new blend, or null when CreateArenaPrefab has not run on this instance.
        /// </summary>
        public CqbCameraBlend AddSector()
        {
            if (!hasCreatedPrefab)
                return null;
            
            CqbCameraBlend blend = new CqbCameraBlend();

            _config.blends.Add(blend);
            
            // Count is read after the Add, so the first sector is named "Sector 1 Transition" and
            // the third "Sector 3 Transition".
            blend.Identifier = $"Sector {_config.blends.Count} Transition";
            var sectorObj = new GameObject($"Sector {_config.blends.Count} Transition");
            sectorObj.transform.parent = transitionsParent.transform;
            
            //camera track initialization
            var camTrackObj = new GameObject("Camera Track");
            camTrackObj.transform.parent = sectorObj.transform;
            camTrackObj.AddComponent<CinemachineSmoothPath>();
            // GetComponent returns the component added on the line before; the same pattern is
            // repeated for the aim track and the cart.
            var camTrack = camTrackObj.GetComponent<CinemachineSmoothPath>();

            //aim track initialization
            var aimTrackObj = new GameObject("Aim Track");
            aimTrackObj.transform.parent = sectorObj.transform;
            aimTrackObj.AddComponent<CinemachineSmoothPath>();
            var aimTrack = aimTrackObj.GetComponent<CinemachineSmoothPath>();


            //aim cart initialization
            var aimCartObject = new GameObject("Aim Dolly");
            aimCartObject.transform.parent = sectorObj.transform;
            aimCartObject.AddComponent<CinemachineDollyCart>();
            var aimCart = aimCartObject.GetComponent<CinemachineDollyCart>();
            // The cart rides its own sector's aim track. With normalized units, cart positions 0
            // to 1 match the curve values the spline controller writes into m_Position.
            aimCart.m_Path = aimTrackObj.GetComponent<CinemachineSmoothPath>();
            aimCart.m_PositionUnits = CinemachinePathBase.PositionUnits.Normalized;
            aimCart.m_UpdateMethod = CinemachineDollyCart.UpdateMethod.Update;
            aimCart.m_Position = 0;

            blend.cameraPath = camTrack;
            blend.aimPath = aimTrack;
            blend.aimPointCart = aimCart;

            // The -1 sentinel resolves to buildConfiguration.trackHeight, so every default
            // waypoint of both new tracks is lifted to that height (1.65 unless changed).
            UpdateTrackHeight(blend, -1);

            return blend;
        }

        /// <summary>
        /// Joins sectors in list order. For each sector after the first, it moves that sector's
        /// first waypoint onto the last waypoint of the sector before it; its other waypoints keep
        /// their positions. Example: sectors ending at A, B and C get sector 1 starting at A and
        /// sector 2 at B. With isInLoop, sector 2's end C is then moved to sector 0's start.
        /// </summary>
        public void ConnectPaths(bool cameraPaths = true, bool aimPaths = false)
        {
            int sectorCount = _config.blends.Count;

            List<CqbCameraBlend> blends = _config.blends;
            
            Vector3 startCamWaypoint = Vector3.zero;
            Vector3 startAimWaypoint = Vector3.zero;
            Vector3 previousCamWaypoint = Vector3.zero;
            Vector3 previousAimWaypoint = Vector3.zero;

            int cameraPathLength, aimPathLength;
            
            // These are last indices, not counts, so m_Waypoints[cameraPathLength] is the final
            // waypoint.
            GetArrayLength(blends[0], out cameraPathLength, out aimPathLength);
            
            startCamWaypoint = blends[0].cameraPath.m_Waypoints[0].position;

            previousCamWaypoint = blends[0].cameraPath.m_Waypoints[cameraPathLength].position;
            
            startAimWaypoint = blends[0].aimPath.m_Waypoints[0].position;

            previousAimWaypoint = blends[0].aimPath.m_Waypoints[aimPathLength].position;

            for (int i = 1; i < sectorCount; i++)
            {
                GetArrayLength(blends[i], out cameraPathLength, out aimPathLength);
                
                if (cameraPaths)
                {
                    blends[i].cameraPath.m_Waypoints[0].position = previousCamWaypoint;
                    // The end point is read after this sector's start has been moved, which
                    // matters only when the track has a single waypoint.
                    previousCamWaypoint = blends[i].cameraPath.m_Waypoints[cameraPathLength].position;
                }
                
                if (aimPaths)
                {
                    blends[i].aimPath.m_Waypoints[0].position = previousAimWaypoint;
                    previousAimWaypoint = blends[i].aimPath.m_Waypoints[aimPathLength].position;
                }
                
                // Closing the loop happens inside the loop body, so it only takes effect when
                // there are at least two sectors.
                if (i == sectorCount - 1 && _config.isInLoop)
                {
                    if (cameraPaths)
                    {
                        blends[i].cameraPath.m_Waypoints[cameraPathLength].position = startCamWaypoint;
                    }
                    
                    if (aimPaths)
                    {
                        blends[i].aimPath.m_Waypoints[aimPathLength].position = startAimWaypoint;
                    }
                }
            }
        }

        /// <summary>
        /// Applies one height to every blend from startingIndex to the end of the list. The -1
        /// sentinel is resolved once here and passed down already resolved.
        /// </summary>
        public void UpdateTrackHeight(int startingIndex = 0, float trackHeight = -1)
        {
            // Only exactly -1 means "use the build setting"; any other negative height is applied
            // as given.
            if(trackHeight == -1)
                trackHeight = buildConfiguration.trackHeight;
            for (int i = startingIndex; i < _config.blends.Count; i++)
            {
                UpdateTrackHeight(_config.blends[i], trackHeight);
            }
        }

        public void UpdateTrackHeight(CqbCameraBlend blend, float trackHeight = -1)
        {
            if(trackHeight == -1)
                trackHeight = buildConfiguration.trackHeight;
            var paths = new CinemachineSmoothPath[]
            {
                blend.aimPath,
                blend.cameraPath
            };

            foreach (var cPath in paths)
            {
                for (int i = 0; i < cPath.m_Waypoints.Length; i++)
                {
                    // Only y is replaced; x and z of each waypoint are kept, so the track's layout
                    // seen from above is unchanged.
                    cPath.m_Waypoints[i].position = new Vector3(cPath.m_Waypoints[i].position.x, trackHeight, cPath.m_Waypoints[i].position.z);
                }
            }
        }

        /// <summary>
        /// Runs the per-blend copy on every blend, making each aim track follow its camera track's
        /// waypoints.
        /// </summary>
        public void CopyCameraPathToAim()
        {
            foreach (var blend in _config.blends)
            {
                CopyCameraPathToAim(blend);
            }
        }

        public void CopyCameraPathToAim(CqbCameraBlend blend)
        {
            CinemachineSmoothPath aimPath = blend.aimPath;
            CinemachineSmoothPath camPath = blend.cameraPath;
            // The aim track receives a new array with the camera track's waypoints, including
            // their height, so resizing one track's array later leaves the other's alone.
            aimPath.m_Waypoints = camPath.m_Waypoints.ToList().ToArray();
        }

        void UpdateTestingCamera()
        {
            if(!enableTesting)
                return;
            
            // Pulls the stored duration into the testing field first, so the inspector shows the
            // selected sector's current value.
            testingSectorTime = _config.blends[testingSector - 1].blendDuration;
            
            var sectorTrans = _config.blends[testingSector - 1];
        
            // The camera looks at the sector's aim cart while the dolly follows the sector's
            // camera track.
            _config.masterCamera.LookAt = sectorTrans.aimPointCart.transform;
            _config.masterDolly.m_Path = sectorTrans.cameraPath;

            UpdateSectorPosition();
        }
        
        void UpdateSectorPosition()
        {
            var sectorTrans = _config.blends[testingSector - 1];
            _config.masterDolly.m_Path = sectorTrans.cameraPath;
            // The same normalized value goes to the camera and to the aim point, so both sit at
            // the same fraction of their own tracks.
            _config.masterDolly.m_PathPosition = testingSectorPosition;
            sectorTrans.aimPointCart.m_Position = testingSectorPosition;
        }
        
        void OnSectorTimeUpdated()
        {
            _config.blends[testingSector - 1].blendDuration = testingSectorTime;
        }

        int GetSectorCount()
        {
            return _config.blends.Count;
        }

        /// <summary>
        /// Scales every blend's duration: a factor of 2 turns 1.5 s into 3 s, and a factor of 0
        /// sets all durations to zero.
        /// </summary>
        void UpdateBlendDurations(float multiplicationFactor)
        {
            foreach (var blend in _config.blends)
            {
                blend.blendDuration *= multiplicationFactor;
            }
        }
        
        /// <summary>
        /// returns the index of the last waypoint of the camera track and of the aim track of one blend
        /// </summary>
        /// <param name="blend">blend whose tracks are measured</param>
        /// <param name="cameraPathLength">index of the last camera track waypoint</param>
        /// <param name="aimPathLength">index of the last aim track waypoint</param>
        internal static void GetArrayLength(CqbCameraBlend blend, out int cameraPathLength, out int aimPathLength)
        {
            //waypoint count decremented by 1 gives the index of the last waypoint
            cameraPathLength = blend.cameraPath.m_Waypoints.Length - 1;
            // A track with no waypoints yields -1 here.
            aimPathLength = blend.aimPath.m_Waypoints.Length - 1;
        }
    }

    /// <summary>
    /// Serialized inline on the builder: sectorCount sets how many sectors CreateArenaPrefab adds,
    /// and trackHeight is the value used for the -1 height sentinel.
    /// </summary>
    [Serializable]
    public class CqbArenaBuildSettings
    {
        [SerializeField] public int sectorCount;
        [SerializeField] public float trackHeight = 1.65f;
    }
}
