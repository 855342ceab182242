// Stand-in for Cinemachine.CinemachineVirtualCamera (Cinemachine 2): keeps its targets and pipeline components; places itself on its dolly track or follow target and aims at its look-at target.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        private static int s_ActivationCount;

        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }

        /// <summary>
        /// Components sit on the camera's own GameObject here, while Cinemachine keeps them on a
        /// hidden child object.
        /// </summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T existing = GetComponent<T>();
            return existing != null ? existing : gameObject.AddComponent<T>();
        }

        internal int ActivationOrder { get; private set; }

        private void OnEnable()
        {
            ActivationOrder = ++s_ActivationCount;
        }

        /// <summary>
        /// Ignores damping, body offsets and noise such as m_AmplitudeGain, all of which
        /// Cinemachine applies.
        /// </summary>
        internal void UpdateCameraState()
        {
            CinemachineTrackedDolly dolly = GetComponent<CinemachineTrackedDolly>();
            if (dolly != null && dolly.m_Path != null)
            {
                transform.position = dolly.m_Path.EvaluatePositionAtUnit(dolly.m_PathPosition, dolly.m_PositionUnits);
            }
            else if (Follow != null)
            {
                transform.position = Follow.position;
            }
            if (LookAt != null)
            {
                transform.LookAt(LookAt);
            }
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public CinemachinePathBase m_Path;
        public float m_PathPosition;
        public CinemachinePathBase.PositionUnits m_PositionUnits = CinemachinePathBase.PositionUnits.PathUnits;
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
    }
}
