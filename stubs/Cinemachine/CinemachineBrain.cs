// Stand-in for Cinemachine.CinemachineBrain, CinemachineBlendDefinition and CinemachineBlenderSettings (Cinemachine 2): each frame the camera takes the place of the live virtual camera (a cut, no blending); blend settings kept as given.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition { m_Style = CinemachineBlendDefinition.Style.EaseInOut, m_Time = 2f };

        /// <summary>
        /// Picks the most recently enabled camera and cuts to it, ignoring priority and
        /// m_DefaultBlend, whereas Cinemachine ranks cameras by priority and blends between them.
        /// </summary>
        private void LateUpdate()
        {
            CinemachineVirtualCamera live = FindObjectsOfType<CinemachineVirtualCamera>()
                .Where(c => c.enabled)
                .OrderByDescending(c => c.ActivationOrder)
                .FirstOrDefault();
            if (live == null)
            {
                return;
            }
            live.UpdateCameraState();
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut,
            EaseInOut,
            Linear
        }

        public Style m_Style;
        public float m_Time;

        public float BlendTime => m_Style == Style.Cut ? 0f : m_Time;
    }

    public class CinemachineBlenderSettings : ScriptableObject
    {
        [Serializable]
        public struct CustomBlend
        {
            public string m_From;
            public string m_To;
            public CinemachineBlendDefinition m_Blend;
        }

        public CustomBlend[] m_CustomBlends = new CustomBlend[0];
    }
}
