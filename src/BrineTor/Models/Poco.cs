/*
 * Holds data objects for characters, dialog, facility events, factory and fetcher slots, crafting,
 * special wine, structures, tutorials, achievements, action records and adventure slots, mostly as
 * subclasses of MvvmCross's MvxNotifyPropertyChanged. Many members are auto-properties that store
 * a value and raise nothing when assigned. Selected properties use a private backing field
 * instead: the setter returns early on an equal value, and otherwise stores it and calls
 * RaisePropertyChanged, so bound views hear only of real changes. Two getters derive a bare icon
 * name from a path, and objects nest through UserItemObject, UserCharacterObject and
 * ItemRequirementObject references.
 */
namespace BrineTor.Models
{
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using Cirrious.MvvmCross.ViewModels;

	/// <summary>
	/// Has only auto-properties, so although the class can raise change notifications, assigning
	/// any of these values notifies no listener. TutorialDialogObject builds on it.
	/// </summary>
	public class DialogCharacterObject : MvxNotifyPropertyChanged
	{
		public int CharacterId { get; set; }
		public string CharacterName { get; set; }
		public string CharacterType { get; set; }
		public string Gender { get; set; }
		
		public string BundleName { get; set; }
		public string PrefabPath { get; set; }
		public string Animation { get; set; }
		
		public int DialogOrder { get; set; }
		public int DialogGroupId { get; set; }
		public string DialogText { get; set; }
	}

	public class FacilityEventCharacterObject : MvxNotifyPropertyChanged
	{
		public int FacilityEventCharacterId { get; set; }
		public int FacilityEventId { get; set; }
		public string AssetBundleName { get; set; }
		public string PrefabPath { get; set; }
		public int EventSpot { get; set; }
	}

	public class FacilityEventObject : MvxNotifyPropertyChanged
	{
		public int FacilityEventId { get; set; }
		public int StructureId { get; set; }
		
		public string EventName { get; set; }
		public int Event { get; set; }
		public string IconPath { get; set; }
		public int UnlockLevel { get; set; }
		
		public int Period { get; set; }
		public string EarnType { get; set; }
		public int EarnAmount { get; set; }
	}

	/// <summary>
	/// Only UserFactorySlotId, UserItemObject, State, RemainCraftTime and TotalCraftTime notify on
	/// change. Slot and UnlockGem are plain auto-properties, so a view bound to them won't update
	/// if they are reassigned later.
	/// </summary>
	public class FactorySlotObject : MvxNotifyPropertyChanged
	{
		public int Slot { get; set; }
		public int UnlockGem { get; set; }
		
		private int _UserFactorySlotId;
		public int UserFactorySlotId
		{
			get {
				return _UserFactorySlotId;
			}
			set {
				// The guard skips the notification when the value is unchanged, so writing the
				// same id repeatedly causes no redundant view updates.
				if ( _UserFactorySlotId == value )
				{
					return;
				}
				
				// Stored before the notification, so a listener that reads UserFactorySlotId
				// inside its handler gets the new value, not the old one.
				_UserFactorySlotId = value;

				// The lambda names the property for MvvmCross, which turns it into the property
				// name carried by the event; unlike a string literal, it stays in step if the
				// property is renamed.
				RaisePropertyChanged( () => UserFactorySlotId );
			}
		}
		
		private UserItemObject _UserItemObject;
		public UserItemObject UserItemObject {
			get {
				return _UserItemObject;
			}
			set {
				// Compared with the == operator of UserItemObject; unless that type overloads it,
				// this is a reference comparison, so a different instance with equal contents
				// still raises a notification, while null replaced by null does not.
				if ( _UserItemObject == value )
				{
					return;
				}
				
				_UserItemObject = value;

				RaisePropertyChanged( () => UserItemObject );
			}
		}
		
		private string _State;
		public string State
		{
			get {
				return _State;
			}
			set {
				// String == compares text, not references, so assigning a new string with the same
				// characters raises nothing; null replaced by null is also treated as unchanged.
				if ( _State == value )
				{
					return;
				}
				
				_State = value;

				RaisePropertyChanged( () => State );
			}
		}
	
		/// <summary>
		/// RemainCraftTime and TotalCraftTime each notify on their own, so a view that shows
		/// progress from both may see one update before the other.
		/// </summary>
		private int _RemainCraftTime;
		public int RemainCraftTime {
			get {
				return _RemainCraftTime;
			}
			set {
				if ( _RemainCraftTime == value )
				{
					return;
				}
				
				_RemainCraftTime = value;

				RaisePropertyChanged( () => RemainCraftTime );
			}
		}
		
