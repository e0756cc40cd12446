/*
 * Event argument types for structure events: a structure being built, a structure action finishing
 * with its rating and earnings, currency spent on a structure, a tile group unlocking, tutorial
 * and level-up updates, and vehicle or guest spawns. Each is a plain data holder that the raising
 * code fills in.
 */
using System;
using System.Collections.Generic;
using BrineTor.Models;

namespace BrineTor.Services
{
	public class StructureBuiltEventArgs : EventArgs
	{
		public int StructureId {get;set;}
	}

	public class UserStructureActionFinishedEventArgs : EventArgs
	{
		public int UserStructureId {get;set;}

		public int Rating {get;set;}

		public int EarnCoin {get;set;}
		
		public int EarnGem {get;set;}
		
		public int EarnXp {get;set;}

		public List<EarnItemObject> EarnItemObjectList {get;set;}

		/// <summary>
		/// The action type is carried as free text rather than a typed value.
		/// </summary>
		public string StructureActionType {get;set;}
	}

	public class UserStructureCurrencySpentEventArgs : EventArgs
	{
		public int UserStructureId {get;set;}

		public int Amount {get; set;}

		public string CurrencyType {get;set;}
	}

	public class UserTileGroupUnlockedEventArgs : EventArgs
	{
		public int TileGroupId {get;set;}
		public int EarnXp {get;set;}
		/// <summary>
		/// Ids of tile groups listed as adjacent to the unlocked group; null unless the sender sets
		/// it.
		/// </summary>
		public int[] AdjacentTileGroupIdList {get;set;}
	}

	public class TutorialUpdatedEventArgs : EventArgs
	{
		public TutorialDialogObject TutorialDialogObject {get;set;}
	}

	public class UserLevelUpEventArgs : EventArgs
	{
		/// <summary>
		/// These three members are public fields, unlike the auto properties in the other argument
		/// classes here.
		/// </summary>
		public UserLevelRewardObject UserLevelRewardObject;
		public List<LevelUpPanelItemObject> LevelUpPanelRewardObjectList;
		public List<LevelUpPanelItemObject> LevelUpPanelUnlockItemObjectList;
	}

	public class VehicleSpawnedEventArgs : EventArgs
	{
		public UserVehicleObject UserVehicleObject {get;set;}

		public bool Animate {get;set;}
	}

	/// <summary>
	/// Carries no data; raising the event is the whole signal.
	/// </summary>
	public class GuestSpawnedEventArgs : EventArgs
	{
	}
}
