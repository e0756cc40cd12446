/*
 * Plain holder for camera-related values: target and look-at points, desired distance, rotation,
 * direction and position, plus an optional raycast hit and its distance.
 */
using UnityEngine;

namespace EvdaFen.Simulation
{
	public class CalculatedState
	{
		public Vector3 currentTargetPosition;
		public Vector3 lookAtPosition;
		public float desiredDistance;
		public Quaternion desiredRotation;
		public Vector3 desiredDirection;
		public bool hasCollisionHit;
		public RaycastHit collisionHit;
		public float hitDistance;
		public Vector3 cameraPosition;
		public Vector3 desiredPosition;
	}
}
