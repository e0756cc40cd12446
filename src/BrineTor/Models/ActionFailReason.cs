/*
 * Bit flags for why an action can't go ahead; several reasons can be OR-ed together. None,
 * Success, NoFail, OK and CanUpgrade are all zero, so they are equal.
 */
using System;

namespace BrineTor.Models
{
	[Flags]
	public enum ActionFailReason
	{
		None = 0,
		Success = None,
		NoFail = None,
		OK = None,
		CanUpgrade = None,
		NotEnoughWorker = 1 << 0,
		NotEnoughItem = 1 << 1,
		NotEnoughCoin = 1 << 2,
		NotEnoughGem = 1 << 3,
		NotEnoughLevel = 1 << 4,
		NoFreeSlot = 1 << 5,
		NoFreeSlotUnlock = 1 << 6,
		EventIsRunning = 1 << 7,
		MaxRating = 1 << 8,
		NotAvailable = 1 << 9,
		NoAdjacentTileGroup = 1 << 10,
	}
}
