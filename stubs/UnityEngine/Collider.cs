// Stand-in for UnityEngine.Collider and BoxCollider (Unity engine): ray tests on boxes.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        internal virtual Vector3 LocalSize => Vector3.one;

        // The world-aligned box around the collider's local box.
        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            min = Vector3.one * float.PositiveInfinity;
            max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = transform.TransformPoint(Vector3.Scale(corner, LocalSize));
                for (int k = 0; k < 3; k++)
                {
                    min[k] = Mathf.Min(min[k], p[k]);
                    max[k] = Mathf.Max(max[k], p[k]);
                }
            }
        }

        /// <summary>
        /// Compares world-aligned bounds, so rotated boxes can report contact where Unity's
        /// physics, which tests the boxes themselves, finds none.
        /// </summary>
        internal bool Overlaps(Collider other)
        {
            WorldBox(out Vector3 aMin, out Vector3 aMax);
            other.WorldBox(out Vector3 bMin, out Vector3 bMax);
            for (int k = 0; k < 3; k++)
            {
                if (aMax[k] < bMin[k] || bMax[k] < aMin[k]) return false;
            }
            return true;
        }

        // Ray against the collider's local box; hits only from outside, like the engine.
        internal bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 max = LocalSize * 0.5f, min = -max;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                enter = Mathf.Max(enter, t1);
                exit = Mathf.Min(exit, t2);
            }
            if (enter > exit || enter < 0f) return false;
            hit = new RaycastHit { collider = this, distance = enter, point = ray.origin + ray.direction * enter };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalSize => size;
    }
}
