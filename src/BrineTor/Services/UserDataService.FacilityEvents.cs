/*
 * Handles per-user character desires and their reward values, spawning of the special wine dealer,
 * cached character view objects, expansion item drop rolls with a cycling chance zone, and
 * facility events. Static tables are read from the SQLite connection once into lazily filled
 * fields and reused from then on. User rows are edited and saved together with their view objects
 * so both stay in step. A drop roll runs through GetExpansionItemDrop, which may take a
 * GetDropSequenceItem override, and always ends in UpdateUserDropChanceZone. A facility event is
 * checked by CanStartFacilityEvent, begun by StartFacilityEvent and ended by FinishFacilityEvent,
 * which raises FacilityEventUpdated.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cirrious.CrossCore.Core;
using SQLite;
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
	{
		#region Guest Item Desire
		/// <summary>
		/// Picks a new serving spot and item for a guest's desire and writes them to both the
		/// stored UserCharacter row and the view object; if either lookup returns null nothing
		/// changes. Rewards are the item's sell values times a config multiplier, where type
		/// "guest" takes the guest multipliers and any other type the unique guest ones. Example:
		/// SellCoin 7 with multiplier 1.5 gives 10.5, which Math.Round rounds to even, giving 10.
		/// </summary>
		public void RefreshGuestItemDesire(UserCharacterObject userCharacterObject)
		{
			UserCharacter userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
			Structure servingSpot = GetDesireStructure("serving_spot");
			Item item = GenerateGuestItemDesire();
			if (servingSpot != null && item != null)
			{
				userCharacter.DesireServingSpotId = servingSpot.StructureId;
				userCharacter.DesireServingSpotState = "present";
				userCharacter.DesireItemId = item.ItemId;
				// The row is saved before the view object is updated; the reward fields below are
				// set only on the view object.
				userCharacter.Save();

				userCharacterObject.DesireServingSpotId = servingSpot.StructureId;
				userCharacterObject.DesireServingSpotState = "present";
				userCharacterObject.DesireItemId = item.ItemId;
				userCharacterObject.DesireItemIcon = item.IconName;

				var xpMultiplier = userCharacterObject.CharacterType == "guest" ? GeneralConfig.GuestItemOrderXpMultiplier : GeneralConfig.UniqueGuestItemOrderXpMultiplier;
				var coinMultiplier = userCharacterObject.CharacterType == "guest" ? GeneralConfig.GuestItemOrderCoinMultiplier : GeneralConfig.UniqueGuestItemOrderCoinMultiplier;

				userCharacterObject.ItemOrderXp = (int)Math.Round(item.SellXp * xpMultiplier);
				userCharacterObject.ItemOrderCoin = (int)Math.Round(item.SellCoin * coinMultiplier);
			}
		}
		#endregion

		#region Pet Item Desire
		/// <summary>
		/// Consumes the desired item quantity, marks the spot "served" and starts the cooldown from
		/// the pet's CooldownTime, on both the view object and the stored row. The character is
		/// cast to Pet, so a pet character is expected.
		/// </summary>
		public void CompletePetItemDesire(UserCharacterObject userCharacterObject)
		{
			Pet character = GetCharacter(userCharacterObject.CharacterId) as Pet;

			SpendItem(userCharacterObject.DesireItemId, userCharacterObject.DesireItemQuantity);

			userCharacterObject.DesireServingSpotState = "served";
			userCharacterObject.RemainRefreshTime = character.CooldownTime;

			UserCharacter userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
			userCharacter.DesireServingSpotState = "served";
			userCharacter.RemainRefreshTime = character.CooldownTime;
			userCharacter.Save();
		}
		#endregion

		#region Special Wine Dealer
		/// <summary>
		/// Returns true only when a "special_wine_table" structure exists and is idle, and no
		/// character of type "special_wine_dealer" is in the view list.
		/// </summary>
		public bool CanSpawnSpecialWineDealer()
		{
			// Has SW Table
			UserStructureObject specialWineTable = GetUserStructureObject("special_wine_table");
			if (specialWineTable == null || specialWineTable.ActionType != "idle")
				return false;

			// Is not spawned already
			if (GetUserCharacterObject("special_wine_dealer") != null)
				return false;

			return true;
		}

		/// <summary>
		/// Creates a stored row for the first character of type "special_wine_dealer" at the spawn
		/// position with one unit of staying time, then adds the row to the row list and its view
		/// object to the view list. First throws if no such character exists.
		/// </summary>
		public UserCharacterObject SpawnSpecialWineDealer()
		{
			Character character = null;
			if (character == null)
			{
				character = CharacterList.First(x => x.CharacterType == "special_wine_dealer");
			}
			UserCharacter userCharacter = new UserCharacter()
			{
				CharacterId = character.CharacterId,
				PositionX = SPAWN_POSITION_X,
				PositionZ = SPAWN_POSITION_Z,
				Rotation = 0,
				ActionType = "idle",
				RemainStructureTime = 0,
				RemainStayingTime = 1,
			};
			Structure serviceFacility = GetDesireStructure("facility");
			userCharacter.Create();
			UserCharacterList.Add(userCharacter);

			UserCharacterObject userCharacterObject = GetUserCharacterObject(userCharacter.UserCharacterId);
			UserCharacterObjectList.Add(userCharacterObject);

			return userCharacterObject;
		}
		#endregion

		#region User Character Object
		/// <summary>
		/// Built once on first access by converting every stored row; rows created later have to be
		/// added to it explicitly, as SpawnSpecialWineDealer does.
		/// </summary>
		[Preload()]
		public ObservableCollection<UserCharacterObject> UserCharacterObjectList
		{
			get
			{
				if (_UserCharacterObjectList == null)
				{
					_UserCharacterObjectList = new ObservableCollection<UserCharacterObject>(UserCharacterList.Select(x => CreateUserCharacterObject(x)));
				}
				return _UserCharacterObjectList;
			}
		}

		/// <summary>
		/// Joins a stored row with its character definition, desired item and the level 1 rating of
		/// its desired facility and serving spot into one view object. Ids of zero or below skip
		/// the rating lookup and give an empty icon path; a missing item gives an empty icon, zero
		/// rewards and HasDesireItem false. HasDesireItem is true when the user holds at least
		/// DesireItemQuantity of the item.
		/// </summary>
		public UserCharacterObject CreateUserCharacterObject(UserCharacter userCharacter)
		{
			Character character = GetCharacter(userCharacter.CharacterId);
			Item desireItem = GetItem(userCharacter.DesireItemId);

			StructureRating desireFacilityRating = userCharacter.DesireFacilityId <= 0 ? null : GetStructureRating(userCharacter.DesireFacilityId, 1);
			StructureRating desireServingSpotRating = userCharacter.DesireServingSpotId <= 0 ? null : GetStructureRating(userCharacter.DesireServingSpotId, 1);

			// The multiplier is chosen by the character's runtime class: Guest instances get the
			// guest multipliers, every other class the unique guest ones.
			var xpMultiplier = character is Guest ? GeneralConfig.GuestItemOrderXpMultiplier : GeneralConfig.UniqueGuestItemOrderXpMultiplier;
			var coinMultiplier = character is Guest ? GeneralConfig.GuestItemOrderCoinMultiplier : GeneralConfig.UniqueGuestItemOrderCoinMultiplier;

			return new UserCharacterObject()
			{
				UserCharacterId = userCharacter.UserCharacterId,
				CharacterId = userCharacter.CharacterId,
				CharacterName = GetCharacter(userCharacter.CharacterId).CharacterName,
				IconName = character.IconPath,
				PositionX = userCharacter.PositionX,
				PositionZ = userCharacter.PositionZ,
				Rotation = userCharacter.Rotation,
				ActionType = userCharacter.ActionType,
				ActionUserStructureId = userCharacter.ActionUserStructureId,
				CharacterType = character.CharacterType,
				DesireFacilityId = userCharacter.DesireFacilityId,
				FacilityIconPath = desireFacilityRating == null ? string.Empty : desireFacilityRating.IconPath,
				DesireFacilityState = userCharacter.DesireFacilityState,
				DesireServingSpotId = userCharacter.DesireServingSpotId,
				ServingSpotIconPath = desireServingSpotRating == null ? string.Empty : desireServingSpotRating.IconPath,
				DesireServingSpotState = userCharacter.DesireServingSpotState,
				DesireItemId = userCharacter.DesireItemId,
				DesireItemIcon = desireItem == null ? string.Empty : desireItem.IconName,
				DesireItemQuantity = userCharacter.DesireItemQuantity,
				HasDesireItem = desireItem != null ? GetUserItemObject(desireItem.ItemId).Quantity >= userCharacter.DesireItemQuantity : false,
				ItemOrderCoin = desireItem == null ? 0 : (int)Math.Round(desireItem.SellCoin * coinMultiplier),
				ItemOrderXp = desireItem == null ? 0 : (int)Math.Round(desireItem.SellXp * xpMultiplier),
				EarnItemId = character.CharacterType == "unique_guest" ? (character as UniqueGuest).EarnItemId : 0,
				RemainStayingTime = userCharacter.RemainStayingTime,
				RemainStructureTime = userCharacter.RemainStructureTime,
				RemainRefreshTime = userCharacter.RemainRefreshTime,
				BundleName = character.BundleName,
				PrefabPath = character.PrefabPath,
				Gender = character.Gender,
			};
		}

		/// <summary>
		/// Looks in the cached view list first; on a miss it builds a new object from the stored
		/// row without adding it to the list.
		/// </summary>
		public UserCharacterObject GetUserCharacterObject(int userCharacterId)
		{
			UserCharacterObject userCharacterObject = UserCharacterObjectList.FirstOrDefault(x => x.UserCharacterId == userCharacterId);
			if (userCharacterObject == null)
			{
				userCharacterObject = CreateUserCharacterObject(GetUserCharacter(userCharacterId));
			}
			return userCharacterObject;
		}

		/// <summary>
		/// Returns the first view object of the given character type or null, which lets callers
		/// test whether a character such as the dealer is present.
		/// </summary>
		public UserCharacterObject GetUserCharacterObject(string characterType)
		{
			return UserCharacterObjectList.FirstOrDefault(x => x.CharacterType == characterType);
		}

		public UserCharacterObject GetUserCharacterObjectByCharacterId(int characterId)
		{
			return UserCharacterObjectList.FirstOrDefault(x => x.CharacterId == characterId);
		}

		/// <summary>
		/// Lists every buyable worker or pet sorted by unlock level, with its price, whether the
		/// user's level is below the unlock level, and whether the user already owns one, judged by
		/// any view object with the same CharacterId.
		/// </summary>
		public List<CharacterStatusObject> GetCharacterStatusObjectList()
		{
			List<CharacterStatusObject> characterStatusObjectList = new List<CharacterStatusObject>();
			List<Character> characterList = CharacterList.Where(x => (x.CharacterType == "worker" || x.CharacterType == "pet") && x.CanBuy).OrderBy(x => x.UnlockLevel).ToList();
			foreach (Character character in characterList)
			{
				CharacterStatusObject characterStatusObject = new CharacterStatusObject()
				{
					CharacterId = character.CharacterId,
					CharacterName = character.CharacterName,
					Description = character.Description,
					CharacterType = character.CharacterType,
					UnlockLevel = character.UnlockLevel,
					LevelLocked = UserData.UserLevel < character.UnlockLevel,
					UnlockStructureId = character.UnlockStructureId,
					RequireCoin = character.BuyCoin,
					RequireGem = character.BuyGem,
					IconPath = character.IconPath,
					Purchased = GetUserCharacterObjectByCharacterId(character.CharacterId) != null,
				};
				characterStatusObjectList.Add(characterStatusObject);
			}
			return characterStatusObjectList;
		}
		#endregion

		#region DropSequence
		/// <summary>
		/// Rolls for an expansion item drop; no roll happens in the "no" zone. A uniform roll in
		/// [0,1) walks the chance list, adding each chance to a running total, and picks the first
		/// entry whose total reaches the roll. Example: chances 0.1 and 0.2 with roll 0.25 pick the
		/// second entry, while a roll of 0.5 picks nothing. A pending drop sequence item replaces
		/// the picked item. The zone counter advances on every call.
		/// </summary>
		EarnItemObject GetExpansionItemDrop()
		{
			int itemId = 0;
			if (UserDropChanceZone.ZoneType != "no")
			{
				float randomChance = (float)this.Random.NextDouble();
				float currentChance = 0;

				// At the last step of a "high" or "start" zone the roll is scaled by the summed
				// chances so it falls within the list and an entry is picked. Example: a sum of
				// 0.3 and roll 0.5 give 0.15, which picks the second entry above.
				if (UserDropChanceZone.ZoneType == "high" && UserDropChanceZone.Count >= DropChanceZone.HighChanceZone || 
					UserDropChanceZone.ZoneType == "start" && UserDropChanceZone.Count >= DropChanceZone.StartChanceZone)
				{
					float remainChance = 0;
					foreach (var x in ExpansionItemChanceList)
					{
						remainChance += x.Chance;
					}
					randomChance = randomChance * remainChance;
				}

				foreach (ExpansionItemChance expansionItemChance in ExpansionItemChanceList)
				{
					// The comparison is inclusive, so a roll exactly equal to a running total
					// picks that entry.
					if (randomChance <= expansionItemChance.Chance + currentChance)
					{
						Item dropSequenceItem = GetDropSequenceItem();
						if (dropSequenceItem != null)
						{
							itemId = dropSequenceItem.ItemId;
						}
						else
						{
							itemId = expansionItemChance.ItemId;
						}
						break;
					}
					currentChance += expansionItemChance.Chance;
				}
			}

			// forceChange is true only when an item was picked, so a drop ends the current zone
			// early.
			UpdateUserDropChanceZone(itemId > 0 && UserDropChanceZone.ZoneType != "no");

			if (itemId > 0)
			{
				return new EarnItemObject()
				{
					EarnQuantity = 1,
					UserItemObject = GetUserItemObject(itemId),
				};
			}
			return null;
		}

		/// <summary>
		/// This and the static tables below are read once from the database on first access and
		/// reused, so later database changes to them are not seen.
		/// </summary>
		[Preload()]
		public IEnumerable<ExpansionItemChance> ExpansionItemChanceList
		{
			get
			{
				if (_ExpansionItemChanceList == null)
				{
					_ExpansionItemChanceList = Connection.Table<ExpansionItemChance>().ToList();
				}
				return _ExpansionItemChanceList;
			}
		}

		protected ExpansionItemChance GetExpansionItemChance(int itemId)
		{
			return ExpansionItemChanceList.First(x => x.ItemId == itemId);
		}

		[Preload()]
		public IEnumerable<DropSequence> DropSequenceList
		{
			get
			{
				if (_DropSequenceList == null)
				{
					_DropSequenceList = Connection.Table<DropSequence>().ToList();
				}
				return _DropSequenceList;
			}
		}

		/// <summary>
		/// Returns null when no row has this id.
		/// </summary>
		public DropSequence GetDropSequence(int guestDropSequenceId)
		{
			return DropSequenceList.FirstOrDefault(x => x.DropSequenceId == guestDropSequenceId);
		}

		/// <summary>
		/// While the user's drop sequence counter is at or below the number of sequence rows, it is
		/// advanced and saved, and the item of the row whose id equals the new count is returned.
		/// Example: with 3 rows and a count of 3, the count becomes 4, no row 4 exists and null is
		/// returned; after that the counter stops changing.
		/// </summary>
		public Item GetDropSequenceItem()
		{
			if (UserData.DropSequenceCount <= DropSequenceList.Count())
			{
				UserData.DropSequenceCount++;
				// The counter is saved before the lookup, so it advances even when no row matches.
				UserData.Save();
				var dropSequence = GetDropSequence(UserData.DropSequenceCount);
				if (dropSequence != null)
				{
					return GetItem(dropSequence.ItemId);
				}
			}
			return null;
		}

		[Preload()]
		public DropChanceZone DropChanceZone
		{
			get
			{
				if (_DropChanceZone == null)
				{
					// First throws if the table is empty, so at least one threshold row is
					// required.
					_DropChanceZone = Connection.Table<DropChanceZone>().First();
				}
				return _DropChanceZone;
			}
		}

		/// <summary>
		/// Uses the user's stored zone row, creating one in the "start" zone with count 1 when none
		/// exists.
		/// </summary>
		[Preload()]
		public UserDropChanceZone UserDropChanceZone
		{
			get
			{
				if (_UserDropChanceZone == null)
				{ 
					_UserDropChanceZone = Connection.Table<UserDropChanceZone>().FirstOrDefault();
					if (_UserDropChanceZone == null)
					{
						_UserDropChanceZone = CreateUserDropChanceZone();
					}
				}
				return _UserDropChanceZone;
			}
		}

		public UserDropChanceZone CreateUserDropChanceZone()
		{
			UserDropChanceZone newUserDropChanceZone = new UserDropChanceZone()
			{
				Count = 1,
				ZoneType = "start",
			};
			newUserDropChanceZone.Create();
			return newUserDropChanceZone;
		}

		/// <summary>
		/// Counts one more drop attempt and moves the zone on when its count passes the threshold
		/// or forceChange is set: "start" and "high" go to "no", "no" goes to "high", each
		/// restarting at count 1. Example: with NoChanceZone 3, a "no" zone at count 1 reaches 4 on
		/// the third call and turns "high". Any other zone type only counts up.
		/// </summary>
		public void UpdateUserDropChanceZone(bool forceChange)
		{
			UserDropChanceZone.Count ++;
			if (UserDropChanceZone.ZoneType == "start")
			{
				if (UserDropChanceZone.Count > DropChanceZone.StartChanceZone || forceChange)
				{
					UserDropChanceZone.Count = 1;
					UserDropChanceZone.ZoneType = "no";
				}
			}
			else if (UserDropChanceZone.ZoneType == "high")
			{
				if (UserDropChanceZone.Count > DropChanceZone.HighChanceZone || forceChange)
				{
					UserDropChanceZone.Count = 1;
					UserDropChanceZone.ZoneType = "no";
				}
			}
			else if (UserDropChanceZone.ZoneType == "no")
			{
				if (UserDropChanceZone.Count > DropChanceZone.NoChanceZone || forceChange)
				{
					UserDropChanceZone.Count = 1;
					UserDropChanceZone.ZoneType = "high";
				}
			}
			// The row is saved on every call, whether or not the zone changed.
			UserDropChanceZone.Save();
		}
		#endregion

		#region Facility Event
		/// <summary>
		/// Created on first access; FinishFacilityEvent raises it.
		/// </summary>
		public EventObject<FacilityEventUpdatedEventArgs> FacilityEventUpdated 
		{ get { return _FacilityEventUpdated ?? (_FacilityEventUpdated = new EventObject<FacilityEventUpdatedEventArgs>()); } }

		[Preload()]
		protected IEnumerable<FacilityEvent> FacilityEventList
		{ 
			get {
				if (_FacilityEventList == null)
				{
					_FacilityEventList = Connection.Table<FacilityEvent>().ToList();
				}
				return _FacilityEventList;
			}
		}

		protected FacilityEvent GetFacilityEvent(int facilityEventId)
		{
			return FacilityEventList.FirstOrDefault(x => x.FacilityEventId == facilityEventId);
		}

		/// <summary>
		/// Finds the first event of a structure that yields the given amount, or null.
		/// </summary>
		protected FacilityEvent GetFacilityEvent(int structureId, int earnAmount)
		{
			return FacilityEventList.FirstOrDefault(x => x.StructureId == structureId && x.EarnAmount == earnAmount);
		}

		protected IEnumerable<FacilityEvent> GetFacilityEventForStructure(int structureId)
		{
			return FacilityEventList.Where(x => x.StructureId == structureId);
		}

		/// <summary>
		/// Built once from FacilityEventList and shared, so changes made to these objects are seen
		/// by every later caller.
		/// </summary>
		[Preload()]
		public List<FacilityEventObject> FacilityEventObjectList
		{
			get
			{
				if (_FacilityEventObjectList == null)
				{
					_FacilityEventObjectList = FacilityEventList.Select(x => CreateFacilityEventObject(x)).ToList();
				}
				return _FacilityEventObjectList;
			}
		}

		private FacilityEventObject CreateFacilityEventObject(FacilityEvent facilityEvent)
		{
			FacilityEventObject facilityEventObject = new FacilityEventObject()
			{
				FacilityEventId = facilityEvent.FacilityEventId,
				StructureId = facilityEvent.StructureId,
				EventName = facilityEvent.EventName,
				Event = facilityEvent.Event,
				IconPath = facilityEvent.IconPath,
				UnlockLevel = facilityEvent.UnlockLevel,
				Period = facilityEvent.Period,
				EarnType = facilityEvent.EarnType,
				EarnAmount = facilityEvent.EarnAmount,
			};
			return facilityEventObject;
		}

		public FacilityEventObject GetFacilityEventObject(int facilityEventId)
		{
			return FacilityEventObjectList.FirstOrDefault(x => x.FacilityEventId == facilityEventId);
		}

		public List<FacilityEventObject> GetFacilityEventObjectListByStructureId(int structureId)
		{
			return FacilityEventObjectList.Where(x => x.StructureId == structureId).ToList();
		}

		[Preload()]
		protected IEnumerable<FacilityEventCharacter> FacilityEventCharacterList
		{
			get
			{
				if (_FacilityEventCharacterList == null)
				{
					_FacilityEventCharacterList = Connection.Table<FacilityEventCharacter>().ToList();
				}
				return _FacilityEventCharacterList;
			}
		}

		/// <summary>
		/// Filled lazily like the other lists, though without the Preload attribute.
		/// </summary>
		public List<FacilityEventCharacterObject> FacilityEventCharacterObjectList
		{
			get
			{
				if (_FacilityEventCharacterObjectList == null)
				{
					_FacilityEventCharacterObjectList = FacilityEventCharacterList.Select(x => CreateFacilityEventCharacterObject(x)).ToList();
				}
				return _FacilityEventCharacterObjectList;
			}
		}

		private FacilityEventCharacterObject CreateFacilityEventCharacterObject(FacilityEventCharacter facilityEventCharacter)
		{
			FacilityEventCharacterObject facilityEventCharacterObject = new FacilityEventCharacterObject()
			{
				FacilityEventCharacterId = facilityEventCharacter.FacilityEventCharacterId,
				FacilityEventId = facilityEventCharacter.FacilityEventId,
				AssetBundleName = facilityEventCharacter.AssetBundleName,
				PrefabPath = facilityEventCharacter.PrefabPath,
				EventSpot = facilityEventCharacter.EventSpot,
			};
			return facilityEventCharacterObject;
		}

		public FacilityEventCharacterObject GetFacilityEventCharacterObject(int facilityEventCharacterId)
		{
			return FacilityEventCharacterObjectList.FirstOrDefault(x => x.FacilityEventCharacterId == facilityEventCharacterId);
		}

		/// <summary>
		/// Returns the character placements attached to one facility event, possibly an empty list.
		/// </summary>
		public List<FacilityEventCharacterObject> GetFacilityEventCharacterObjectList(int facilityEventId)
		{
			return FacilityEventCharacterObjectList.Where(x => x.FacilityEventId == facilityEventId).ToList();
		}

		#region Item for facility event
		/// <summary>
		/// Requirements are keyed by the "event" kind and the event id.
		/// </summary>
		public List<ItemRequirementObject> GetItemRequirementObjectForFacilityEvent(FacilityEventObject facilityEventObject)
		{
			return GetItemRequirementList("event", facilityEventObject.FacilityEventId, 0);
		}

		/// <summary>
		/// Checks in order that the structure is not already running an event, that the user level
		/// reaches the event's unlock level, and that every required item can be spent. The first
		/// failed check sets its flag in reason and returns false, so reason holds at most one
		/// flag.
		/// </summary>
		public bool CanStartFacilityEvent(int facilityEventId, UserStructureObject userStructureObject, out ActionFailReason reason)
		{
			reason = ActionFailReason.None;

			// Check action type
			if (userStructureObject.ActionType == "event")
			{
				reason |= ActionFailReason.EventIsRunning;
				return false;
			}

			// Check Level
			var facilityEventObject = GetFacilityEventObject(facilityEventId);
			if (facilityEventObject.UnlockLevel > UserDataObject.UserLevel)
			{
				reason |= ActionFailReason.NotEnoughLevel;
				return false;
			}

			// Check Items
			foreach (var itemRequirement in GetItemRequirementList("event", facilityEventId, 0))
			{
				if (!CanSpendItem(itemRequirement.UserItemObject.ItemId, itemRequirement.RequireQuantity))
				{
					reason |= ActionFailReason.NotEnoughItem;
					return false;
				}
			}
			return reason == ActionFailReason.None;
		}

		/// <summary>
		/// Puts the structure into the "event" action for the event's Period in seconds, spends the
		/// required items and posts a notification due when the period ends. Row and view object
		/// are updated together inside one transaction, and the database is committed after it. The
		/// checks of CanStartFacilityEvent are not repeated here.
		/// </summary>
		public void StartFacilityEvent(UserStructureObject userStructureObject, FacilityEventObject facilityEventObject)
		{
			TryRunInTransaction(() =>
			{
				// Create / Update UserStructure
				var userStructure = GetUserStructure(userStructureObject.UserStructureId);
				userStructure.ActionType = "event";
				userStructure.FacilityEventId = facilityEventObject.FacilityEventId;
				userStructure.ActionEndTimestamp = DateTime.UtcNow.AddSeconds(facilityEventObject.Period);
				userStructure.Save();
				userStructureObject.ActionType = "event";
				userStructureObject.FacilityEventObject = facilityEventObject;
				// Remaining and total action time on both the row and the view object start equal
				// to the period.
				userStructureObject.RemainActionTime = userStructureObject.TotalActionTime = userStructure.RemainActionTime = userStructure.TotalActionTime = facilityEventObject.Period;

				// Spend items
				foreach (var itemRequirement in GetItemRequirementList("event", facilityEventObject.FacilityEventId, 0))
				{
					SpendItem(itemRequirement.UserItemObject.ItemId, itemRequirement.RequireQuantity);
				}

				// Post a Notification
				Guid notificationId = PostNotification(facilityEventObject.Period, facilityEventObject.IconPath, 
					"Event", string.Format("{0} has completed with {1}", facilityEventObject.EventName, facilityEventObject.EarnType),
					StructureType.Facility, "sound_alarm");
				// The structure is saved a second time so the notification id is stored with it.
				userStructure.NotificationId = notificationId;
				userStructure.Save();
				userStructureObject.NotificationId = notificationId;
			});
			CommitDatabase();
		}

		/// <summary>
		/// Returns the structure to "idle" on the row and the view object, then raises
		/// FacilityEventUpdated with the view object, all inside a transaction that is followed by
		/// a commit.
		/// </summary>
		public void FinishFacilityEvent(UserStructureObject userStructureObject)
		{
			TryRunInTransaction(() =>
			{
				// Update UserStructure
				var userStructure = GetUserStructure(userStructureObject.UserStructureId);
				userStructure.ActionType = "idle";
				userStructure.Save();
				userStructureObject.ActionType = "idle";

				// Raise event
				RaiseEvent(FacilityEventUpdated, new FacilityEventUpdatedEventArgs() { UserStructureObject = userStructureObject });
			});
			CommitDatabase();
		}
		#endregion
		#endregion
	}
}
