// Stand-in for Cinemachine.CinemachineDollyCart (Cinemachine 2): moves along its path at its speed each frame.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineDollyCart : MonoBehaviour
    {
        public enum UpdateMethod
        {
            Update
        }

        public CinemachinePathBase m_Path;
        public UpdateMethod m_UpdateMethod = UpdateMethod.Update;
        public CinemachinePathBase.PositionUnits m_PositionUnits = CinemachinePathBase.PositionUnits.Distance;
        public float m_Speed;
        public float m_Position;

        /// <summary>
        /// Unlike Cinemachine, this sets no rotation and never clamps or loops m_Position to the
        /// path.
        /// </summary>
        private void Update()
        {
            m_Position += m_Speed * Time.deltaTime;
            if (m_Path != null)
            {
                transform.position = m_Path.EvaluatePositionAtUnit(m_Position, m_PositionUnits);
            }
        }
    }
}
