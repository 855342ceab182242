/*
 * Loops an object through an ordered list of transforms, pausing at each one. Update moves toward
 * the current target and, on arrival, advances to the next index (wrapping to the first) and
 * schedules canMove to return after a delay through WaitForAction. Activate and Deactivate start
 * and stop the loop, and the deactivated flag makes pending delayed callbacks respect a stop.
 */
using AlraDor.Utility;
using UnityEngine;

namespace AlraDor.Utility
{
	public class ObjectRepeatetMovement : MonoBehaviour
	{
		[Header("Transforms")]
		[SerializeField] private Transform[] _positions;

		[Space]
		[Header("Movement proparties")]
		[SerializeField] private int _startAtIndex;
		[SerializeField] private float _initialDelay;
		[SerializeField] private float _delayBetweenIterations;

		[SerializeField] private float _movementSpeed;
		[SerializeField] private float _rotationSpeeed;

		[Space]
		[Header("Constranis")]
		[SerializeField] private bool _movePosition;
		[SerializeField] private bool _rotate;
		[SerializeField] private bool _startOnAwake;

		private bool canMove;
		private bool deactivated;
		Transform currentTargetPos;
		private void Awake()
		{
			// An empty array or an out-of-range start index fails here in Awake rather than later
			// in Update.
			if (_positions.Length == 0)
			{
				throw new System.IndexOutOfRangeException();
			}
			currentTargetPos = _positions[_startAtIndex];
			if (_startOnAwake)
				canMove = true;
		}

		private void Update()
		{
			if (!canMove)
				return;
			if (_movePosition)
			{
				transform.position = Vector3.MoveTowards(transform.position, currentTargetPos.position, _movementSpeed * Time.deltaTime);
			}

			if (_rotate)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, currentTargetPos.rotation, _rotationSpeeed * Time.deltaTime);
			}

			// Arrival uses 0.05 units and 5 degrees, and a disabled axis counts as arrived. With
			// three points, reaching the last one wraps the target back to index 0.
			if (Vector3.Distance(transform.position, currentTargetPos.position) < 0.05f || !_movePosition)
			{
				if (!_rotate || Quaternion.Angle(transform.rotation, currentTargetPos.rotation) < 5)
				{
					if (currentTargetPos == _positions[_positions.Length - 1])
					{
						currentTargetPos = _positions[0];
					}
					else
					{
						// IndexOf returns the first match, so a transform listed twice always
						// resumes after its first slot.
						currentTargetPos = _positions[System.Array.IndexOf(_positions, currentTargetPos) + 1];
					}
					canMove = false;
					// A Deactivate during this pause keeps the object still when the delay ends.
					WaitForAction.ActionOverTime(_delayBetweenIterations, () => canMove = !deactivated);
				}
			}
		}

		internal void Activate(bool teleportToDefault = false)
		{
			if (teleportToDefault)
			{
				TeleportToDefault();
			}
			deactivated = false;
			WaitForAction.ActionOverTime(_initialDelay, () =>
			{
				canMove = !deactivated;
			});
		}

		internal void Deactivate()
		{
			canMove = false;
			deactivated = true;
		}

		internal void TeleportToDefault()
		{
			transform.position = _positions[_startAtIndex].position;
			transform.rotation = _positions[_startAtIndex].rotation;
		}
	}
}