		private int _TotalCraftTime;
		public int TotalCraftTime {
			get {
				return _TotalCraftTime;
			}
			set {
				if ( _TotalCraftTime == value )
				{
					return;
				}
				
				_TotalCraftTime = value;

				RaisePropertyChanged( () => TotalCraftTime );
			}
		}
	} //FactorySlotObject

	/// <summary>
	/// Has plain auto-properties only, so a view bound to SlotState or to the reward values is not
	/// told when they change.
	/// </summary>
	public class FetcherItemObject : MvxNotifyPropertyChanged
	{
		public int RewardItemId { get; set; }
		public int RewardItemQuantity { get; set; }
		public int RewardXp { get; set; } 
		public int RewardCoins { get; set; }
		
		public int Slot { get; set; }
		public int UserFetcherId { get; set; }
		public string SlotState { get; set; }
		
		public int StructureId { get; set; }
		
		public UserItemObject RewardUserItemObject { get; set; }
		public ItemRequirementObject RequestItemRequirementObject { get; set; }
	} //FetcherItemObject

}

/// <summary>
/// Declared outside BrineTor.Models, in the global namespace. Unlike most types here, it does not
/// derive from MvxNotifyPropertyChanged, so it raises no change notifications. PurchaseCost is a
/// float while Amount is an int.
/// </summary>
public class IapProductObject
{
	public string CurrencyType { get; set; }
	public string Name { get; set; }
	public string Sku { get; set; }
	public string Description { get; set; }
	public string IconPath { get; set; }
	public string Bonus { get; set; }
	public int Amount { get; set; }
	public float PurchaseCost { get; set; }
}

namespace BrineTor.Models
{
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using Cirrious.MvvmCross.ViewModels;

	/// <summary>
	/// CraftPeriod and EarnXp notify on change; the recipe id, quantity, structure fields and item
	/// reference are plain auto-properties.
	/// </summary>
	public class ItemCraftRecipeObject : MvxNotifyPropertyChanged
	{
		private int _CraftPeriod;
		public int CraftPeriod {
			get {
				return _CraftPeriod;
			}
			set {
				if ( _CraftPeriod == value )
				{
					return;
				}
				
				_CraftPeriod = value;

				RaisePropertyChanged( () => CraftPeriod );
			}
		}
		
		private int _EarnXp;
		public int EarnXp {
			get {
				return _EarnXp;
			}
			set {
				if ( _EarnXp == value )
				{
					return;
				}
				
				_EarnXp = value;

				RaisePropertyChanged( () => EarnXp );
			}
		}
		
		public int ItemCraftRecipeId { get; set; }
		public int Quantity { get; set; }
		public int StructureId { get; set; }
		public string StructureIconPath { get; set; }
		/// <summary>
		/// Computed on every read from StructureIconPath, with no setter or notification of its
		/// own, so a view bound to it won't refresh when StructureIconPath changes.
		/// </summary>
		public string StructureIconName 
		{
			get {
				// Takes the text after the last '/', or the whole string if there is none. A null
				// StructureIconPath throws a NullReferenceException here, while an empty path or
				// one ending in '/' gives "".
				var lastName = StructureIconPath.Split('/').Last();
				// Keeps the text before the first '.', so "icons/structures/barrel.png" gives
				// "barrel" and "a/b.c.png" gives "b", not "b.c"; a name with no dot is returned
				// whole.
				return lastName.Split('.').First();
			}
		}
	
		public UserItemObject UserItemObject { get; set; }
	}

	public class EarnItemObject : MvxNotifyPropertyChanged
	{
		public int EarnQuantity { get; set; }
		public UserItemObject UserItemObject { get; set; }
	}

	/// <summary>
	/// Pairs an item with the quantity needed of it; FetcherItemObject uses it for its requested
	/// item.
	/// </summary>
	public class ItemRequirementObject : MvxNotifyPropertyChanged
	{
		public int RequireQuantity { get; set; }
		public UserItemObject UserItemObject { get; set; }
	}

	public class LevelUpPanelItemObject : MvxNotifyPropertyChanged
	{
		public int UserLevel { get; set; }
		
		public string ItemName { get; set; }
		public string ItemIconPath { get; set; }
		public int ItemQuantity { get; set; }
		
		public string StructureName { get; set; }
		public string StructureIconPath { get; set; }
	}


