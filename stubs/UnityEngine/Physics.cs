// Stand-in for UnityEngine.Physics and RaycastHit (Unity engine): rays against colliders' boxes.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// Always the collider's own transform here; Unity gives the transform of the attached
        /// Rigidbody when the collider has one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>The nearest hit; objects on layer 2 (Ignore Raycast) are skipped.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            bool found = false;
            foreach (GameObject go in EngineHost.sceneObjects)
            {
                if (!go.activeInHierarchy || go.layer == 2) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled && c.Intersect(ray, out RaycastHit hit) && hit.distance <= maxDistance && (!found || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }
    }
}
