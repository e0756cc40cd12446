/*
 * Manages adventure slots on user structures and the reward chances for an adventure. Slot rows
 * are loaded lazily from the database into UserAdventureSlotList and mirrored as view objects in
 * UserAdventureSlotObjectList, and each change saves the row and then refreshes its view object.
 * Reward chances are built from AdventureRewardChanceList rows that match a structure and its
 * filled-slot count, cached in AdventureRewardChanceObjectList, and then scaled by a combination
 * multiplier from the matching adventure config. CanStartAdventure checks workers and item stock.
 * StartAdventure consumes items, rolls a reward for each filled slot and queues a worker, and
 * AfterCollectionAdventureRewardAction later clears the slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Converters;
using DB = BrineTor.Models.DB;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
	{
		/// <summary>
		/// Builds the reward chance list for one user structure according to its ActionType, and
		/// any other action type yields an empty list. Filled slots are counted here including
		/// locked ones, and a count of zero is raised to 1 so an empty structure still matches the
		/// TotalItemCount = 1 rows.
		/// </summary>
		public List<AdventureRewardChanceObject> GetAdventureRewardChanceObjectList(UserStructureObject userStructureObject) {
			var itemCount = UserAdventureSlotObjectList.Where(x => x.UserStructureId == userStructureObject.UserStructureId).Where(x => x.UserItemObject != null).Count();
			var totalItemCount = itemCount == 0 ? 1 : itemCount;
			var list = new List<AdventureRewardChanceObject>();
			
			// update list
			if (userStructureObject.ActionType == "idle") {
				// In idle state the cached entries for this StructureId are discarded and rebuilt,
				// so the chances follow the current slot contents. ToList copies the cache, which
				// lets the loop remove entries while iterating.
				foreach (var item in AdventureRewardChanceObjectList.ToList()) {
					if (item.StructureId == userStructureObject.StructureId) {
						AdventureRewardChanceObjectList.Remove(item);
					}
				}
				foreach (var item in AdventureRewardChanceList.Where(x => x.StructureId == userStructureObject.StructureId && x.TotalItemCount == totalItemCount)) {
					var rewardChance = CreateAdventureRewardChanceObject(item);
					if (itemCount == 0) { // setting default chance to 0 if empty
						rewardChance.ItemChance = 0;
						rewardChance.BaseItemChance = 0;
					}
					list.Add(rewardChance);
					// The same object goes into both the returned list and the cache, so later
					// updates made through the cache are visible to the caller.
					AdventureRewardChanceObjectList.Add(rewardChance);
				}
			} else if (userStructureObject.ActionType == "adventure") {
				// In adventure state the cached entries are reused. They are built only when none
				// exist, and they are not zeroed because UpdateAdventureRewardObjectList below
				// recomputes each chance.
				list = AdventureRewardChanceObjectList.Where(x => x.StructureId == userStructureObject.StructureId).ToList();
				if (list.Count == 0) {
					foreach (var item in AdventureRewardChanceList.Where(x => x.StructureId == userStructureObject.StructureId && x.TotalItemCount == totalItemCount)) {
						var rewardChance = CreateAdventureRewardChanceObject(item);
						AdventureRewardChanceObjectList.Add(rewardChance);
					}
					list = AdventureRewardChanceObjectList.Where(x => x.StructureId == userStructureObject.StructureId).ToList();
				}
				// This mutates the objects already held in list, so the returned list carries the
				// scaled chances.
				UpdateAdventureRewardObjectList(userStructureObject);
			}
			return list;
		}

		/// <summary>
		/// Recomputes ItemChance for each cached reward of the structure as the base chance times a
		/// multiplier chosen by how many distinct items sit in unlocked slots. Example: slots
		/// holding A, A and B give totalItemCount 3 and rewardCount 2, so the multiplier is
		/// CombinationMultiplier2 of the config whose TotalItemCount is 3. A base chance of 0.2
		/// with a multiplier of 1.5 gives 0.3.
		/// </summary>
		public void UpdateAdventureRewardObjectList(UserStructureObject userStructureObject) {
			int totalItemCount = 0;
			var dictCount = new Dictionary<int, int>(); // itemId, quantity
			var list = GetUserAdventureSlotObjectList(userStructureObject);
			foreach (var userAdventureSlotObject in list) {
				// Unlike GetAdventureRewardChanceObjectList, this method leaves locked slots out
				// of both counts.
				if (userAdventureSlotObject.State == "lock") continue;
				if (userAdventureSlotObject.UserItemObject == null) continue;
				// Only the keys matter here: each value stays 1, so the dictionary's Count is the
				// number of distinct item ids.
				if (!dictCount.ContainsKey(userAdventureSlotObject.UserItemObject.ItemId)) {
					dictCount.Add(userAdventureSlotObject.UserItemObject.ItemId, 1);
				}
				totalItemCount += 1;
			}
			var rewardCount = dictCount.Count;

			var adventureConfig = AdventureConfigList.FirstOrDefault(x => x.StructureId == userStructureObject.StructureId && x.TotalItemCount == (totalItemCount == 0 ? 1 : totalItemCount));
			var rewardList = AdventureRewardChanceObjectList.Where(x => x.StructureId == userStructureObject.StructureId);
			foreach (var rewardChance in AdventureRewardChanceList.Where(x => x.StructureId == userStructureObject.StructureId && x.TotalItemCount == (totalItemCount == 0 ? 1 : totalItemCount))) {
				var reward = rewardChance;
				// rewardList is a deferred query and is re-run against the cache on each lookup.
				// The match is by item id, and GetAdventureRewardChanceObjectList creates these
				// cache entries before calling here.
				var rewardObj = rewardList.FirstOrDefault(x => x.UserItemObject.ItemId == reward.ItemId && reward.StructureId == userStructureObject.StructureId);
				float multiplier = 0;
				// Distinct-item counts other than 1, 2 or 3 leave the multiplier at 0, so those
				// rewards get no chance.
				switch (rewardCount) {
				case 1:
					multiplier = adventureConfig.CombinationMultiplier1;
					break;
				case 2:
					multiplier = adventureConfig.CombinationMultiplier2;
					break;
				case 3:
					multiplier = adventureConfig.CombinationMultiplier3;
					break;
				}
				if (totalItemCount == 0) { // setting default chance to 0 if empty
						multiplier = 0;
				}
				rewardObj.ItemChance = reward.ItemChance * multiplier;
				// BaseItemChance holds the unscaled config chance, while ItemChance holds the
				// scaled one.
				rewardObj.BaseItemChance = reward.ItemChance;
			}
		}

		protected AdventureRewardChanceObject GetAdventureRewardChanceObjectByItemId(int itemId, int userAdventureId) {
			return AdventureRewardChanceObjectList.FirstOrDefault(x => x.UserItemObject.ItemId == itemId && x.UserAdventureId == userAdventureId);
		}

		/// <summary>
		/// Rolls a reward for one slot from a single random draw. The RandomType of the first entry
		/// decides the mode for the whole list, and unknown types give no reward.
		/// </summary>
		protected AdventureRewardChanceObject GenerateAdventureRewardItem(UserStructureObject userAdventureObject, int slot) {
			var itemList = GetAdventureRewardChanceObjectList(userAdventureObject);
			AdventureRewardChanceObject result;
			var chance = Random.NextDouble();
			var type = itemList.FirstOrDefault().RandomType;
			switch (type) {
			// In "one" mode the 1-based slot number picks its own entry, so slot 2 reads
			// itemList[1]. That entry is won when the draw is at most its ItemChance.
			case "one":
				if (slot > itemList.Count) return null; // if slot is more than reward chance count, blank out
				result = itemList[slot - 1];
				if (chance <= result.ItemChance) {
					return result;
				}
				return null;
			// In "all" mode only slot 1 rolls, and the entries share one draw by cumulative
			// chance. With chances 0.2 and 0.3, a draw of 0.35 passes 0.2, stops at 0.5 and
			// returns the second item. A draw above the total returns null.
			case "all":
				if (slot > 1) return null; // only for first slot
				float percent = 0;
				foreach (var item in itemList) {
					percent += item.ItemChance;
					if (chance > percent) {
						continue;
					} else {
						return item;
					}
				}
				return null;
			}
			return null;
		}
		
		[Preload]
		public ObservableCollection<DB.UserAdventureSlot> UserAdventureSlotList {
			// Loads every slot row from the database on first access and caches it. Later rows are
			// added to this collection directly rather than reloaded.
			get {
				if (_UserAdventureSlotList == null) {
					var degList = Connection.Table<DB.UserAdventureSlot>().ToList();
					_UserAdventureSlotList = new ObservableCollection<DB.UserAdventureSlot>(degList);
				}
				return _UserAdventureSlotList;
			}
		}

		protected DB.UserAdventureSlot GetUserAdventureSlot(int userAdventureSlotId) {
			return UserAdventureSlotList.FirstOrDefault(x => x.UserAdventureSlotId == userAdventureSlotId);
		}

		/// <summary>
		/// Creates and saves a slot row for each factory slot the structure lacks. Free slots
		/// (UnlockGem 0) start as "empty" and paid ones as "lock". Both caches gain the new
		/// entries, and only the newly created slot objects are returned.
		/// </summary>
		protected List<UserAdventureSlotObject> CreateUserAdventureSlotForUserStructure(UserStructureObject userStructureObject) {
			var list = new List<UserAdventureSlotObject>();
			foreach (var adventureSlot in GetFactorySlotListForStructure(userStructureObject.StructureId)) {
				var state = adventureSlot.UnlockGem == 0 ? "empty" : "lock";
				var userAdventureSlot = UserAdventureSlotList.FirstOrDefault(x => x.UserStructureId == userStructureObject.UserStructureId && x.Slot == adventureSlot.Slot);
				if (userAdventureSlot == null) {
					userAdventureSlot = new UserAdventureSlot {
						UserStructureId = userStructureObject.UserStructureId,
						Slot = adventureSlot.Slot,
						State = state,
					};
					userAdventureSlot.Create();
					UserAdventureSlotList.Add(userAdventureSlot);
					var obj = CreateUserAdventureSlotObject(userAdventureSlot);
					list.Add(obj);
					UserAdventureSlotObjectList.Add(obj);
				}
			}
			return list;
		}

		/// <summary>
		/// Unlocks a paid slot when the gem cost can be paid. The gem spend, state change and save
		/// run inside TryRunInTransaction, then the view object and unlock count are refreshed and
		/// the purchase is logged to StatisticsService. When gems are short it returns false and
		/// changes nothing.
		/// </summary>
		public bool BuyUserAdventreSlot(UserAdventureSlotObject userAdventureSlotObject) {
			if (CanSpendGem(userAdventureSlotObject.UnlockGem)) {
				var userAdventureSlot = GetUserAdventureSlot(userAdventureSlotObject.UserAdventureSlotId);
				var structure = GetStructure(userAdventureSlotObject.StructureId);
				var factorySlot = GetFactorySlot(userAdventureSlotObject.StructureId, userAdventureSlot.Slot);
				TryRunInTransaction(() => {
					SpendGem(userAdventureSlotObject.UnlockGem);
					userAdventureSlot.State = "empty";
					userAdventureSlot.Save();
					UpdateUserAdventureSlotObject(userAdventureSlot);
					UpdateUnlockSlotCount();
				});
				var productId = string.Format("buy_slot_for_{0}", structure.StructureName);
				StatisticsService.LogIapActionSequence("gem", 0, productId, userAdventureSlotObject.UnlockGem, string.Empty, string.Empty, string.Empty);
				StatisticsService.LogUserSpendCurrency("gem", true, "buy_slot", "adventure", productId, userAdventureSlotObject.UnlockGem, string.Empty);
				return true;
			}
			return false;
		}

		public List<UserAdventureSlotObject> UserAdventureSlotObjectList {
			get {
				// Built once from UserAdventureSlotList, so reading this property also loads the
				// slot rows. Rows added later must be added to both lists, as
				// CreateUserAdventureSlotForUserStructure does.
				if (_UserAdventureSlotObjectList == null) {
					 _UserAdventureSlotObjectList = UserAdventureSlotList.Select(x => CreateUserAdventureSlotObject(x)).ToList();
				}
				return _UserAdventureSlotObjectList;
			}
		}

		/// <summary>
		/// Joins a slot row with its user structure and factory slot definition to fill UnlockGem
		/// and StructureId. An ItemId or RewardItemId of 0 means no item and maps to null.
		/// </summary>
		public UserAdventureSlotObject CreateUserAdventureSlotObject(DB.UserAdventureSlot userAdventureSlot) {
			var us = GetUserStructureObject(userAdventureSlot.UserStructureId, 0);
			var fs = GetFactorySlot(us.StructureId, userAdventureSlot.Slot);
			var obj = new UserAdventureSlotObject {
				UserAdventureSlotId = userAdventureSlot.UserAdventureSlotId,
				UserStructureId = userAdventureSlot.UserStructureId,
				Slot = userAdventureSlot.Slot,
				UserItemObject = userAdventureSlot.ItemId == 0 ? null : GetUserItemObject(userAdventureSlot.ItemId),
				State = userAdventureSlot.State,
				RewardItemObject = userAdventureSlot.RewardItemId == 0 ? null : GetUserItemObject(userAdventureSlot.RewardItemId),
				RewardItemQuantity = userAdventureSlot.RewardItemQuantity,
				UnlockGem = fs.UnlockGem,
				StructureId = fs.StructureId,
			};
			return obj;
		}

		/// <summary>
		/// Copies the row's current values onto the cached view object and leaves UnlockGem and
		/// StructureId as they were. When no cached object exists, a new one is built and returned
		/// but not added to UserAdventureSlotObjectList.
		/// </summary>
		public UserAdventureSlotObject UpdateUserAdventureSlotObject(DB.UserAdventureSlot userAdventureSlot) {
			var obj = UserAdventureSlotObjectList.FirstOrDefault(x => x.UserAdventureSlotId == userAdventureSlot.UserAdventureSlotId);
			if (obj == null) {
				obj = CreateUserAdventureSlotObject(userAdventureSlot);
			} else {
				obj.UserAdventureSlotId = userAdventureSlot.UserAdventureSlotId;
				obj.UserStructureId = userAdventureSlot.UserStructureId;
				obj.Slot = userAdventureSlot.Slot;
				obj.UserItemObject = userAdventureSlot.ItemId == 0 ? null : GetUserItemObject(userAdventureSlot.ItemId);
				obj.State = userAdventureSlot.State;
				obj.RewardItemObject = userAdventureSlot.RewardItemId == 0 ? null : GetUserItemObject(userAdventureSlot.RewardItemId);
				obj.RewardItemQuantity = userAdventureSlot.RewardItemQuantity;
			}

			return obj;
		}

		public List<UserAdventureSlotObject> GetUserAdventureSlotObjectList(UserStructureObject userStructureObject) {
			// Structures in any other action type have no slots, and the caller gets null rather
			// than an empty list.
			if (userStructureObject.ActionType != "idle" && userStructureObject.ActionType != "adventure") return null;
			var list = new List<UserAdventureSlotObject>();
			list = UserAdventureSlotObjectList.Where(x => x.UserStructureId == userStructureObject.UserStructureId).ToList();
			// A structure with no slots yet gets them created on its first request.
			if (list.Count==0) {
				list = CreateUserAdventureSlotForUserStructure(userStructureObject);
			}
			return list;
		}

		/// <summary>
		/// Clears the collected reward and the assigned item from the slot and returns it to
		/// "empty" unless it is locked. It then saves the row and raises UserAdventureUpdated for
		/// the owning structure.
		/// </summary>
		public void AfterCollectionAdventureRewardAction(UserAdventureSlotObject userAdventureSlotObject) {
			var userAdventureSlot = GetUserAdventureSlot(userAdventureSlotObject.UserAdventureSlotId);
			userAdventureSlot.RewardItemId = 0;
			userAdventureSlot.ItemId = 0;
			if (userAdventureSlot.State != "lock") {
				userAdventureSlot.State = "empty";
			}
			userAdventureSlot.Save();
			UpdateUserAdventureSlotObject(userAdventureSlot);
			this.RaiseEvent(UserAdventureUpdated, new AdventureItemUpdatedEventArgs {
				UserStructureObject = GetUserStructureObject(userAdventureSlotObject.UserStructureId, 0),
			});
		}

		/// <summary>
		/// Checks that a worker is free and that, for each item placed in the structure's slots,
		/// the stock covers RequireQuantity times the number of slots holding that item. For
		/// example, two slots with item X and a RequireQuantity of 3 need 6 of X. Each placed item
		/// must have an entry in the requirement list, because First throws otherwise.
		/// </summary>
		public bool CanStartAdventure(UserStructureObject userStructureObject, out ActionFailReason reason) {
			reason = ActionFailReason.None;
			if (UserDataObject.AvailableWorkerCount == 0) {
				reason |= ActionFailReason.NotEnoughWorker;
				return false;
			}
			var list = GetAdventureItemRequirementList(userStructureObject);
			foreach (var item in UserAdventureSlotObjectList.Where(x => x.UserStructureId == userStructureObject.UserStructureId && x.UserItemObject != null)) {
				var userAdventureSlotObject = item;
				var itemRequirement = list.First(x => x.UserItemObject.ItemId == userAdventureSlotObject.UserItemObject.ItemId);
				if (!CanSpendItem(itemRequirement.UserItemObject.ItemId, itemRequirement.RequireQuantity * UserAdventureSlotObjectList.Count(x => x.UserStructureId == userStructureObject.UserStructureId && x.UserItemObject != null && x.UserItemObject.ItemId == userAdventureSlotObject.UserItemObject.ItemId))) {
					reason |= ActionFailReason.NotEnoughItem;
					return false;
				}
			}
			// reason changes only just before a false return, so reaching this line yields true.
			return reason == ActionFailReason.None;
		}

		public void StartAdventure(UserStructureObject userStructureObject) {
			var totalItemCount = UserAdventureSlotObjectList.Where(x => x.UserItemObject != null).Where(x => x.UserStructureId == userStructureObject.UserStructureId).Count();
			var adventureConfig = AdventureConfigList.FirstOrDefault(x => x.StructureId == userStructureObject.StructureId && x.TotalItemCount == (totalItemCount == 0 ? 1 : totalItemCount));
			// Both timers start at the CooldownPeriod of the config that matches the filled-slot
			// count, which is raised to at least 1.
			userStructureObject.RemainActionTime = userStructureObject.TotalActionTime = adventureConfig.CooldownPeriod;

			// These are deferred queries, evaluated inside the transaction.
			var userAdventureSlotList = UserAdventureSlotList.Where(x => x.UserStructureId == userStructureObject.UserStructureId);
			var userAdventureSlotObjectList = UserAdventureSlotObjectList.Where(x => x.UserStructureId == userStructureObject.UserStructureId);
			TryRunInTransaction(() => {
				var list = GetAdventureItemRequirementList(userStructureObject);
				var userStructure = GetUserStructure(userStructureObject.UserStructureId);

				// Only filled slots start, and each is marked "started" and records its item id.
				foreach (var item in userAdventureSlotObjectList) {
					var userAdventureSlotObject = item;
					if (userAdventureSlotObject.UserItemObject == null) continue;

					var itemRequirement = list.First(x => x.UserItemObject.ItemId == userAdventureSlotObject.UserItemObject.ItemId);
					var userAdventureSlot = userAdventureSlotList.FirstOrDefault(x => x.UserAdventureSlotId == userAdventureSlotObject.UserAdventureSlotId && x.Slot == userAdventureSlotObject.Slot);
					userAdventureSlot.State = "started";
					userAdventureSlot.ItemId = userAdventureSlotObject.UserItemObject.ItemId;

					// Each slot rolls separately, and each roll rebuilds the reward chance list. A
					// null roll leaves RewardItemId and RewardItemQuantity unchanged.
					var adventureRewardChanceObject = GenerateAdventureRewardItem(userStructureObject, userAdventureSlotObject.Slot);
					if (adventureRewardChanceObject != null) {
						userAdventureSlot.RewardItemId = adventureRewardChanceObject.UserItemObject.ItemId;
						userAdventureSlot.RewardItemQuantity = adventureRewardChanceObject.ItemQuantity;
					}

					userAdventureSlot.Save();
					UpdateUserAdventureSlotObject(userAdventureSlot);

					// RequireQuantity is spent once per slot, so repeated items add up to the
					// total that CanStartAdventure checked.
					SpendItem(itemRequirement.UserItemObject.ItemId, itemRequirement.RequireQuantity);
				}
			});
			// The worker is queued only after the transaction block returns.
			AddToWorkerQueueList(userStructureObject);
		}
	}
}
