// Stand-in for Cinemachine.CinemachinePathBase and CinemachineSmoothPath (Cinemachine 2): a path through waypoints, straight between them.
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public enum PositionUnits
        {
            PathUnits,
            Distance,
            Normalized
        }

        public abstract Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units);
    }

    public class CinemachineSmoothPath : CinemachinePathBase
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
        }

        public Waypoint[] m_Waypoints = new Waypoint[0];

        /// <summary>
        /// Interpolates in straight lines between waypoints, where Cinemachine follows a smooth
        /// Bezier curve through them, so points between waypoints differ; positions past either end
        /// clamp to it.
        /// </summary>
        public override Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units)
        {
            int last = m_Waypoints.Length - 1;
            if (last < 0)
            {
                return transform.position;
            }
            float u = pos;
            if (units != PositionUnits.PathUnits)
            {
                float length = 0f;
                for (int i = 0; i < last; i++)
                {
                    length += Segment(i);
                }
                float distance = units == PositionUnits.Normalized ? pos * length : pos;
                u = last;
                for (int i = 0; i < last; i++)
                {
                    float segment = Segment(i);
                    if (distance <= segment)
                    {
                        u = i + (segment > 0f ? Mathf.Max(distance, 0f) / segment : 0f);
                        break;
                    }
                    distance -= segment;
                }
            }
            u = Mathf.Clamp(u, 0f, last);
            int from = Math.Min((int)u, Math.Max(last - 1, 0));
            int to = Math.Min(from + 1, last);
            return transform.TransformPoint(Vector3.LerpUnclamped(m_Waypoints[from].position, m_Waypoints[to].position, u - from));
        }

        private float Segment(int i)
        {
            return Vector3.Distance(m_Waypoints[i].position, m_Waypoints[i + 1].position);
        }
    }
}
