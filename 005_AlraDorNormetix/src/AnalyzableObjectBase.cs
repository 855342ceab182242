using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Base for a shot mark. Activate routes it either to the main registration event, which counts
    /// towards the analysis, or to the secondary event.
    /// </summary>
    public abstract class AnalyzableObjectBase : MonoBehaviour
    {
        /// <summary>
        /// Flag to whether or not this object was hit by the main line
        /// This should always be true if it is not an extra analyzable object
        /// </summary>
        public bool isFromMainCamera;
        
        /// <summary>
        /// Was it hit or not
        /// </summary>
        public bool isHit;
        
        /// <summary>
        /// When was this object hit
        /// </summary>
        public float timeWhenHit;

        /// <summary>
        /// How many points my this object
        /// Mandatory for each analyzable objects
        /// </summary>
        public int points;

        public ShootingHandler.ShootObject shootData;

    
        /// <summary>
        /// Static events, so subscribers must unsubscribe or they will outlive their scenes.
        /// </summary>
        public delegate void AnalyzableObjectRegistration(AnalyzableObjectBase sender);
        public static event AnalyzableObjectRegistration e_AnalyzableObjectRegistrationEvent;
        public static event AnalyzableObjectRegistration e_SecondaryAnalyzableObjectRegistartionEvent;

        private void OnDestroy()
		{
		}
		public void Activate()
        {
            // Only main-camera shots reach the analysis totals. OnActivate runs before the
            // registration event is raised.
            if(isFromMainCamera)
            {
                OnActivate();
                e_AnalyzableObjectRegistrationEvent?.Invoke(this);
                return;
            }

            e_SecondaryAnalyzableObjectRegistartionEvent?.Invoke(this);
            OnSecondaryHitActivation();

         
        }

        public virtual void OnSecondaryHitActivation()
        {

        }

        public virtual void OnActivate()
        {

        }
     
    }
}
