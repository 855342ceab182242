/*
 * Converts a target's real size and distance into world-space edges seen through a projection
 * camera. GetTargetSize takes the angle the target subtends at its distance, reproduces that angle
 * at the projection distance, and divides by the projection width and height to get viewport
 * fractions. It then maps points around the viewport centre to world space, and FbqSizeResult
 * turns the edge pairs into scales. Both sizing methods share and fill one cached static camera.
 */
using System.Linq;
using UnityEngine;

namespace AlraDor.Normetix
{
    public static class FbqSizeManager
    {
        public static Camera targetCamera;

        //Currently does not consider target distance
        public static FbqSizeResult FindObjectProperPosition(float projectionWidth, float projectionHeight, float requiredRealWidth, float requiredRealHeight)
        {
            FbqSizeResult result = new FbqSizeResult();
            float xValue = requiredRealWidth / projectionWidth;
            float yValue = requiredRealHeight / projectionHeight;
            if (xValue > 1)
            {
                Debug.LogError("PROJECTION IS NOT WIDE ENOUGHT");
            }
            if (yValue > 1)
            {
                Debug.LogError("PROJECTION IS NOT HIGH ENOUGHT");
            }
            if (targetCamera == null)
            {
                targetCamera = Camera.main;
            }
            result.rightEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f + (xValue / 2f), 0.5f, 0));
            result.leftEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f - (xValue / 2f), 0.5f, 0));
            result.topEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f + (yValue / 2f), 0));
            result.bottomEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f - (yValue / 2f), 0));
            return result;
        }

        /// <summary>
        /// Full angle in radians subtended by a target of the given size at the given distance:
        /// 2·atan(size/2/distance).
        /// </summary>
        public static double GetAngle(double targetSize, double targetDistance)
        {
            return (System.Math.Atan(targetSize / 2d / targetDistance)) * 2d;
        }

        /// <summary>
        /// Returns 2·sin(angle/2)·projectionDistance. Example: size 1 at distance 10 gives an angle
        /// of about 0.0999 rad, and at projectionDistance 3 this gives about 0.2996.
        /// </summary>
        public static double GetTargetRealSize(double targetSize, double targetDistance, double projectionDistance)
        {
            return (System.Math.Sin(GetAngle(targetSize, targetDistance) / 2d)) * projectionDistance * 2d;
        }

        /// <summary>
        /// Looks up the camera tagged TargetCamera only when none is cached. A fraction such as 0.3
        /// on a 1.5 wide projection (0.2) becomes viewport x 0.4 and 0.6 around the centre, and the
        /// world points there give the edges.
        /// </summary>
        public static FbqSizeResult GetTargetSize(double rTargetWidth, double rTargetHeight, double targetDistance, double pWidth, double pHeight, double pDistance)
        {            
            if (targetCamera == null || targetCamera.gameObject == null)
            {
                targetCamera = GameObject.FindGameObjectsWithTag("TargetCamera").FirstOrDefault().GetComponent<Camera>();
            }          

            FbqSizeResult result = new FbqSizeResult();
            double targetXDistance = GetTargetRealSize(rTargetWidth, targetDistance, pDistance);
            double targetYDistance = GetTargetRealSize(rTargetHeight, targetDistance, pDistance);

            float xValue = (float)targetXDistance / (float)pWidth;
            float yValue = (float)targetYDistance / (float)pHeight;

            result.rightEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f + (xValue / 2f), 0.5f, 0));
            result.leftEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f - (xValue / 2f), 0.5f, 0));
            result.topEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f + (yValue / 2f), 0));
            result.bottomEdge = targetCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f - (yValue / 2f), 0));

            return result;
        }
    }

    public class FbqSizeResult
    {
        /// <summary>
        /// XScale and YScale are the absolute distances between opposite edges and are used
        /// directly as the target's local scale.
        /// </summary>
        public Vector3 rightEdge, leftEdge, topEdge, bottomEdge;
        public float XScale { get => Mathf.Abs(rightEdge.x - leftEdge.x); }
        public float YScale { get => Mathf.Abs(topEdge.y - bottomEdge.y); }
    }
}