	/// <summary>
	/// Only ActionType raises change notifications. The reward, dealer, text and timer values,
	/// including RemainThinkingTime and RemainHaggleTime, are auto-properties, so a view bound to
	/// them is not told when they are reassigned.
	/// </summary>
	public class SpecialWineHaggleObject : MvxNotifyPropertyChanged
	{
		public int RewardGem { get; set; }
		public int RewardCoin { get; set; }
		public UserItemObject RewardItem { get; set; }
		
		public UserCharacterObject Dealer { get; set; }
		
		public UserItemObject UserWineItem { get; set; }
		public int RewardItemQuantity { get; set; }
		
		public string BubbleText { get; set; }
		public int RemainThinkingTime { get; set; }
		public int RemainHaggleTime { get; set; }
		
		private string _ActionType;
		public string ActionType {
			get {
				return _ActionType;
			}
			set {
				if ( _ActionType == value )
				{
					return;
				}
				
				_ActionType = value;

				RaisePropertyChanged( () => ActionType );
			}
		}
		
		public string RewardType { get; set; }
		public float LeaveChance { get; set; }
		public int HaggleTime { get; set; }
	}

	public class SpecialWineIngredientObject : MvxNotifyPropertyChanged
	{
		public int StructureId { get; set; }
		public string IngredientType { get; set; }
		public int Slot { get; set; }
	}

	public class SpecialWineObject : MvxNotifyPropertyChanged
	{
		public UserItemObject SpecialWineItem { get; set; }
		public bool IsCrafted { get; set; }
		public int RewardGem { get; set; }
		public bool HaveMaterial { get; set; }
	}

	/// <summary>
	/// Unlike its neighbours, it does not derive from MvxNotifyPropertyChanged, so it has no
	/// RaisePropertyChanged to call.
	/// </summary>
	public class SpecialWineItemRequirementObject
	{
		public int SpecialWineItemId { get; set; }
		public UserItemObject RequireItemObject { get; set; }
		
		public bool IsHidden { get; set; }
		public bool IsSpecialItem { get; set; }
	}

	/// <summary>
	/// Every property here has a guarded backing field, so each real change raises one notification
	/// naming that property. Setting all four raises up to four events, in assignment order.
	/// </summary>
	public class SpecialWineSlotObject : MvxNotifyPropertyChanged
	{
		private int _UserSpecialWineSlotId;
		public int UserSpecialWineSlotId 
		{
			get {
				return _UserSpecialWineSlotId;
			}
			set {
				if ( _UserSpecialWineSlotId == value )
				{
					return;
				}
				
				_UserSpecialWineSlotId = value;

				RaisePropertyChanged( () => UserSpecialWineSlotId );
			}
		}
		
		private int _StructureId;
		public int StructureId 
		{
			get {
				return _StructureId;
			}
			set {
				if ( _StructureId == value )
				{
					return;
				}
				
				_StructureId = value;

				RaisePropertyChanged( () => StructureId );
			}
		}
		
		private int _ItemId;
		public int ItemId 
		{
			get {
				return _ItemId;
			}
			set {
				if ( _ItemId == value )
				{
					return;
				}
				
				_ItemId = value;

				RaisePropertyChanged( () => ItemId );
			}
		}
		
		private int _Slot;
		public int Slot 
		{
			get {
				return _Slot;
			}
			set {
				if ( _Slot == value )
				{
					return;
				}
				
				_Slot = value;

				RaisePropertyChanged( () => Slot );
			}
		}
	}

	public class SpotAnimationObject : MvxNotifyPropertyChanged
	{
		public int SpotAnimationId { get; set; }
		public int StructureId { get; set; }
		public string SpotInfo { get; set; }
		public string Attachment { get; set; }
		public string BoneName { get; set; }
	}

	/// <summary>
	/// Name, type, cost, reward and icon values are auto-properties, while StructureCount,
	/// StructureMaxCount and LevelLocked notify so a view can track them. Nothing here derives
	/// LevelLocked from UnlockLevel or ties StructureCount to StructureMaxCount; callers set each
	/// one separately.
	/// </summary>
	public class StructureStatusObject : MvxNotifyPropertyChanged
	{
		public int StructureId { get; set; }
		public string StructureName { get; set; }
		public string StructureType { get; set; }
		public string Description { get; set; }
		public bool IsAnimalType { get; set; }
		
		/// <summary>
		/// The explicit zero equals the default int value, so a first assignment of 0 is seen as
		/// unchanged and raises no notification; the same holds for StructureMaxCount.
		/// </summary>
		private int _StructureCount = 0;
		public int StructureCount {
			get {
				return _StructureCount;
			}
			
			set {
				if (_StructureCount == value)
				{
					return;
				}
				
				_StructureCount = value;
				
				RaisePropertyChanged( () => StructureCount );
			}
		}
		
