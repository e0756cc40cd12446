/*
 * Runs factory crafting for the player and collects facility event rewards, over three SQLite
 * tables read lazily into in-memory lists: craft recipes, factory slot definitions and the
 * player's own slot rows. Recipe and slot rows are wrapped in view objects, and slot objects are
 * cached in one shared list, so every caller gets the same instance and the Update methods copy
 * row changes into it after each save. A craft goes through a few steps: CanCraftItem gathers
 * failure reasons, CraftItem spends the input items and puts the recipe into the first empty slot,
 * and StartCraftAction starts the timer. After that, RushCraftAction can zero the remaining time
 * for gems, and FinishCraftAction empties the slot and adds the product to the structure's factory
 * items. Each state change runs inside TryRunInTransaction, and slots move through the states
 * "lock", "empty" and "started".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore.Core;
using EvdaFen.Data;
using BrineTor.Models;
using UnityEngine;
using BrineTor.Models.DB;
using SQLite;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
	{
		/// <summary>
		/// Gives the event's reward, clears the structure's FacilityEventId and saves it, then
		/// raises the two events. Only "coin" and "gem" earn anything; any other EarnType earns
		/// nothing but is still logged and cleared.
		/// </summary>
		public void CollectFacilityEventReward(UserStructureObject userStructureObject)
		{
			TryRunInTransaction(delegate
					{
						switch (userStructureObject.FacilityEventObject.EarnType)
						{
							case "coin":
								{
									EarnCoin(userStructureObject.FacilityEventObject.EarnAmount);
									break;
								}
							case "gem":
								{
									EarnGem(userStructureObject.FacilityEventObject.EarnAmount);
									break;
								}
						}
						StatisticsService.LogUserSpendCurrency(userStructureObject.FacilityEventObject.EarnType, false, "finish_facility_event", "facility", string.Format ("finish_facility_event_{0}", userStructureObject.FacilityEventObject.EventName), userStructureObject.FacilityEventObject.EarnAmount);
						var userStructure = GetUserStructure(userStructureObject.UserStructureId);
						userStructure.FacilityEventId = 0;
						userStructure.Save();

						// Copies the type and amount into locals because FacilityEventObject is
						// set to null just below, and the event args still need these values.
						var earnType = userStructureObject.FacilityEventObject.EarnType;
						var earnAmount = userStructureObject.FacilityEventObject.EarnAmount;

						userStructureObject.FacilityEventObject = null;
						// For a gem reward of 5, the args carry EarnCoin 0 and EarnGem 5; a coin
						// reward fills only EarnCoin.
						RaiseEvent(UserStructureActionFinished, new UserStructureActionFinishedEventArgs{ UserStructureId = userStructureObject.UserStructureId, EarnCoin = (earnType == "coin") ? earnAmount : 0, EarnGem = (earnType == "gem") ? earnAmount : 0});
						RaiseEvent(FacilityEventUpdated, new FacilityEventUpdatedEventArgs{ UserStructureObject = userStructureObject });
					});
			// Called after the transaction delegate has run, so the commit covers the reward and
			// the cleared event id together.
			CommitDatabase ();
		}

		public EventObject<UserFactoryItemUpdatedEventArgs> UserFactoryItemUpdated
		{
			get
			{
				// The event object is created on first access and reused afterwards.
				if (_UserFactoryItemUpdated == null)
				{
					_UserFactoryItemUpdated = new EventObject<UserFactoryItemUpdatedEventArgs>();
				}
				return _UserFactoryItemUpdated;
			}
		}

		/// <summary>
		/// Builds the view object from the item definition, but Quantity and UserFactoryItemId come
		/// from the player's factory-item row.
		/// </summary>
		public UserItemObject GetUserFactoryItemObject(int userFactoryItemId)
		{
			var userFactoryItem = GetUserFactoryItem(userFactoryItemId);
			var item = GetItem(userFactoryItem.ItemId);
			var UserItemObject = new UserItemObject
				{
					ItemId = item.ItemId,
					UnlockLevel = item.UnlockLevel,
					ItemName = item.ItemName,
					Description = item.Description,
					BuyGem = item.BuyGem,
					SellCoin = item.SellCoin,
					SellXp = item.SellXp,
					IconPath = item.IconPath,
					Quantity = userFactoryItem.Quantity,
					UserFactoryItemId = userFactoryItem.UserFactoryItemId
				};

			return UserItemObject;
		}

		//---------------- ItemCraftRecipe Item ----------------
		[Preload]
		public List<ItemCraftRecipeObject> ItemCraftRecipeObjectList
		{
			get
			{
				if (_ItemCraftRecipeObjectList == null)
				{
					// Builds each recipe object once and caches it, so CraftPeriod and EarnXp are
					// computed at that moment and not recalculated on later reads.
					_ItemCraftRecipeObjectList = ItemCraftRecipeList.Select(x => CreateItemCraftRecipeObject(x)).ToList();;
				}
				return _ItemCraftRecipeObjectList;
			}
		}

		private ItemCraftRecipeObject CreateItemCraftRecipeObject(ItemCraftRecipe itemCraftRecipe)
		{
			var itemCraftRecipeObject = new ItemCraftRecipeObject
				{
					ItemCraftRecipeId = itemCraftRecipe.ItemCraftRecipeId,
					Quantity = itemCraftRecipe.Quantity,
					StructureId = itemCraftRecipe.StructureId,
					UserItemObject = GetUserItemObject(itemCraftRecipe.ItemId)
				};
			// UserItemObject is filled in first because both boost calculations read the partly
			// built object.
			itemCraftRecipeObject.CraftPeriod = GetStructureBoostCraftPeriod (itemCraftRecipeObject);
			itemCraftRecipeObject.EarnXp = GetStructureBoostSellXp(itemCraftRecipeObject.UserItemObject, itemCraftRecipeObject.Quantity);
			return itemCraftRecipeObject;
		}

		public ItemCraftRecipeObject GetItemCraftRecipeObject(int itemCraftRecipeId)
		{
			// Returns null when no recipe has this id.
			return ItemCraftRecipeObjectList.FirstOrDefault(x => x.ItemCraftRecipeId == itemCraftRecipeId);
		}

		protected ItemCraftRecipeObject GetItemCraftRecipeObject(int itemId, int structureId)
		{
			// Matches on both the product item and the structure; the first match in table order
			// wins.
			return ItemCraftRecipeObjectList.FirstOrDefault(x => x.UserItemObject.ItemId == itemId && x.StructureId == structureId);
		}

		public List<ItemCraftRecipeObject> GetItemCraftRecipeForStructure(int structureId)
		{
			// Filters the raw rows by structure and then maps each id to its cached object, so the
			// result keeps table order and shares instances with ItemCraftRecipeObjectList.
			return ItemCraftRecipeList.Where(x => x.StructureId == structureId).Select(x => GetItemCraftRecipeObject(x.ItemCraftRecipeId)).ToList();
		}

		[Preload]
		protected IEnumerable<ItemCraftRecipe> ItemCraftRecipeList
		{
			get
			{
				if (_ItemCraftRecipeList == null)
				{
					// Reads the whole table once; later calls use the in-memory list.
					_ItemCraftRecipeList = Connection.Table<ItemCraftRecipe>().ToList();
				}
				return _ItemCraftRecipeList;
			}
		}

		protected ItemCraftRecipe GetItemCraftRecipe(int itemCraftRecipeId)
		{
			return ItemCraftRecipeList.FirstOrDefault(x => x.ItemCraftRecipeId == itemCraftRecipeId);
		}

		protected ItemCraftRecipe GetItemCraftRecipeByItemId(int itemId)
		{
			return ItemCraftRecipeList.FirstOrDefault(x => x.ItemId == itemId);
		}

		//---------------- ItemCraftSlot Boost ----------------
		[Preload]
		public List<UserFactorySlotObject> UserFactorySlotObjectList
		{
			get
			{
				if (_UserFactorySlotObjectList == null)
				{
					// Creates one slot object for each slot row that exists when the cache is
					// first read.
					_UserFactorySlotObjectList = new List<UserFactorySlotObject>(UserFactorySlotList.Select(x => CreateUserFactorySlotObject(x.UserFactorySlotId)));
				}
				return _UserFactorySlotObjectList;
			}
		}

		public UserFactorySlotObject GetUserFactorySlotObject(int userFactorySlotId)
		{
			// Slot rows added after the cache was built get an object here, which is then added so
			// later lookups return the same instance.
			var userFactorySlotObject = UserFactorySlotObjectList.FirstOrDefault(x => x.UserFactorySlotId == userFactorySlotId);
			if (userFactorySlotObject == null)
			{
				userFactorySlotObject = CreateUserFactorySlotObject(userFactorySlotId);
				UserFactorySlotObjectList.Add(userFactorySlotObject);
			}
			return userFactorySlotObject;
		}

		/// <summary>
		/// Follows the slot row to its user structure, then to the slot definition by structure id
		/// and slot number. Slot and UnlockGem come from the definition, and a recipe is attached
		/// only when ItemCraftRecipeId is above 0. The new object is not added to the cache here.
		/// </summary>
		public UserFactorySlotObject CreateUserFactorySlotObject(int userFactorySlotId)
		{
			var userFactorySlot = GetUserFactorySlot(userFactorySlotId);
			var userStructure = GetUserStructure(userFactorySlot.UserStructureId);
			var factorySlot = GetFactorySlot (userStructure.StructureId, userFactorySlot.Slot);
			var UserFactorySlotObject = new UserFactorySlotObject
				{
					Slot = factorySlot.Slot,
					UnlockGem = factorySlot.UnlockGem,
					ItemCraftRecipeObject = userFactorySlot.ItemCraftRecipeId > 0 ? GetItemCraftRecipeObject(userFactorySlot.ItemCraftRecipeId) : null,
					UserFactorySlotId = userFactorySlotId,
					UserStructureId = userStructure.UserStructureId,
					State = userFactorySlot.State,
					RemainCraftTime = userFactorySlot.RemainCraftTime,
					TotalCraftTime = userFactorySlot.TotalCraftTime
				};
			return UserFactorySlotObject;
		}

		public UserFactorySlotObject UpdateUserFactorySlotObject(UserFactorySlot userFactorySlot)
		{
			var userStructure = GetUserStructure(userFactorySlot.UserStructureId);
			// Goes through GetUserFactorySlotObject, so a slot with no cached object gets one
			// created and cached before the fields are copied.
			var userFactorySlotObject = GetUserFactorySlotObject(userFactorySlot.UserFactorySlotId);
			userFactorySlotObject.ItemCraftRecipeObject = userFactorySlot.ItemCraftRecipeId > 0 ? GetItemCraftRecipeObject(userFactorySlot.ItemCraftRecipeId) : null;
			userFactorySlotObject.State = userFactorySlot.State;
			userFactorySlotObject.RemainCraftTime = userFactorySlot.RemainCraftTime;
			userFactorySlotObject.TotalCraftTime = userFactorySlot.TotalCraftTime;
			return userFactorySlotObject;
		}

		public List<UserFactorySlotObject> GetUserFactorySlotObjectByUserStructureId(int userStructureId)
		{
			// Only slots already in the object cache are found.
			return UserFactorySlotObjectList.Where (x => x.UserStructureId == userStructureId).ToList();
		}

		[Preload]
		protected IEnumerable<FactorySlot> FactorySlotList
		{
			get
			{
				if (_FactorySlotList == null)
				{
					_FactorySlotList = Connection.Table<FactorySlot>().ToList();
				}
				return _FactorySlotList;
			}
		}

		protected FactorySlot GetFactorySlot(int factorySlotId)
		{
			// First throws when no definition matches, unlike the structure/slot overload below,
			// which returns null.
			return FactorySlotList.First(x => x.FactorySlotId == factorySlotId);
		}

		protected FactorySlot GetFactorySlot(int structureId, int slot)
		{
			return FactorySlotList.FirstOrDefault(x => x.StructureId == structureId && x.Slot == slot);
		}

		protected IEnumerable<FactorySlot> GetFactorySlotListForStructure(int structureId)
		{
			return FactorySlotList.Where(x => x.StructureId == structureId);
		}

		[Preload]
		protected ObservableCollection<UserFactorySlot> UserFactorySlotList
		{
			get
			{
				if (_UserFactorySlotList == null)
				{
					// The rows are wrapped in an ObservableCollection, and rows created later are
					// appended to it.
					_UserFactorySlotList = new ObservableCollection<UserFactorySlot>(Connection.Table<UserFactorySlot>().ToList());
				}
				return _UserFactorySlotList;
			}
		}

		protected UserFactorySlot GetUserFactorySlot(int userFactorySlotId)
		{
			return UserFactorySlotList.FirstOrDefault(x => x.UserFactorySlotId == userFactorySlotId);
		}

		public UserFactorySlotObject GetUserFactorySlotObject(int userStructureId, int slot)
		{
			var userFactorySlot = UserFactorySlotList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.Slot == slot);
			// Returns null when the structure has no row for this slot number.
			return (userFactorySlot == null) ? null : GetUserFactorySlotObject(userFactorySlot.UserFactorySlotId);
		}

		public UserFactorySlotObject GetFirstLockedUserFactorySlotObject(int userStructureId)
		{
			// Returns the first locked slot in list order, or null when none is locked.
			var userFactorySlot = UserFactorySlotList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.State == "lock");
			return (userFactorySlot == null) ? null : GetUserFactorySlotObject(userFactorySlot.UserFactorySlotId);
		}

		public void UpdateAllUserFactorySlot()
		{
			// All factory structures are processed in one transaction, so missing slot rows for
			// every factory are created together.
			TryRunInTransaction(delegate
					{
						foreach (var userStructure in UserStructureList)
						{
							if (GetStructure(userStructure.StructureId) is Factory)
							{
								CreateUserFactorySlotForUserStructure(userStructure);
							}
						}
					});
		}

		public void CreateUserFactorySlotForUserStructure(UserStructure userStructure)
		{
			var lstFactorySlot = GetFactorySlotListForStructure(userStructure.StructureId).ToList();
			// Logs the error but does not stop; with no definitions the loop below does nothing.
			if (lstFactorySlot.Count == 0) {
				Debug.LogError ("NO Slot Created: " + userStructure.StructureId);
			}
			foreach (var factorySlot in lstFactorySlot)
			{
				// A slot that costs gems starts locked and a free one starts empty, but this state
				// is used only for new rows, so existing rows keep their current state.
				var state = factorySlot.UnlockGem != 0 ? "lock" : "empty";
				// Looks up an existing row by structure and slot number so repeated calls don't
				// create duplicates.
				var userFactorySlot = UserFactorySlotList.FirstOrDefault(x => x.UserStructureId == userStructure.UserStructureId && x.Slot == factorySlot.Slot);
				if (userFactorySlot == null)
				{
					userFactorySlot = new UserFactorySlot
						{
							UserStructureId = userStructure.UserStructureId,
							Slot = factorySlot.Slot,
							State = state
						};
					userFactorySlot.Create();
					UserFactorySlotList.Add (userFactorySlot);
				}
				// Runs for new and existing rows alike, so the cached object matches the row
				// afterwards.
				UpdateUserFactorySlotObject (userFactorySlot);
			}
		}

		//---------------- Action ----------------
		public bool BuyUserFactorySlot(UserFactorySlotObject userFactorySlotObject)
		{
			// When the gems can't be spent, it returns false without touching any row or logging
			// anything.
			if (CanSpendGem(userFactorySlotObject.UnlockGem))
			{
				var userFactorySlot = GetUserFactorySlot (userFactorySlotObject.UserFactorySlotId);
				var userStructureObject = GetUserStructureObject (userFactorySlot.UserStructureId,0);
				var factorySlot = GetFactorySlot (userStructureObject.StructureId, userFactorySlot.Slot);

				// Spending the gems, unlocking the slot, saving it and recounting unlocked slots
				// happen in one transaction.
				TryRunInTransaction(delegate
						{
							SpendGem(userFactorySlotObject.UnlockGem);
							userFactorySlot.State = "empty";
							userFactorySlot.Save();
							UpdateUserFactorySlotObject (userFactorySlot);
							UpdateUnlockSlotCount ();
						});
				// With a StructureName of "Mill", the identifier is "buy_slot_for_Mill".
				var itemIdentifier = string.Format("buy_slot_for_{0}", userStructureObject.StructureName);
				GoogleAnalytics.LogEvent("Buy", "FactorySlot", userStructureObject.StructureName, userFactorySlotObject.UnlockGem);
				StatisticsService.LogIapActionSequence ("gem", 0, itemIdentifier, userFactorySlotObject.UnlockGem, string.Empty, string.Empty, string.Empty);
				StatisticsService.LogUserSpendCurrency ("gem", true, "buy_slot", "structure", itemIdentifier, userFactorySlotObject.UnlockGem);
				return true;
			}
			return false;
		}

		public bool CanCraftItem(int itemCraftRecipeId, int userStructureId)
		{
			ActionFailReason reason;
			var result = CanCraftItem(itemCraftRecipeId, userStructureId, out reason);
			return result;
		}

		/// <summary>
		/// Gathers every failure as a flag instead of stopping at the first one. For example, a
		/// level that is too low plus no empty slot but one locked slot gives NotEnoughLevel |
		/// NoFreeSlotUnlock, and the method returns false.
		/// </summary>
		public bool CanCraftItem(int itemCraftRecipeId, int userStructureId, out ActionFailReason reason)
		{
			reason = ActionFailReason.None;
			var itemCraftRecipe = GetItemCraftRecipe(itemCraftRecipeId);
			if (UserData.UserLevel < GetItem(itemCraftRecipe.ItemId).UnlockLevel)
			{
				reason = reason | ActionFailReason.NotEnoughLevel;
			}
			var list = GetUserFactorySlotObjectByUserStructureId(userStructureId);
			// NoFreeSlotUnlock means a locked slot could still be bought; NoFreeSlot means there
			// is neither an empty nor a locked slot.
			if (!list.Any(x => x.State == "empty"))
			{
				if (list.Any(x => x.State == "lock"))
				{
					reason = reason | ActionFailReason.NoFreeSlotUnlock;
				}
				else
				{
					reason = reason | ActionFailReason.NoFreeSlot;
				}
			}
			// Stops at the first missing requirement, since more missing items would only set the
			// same flag.
			foreach (var itemRequirementObject in GetItemRequirementList("craft", itemCraftRecipe.ItemCraftRecipeId))
			{
				if (!CanSpendItem(itemRequirementObject.UserItemObject.ItemId, itemRequirementObject.RequireQuantity))
				{
					reason = reason | ActionFailReason.NotEnoughItem;
					break;
				}
			}
			return reason == ActionFailReason.None;
		}

		public void CraftItem(int itemCraftRecipeId, int userStructureId)
		{
			// Uses the first empty slot in cache order. When there is none, nothing is spent or
			// started, but the tutorial check below still runs. Level and item stock are not
			// checked here.
			var userFactorySlotObject = GetUserFactorySlotObjectByUserStructureId(userStructureId).FirstOrDefault(x => x.State == "empty");
			var userFactorySlot = userFactorySlotObject == null ? null : GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
			var itemCraftRecipe = GetItemCraftRecipe(itemCraftRecipeId);
			if (userFactorySlot != null)
			{
				TryRunInTransaction(delegate
						{
							foreach (var itemRequirementObject in GetItemRequirementList("craft", itemCraftRecipe.ItemCraftRecipeId))
							{
								SpendItem (itemRequirementObject.UserItemObject.ItemId, itemRequirementObject.RequireQuantity);
							}
							// The recipe id is saved on the row so FinishCraftAction can later
							// tell which product to add.
							userFactorySlot.ItemCraftRecipeId = itemCraftRecipe.ItemCraftRecipeId;
							userFactorySlot.Save();
							userFactorySlotObject.ItemCraftRecipeObject = GetItemCraftRecipeObject(itemCraftRecipe.ItemCraftRecipeId);
							StartCraftAction(userFactorySlotObject);
						});
			}
			if (IsTutorialStarted("Craft1"))
			{
				FinishTutorial("Craft1");
				CheckStartTutorial ();
			}
		}

		/// <summary>
		/// Runs inside CraftItem's transaction. It sets the row's and the object's remaining time
		/// to the full CraftPeriod, prices RushGem from that period and marks the structure as
		/// crafting, all under UpdateLock.
		/// </summary>
		private void StartCraftAction(UserFactorySlotObject userFactorySlotObject)
		{
			lock (userFactorySlotObject.UpdateLock)
			{
				var userFactorySlot = GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
				userFactorySlot.RemainCraftTime = userFactorySlotObject.ItemCraftRecipeObject.CraftPeriod;
				userFactorySlot.State = "started";
				userFactorySlot.Save();

				userFactorySlotObject.RemainCraftTime = userFactorySlotObject.ItemCraftRecipeObject.CraftPeriod;
				userFactorySlotObject.RushGem = GetRushGem(userFactorySlotObject.ItemCraftRecipeObject.CraftPeriod);
				userFactorySlotObject.State = "started";
				// update status
				var userStructureObject = GetUserStructureObject (userFactorySlotObject.UserStructureId,0);
				userStructureObject.IsCrafting = true;
			}
		}

		public void RushCraftAction(UserFactorySlotObject userFactorySlotObject)
		{
			// Only a slot with time left can be rushed, so a finished slot is never charged gems
			// again.
			if (userFactorySlotObject.RemainCraftTime > 0)
			{
				TryRunInTransaction(delegate
						{
							var userFactorySlot = GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
							UpdateGemSpeedup();
							// Built from the structure name and the product name, for example
							// "rush_for_Mill_craft_Flour".
							var itemIdentifier = string.Format("rush_for_{0}_craft_{1}", GetUserStructureObject (userFactorySlotObject.UserStructureId, 0).StructureName, userFactorySlotObject.ItemCraftRecipeObject.UserItemObject.ItemName);
							StatisticsService.LogIapActionSequence ("gem", 0, itemIdentifier, userFactorySlotObject.RushGem, string.Empty, string.Empty, string.Empty);
							StatisticsService.LogUserSpendCurrency ("gem", true, "rush", "structure", itemIdentifier, userFactorySlotObject.RushGem);
							SpendGem(userFactorySlotObject.RushGem);
							// The lock keeps the row's and the object's remaining time changing
							// together.
							lock (userFactorySlotObject.UpdateLock)
							{
								userFactorySlot.RemainCraftTime = 0;
								userFactorySlot.Save();
								userFactorySlotObject.RemainCraftTime = 0;
							}
							GoogleAnalytics.LogEvent("Rush", userFactorySlotObject.ItemCraftRecipeObject.UserItemObject.ItemType, userFactorySlotObject.ItemCraftRecipeObject.UserItemObject.ItemName, userFactorySlotObject.RushGem);
							UpdateUserFactorySlotObjectState(userFactorySlotObject);
						});
			}
		}

		/// <summary>
		/// Empties the slot, adds the product and recomputes the structure's crafting flag in one
		/// transaction. The sound and the tutorial step run even when the slot row is not found.
		/// </summary>
		public void FinishCraftAction(UserFactorySlotObject userFactorySlotObject, bool playSFX = true)
		{
			TryRunInTransaction(delegate
					{
						var userFactorySlot = GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
						if (userFactorySlot != null)
						{
							lock (userFactorySlotObject.UpdateLock)
							{
								// The recipe is read before ItemCraftRecipeId is reset to 0 below;
								// after the reset, the product could no longer be found.
								var itemCraftRecipeObject = GetItemCraftRecipeObject(userFactorySlot.ItemCraftRecipeId);
								var userStructureObject = GetUserStructureObject(userFactorySlotObject.UserStructureId, 0);
								userFactorySlot.ItemCraftRecipeId = 0;
								userFactorySlot.State = "empty";
								userFactorySlot.Save();
								// Null when the row held no recipe, and in that case no item is
								// added.
								if (itemCraftRecipeObject != null)
								{
									AddUserFactoryItem(userFactorySlot.UserStructureId, itemCraftRecipeObject.UserItemObject.ItemId, itemCraftRecipeObject.Quantity);
								}
								UpdateUserFactorySlotObject(userFactorySlot);
								// Recomputed instead of set to false, because other slots of the
								// same structure may still be crafting.
								userStructureObject.IsCrafting = IsStructureCrafting(userFactorySlotObject.UserStructureId);
							}
						}
					});
			if (playSFX)
			{
				PlayAudio("sfx_craft_complete");
			}
			if (IsTutorialStarted("RushCraft1"))
			{
				FinishTutorial("RushCraft1");
			}
		}
		//---------------- End : ItemCraftSlot Boost ----------------
	}
}
