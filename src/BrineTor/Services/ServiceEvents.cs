/*
 * Event argument types that carry data from services to listeners: a character action's earnings
 * in coin, gems, XP and items, a facility's updated structure, a factory item's XP, an item
 * requirement update, a changed item quantity and a rejected order. Two of the classes are
 * declared in the global namespace, outside BrineTor.Services.
 */
using System;
using System.Collections.Generic;
using BrineTor.Models;

namespace BrineTor.Services
{
	public class UserCharacterActionFinishedEventArgs : EventArgs
	{
		public int UserCharacterId {get; set;}
		
		public int EarnCoin {get;set;}
		
		public int EarnGem {get;set;}
		
		public int EarnXp {get;set;}
		
		/// <summary>
		/// Has no initializer, so it stays null unless the sender assigns a list.
		/// </summary>
		public List<EarnItemObject> EarnItemObjectList {get;set;}
	}
}

public class FacilityEventUpdatedEventArgs : EventArgs
{
	public UserStructureObject UserStructureObject {get;set;}
}

public class UserFactoryItemUpdatedEventArgs : EventArgs
{
	public int UserStructureId {get;set;}
	public int EarnXp {get;set;}
}

namespace BrineTor.Services
{
	public class UpdateBuildPanelItemRequirementEventArgs : EventArgs
	{
		public UserItemObject UserItemObject {get;set;}
	}
	
	public class UserItemQuantityChangedEventArgs : EventArgs
	{
		public int ItemId {get;set;}
	}
	
	public class UserItemOrderRejectedEventArgs : EventArgs
	{
		public int UserCharacterId {get;set;}
	}
}
