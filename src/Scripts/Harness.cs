/*
 * Base for a structure's character spots. Subclasses say where slot N lies, and this class tracks
 * which game object holds each slot index. OccupySlot takes a slot only if it is in range and
 * either free or already held by the same occupant. Static dictionaries map each structure to its
 * one registered worker harness and one guest harness.
 */
using System.Collections.Generic;
using BrineTor.Models;
using UnityEngine;

/// <summary>
/// The spots of a structure where characters stand, one character a spot. Each structure's worker and guest
/// harnesses are registered by structure for the AI to find.
/// </summary>
public abstract class Harness : MonoBehaviour
{
	public static readonly Dictionary<UserStructureObject, Harness> WorkerHarnessDictionary = new Dictionary<UserStructureObject, Harness>();
	public static readonly Dictionary<UserStructureObject, Harness> GuestHarnessDictionary = new Dictionary<UserStructureObject, Harness>();

	private readonly Dictionary<int, GameObject> _Occupants = new Dictionary<int, GameObject>();

	public UserStructureObject UserStructureObject;
	public bool RotatesWithObject;

	public virtual int MaxPositions { get; set; }

	public abstract Vector3 GetSlotPosition(int index);

	#region Slots

	public bool OccupySlot(GameObject occupant, int index)
	{
		GameObject current;
		// With MaxPositions 3, index 3 fails, and index 1 held by another object fails. Retaking
		// one's own slot succeeds.
		if (index < 0 || index >= MaxPositions || (_Occupants.TryGetValue(index, out current) && current != occupant))
		{
			return false;
		}
		_Occupants[index] = occupant;
		return true;
	}

	public void Vacate(GameObject occupant)
	{
		// Iterates over a copy because removing from a dictionary while enumerating it throws.
		// Every slot the occupant holds is freed.
		foreach (var pair in new List<KeyValuePair<int, GameObject>>(_Occupants))
		{
			if (pair.Value == occupant)
			{
				_Occupants.Remove(pair.Key);
			}
		}
	}

	public bool HasOccupiedSlot()
	{
		return _Occupants.Count > 0;
	}

	#endregion

	#region Registration

	public void AddToWorkerHarnessDictionary()
	{
		// A later harness for the same structure replaces the earlier one.
		WorkerHarnessDictionary[UserStructureObject] = this;
	}

	public void RemoveFromWorkerHarnessDictionary()
	{
		Remove(WorkerHarnessDictionary);
	}

	public void AddToGuestHarnessDictionary()
	{
		GuestHarnessDictionary[UserStructureObject] = this;
	}

	public void RemoveFromGuestHarnessDictionary()
	{
		Remove(GuestHarnessDictionary);
	}

	private void Remove(Dictionary<UserStructureObject, Harness> dictionary)
	{
		Harness registered;
		// Removes the entry only if this harness is still the registered one, so a replaced
		// harness cannot unregister its replacement.
		if (UserStructureObject != null && dictionary.TryGetValue(UserStructureObject, out registered) && registered == this)
		{
			dictionary.Remove(UserStructureObject);
		}
	}

	#endregion
}