		private int _StructureMaxCount = 0;
		public int StructureMaxCount {
			get {
				return _StructureMaxCount;
			}
			
			set {
				if (_StructureMaxCount == value)
				{
					return;
				}
				
				_StructureMaxCount = value;
				
				RaisePropertyChanged( () => StructureMaxCount );
			}
		}
		
		public int UnlockLevel { get; set; }
		
		private bool _LevelLocked;
		public bool LevelLocked 
		{
			get {
				return _LevelLocked;
			}
			
			set {
				if ( _LevelLocked == value )
				{
					return;
				}
				
				_LevelLocked = value;
				
				RaisePropertyChanged( () => LevelLocked );
			}
		}
		
		public int ResortCapacity { get; set; }
		
		public int RequireCoin { get; set; }
		public int RequireGem { get; set; }
		public int RequirePeriod { get; set; }
		
		public int EarnXp { get; set; }
		public int EarnGem { get; set; }
		
		public int Rating { get; set; }
		
		public string IconPath { get; set; }
		/// <summary>
		/// Works like StructureIconName: "ui/icon/farm.png" gives "farm". A null IconPath throws on
		/// read, and the value is recomputed each time, with no notification when IconPath changes.
		/// </summary>
		public string IconName
		{
			get {
				var lastName = IconPath.Split('/').Last();
				return lastName.Split('.').First();
			}
		}
	} //StructureStatusObject

	/// <summary>
	/// Inherits every character and dialog property from DialogCharacterObject, and with it
	/// MvxNotifyPropertyChanged. Its own properties, including State, are plain auto-properties and
	/// raise no notifications.
	/// </summary>
	public class TutorialDialogObject : DialogCharacterObject
	{
		public string TutorialPrerequisite { get; set; }
		public string TutorialName { get; set; }
		public string NextTutorialName { get; set; }
		public int UnlockLevel { get; set; }
		public bool IsCheckPoint { get; set; }
		public bool FinishCloseDialog { get; set; }
		public string State { get; set; }
		public bool DuringTransition { get; set; }
	}

	/// <summary>
	/// The ids, names, reward values and the three platform achievement ids are auto-properties.
	/// Only UserAchievementId, CurrentProgress and State notify, so progress updates reach a bound
	/// view while changes to RemainTime and IsCountDown do not.
	/// </summary>
	public class UserAchievementObject : MvxNotifyPropertyChanged
	{
		public int AchievementId { get; set; }
		public int OrderId { get; set; }
		public string Name { get; set; }
		public int StarLevel { get; set; }
		public string ActionType { get; set; }
		public string ReferenceType { get; set; }
		public string TypeName { get; set; }
		public string Description { get; set; }
		public bool KeepRecord { get; set; }
		public int Amount { get; set; }
		public int Level { get; set; }
		public int GemReward { get; set; }
		public int LevelReward { get; set; }
		public int Period { get; set; }
		
		public string GoogleAchievementId { get; set; }
		public string AppleAchievementId { get; set; }
		public string AmazonAchievementId { get; set; }
		
		public string IconPath { get; set; }
		
		private int _UserAchievementId;
		public int UserAchievementId {
			get {
				return _UserAchievementId;
			}
			set {
				if ( _UserAchievementId == value )
				{
					return;
				}
				
				_UserAchievementId = value;

				RaisePropertyChanged( () => UserAchievementId );
			}
		}
		
		private int _CurrentProgress;
		public int CurrentProgress {
			get {
				return _CurrentProgress;
			}
			set {
				if ( _CurrentProgress == value )
				{
					return;
				}
				
				_CurrentProgress = value;

				RaisePropertyChanged( () => CurrentProgress );
			}
		}
		
		private string _State;
		public string State
		{
			get {
				return _State;
			}
			set {
				if ( _State == value )
				{
					return;
				}
				
				_State = value;

				RaisePropertyChanged( () => State );
			}
		}
		
		public int RemainTime { get; set; }
		
		public bool IsCountDown { get; set; }
	} //UserAchievementObject

