/*
 * Manages a player's placed structures and the numbered spots inside them, keeping two copies of
 * each record in step: a database row (UserStructure, UserStructureSpot) that is saved, and a
 * runtime object (UserStructureObject, UserStructureSpotObject) that the game reads. Each action
 * (search, remove) starts by writing the same timer and ActionType to both copies, and finishes by
 * queuing earned items, granting rewards and moving to the next state, with the finishing steps
 * wrapped in TryRunInTransaction. Structure and boost definitions, spot rows and spot objects are
 * loaded lazily into cached lists on first use. Spots record which character occupies them, and
 * freeing or removing a structure flags seated characters with ForceLeaveStructure rather than
 * clearing them directly.
 */
namespace BrineTor.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Core;
    using EvdaFen.Data;
    using BrineTor.Models;
    using BrineTor.Models.DB;
    using SQLite;
    using UnityEngine;

    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// Lazy caches: each stays null until its property is first read, is then filled once from
        /// the database or from another cached list, and is reused for the rest of this instance's
        /// life.
        /// </summary>
        private IEnumerable<ServingSpotType> _ServingSpotTypeList;

        private ObservableCollection<UserStructureSpot> _UserStructureSpotList;
        private ObservableCollection<UserStructureSpotObject> _UserStructureSpotObjectList;
        private IEnumerable<StructureBoost> _StructureBoostList;
        private List<UserStructureBoostObject> _UserStructureBoostObjectList;




        // Properties
        protected ISQLiteConnection Connection { get; private set; }


		private void StartSearchAction(UserStructureObject userStructureObject)
		{
			// The structure must be a Resource: the `as` cast yields null for any other type and
			// the SearchPeriod read then throws. Total and remaining time start equal, so the
			// timer begins full.
			userStructureObject.RemainActionTime = (userStructureObject.TotalActionTime = (GetStructure(userStructureObject.StructureId) as Resource).SearchPeriod);
			userStructureObject.ActionType = "search";
			// RushGem is derived from the remaining time and is set only on the runtime object;
			// the database row has no such field here.
			userStructureObject.RushGem = GetRushGem(userStructureObject.RemainActionTime);

			UserStructure userStructure = GetUserStructure(userStructureObject.UserStructureId);
			// The database row gets the same timer and ActionType as the runtime object so both
			// agree after a reload.
			userStructure.RemainActionTime = (userStructure.TotalActionTime = (GetStructure(userStructure.StructureId) as Resource).SearchPeriod);
			userStructure.ActionType = "search";
			userStructure.Save();
		}
		
		private void FinishSearchAction(UserStructureObject userStructureObject)
		{
			TryRunInTransaction(delegate()
			{
				// Get Queue
				var queueObjectList = GetStructureActionEarnItem(userStructureObject);
				// Each earned item goes to the delivery queue; nothing is granted directly here.
				foreach (var queueObject in queueObjectList)
				{
					// Add to Queue
					AddToDeliveryQueue(queueObject);
				}

				// After a search the structure enters cooldown using its CooldownPeriod, again
				// written to both the runtime object and the saved row.
				userStructureObject.RemainActionTime = (userStructureObject.TotalActionTime = userStructureObject.CooldownPeriod);
				userStructureObject.ActionType = "cooldown";
				UserStructure userStructure = GetUserStructure(userStructureObject.UserStructureId);
				userStructure.RemainActionTime = (userStructure.TotalActionTime = userStructureObject.CooldownPeriod);
				userStructure.ActionType = "cooldown";
				userStructure.Save();
			});
			
			// The tutorial check runs after the transaction, so it is only reached once the
			// cooldown state has been set.
			if (IsTutorialStarted("SearchResource1"))
			{
				FinishTutorial("SearchResource1");
				CheckStartTutorial();
			}
		}

        //
        // Public
        //
        public void MoveUserStructure(UserStructureObject userStructureObject)
        {
            // The runtime object is the source of the new position and rotation; only the database
            // row is updated and saved here.
            UserStructure userStructure = GetUserStructure(userStructureObject.UserStructureId);
            userStructure.PositionX = userStructureObject.PositionX;
            userStructure.PositionZ = userStructureObject.PositionZ;
            userStructure.Rotation = userStructureObject.Rotation;
            
            userStructure.Save();
        }
        
        public bool CanRemoveUserStructure(UserStructureObject userStructureObject)
        {
            ActionFailReason reason;

            // Convenience overload that discards the failure reason.
            return CanRemoveUserStructure(userStructureObject, out reason);
        }
        
        public bool CanRemoveUserStructure(UserStructureObject userStructureObject, out ActionFailReason reason)
        {
            reason = ActionFailReason.None;
            
            // Checks run in order and stop at the first failure, so although reason is built with
            // |=, only one flag is ever set. Example: zero free workers and missing items returns
            // false with NotEnoughWorker alone.
            if (UserDataObject.AvailableActionWorkerCount <= 0)
            {
                reason |= ActionFailReason.NotEnoughWorker;
                return false;
            }
            
            // The requirement list is looked up under the "remove" action for this structure with
            // a quantity of 1; every item must be affordable.
            var itemRequirementList = GetItemRequirementList("remove", userStructureObject.StructureId, 1);
            foreach (var itemRequirement in itemRequirementList)
            {
                if (!CanSpendItem(itemRequirement.UserItemObject.ItemId, itemRequirement.RequireQuantity))
                {
                    reason |= ActionFailReason.NotEnoughItem;
                    return false;
                }
            }
            
            return true;
        }

        public void RemoveUserStructure(UserStructureObject userStructureObject)
        {
            // No CanRemoveUserStructure check is made here, so callers must check first; items are
            // spent and the structure is then queued for a worker.
            TryRunInTransaction(delegate()
            {
                var itemRequirementList = GetItemRequirementList("remove", userStructureObject.StructureId, 1);
                foreach (var itemRequirement in itemRequirementList)
                {
                    SpendItem(itemRequirement.UserItemObject.ItemId, itemRequirement.RequireQuantity);
                }
                
                // Add to Queue
                AddToWorkerQueueList(userStructureObject);
            });
        }

        private void StartRemoveAction(UserStructureObject userStructureObject)
        {
            // Mirrors StartSearchAction but uses the structure object's own RemovePeriod, with no
            // Resource cast.
            userStructureObject.RemainActionTime = (userStructureObject.TotalActionTime = userStructureObject.RemovePeriod);
            userStructureObject.ActionType = "remove";
            userStructureObject.RushGem = GetRushGem(userStructureObject.RemainActionTime);

            UserStructure userStructure = GetUserStructure(userStructureObject.UserStructureId);
            userStructure.RemainActionTime = (userStructure.TotalActionTime = userStructureObject.RemovePeriod);
            userStructure.ActionType = "remove";
            userStructure.Save();
        }
        
        public void FinishRemoveAction(UserStructureObject userStructureObject)
        {
            // Order matters: items are queued, coin, gem and XP granted, and the event raised
            // before any structure data is deleted, so listeners still see the structure's id.
            TryRunInTransaction(delegate()
            {
                // Get Queue
                var queueObjectList = GetStructureActionEarnItem(userStructureObject);
                foreach (var queueObject in queueObjectList)
                {
                    // Add to Queue
                    AddToDeliveryQueue(queueObject);
                }
                EarnCoin(userStructureObject.EarnCoin);
                EarnGem(userStructureObject.EarnGem);
                EarnXp(userStructureObject.RemoveXp);
                // The event carries the same list that was queued for delivery, so the shown
                // rewards match what was delivered.
                RaiseEvent(UserStructureActionFinished, new UserStructureActionFinishedEventArgs
                {
                    UserStructureId = userStructureObject.UserStructureId,
                    EarnCoin = userStructureObject.EarnCoin,
                    EarnGem = userStructureObject.EarnGem,
                    EarnXp = userStructureObject.RemoveXp,
                    EarnItemObjectList = queueObjectList,
                    StructureActionType = "remove",
                });

                // Change UserCharacterObject(if staying)
                var userCharacterObject = UserCharacterObjectList.FirstOrDefault(x => x.ActionUserStructureId == userStructureObject.UserStructureId);
                // A character still working in this structure is only flagged to leave; its own
                // update logic acts on the flag under its UpdateLock.
                if (userCharacterObject != null)
                {
                    lock (userCharacterObject.UpdateLock)
                    {
                        userCharacterObject.ForceLeaveStructure = true;
                    }
                }

                // Remove UserStructure
                RemoveUserStructureSpotFromList(userStructureObject);
                // Spots are removed first, then the saved structure row, then the runtime object,
                // so no spot is left pointing at a deleted structure.
                GetUserStructure(userStructureObject.UserStructureId).Remove();
                RemoveUserStructureObjectFromList(userStructureObject);
            });

            // Committed outside the transaction with isPassive set to false, after all removal
            // steps have run.
            CommitDatabase(isPassive: false);
        }
        
        //
        // Util
        //
        [Preload]
        public IEnumerable<ServingSpotType> ServingSpotTypeList
        {
            get
            {
                if (_ServingSpotTypeList == null)
                {
                    // Definitions are read from the database only on the first call; later changes
                    // to the table are not seen by this cache.
                    _ServingSpotTypeList = Connection.Table<ServingSpotType>().ToList();
                }
                return _ServingSpotTypeList;
            }
        }

        public ServingSpotType GetServingSpotType(string foodType)
        {
            // Keeps only types for the given food whose structure the player owns, shuffles them
            // with a random sort key and takes one, so repeated calls can return different spots;
            // returns null when none match.
            return ServingSpotTypeList
                .Where(x => x.FoodType == foodType && HasUserStructure(x.StructureId))
                .OrderBy(x => Random.Next())
                .FirstOrDefault();
        }
        
        
        protected List<EarnItemObject> GetStructureActionEarnItem(UserStructureObject userStructureObject)
        {
            var queueObjectList = new List<EarnItemObject>();
            
            EarnItemObject expansionItemDrop = null;
            // Treasure boxes yield a pet reward drop instead of the expansion drop every other
            // type gets; null drops are skipped.
            if (userStructureObject.StructureType == "treasure_box")
            {
				expansionItemDrop = GetPetRewardItemDrop(userStructureObject);
				if (expansionItemDrop != null)
				{
					queueObjectList.Add(expansionItemDrop);
				}
			}
			else
			{
	            expansionItemDrop = GetExpansionItemDrop();
	            if (expansionItemDrop != null)
	            {
	                queueObjectList.Add(expansionItemDrop);
	            }
			}
            
            // Resource structures may also add a resource item. Example: a resource structure
            // yields up to two entries (expansion drop plus resource item), a treasure box at most
            // one.
            if (userStructureObject.StructureType == "resource")
            {
                EarnItemObject resourceItemForStructure = GetResourceItemForStructure(userStructureObject.StructureId);
                if (resourceItemForStructure != null)
                {
                    queueObjectList.Add(resourceItemForStructure);
                }
            }

            return queueObjectList;
        }

        //-------------------------------------------------------
        // UserStructureSpot
        //-------------------------------------------------------
        [Preload]
        protected ObservableCollection<UserStructureSpot> UserStructureSpotList
        {
            get
            {
                if (_UserStructureSpotList == null)
                {
                    // Every spot row for the player is loaded at once; later additions and
                    // removals go through this collection as well as the database.
                    var userStructureSpotList = Connection.Table<UserStructureSpot>().ToList();
                    _UserStructureSpotList = new ObservableCollection<UserStructureSpot>(userStructureSpotList);
                }
                return _UserStructureSpotList;
            }
        }

        private UserStructureSpot CreateUserStructureSpot(int userStructureId, int spot)
        {
            UserStructureSpot userStructureSpot = new UserStructureSpot()
            {
                UserStructureId = userStructureId,
                Spot = spot,
            };
            // The row is created in the database before it is added to the cached list, so the two
            // stay in step.
            userStructureSpot.Create();
            UserStructureSpotList.Add(userStructureSpot);

            return userStructureSpot;
        }

        private void CreateUserStructureSpotForUserStructure(UserStructureObject userStructureObject)
        {
            // Create UserStructureSpot
            var userStructureSpotCount = GetUserStructureSpotCount(userStructureObject);
            // Spots are numbered from 1 to the rating's SpotCount. Example: a SpotCount of 3
            // creates spots 1, 2 and 3; a SpotCount of 0 creates none.
            for (int spot = 1; spot <= userStructureSpotCount; spot++) 
            {
                CreateUserStructureSpot(userStructureObject.UserStructureId, spot);
            }
        }

        protected UserStructureSpot GetUserStructureSpot(int userStructureId, int spot)
        {
            // Never returns null: a missing spot row is created and saved on demand, so asking for
            // any spot number creates it.
            var userStructureSpot = UserStructureSpotList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.Spot == spot);
            if (userStructureSpot == null)
            {
                userStructureSpot = CreateUserStructureSpot(userStructureId, spot);
            }
            return userStructureSpot;
        }
        
        protected UserStructureSpot GetUserStructureSpot(int userCharacterId)
        {
            // Matches the first spot holding this character, or null if the character sits
            // nowhere; an id of 0 marks a free spot, so passing 0 matches the first free spot.
            var userStructureSpot = UserStructureSpotList.FirstOrDefault(x => x.UserCharacterId == userCharacterId);
            return userStructureSpot;
        }

        protected ObservableCollection<UserStructureSpot> GetUserStructureSpotListForUserStructure(int userStructureId)
        {
            // Returns a new collection, so callers may remove from UserStructureSpotList while
            // walking the result.
            var userStructureSpotList = new ObservableCollection<UserStructureSpot>(UserStructureSpotList.Where(x => x.UserStructureId == userStructureId));
            return userStructureSpotList;
        }

        private int GetUserStructureSpotCount(UserStructureObject userStructureObject)
        {
            // The spot count depends on both the structure and its current rating.
            return GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating).SpotCount;
        }
        
        private void RemoveUserStructureSpotFromList(UserStructureObject userStructureObject)
        {
            // Iterates a copy so the loop can remove entries from the cached lists; each spot's
            // runtime object is removed too, then the row is deleted and dropped from the cache.
            var userStructureSpotList = GetUserStructureSpotListForUserStructure(userStructureObject.UserStructureId).ToList();
            foreach (var userStructureSpot in userStructureSpotList)
            {
                UserStructureSpotObject userStructureSpotObject = GetUserStructureSpotObject(userStructureSpot.UserStructureId, userStructureSpot.Spot);
                UserStructureSpotObjectList.Remove(userStructureSpotObject);

                userStructureSpot.Remove();
                UserStructureSpotList.Remove(userStructureSpot);
            }
        }

        public void UpdateUserStructureSpot(UserStructureSpotObject userStructureSpotObject, UserCharacterObject userCharacterObject)
        {
            // The spot object's lock guards both the runtime assignment and the saved row so they
            // change together.
            lock (userStructureSpotObject.UpdateLock)
            {
                UserStructureSpot userStructureSpot = GetUserStructureSpot(userStructureSpotObject.UserStructureId, userStructureSpotObject.Spot);
                userStructureSpotObject.UserCharacterObject = userCharacterObject;
                // A null character is stored as 0, the value that marks a free spot.
                userStructureSpot.UserCharacterId = (userCharacterObject == null ? 0 : userCharacterObject.UserCharacterId);
                userStructureSpot.Save();
                
                // Update Runtime
                UpdateServingSpotState(userStructureSpot.UserStructureId);
            }
        }
        
        public void FreeAllUserStructureSpot(UserStructureObject userStructureObject)
        {
            TryRunInTransaction(delegate()
            {
                // Walks every spot from 1 to the rating's SpotCount; each call to
                // FreeUserStructureSpot runs its own nested TryRunInTransaction.
                var structureRating = GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating);
                for (int spot = 1; spot <= structureRating.SpotCount; spot++) 
                {
                    UserStructureSpotObject userStructureSpotObject = GetUserStructureSpotObject(userStructureObject.UserStructureId, spot);
                    if (userStructureSpotObject != null)
                    {
						FreeUserStructureSpot(userStructureSpotObject);
					}
                }
            });
		}

        public void FreeUserStructureSpot(UserStructureSpotObject userStructureSpotObject)
        {
            TryRunInTransaction(delegate()
            {
                UserCharacterObject userCharacterObject = userStructureSpotObject.UserCharacterObject;
                // An occupied spot is not cleared here: its character is only flagged to leave,
                // and the spot stays taken until that character leaves.
                if (userCharacterObject != null)
                {
					lock (userCharacterObject.UpdateLock)
					{
						// Force Leave Structure
						userCharacterObject.ForceLeaveStructure = true;
					}
				}
				else
				{
					// Set Free
					UserStructureSpot userStructureSpot = GetUserStructureSpot(userStructureSpotObject.UserStructureId, userStructureSpotObject.Spot);
					// Only a spot whose saved row records an occupant is cleared and saved; a spot
					// that is already free is left untouched.
					if (userStructureSpot.UserCharacterId > 0)
					{
                        userStructureSpot.UserCharacterId = 0;
                        userStructureSpot.Save();
                        userStructureSpotObject.UserCharacterObject = null;
                    }
				}
            });
        }
        
        //-----------------------------------------------------------
        //-----------------------------------------------------------
        //-----------------------------------------------------------
        public ObservableCollection<UserStructureSpotObject> UserStructureSpotObjectList
        {
            get
            {
                if (_UserStructureSpotObjectList == null)
                {
                    // Built once by wrapping each cached spot row, so it reflects the rows loaded
                    // at that moment.
                    _UserStructureSpotObjectList = new ObservableCollection<UserStructureSpotObject>(UserStructureSpotList.Select(x => CreateUserStructureSpotObject(x)));
                }
                return _UserStructureSpotObjectList;
            }
        }
        
        public UserStructureSpotObject CreateUserStructureSpotObject(UserStructureSpot userStructureSpot)
        {
            UserStructureSpotObject userStructureSpotObject = new UserStructureSpotObject()
            {
                UserStructureId = userStructureSpot.UserStructureId,
                UserStructureSpotId = userStructureSpot.UserStructureSpotId,
                Spot = userStructureSpot.Spot,

                UserCharacterObject = (userStructureSpot.UserCharacterId <= 0 ? null : GetUserCharacterObject(userStructureSpot.UserCharacterId)),
            };

            return userStructureSpotObject;
        }
        
        public UserStructureSpotObject GetUserStructureSpotObject(int userStructureId, int spot)
        {
            var userStructureSpotObject = UserStructureSpotObjectList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.Spot == spot);
            if (userStructureSpotObject == null)
            {
                // On a miss, GetUserStructureSpot may create and save a database row, and the new
                // object is cached, so both lists gain the spot.
                userStructureSpotObject = CreateUserStructureSpotObject(GetUserStructureSpot(userStructureId, spot));
                UserStructureSpotObjectList.Add(userStructureSpotObject);
            }
            return userStructureSpotObject;
        }
        
        public UserStructureSpotObject GetUserStructureSpotObject(UserCharacterObject userCharacterObject)
        {
            // Spots with no occupant are skipped; returns null when the character holds no spot.
            var userStructureSpotObject = UserStructureSpotObjectList.FirstOrDefault(x => x.UserCharacterObject != null && x.UserCharacterObject.UserCharacterId == userCharacterObject.UserCharacterId);
            return userStructureSpotObject;
        }

        public void BuildTreasureBox(float positionX, float positionZ, UserCharacterObject userCharacterObject)
        {
            TryRunInTransaction(delegate()
            {
                // Structure
                Structure structure = StructureList.First(x => x.StructureType == "treasure_box");
                
                // UserStructure
                UserStructure userStructure = CreateUserStructure(structure.StructureId, positionX, positionZ, 0);
                userStructure.ActionType = "prebuild";
                // DiscoverCharacterId stores the character's CharacterId, while the worker id
                // below stores its UserCharacterId.
                userStructure.DiscoverCharacterId = userCharacterObject.CharacterId;
                userStructure.Create();

                // Object
                AddUserStructureObjectToList(userStructure);
                // The runtime object must be added to the list before GetUserStructureObject can
                // find it, and it must exist before its spots are created.
                UserStructureObject userStructureObject = GetUserStructureObject(userStructure.UserStructureId, 0);
                
                // UserStructureSpot
                CreateUserStructureSpotForUserStructure(userStructureObject);
                userStructureObject.WorkerUserCharacterId = userCharacterObject.UserCharacterId;
                
                // UserCharacter
                userCharacterObject.ActionType = "pending";
            });
        }

        public void ResetWorkerUserStructureId(UserStructureObject userStructureObject)
        {
            // Only runtime fields are cleared; nothing is saved to the database here.
            userStructureObject.IsWaitingWorker = false;
            userStructureObject.WorkerUserCharacterId = 0;
        }
        
        public bool IsStructureCrafting(int userStructureId)
        {
            var userStructure = GetUserStructure(userStructureId);
            var structure = GetStructure(userStructure.StructureId);
            
            // Factory
            if (structure.StructureType == "factory")
            {
                // Factories count as crafting when any slot is waiting or started.
                return UserFactorySlotList
                    .Where(x => x.UserStructureId == userStructureId && (x.State == "wait" || x.State == "started"))
                    .Any();
            }

            // Special Wine Factory   
            if (structure.StructureType == "special_wine_factory")
            {
                // Special wine factories count only started slots; every other structure type
                // returns false.
                return UserSpecialWineSlotList
                    .Where(x => x.UserStructureId == userStructureId && x.State == "started")
                    .Any();
            }
            
            return false;
        }
        
        public int GetBonusStayPeriod()
        {
            // Adds up the bonus guest stay period of every structure; 0 when the player has none.
            var stayPeriod = UserStructureObjectList.Sum(x => x.BonusGuestStayPeriod);
            
            return stayPeriod;
        }
        
        //-----------------------------------------------------------
        // For Game
        //-----------------------------------------------------------
        public void UpdateServingSpotState(int userStructureId)
        {
            var userStructureObject = GetUserStructureObject(userStructureId, 0);
            // True when any saved spot row for this structure has an occupant, so it must run
            // after the spot's UserCharacterId is changed.
            userStructureObject.HasGuestInside = UserStructureSpotList.Any(x => x.UserStructureId == userStructureObject.UserStructureId && x.UserCharacterId > 0);
        }

        public string GetGameSystemByStructureType(string structureType)
        {
            // Four structure types map to their own system names; any other type, including null,
            // falls back to "structure".
            switch (structureType)
            {
                case "decoration":
                    return "decoration";
                case "fetcher":
                    return "train";
                case "adventure":
                    return "adventure";
                case "resource":
                    return "recources";
            }
            return "structure";
        }
        
        //-----------------------------------------------------------
        // StructureBoost
        //-----------------------------------------------------------
        [Preload]
        public IEnumerable<StructureBoost> StructureBoostList
        {
            get
            {
                if (_StructureBoostList == null)
                {
                    _StructureBoostList = Connection.Table<StructureBoost>().ToList();
                }
                return _StructureBoostList;
            }
        }
        
        public List<UserStructureBoostObject> UserStructureBoostObjectList
        {
            get
            {
                if (_UserStructureBoostObjectList == null)
                {
                    // Wraps each row of UserStructureBoostList once on first read; later entries
                    // join through GetUserStructureBoostObject.
                    _UserStructureBoostObjectList = new List<UserStructureBoostObject>(UserStructureBoostList.Select(x => CreateUserStructureBoostObject(x)));
                }
                return _UserStructureBoostObjectList;
            }
        }

        public StructureBoost GetStructureBoost(int structureBoostId)
        {
            // First throws when no boost has this id.
            return StructureBoostList.First(x => x.StructureBoostId == structureBoostId);
        }

        public IEnumerable<StructureBoost> GetStructureBoostForStructure(int structureId)
        {
            // Lazily filtered; the result is empty when the structure has no boosts.
            return StructureBoostList.Where(x => x.StructureId == structureId);
        }
        
        public List<UserStructureObject> GetUserStructureObjectList()
        {
            var boostedUserStructureObjectList = new List<UserStructureObject>();
            // Returns only structures that CanStructureBoost accepts, not every structure.
            foreach (var userStructureObject in UserStructureObjectList)
            {
                if (CanStructureBoost(userStructureObject))
                {
                    // Is ProductBoost Object
                    boostedUserStructureObjectList.Add(userStructureObject);
                }
            }
            return boostedUserStructureObjectList;
        }

        public List<UserStructureBoostObject> GetUserStructureBoostObjectListByUserStructureObject(UserStructureObject userStructureObject)
        {
			// Cached objects are matched by StructureId; TotalRating is set only on the fallback
			// path below, so cached matches are returned as they are.
			var userStructureBoostObjectList = UserStructureBoostObjectList.Where(x => x.StructureId == userStructureObject.StructureId).ToList();
			if (userStructureBoostObjectList.Count == 0)
			{
				var userStructureBoostList = new List<UserStructureBoost>();
				// With nothing cached, one boost record is fetched per boost definition of this
				// structure, keyed by its BoostType.
				foreach (var structureBoost in StructureBoostList)
				{
					if (structureBoost.StructureId == userStructureObject.StructureId)
					{
						userStructureBoostList.Add(GetUserStructureBoostByBoostType(userStructureObject, structureBoost.BoostType));
					}
				}
				
				foreach (var userStructureBoost in userStructureBoostList)
				{
				    userStructureBoostObjectList.Add(UpdateUserStructureBoostObject(userStructureBoost));
				}
				
				// Set more data
				foreach (var userStructureBoostObject in userStructureBoostObjectList)
				{
					userStructureBoostObject.TotalRating = GetStructureBoostTotalRating(userStructureObject);
				}
			}
			
			return userStructureBoostObjectList;
		}
		
		public bool CanStructureBoost(UserStructureObject userStructureObject)
		{
		    // Boosting needs a boost definition for the structure and an ActionType of "event" or
		    // "idle". Example: a boostable structure in "search" returns false.
		    if (StructureBoostList.Any(x => x.StructureId == userStructureObject.StructureId))
		    {
				switch (userStructureObject.ActionType)
				{
					case "event":
					case "idle":
						return true;
				}
			}
			
			return false;
		}
		
		public UserStructureBoostObject GetUserStructureBoostObject(UserStructureBoost userStructureBoost)
		{
            // Looks up by UserStructureBoostId and, on a miss, creates the object and adds it to
            // the cache so later calls reuse it.
            var userStructureBoostObject = UserStructureBoostObjectList.FirstOrDefault(x => x.UserStructureBoostId == userStructureBoost.UserStructureBoostId);
            if (userStructureBoostObject == null)
            {
                userStructureBoostObject = CreateUserStructureBoostObject(userStructureBoost);
                UserStructureBoostObjectList.Add(userStructureBoostObject);
            }
            return userStructureBoostObject;
        }
    }
}
