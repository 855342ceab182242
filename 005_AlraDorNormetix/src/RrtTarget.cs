/*
 * A rail target that takes a set number of hits and tips its anchor down once destroyed. Activate
 * arms it with a hit count, and TargetDestroyed disables it, stops its rail motion and starts a
 * 0.2-second tipping animation. SetupForAnalysis returns the anchor to its starting pose.
 */
using AlraDor.NormetixCore;
using AlraDor.Utility;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class RrtTarget : AlraDor.NormetixCore.TargetBase
    {
        [SerializeField] public GameObject visualBody = null;
        [SerializeField] public GameObject anchor = null;
        
        [SerializeField] public GameObject vCamLookAt = null;
        [SerializeField] public GameObject vCamFollow = null;

        public RrtRail.RrtRailObject railObject;
        
        /// <summary>
        /// Set by Activate and lowered by RrtManager.OnTargetHit, which destroys the target when
        /// this reaches zero.
        /// </summary>
        public int remainingHits;
        public bool isActive;
        public bool isMovingDown;

        private bool movedHits = false;

        
        private const float TRANSIT_TIME = 0.2f;
        private float timeFromTransitStart;

        public void Update()
        {
            if (isMovingDown)
            {
                timeFromTransitStart += Time.deltaTime;
                // The x angle runs from 180 to 270 over TRANSIT_TIME; halfway, at 0.1 seconds, it
                // is 225.
                anchor.transform.rotation = Quaternion.Euler(360f-Mathf.Lerp(180, 90, timeFromTransitStart / TRANSIT_TIME), 0f, 180);
                
                if (TRANSIT_TIME <= timeFromTransitStart)
                {
                    isMovingDown = false;
                    // This snaps to the end pose, since the last frame's time ratio can pass 1.
                    anchor.transform.rotation = Quaternion.Euler(-90f, 0f, 180);
                }
            }
        }



        public void SetupForAnalysis()
        {
            isMovingDown = false;
                anchor.transform.rotation = Quaternion.Euler(180, 0f, 180);
        }

        public void Activate(int hitEndurance)
        {
            canBeHit = true;
            isActive = true;
            this.remainingHits = hitEndurance;
        }

        /// <summary>
        /// Marking the rail object inactive makes RrtRail.Update stop moving the target, and
        /// disabling the collider stops further hits.
        /// </summary>
        public void TargetDestroyed()
        {
            isActive = false;
            canBeHit = false;
            isMovingDown = true;
            railObject.isActive = false;
            timeFromTransitStart = 0;
            
            visualBody.GetComponent<Collider>().enabled = false;
        }

        public void Show()
        {
            visualBody.GetComponent<MeshRenderer>().enabled = true;
            visualBody.GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Only the first call does work: it reparents every RrtAnalysisObject found among the
        /// children directly under this target.
        /// </summary>
        internal void MoveHitsToTopLevel()
        {
            if (movedHits) return;

            movedHits = true;
            
            var list = transform.GetComponentsInAllChildren<RrtAnalysisObject>();
            
            list.ForEach(x=>x.transform.parent = transform);
        }
    }
}