	/// <summary>
	/// Holds counters as public fields rather than properties, so although the class derives from
	/// MvxNotifyPropertyChanged, writing to any of them raises no notification.
	/// </summary>
	public class UserActionRecordObject : MvxNotifyPropertyChanged
	{
		public int CraftedItemCount;
		public int ResourceCollected;
		public int CoinSpend;
		public int GemSpend;
		public int GuestItemServed;
		public int OrderBoardCompleteCount;
		public int ServingSpotCount;
		public int GemInstantBuyResource;
		public int GemSpeedup;
		/// <summary>
		/// This is the only long counter. An int counter here that is incremented past int.MaxValue
		/// (2,147,483,647) wraps to a negative number unless the code runs in a checked context.
		/// </summary>
		public long SesstionTime;
		public int SlotUnlock;
		public int StorageUpgrade;
		public int ResourceBuilt;
		public int DecorationBuilt;
		public int FactoryBuilt;
		public int AnimalBuilt;
		public int UsedStorage;
		public int TotalStorage;
		public int LandUnlock;
		public int CollectableCraftedItemCount;
		public int Coin;
		public int Gem;
		public int AchievementCompleteCount;
		public int IdleWorkerCount;
		public int WorkerCount;
		public int IdleServingSpotCount;
		public int CollectableResource;
		public int BuildingFactoryCount;
		public int CraftingFactoryCount;
		public int IdleFactoryCount;
		public int IdleGuestCount;
		public int RequestingGuestCount;
		public int SpecialWineCraftedCount;
		public int TrainOrderCompleteCount;
		public int Second;
		public bool IsSentSecondRecord;
		
		/// <summary>
		/// Starts as "n" on every new instance; nothing in this class changes it.
		/// </summary>
		public string Payer = "n";
		
		/// <summary>
		/// A new object for each record that callers can pass to lock to serialise updates to these
		/// fields. The class never locks on it itself, so any protection depends on every writer
		/// taking this same lock.
		/// </summary>
		public object UpdateLock = new object();
		
	}

	/// <summary>
	/// Every property except UnlockGem and StructureId is guarded and notifies on change, so slot,
	/// state, item, quantity and reward updates each reach a bound view. Assigning several in turn
	/// raises one event per changed value.
	/// </summary>
	public class UserAdventureSlotObject : MvxNotifyPropertyChanged
	{
		public int UnlockGem { get; set; }
		public int StructureId { get; set; }
		
		private int _UserAdventureSlotId;
		public int UserAdventureSlotId {
			get {
				return _UserAdventureSlotId;
			}
			set {
				if ( _UserAdventureSlotId == value )
				{
					return;
				}
				
				_UserAdventureSlotId = value;

				RaisePropertyChanged( () => UserAdventureSlotId );
			}
		}
		
		private int _UserStructureId;
		public int UserStructureId {
			get {
				return _UserStructureId;
			}
			set {
				if ( _UserStructureId == value )
				{
					return;
				}
				
				_UserStructureId = value;

				RaisePropertyChanged( () => UserStructureId );
			}
		}
		
		private int _Slot;
		public int Slot {
			get {
				return _Slot;
			}
			set {
				if ( _Slot == value )
				{
					return;
				}
				
				_Slot = value;

				RaisePropertyChanged( () => Slot );
			}
		}

		/// <summary>
		/// As in FactorySlotObject, the check uses UserItemObject's == operator, so replacing the
		/// item with a different instance notifies even if its contents match.
		/// </summary>
		private UserItemObject _UserItemObject;
		public UserItemObject UserItemObject {
			get {
				return _UserItemObject;
			}
			set {
				if ( _UserItemObject == value )
				{
					return;
				}
				
				_UserItemObject = value;

				RaisePropertyChanged( () => UserItemObject );
			}
		}
		
		private int _Quantity;
		public int Quantity {
			get {
				return _Quantity;
			}
			set {
				if ( _Quantity == value )
				{
					return;
				}
				
				_Quantity = value;

				RaisePropertyChanged( () => Quantity );
			}
		}
		
		private string _State;
		public string State
		{
			get {
				return _State;
			}
			set {
				if ( _State == value )
				{
					return;
				}
				
				_State = value;

				RaisePropertyChanged( () => State );
			}
		}
		
		private UserItemObject _RewardItemObject;
		public UserItemObject RewardItemObject {
			get {
				return _RewardItemObject;
			}
			set {
				if ( _RewardItemObject == value )
				{
					return;
				}
				
				_RewardItemObject = value;

				RaisePropertyChanged( () => RewardItemObject );
			}
		}
		
		private int _RewardItemQuantity;
		public int RewardItemQuantity {
			get {
				return _RewardItemQuantity;
			}
			set {
				if ( _RewardItemQuantity == value )
				{
					return;
				}
				
				_RewardItemQuantity = value;

				RaisePropertyChanged( () => RewardItemQuantity );
			}
		}
		
	} //UserAdventureSlotObject
	
}
