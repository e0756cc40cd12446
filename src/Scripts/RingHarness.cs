using UnityEngine;

/// <summary>
/// A harness whose spots lie evenly on a ring of PositionDistance around the structure.
/// </summary>
public class RingHarness : Harness
{
	public float PositionDistance;

	public override Vector3 GetSlotPosition(int index)
	{
		var forward = RotatesWithObject ? transform.forward : Vector3.forward;
		// Example: 4 positions give 0, 90, 180 and 270 degrees. Max keeps 0 positions from
		// dividing by zero.
		var angle = 360f * index / Mathf.Max(MaxPositions, 1);
		return transform.position + Quaternion.Euler(0f, angle, 0f) * forward * PositionDistance;
	}
}
