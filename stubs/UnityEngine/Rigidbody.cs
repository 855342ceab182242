// Stand-in for UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints, joints and Collision (Unity engine): velocity and gravity in the fixed step.
namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5,
        Impulse = 1
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeRotationY = 32
    }

    public class Rigidbody : Component
    {
        private Vector3 m_PendingVelocity;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// Stored but never used in Step; Unity keeps the body from turning about frozen axes.
        /// </summary>
        public RigidbodyConstraints constraints { get; set; }

        // Unit mass: an impulse changes the velocity by itself, an acceleration over one fixed step.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            m_PendingVelocity += mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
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
                // A joint here pins the body in place and ignores connectedBody and the joint's
                // kind; in Unity the body stays tied to its connected body and can still move.
                if ((dv / dt).magnitude <= joint.breakForce)
                {
                    velocity = Vector3.zero;
                    return;
                }
                Object.Destroy(joint);
            }
            velocity += dv + (useGravity ? Physics.gravity * dt : Vector3.zero);
            transform.position += velocity * dt;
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
