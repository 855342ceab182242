/*
 * Switches between named Cinemachine virtual cameras arranged as sectors, each with an ordered
 * list of camera transitions taken from a CqbArenaSettingsSO. Only the camera MoveToPosition
 * enables stays active, and switching the active camera lets the CinemachineBrain blend to it.
 * GetBlendTime finds the custom blend between the two cameras (in either direction), or falls back
 * to the brain's default, then adds an optional hold. MoveToSectorAsync walks, or jumps, from the
 * current sector and camera to a target, activating each step and waiting for its blend time,
 * while data records the position reached and whether a walk is running. The next and previous
 * helpers work out neighbouring targets, with wrap-around, and stop any running walk first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace AlraDor.Normetix
{
    using static CqbArenaSettingsSO;
    /// <summary>
    /// Initialize must run before any move, because it builds the name-to-camera map that every
    /// step looks up.
    /// </summary>
    public class CqbCameraController : MonoBehaviour
    {
        #region public api
        
        /// <summary>
        /// Current position of the walk. MoveToPosition updates it at each step, so a cancelled
        /// walk leaves it on the last camera reached.
        /// </summary>
        [Serializable]
        public class CameraControllerData
        {
            public bool isInTransit;
            public CinemachineVirtualCamera currentCamera;
            public int currentSector;
            public int currentTransitionCam;
        }

        [SerializeField]
        public CameraControllerData data;

        [ShowInInspector]
        public bool IsInTransition => data.isInTransit;
        
        #endregion
        
        #region initialization

        [SerializeField] List<CinemachineVirtualCamera> cams = new List<CinemachineVirtualCamera>();
        /// <summary>
        /// Keyed by each camera's GameObject name, which is also how transitions name their target
        /// camera; two cameras with the same name make Initialize throw.
        /// </summary>
        [SerializeField] Dictionary<string, CinemachineVirtualCamera> camPairs = new Dictionary<string, CinemachineVirtualCamera>();

        [SerializeField] CinemachineBlenderSettings blendSettings;

        /// <summary>
        /// GetBlendTime falls back to this brain's default blend when the blend settings hold no
        /// match.
        /// </summary>
        [SerializeField] CinemachineBrain brain;
        
        [SerializeField]
        CqbArenaSettingsSO arenaSettings;

        /// <summary>
        /// Initializes automatically only when settings were assigned in the inspector; otherwise a
        /// caller must call Initialize.
        /// </summary>
        private void Awake()
        {
            if(arenaSettings != null)
                Initialize(arenaSettings);
        }

        /// <summary>
        /// Affects two cases: moving backwards directly from the last sector to sector 0 enters
        /// camera 0, and MoveToNextSector jumps directly when wrapping to sector 0.
        /// </summary>
        [SerializeField] bool isInLoop;

        public void Initialize(CqbArenaSettingsSO arenaSettings)
        {
            this.arenaSettings = arenaSettings;
            data = new CameraControllerData();
            // Cleared first so that calling Initialize again does not throw on duplicate keys.
            camPairs.Clear();

            foreach (var cam in cams)
            {
                camPairs.Add(cam.gameObject.name, cam);
                // Every camera starts inactive, so the first one MoveToPosition enables is the
                // only one live.
                cam.gameObject.SetActive(false);
            }
            
            // Runs with fresh data (sector 0, camera 0, no current camera), so the coroutine's
            // early exit cannot trigger.
            MoveToDefaultPosition();
        }
        #endregion
        
        #region helper methods
        
        /// <summary>
        /// returns blend time between move locations specified in argument
        /// </summary>
        /// <param name="sector">current sector</param>
        /// <param name="transitionCam">current transition camera</param>
        /// <returns></returns>
        public float GetBlendTime(int sector, int transitionCam, bool addHolds = true)
        {
            // The start key is the camera active now (empty before the first move) and the next
            // key is the camera that transition names.
            GetCameraKeysBySector(sector, transitionCam, out var currentCamKey, out var nextCamKey);
            
            CinemachineBlenderSettings.CustomBlend blend;
            
            //exception thrown if blend blend does not exist (such is my life)
            try
            {
                // Matches a custom blend in either direction. First throws when nothing matches,
                // and the catch then builds a blend from the brain's default.
                blend = blendSettings.m_CustomBlends.Where(x =>
                {
                    return (x.m_From == currentCamKey && x.m_To == nextCamKey) ||
                           (x.m_From == nextCamKey && x.m_To == currentCamKey);
                }).First();
            }
            catch (Exception)
            {
                blend.m_From = currentCamKey;
                blend.m_To = nextCamKey;
                blend.m_Blend = brain.m_DefaultBlend;
            }

            float time = blend.m_Blend.BlendTime;

            // The hold belongs to the transition being entered. Example: a 1.2 s blend into a
            // camera with a 0.5 s hold gives 1.7 s.
            if (addHolds && arenaSettings.sectorTransitions[sector].camTransitions[transitionCam].hold)
            {
                time += arenaSettings.sectorTransitions[sector].camTransitions[transitionCam].holdTime;
            }
            
            return time;
        }
        
        public void GetCameraKeysBySector(int sector, int transitionCam, out string startCamKey, out string transitCamKey)
        {
            // Indexes the settings directly, so the sector and camera indices must be within the
            // settings' lists.
            var transition = arenaSettings.sectorTransitions[sector].camTransitions[transitionCam];

            // Stays empty until some camera has been made current.
            startCamKey = String.Empty;
            transitCamKey = transition.nextCameraName;
        
            if (data.currentCamera != null)
            {
                startCamKey = data.currentCamera.gameObject.name;
            }

            // Throws when a transition names a camera that is not in cams.
            if (!camPairs.ContainsKey(transitCamKey))
            {
                throw new Exception($"Camera of name {transitCamKey} is not added to CQB Camera Controller!");
            }
        }
        
        #endregion

        #region methods for moving the camera around
        
        //instantly moves to suggested position. Useful when player is travelling
        public void MoveToPosition(int sectorIndex, int transitionCam = 0)
        {
            // Cuts at once: activating the target hands the blend to the brain, and nothing waits
            // here.
            GetCameraKeysBySector(sectorIndex, transitionCam, out var currentCamKey, out var nextCamKey);

            var cameraToCut = camPairs[nextCamKey]; 
            cameraToCut.gameObject.SetActive(true);

            // A step that names the camera already active keeps it on.
            if (currentCamKey != string.Empty && currentCamKey != nextCamKey)
            {
                camPairs[currentCamKey].gameObject.SetActive(false);
            }

            data.currentCamera = cameraToCut;
            data.currentSector = sectorIndex;
            data.currentTransitionCam = transitionCam;
        }
        
        //Handles movement to the after e.g. sector third and first camera
        public void MoveToSector(int sectorIndex, int transitionCam, bool sectorDirect, bool camDirect)
        {
            // Starts a walk; MoveToPrevious/Next methods stop any earlier walk before calling
            // this.
            StartCoroutine(MoveToSectorAsync(sectorIndex, transitionCam, sectorDirect, camDirect));
        }
        
        /// <summary>
        /// Each loop pass computes one step from data, activates it, waits for that step's blend
        /// time, and repeats until the target has been reached and its wait is over. sectorDirect
        /// skips the cameras in between sectors, and camDirect skips them within the target sector.
        /// </summary>
        public IEnumerator MoveToSectorAsync(int sectorIndex, int transitionCam = 0, bool sectorDirect = false, bool camDirect = false)
        {
            // If a camera is already active at the target, nothing starts and isInTransit stays
            // unchanged. Fresh data names sector 0, camera 0 with no camera active yet.
            if (data.currentCamera != null && data.currentSector == sectorIndex && data.currentTransitionCam == transitionCam) 
                yield break;

            data.isInTransit = true;
            
            int currentSector;
            int currentCam;

            bool goingOnFinalLeg = false;
            
            // data is updated by MoveToPosition on every pass, so each step is computed from the
            // camera just reached.
            while (data.isInTransit)
            {
                currentSector = this.data.currentSector;
                currentCam = this.data.currentTransitionCam;
                
                //this can be positive or negative
                int sectorDiff = sectorIndex - this.data.currentSector;
                int currentCamDiff = transitionCam - this.data.currentTransitionCam;
                
                // Both direct: the target is reached in a single step and a single wait.
                if(sectorDirect && camDirect)
                {
                    currentSector = sectorIndex;
                    currentCam = transitionCam;
                }
                else if (this.data.currentSector != sectorIndex)
                {
                    
                    //if we want to travel sectors directly, we set it to seek
                    if (sectorDirect)
                    {
                        currentSector = sectorIndex;
                        // Going forward, a direct sector move enters the target sector at camera
                        // 0; later passes then step or jump to the target camera inside that
                        // sector.
                        if (sectorDiff > 0)
                        {
                            currentCam = 0;
                        }
                        else
                        {
                            // Going backwards, a direct move normally enters the target's last
                            // camera. A looped wrap from the last sector to sector 0 enters camera
                            // 0 instead, as if moving forward.
                            if (this.data.currentSector == this.arenaSettings.sectorCount - 1 && sectorIndex == 0 && isInLoop)
                            {
                                currentCam = 0;
                            }
                            else
                            {
                                currentCam = arenaSettings.sectorTransitions[currentSector].camTransitions.Count - 1;
                            }
                        }
                    }
                    else
                    {
                        if (sectorDiff > 0)
                        {
                            // Walking forward: first finish the remaining cameras of the current
                            // sector, then enter the next sector at camera 0, or at the target
                            // camera if that sector is the target and camDirect is set. Example:
                            // sector 0 has 3 cameras; from (0,1) towards sector 2 the steps are
                            // (0,2), (1,0), and so on.
                            if (arenaSettings.sectorTransitions[currentSector].camTransitions.Count - 1 != currentCam)
                            {
                                currentCam++;
                            }
                            else
                            {
                                currentSector++;
                                if (currentSector == sectorIndex && camDirect)
                                {
                                    currentCam = transitionCam;
                                }
                                else
                                {
                                    currentCam = 0;
                                }
                            }
                        }
                        else
                        {
                            // Walking backwards mirrors the forward case: step down to camera 0,
                            // then enter the previous sector at its last camera.
                            if (currentCam != 0)
                            {
                                currentCam--;
                            }
                            else
                            {
                                currentSector--;
                                if (currentSector == sectorIndex && camDirect)
                                {
                                    currentCam = transitionCam;
                                }
                                else
                                {
                                    currentCam = arenaSettings.sectorTransitions[currentSector].camTransitions.Count - 1;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //already in the target sector: jump to the target camera directly or step one camera towards it
                    if (camDirect)
                    {
                        currentCam = transitionCam;
                    }
                    else if (this.data.currentTransitionCam != transitionCam)
                    {
                        // Steps one camera towards the target inside the sector, in either
                        // direction.
                        if (currentCamDiff > 0)
                        {
                            currentCam++;
                        }
                        else
                        {
                            currentCam--;
                        }
                    }
                }

                // Called before MoveToPosition, so the blend lookup still sees the camera being
                // left and matches the pair actually being blended.
                var blendTime = GetBlendTime(currentSector, currentCam);
                
                MoveToPosition(currentSector, currentCam);
                
                if(currentSector == sectorIndex && currentCam == transitionCam)
                    goingOnFinalLeg = true;
                
                yield return new WaitForSeconds(blendTime);
                
                // The flag clears only after the last wait, so IsInTransition stays true through
                // the final blend and hold.
                if(goingOnFinalLeg)
                    data.isInTransit = false;
            }
        }
        
        /// <summary>
        /// Targets the last camera of the previous sector. From sector 0 it wraps to the last
        /// sector with a direct jump; for example, 4 sectors at sector 0 go to sector 3, last
        /// camera.
        /// </summary>
        public void MoveToPreviousSector()
        {
            // Stopping the walk leaves data on the last camera reached, so the new walk starts
            // from there.
            if(IsInTransition)
                StopAllCoroutines();
            
            int prevSector = 0;

            if (data.currentSector - 1 >= 0)
            {
                prevSector = data.currentSector - 1;
            }
            else
            {
                prevSector = arenaSettings.sectorTransitions.Count - 1;
            }

            bool sectorDirect = false;
            bool camDirect = false;
            
            // True only when wrapping backwards from sector 0, or when there is just one sector.
            if (prevSector == arenaSettings.sectorTransitions.Count - 1)
            {
                camDirect = true;
                sectorDirect = true;
            }
            
            MoveToSector(prevSector, arenaSettings.sectorTransitions[prevSector].camTransitions.Count - 1, sectorDirect, camDirect);
        }
        
        /// <summary>
        /// Targets the last camera of the next sector, wrapping to sector 0 after the last one.
        /// When the wrap happens with isInLoop, the sector change is direct; without a loop the
        /// walk goes backwards through every sector.
        /// </summary>
        public void MoveToNextSector()
        {
            if(IsInTransition)
                StopAllCoroutines();
            
            int nextSector = 0;

            if (data.currentSector + 1 < arenaSettings.sectorTransitions.Count)
            {
                nextSector = data.currentSector + 1;
            }
            else
            {
                nextSector = 0;
            }

            bool sectorDirect = false;
            bool camDirect = false;
            
            if (nextSector == 0 && isInLoop)
            {    
                sectorDirect = true;
            }

            MoveToSector(nextSector, arenaSettings.sectorTransitions[nextSector].camTransitions.Count - 1, sectorDirect, camDirect);
        }
        
        /// <summary>
        /// Moves one camera back with direct jumps. At camera 0 it crosses to the previous sector's
        /// last camera, and from (0,0) it wraps to the last camera of the last sector.
        /// </summary>
        public void MoveToPrevCamera()
        {
            if(IsInTransition)
                StopAllCoroutines();
            
            int prevSector = 0;
            int prevCam = 0;
            
            if (data.currentTransitionCam == 0)
            {
                if (data.currentSector - 1 >= 0)
                {
                    prevSector = data.currentSector - 1;
                    prevCam = arenaSettings.sectorTransitions[data.currentSector - 1].camTransitions.Count - 1;
                }
                else
                {
                    prevSector = arenaSettings.sectorTransitions.Count - 1;
                    prevCam = arenaSettings.sectorTransitions[arenaSettings.sectorTransitions.Count - 1].camTransitions.Count - 1;
                }
            }
            else
            {
                prevSector = data.currentSector;
                prevCam = data.currentTransitionCam - 1;
            }
            
            MoveToSector(prevSector, prevCam, true, true);
        }
        
        /// <summary>
        /// Moves one camera forward with direct jumps. After a sector's last camera it crosses to
        /// camera 0 of the next sector, and after the last sector it wraps to (0,0).
        /// </summary>
        public void MoveToNextCamera()
        {
            if(IsInTransition)
                StopAllCoroutines();
            
            int nextSector = 0;
            int nextCam = 0;
            
            if (arenaSettings.sectorTransitions[data.currentSector].camTransitions.Count - 1 == data.currentTransitionCam)
            {
                if (data.currentSector + 1 < arenaSettings.sectorTransitions.Count)
                {
                    nextSector = data.currentSector + 1;
                    nextCam = 0;
                }
                else
                {
                    nextSector = 0;
                    nextCam = 0;
                }
            }
            else
            {
                nextSector = data.currentSector;
                nextCam = data.currentTransitionCam + 1;
            }
            
            MoveToSector(nextSector, nextCam, true, true);
        }

        public void MoveToDefaultPosition()
        {
            // Sector 0's last camera, reached step by step within the sector. From fresh data at
            // camera 0 with three cameras, the steps activate camera 1 and then camera 2.
            MoveToSector(0, arenaSettings.sectorTransitions[0].camTransitions.Count - 1, true, false);
        }
        #endregion
    }
}
