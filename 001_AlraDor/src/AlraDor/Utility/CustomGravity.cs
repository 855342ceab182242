using UnityEngine;

namespace AlraDor.Utility
{
    [RequireComponent(typeof(Rigidbody))]
    public class CustomGravity : MonoBehaviour
    {
        public bool useCustomGravity = false;
        public float gravityScale = 1.0f;
        public static float globalGravity = -9.81f;
        private Rigidbody m_rb;

        private void OnEnable()
        {
            m_rb = GetComponent<Rigidbody>();
            // Built-in gravity goes off even when useCustomGravity is false, leaving the body with
            // no gravity at all.
            m_rb.useGravity = false;
        }

        private void FixedUpdate()
        {
            if (!useCustomGravity)
            {
                return;
            }

            // This is independent of mass: scale 2 gives (0, -19.62, 0) m/s².
            Vector3 gravity = globalGravity * gravityScale * Vector3.up;
            m_rb.AddForce(gravity, ForceMode.Acceleration);
        }
    }
}
