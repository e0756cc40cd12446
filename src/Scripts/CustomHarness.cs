using System;
using UnityEngine;

/// <summary>
/// A harness whose spots are placed transforms of the structure's art, entered through its Entrance.
/// </summary>
public class CustomHarness : Harness
{
	public Transform[] CustomPositions = new Transform[1];
	public Transform Entrance;

	public override int MaxPositions
	{
		get { return base.MaxPositions; }
		set
		{
			// The array only grows. Lowering MaxPositions keeps the spots beyond it.
			base.MaxPositions = value;
			if (CustomPositions.Length < value)
			{
				Array.Resize(ref CustomPositions, value);
			}
		}
	}

	public override Vector3 GetSlotPosition(int index)
	{
		// An unset spot falls back to the structure's own position. An index past the array
		// throws.
		var spot = CustomPositions[index];
		return spot != null ? spot.position : transform.position;
	}

	public Vector3 GetEntrancePosition()
	{
		return Entrance != null ? Entrance.position : transform.position;
	}
}
