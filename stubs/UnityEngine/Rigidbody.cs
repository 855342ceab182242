// Stand-in for UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints, joints and Collision (Unity engine): velocity and gravity in the fixed step.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        private Vector3 m_PendingVelocity;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: m_PendingVelocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: m_PendingVelocity += force * Time.fixedDeltaTime; break;
                default: m_PendingVelocity += force / mass; break;
            }
        }

        // One physics step: a joint holds the body until the step's force exceeds its break force.
        internal void Step(float dt)
        {
            Vector3 dv = m_PendingVelocity;
            m_PendingVelocity = Vector3.zero;
            if (isKinematic) return;
            Joint joint = GetComponent<Joint>();
            if (joint != null)
            {
                if ((dv * mass / dt).magnitude <= joint.breakForce)
                {
                    velocity = Vector3.zero;
                    return;
                }
                Object.Destroy(joint);
            }
            velocity += dv + (useGravity ? Physics.gravity * dt : Vector3.zero);
            Vector3 v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            transform.position += v * dt;
            angularVelocity *= 1f / (1f + dt * angularDrag);
            if (angularVelocity.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * 57.29578f, angularVelocity.normalized) * transform.rotation;
            }
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float massScale { get; set; } = 1f;
        public float connectedMassScale { get; set; } = 1f;
        public bool enableCollision { get; set; }
        public bool enablePreprocessing { get; set; } = true;
    }

    public class FixedJoint : Joint
    {
    }

    public class CharacterJoint : Joint
    {
        public bool enableProjection { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
