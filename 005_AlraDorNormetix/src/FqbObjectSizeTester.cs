/*
 * Measures a region of the main camera's view at a set distance and fills it with a thin scaled
 * plane. FindObjectProperPosition casts viewport rays through centred fractions of the screen
 * width and height and stores the four edge points. It drops marker objects on those points and
 * then calls ResizeObejcts to rebuild the plane between them. SpawnRealTargetHelper instead passes
 * the inspector sizes and targetCamera to FbqSizeManager and sizes the plane from its result. Only
 * one plane lives in body, and each rebuild destroys the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using static AlraDor.Normetix.FbqSizeManager;

namespace AlraDor.Normetix
{
    public class FqbObjectSizeTester : MonoBehaviour
    {
        /// <summary>
        /// World distance along each viewport ray at which the edge points are taken, through
        /// Ray.GetPoint.
        /// </summary>
        [SerializeField]
        [Range(0, 10)]
        private float distance = 5;

        /// <summary>
        /// Fraction of the viewport width spanned by the left and right edges.
        /// FindObjectProperPosition overwrites it with its argument.
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        private float currentSize = 5;

        /// <summary>
        /// Fraction of the viewport height spanned by the bottom and top edges. For example, 0.5
        /// puts them at viewport y 0.25 and 0.75.
        /// </summary>
        [SerializeField]
        [Range(0.01f, 1)]
        private float verticalSize = 0.5f;
        
        /// <summary>
        /// SpawnRealTargetHelper passes pWidth and pHeight as the first two arguments of
        /// FbqSizeManager.FindObjectProperPosition.
        /// </summary>
        [SerializeField]
        private float pWidth = 3;
        [SerializeField]
        private float pHeight = 2;

        /// <summary>
        /// Passed as rWidth and rHeight, the third and fourth arguments of that same query.
        /// </summary>
        [SerializeField]
        private float tWidth = 3;
        [SerializeField]
        private float tHeight = 2;

        [SerializeField]
        private GameObject edgeObject;
        
        [SerializeField]
        private GameObject plane;

        [SerializeField]
        private Camera targetCamera;

        /// <summary>
        /// World-space edge points set by FindObjectProperPosition and read by ResizeObejcts and
        /// OnDrawGizmos.
        /// </summary>
        [SerializeField]
        public Vector3 leftEdge = Vector3.zero;
        [SerializeField]
        public Vector3 rightEdge = Vector3.zero;
        [SerializeField]
        public Vector3 topEdge = Vector3.zero;
        [SerializeField]
        public Vector3 bottomEdge = Vector3.zero;

        /// <summary>
        /// Marker instances from the last FindObjectProperPosition call. Each call destroys them
        /// and replaces them.
        /// </summary>
        private List<GameObject> edgeObjects = new();

        private GameObject body;

        public void RedrawObjects()
        {
            // The RedrawObjects, ResizeObejcts and SpawnRealTargetHelper entry points do nothing
            // outside Play mode.
            if (!Application.isPlaying) return;
            FindObjectProperPosition(currentSize);
        }

        public void ResizeObejcts()
        {
            if (!Application.isPlaying) return;

            if (body != null)
                Destroy(body);

            // Centres the plane on the midpoint of the left and right edges and keeps the prefab's
            // rotation. Width is the sum of the absolute x values, which equals the left-to-right
            // span when the edges straddle x = 0: edges at -2 and 2 give a width of 4.
            body = Instantiate(plane, (leftEdge + rightEdge)/2, plane.transform.rotation);
            body.transform.localScale = new Vector3(
                Mathf.Abs(leftEdge.x) + Mathf.Abs(rightEdge.x),
                Mathf.Abs(topEdge.y) + Mathf.Abs(bottomEdge.y),
                0.01f
            );
        }

        public void FindObjectProperPosition(float size)
        {
            currentSize = size;
            // Margin on each side of the centre. A size of 0.6 gives x = 0.2, so the rays pass
            // through viewport x 0.2 and 0.8 at half height.
            float x = (1-currentSize) / 2;
            float y = (1-verticalSize) / 2;
            // Rays come from Camera.main, not the serialized targetCamera, so a camera tagged as
            // main must exist.
            leftEdge = Camera.main.ViewportPointToRay(new Vector3(x, 0.5f, 0)).GetPoint(distance);
            rightEdge = Camera.main.ViewportPointToRay(new Vector3(1-x, 0.5f, 0)).GetPoint(distance);
            bottomEdge = Camera.main.ViewportPointToRay(new Vector3(0.5f, y, 0)).GetPoint(distance);
            topEdge = Camera.main.ViewportPointToRay(new Vector3(0.5f, 1-y, 0)).GetPoint(distance);

            //debug
            foreach (var item in edgeObjects)
            {
                // Removes the old markers first so that only the four for the current edges
                // remain.
                Destroy(item);
            }
            edgeObjects.Clear();
            edgeObjects.Add(Instantiate(edgeObject, leftEdge, Quaternion.identity));
            edgeObjects.Add(Instantiate(edgeObject, rightEdge, Quaternion.identity));
            edgeObjects.Add(Instantiate(edgeObject, topEdge, Quaternion.identity));
            edgeObjects.Add(Instantiate(edgeObject, bottomEdge, Quaternion.identity));

            // Rebuilds the plane from the edges just computed.
            ResizeObejcts();
        }

        public void SpawnRealTargetHelper()
        {
            if (!Application.isPlaying) return;

            SpawnObjectBasedOnRealSize(tWidth, tHeight, pWidth, pHeight);
        }

        public void SpawnObjectBasedOnRealSize(float rWidth, float rHeight, float pWidth, float pHeight)
        {
            // Sets a static field, so this camera also becomes the one seen by every other user of
            // FbqSizeManager.
            FbqSizeManager.targetCamera = targetCamera;
            FbqSizeResult result = FbqSizeManager.FindObjectProperPosition(pWidth, pHeight, rWidth, rHeight);

            if (body != null)
                Destroy(body);

            // Centres the plane on the midpoint of the result's left and right edges, then moves
            // it one unit along world +Z.
            body = Instantiate(plane, (result.leftEdge + result.rightEdge)/ 2, plane.transform.rotation);
            body.transform.Translate(0, 0, 1, Space.World);
            body.transform.localScale = new Vector3(result.XScale, result.YScale, 0.01f);
        }
        /// <summary>
        /// Draws a red cross through the four stored edge points, in the editor as well as in Play
        /// mode.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(leftEdge, rightEdge);
            Gizmos.DrawLine(topEdge, bottomEdge);
        }
    }

}
