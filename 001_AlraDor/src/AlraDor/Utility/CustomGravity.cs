/*
 * Applies a per-body gravity as a constant acceleration in FixedUpdate, replacing Unity's built-in
 * gravity for bodies that opt in; globalGravity is static and so shared by every instance.
 */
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
            // Custom gravity replaces the built-in one; a body that doesn't use it keeps its own setting.
            if (useCustomGravity)
            {
                m_rb.useGravity = false;
            }
        }

        private void FixedUpdate()
        {
            if (!useCustomGravity)
            {
                return;
            }

            // ForceMode.Acceleration ignores mass: with gravityScale 2, every body gets 2 × -9.81
            // = -19.62 along y.
            Vector3 gravity = globalGravity * gravityScale * Vector3.up;
            m_rb.AddForce(gravity, ForceMode.Acceleration);
        }
    }
}
