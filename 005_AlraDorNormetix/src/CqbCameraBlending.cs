using Cinemachine;
using UnityEngine;
using Sirenix.Serialization;

namespace AlraDor.Normetix
{
    /// <summary>
    /// One sector's transition: the camera and aim tracks, the cart that marks the aim point, the
    /// duration, and the normalized curves that map blend progress to track position.
    /// </summary>
    [System.Serializable]
    public class CqbCameraBlend : OdinSerializeAttribute
    {
        public string Identifier;
            
        public CinemachineSmoothPath cameraPath;
        public CinemachineSmoothPath aimPath;
            
        public CinemachineDollyCart aimPointCart;
            
        /// <summary>
        /// The spline controller divides by this duration.
        /// </summary>
        [Min(0)] public float blendDuration = 1;
            
        public AnimationCurve cameraCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve aimMovementCurve = AnimationCurve.Linear(0, 0, 1, 1);

        /*
         * This overrides aim movement with a custom animation curve. The animation determines
         * if the aim movement will start at the end or at the start of travel
         */
        public bool useAimPointTransition = true;
        public float aimPointTransitionTime = 0.25f;
        public AnimationCurve aimOverrideCurve = AnimationCurve.Linear(0, 0, 1, 1);
    }

    public class CqbSpecialBlendData
    {
        public bool isReversed;
        public bool liftAimOverride;
        /// <summary>
        /// Multiplies the blend's elapsed time; 1 is real time.
        /// </summary>
        public float speed = 1;
    }
    
    //holds data for individual blends
    public class BlendCompleteData
    {
        /*
         * This data is for transition on which the blend will operate.
         * This data came from SO that sectors and transitions within sector hold.
         */
        public CqbCameraBlend blend;
        
        //this holds special data for this blend.
        public CqbSpecialBlendData specialData;

        public BlendCompleteData()
        {
            specialData = new CqbSpecialBlendData();
        }
        
        /// <summary>
        /// A reversed blend runs its curves from 1 back to 0.
        /// </summary>
        public static BlendCompleteData ConstructBlendData(CqbCameraBlend blend, float speed = 1, bool isReversed = false)
        {
            return new BlendCompleteData()
            {
                blend = blend,
                specialData =
                {
                    speed = speed,
                    isReversed = isReversed
                }
            };
        }
    }

}
