using System.Linq;
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Independent
{
	/// <summary>
	/// Class that controls the ragdoll state of a given ragdoll on a character
	/// </summary>
	public class RagdollController : MonoBehaviour
	{
		/// <summary>
		/// When a flag is false that component group is left as it is on every state change.
		/// </summary>
		[SerializeField] private bool disableRigidbodies = true;
		[SerializeField] private bool disableColliders = true;
		[SerializeField] private bool disableJoints = true;
		
		[SerializeField] private Animator animator;
		[SerializeField] private bool initialState;
		
		private Rigidbody[] rbs;
		private Collider[] colliders;
		private CharacterJoint[] joints;

		/// <summary>
		/// Awake function to locate all ragdoll components and disable/enable ragdoll
		/// </summary>
		private void Awake()
		{
			LocateComponents();
			// Applies initialState at startup so the animator and physics never both drive the
			// bones.
			SetRagdollState(initialState);
		}

		/// <summary>
		/// Locate all ragdoll components in children transform
		/// </summary>
		private void LocateComponents()
		{ 
			// Collects components from every child once; parts added later are not switched.
			rbs = transform.GetComponentsInAllChildren<Rigidbody>().ToArray();
			colliders = transform.GetComponentsInAllChildren<Collider>().ToArray();
			joints = transform.GetComponentsInAllChildren<CharacterJoint>().ToArray();
		}

		public void DisableRagdoll()
		{
			SetRagdollState(false);
		}
		public void EnableRagdoll()
		{
			SetRagdollState(true);
		}
		/// <summary>
		/// Changes over all ragdoll components
		/// </summary>
		/// <param name="newState">New ragdoll state</param>
		public void SetRagdollState(bool newState)
		{
			// The animator must be off while ragdolling, otherwise it overwrites the physics pose
			// each frame.
			animator.enabled = !newState;

			if (disableRigidbodies) {
				foreach (Rigidbody rigidbody in rbs)
				{
					rigidbody.useGravity = newState;
					// Kinematic bodies follow the animated bones; non-kinematic ones fall under
					// gravity.
					rigidbody.isKinematic = !newState;
				}
			}
			
			if (disableColliders) {
				foreach (Collider collider in colliders)
				{
					collider.enabled = newState;
				}
			}
			
			if (disableJoints) {
				foreach (CharacterJoint joint in joints)
				{
					joint.enableCollision = newState;
					joint.enablePreprocessing = newState;
					joint.enableProjection = newState;
				}
			}
		}
	}
}
