/*
 * Keeps the player's characters in step between their SQLite rows and the in-memory view objects,
 * and drives workers, guests and pets through their jobs. The persisted rows are loaded once and
 * cached, while a parallel object list holds what the scene uses. Each change is written to both,
 * usually inside a transaction and under the character's UpdateLock. Structures that need a worker
 * wait in an in-memory queue. The head of the queue is matched to the nearest idle worker, and the
 * character's action is later set through UpdateUserCharacterAction. Guests arrive by bus, get
 * facility and item wishes, and are served, rewarded or rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineTor.Models;
using BrineTor.Models.DB;
using EvdaFen.Data;
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using SQLite;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region Protected Members

        #region Character

        /// <summary>
        /// Gets the user character list.
        /// </summary>
        /// <value>The user character list.</value>
        [Preload]
        protected List<UserCharacter> UserCharacterList
        {
            get
            {
                // The rows are read from the database only on first access and then cached. Every
                // later create or remove must update this list as well as the database, as the
                // spawn, buy and remove methods below do.
                if (_UserCharacterList == null)
                {
                    _UserCharacterList = Connection.Table<UserCharacter>().ToList();
                }
                return _UserCharacterList;
            }
        }

        /// <summary>
        /// Gets the user character object.
        /// </summary>
        /// <returns>The user character object.</returns>
        /// <param name="userCharacterId">User character identifier.</param>
        protected UserCharacter GetUserCharacter(int userCharacterId)
        {
            // A linear search of the cached rows. It returns null when no row has that id.
            return UserCharacterList.FirstOrDefault(x => x.UserCharacterId == userCharacterId);
        }

        /// <summary>
        /// Removes the user character.
        /// </summary>
        /// <param name="userCharacterObject">User character object.</param>
        public void RemoveUserCharacter(UserCharacterObject userCharacterObject)
        {
            // The lock keeps two removals of the same character from interleaving. The list
            // changes and the row deletion happen together.
            lock (RemoveCharacterLock)
            {
                UserCharacter userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
                // When no persisted row matches, nothing is removed, including the view object.
                if (userCharacter != null)
                {
                    // The view object, the database row and the cached row are all dropped, so the
                    // three stores stay consistent.
                    UserCharacterObjectList.Remove(userCharacterObject);
                    userCharacter.Remove();

                    UserCharacterList.Remove(userCharacter);

                    // Only workers count toward the worker totals, so these are recomputed only
                    // when a worker is removed.
                    if (userCharacterObject.CharacterType == "worker")
                    {
                        UpdateAvailableWorkerCount();
                        UpdateAvailableActionWorkerCount();
                        UpdateTotalWorkerCount();
                    }
                }
            }
        }

        #endregion

        #region Structure

        /// <summary>
        /// Gets the worker queue list.
        /// </summary>
        /// <value>The worker queue list.</value>
        protected List<UserStructureObject> WorkerQueueList
        { 
            get
            {
                // The queue is kept only in memory and is never read from the database. It starts
                // empty for each service instance.
                if (_WorkerQueueList == null)
                {
                    _WorkerQueueList = new List<UserStructureObject>();
                }
                return _WorkerQueueList;
            }
        }

        /// <summary>
        /// Adds to worker queue list.
        /// </summary>
        /// <param name="userStructureObject">User structure object.</param>
        protected void AddToWorkerQueueList(UserStructureObject userStructureObject)
        {
            // A structure already queued, matched by UserStructureId, is not added a second time
            // and does not trigger assignment again.
            if (WorkerQueueList.FirstOrDefault(x => x.UserStructureId == userStructureObject.UserStructureId) == null)
            {

                userStructureObject.IsWaitingWorker = true;
                WorkerQueueList.Add(userStructureObject);
                // Assignment always looks at the head of the queue. The structure just added gets
                // a worker only once everything ahead of it has been served.
                AssignWorkerJob();
            }
        }

        /// <summary>
        /// Assigns the worker job.
        /// </summary>
        public void AssignWorkerJob()
        {
            // Only the first queued structure is considered. If it already has a worker id,
            // nothing happens until it leaves the queue.
            var userStructureObject = WorkerQueueList.FirstOrDefault();
            if (userStructureObject != null && userStructureObject.WorkerUserCharacterId == 0) {
                StartWorkerJob(userStructureObject);
            }
        }

        /// <summary>
        /// Gets the nearest worker.
        /// </summary>
        /// <returns>The nearest worker.</returns>
        /// <param name="userStructureObject">User structure object.</param>
        public UserCharacterObject GetNearestWorker(UserStructureObject userStructureObject, bool isIdle)
        {
            UserCharacterObject nearestWorkerUserCharacterObject = null;
            // Acts as a distance ceiling. A worker 10000 units or more away is never picked, and
            // the method returns null when no worker qualifies.
            float nearestWorkDistance = 10000f;
            foreach (var workerObject in UserCharacterObjectList.Where(x => x.CharacterType == "worker"))
            {
                if (isIdle)
                {
					if ((workerObject.ActionType != "idle" || workerObject.ActionType != "pending") && workerObject.ActionUserStructureId != 0)
					{
						continue;
					}
                }
                else
                {
                    // In non-idle mode, workers that are idle or pending and not bound to any
                    // structure are skipped. Only busy workers remain candidates.
                    if ((workerObject.ActionType == "idle" || workerObject.ActionType == "pending") && workerObject.ActionUserStructureId == 0)
                    {
                        continue;
                    }
                }
                // Distance is measured on the ground plane only. For example, a worker at (3, 0,
                // 4) and a structure at (0, 0, 0) are 5 apart.
                Vector3 workerObjectPosition = new Vector3(workerObject.PositionX, 0f, workerObject.PositionZ);
                Vector3 structureObjectPosition = new Vector3(userStructureObject.PositionX, 0f, userStructureObject.PositionZ);
                Vector3 positionDiff = workerObjectPosition - structureObjectPosition;
                positionDiff.y = 0f;
                var job_distance = positionDiff.magnitude;
                // A strict less-than keeps the first worker found when two are at the same
                // distance.
                if (job_distance < nearestWorkDistance)
                {
                    nearestWorkDistance = job_distance;
                    nearestWorkerUserCharacterObject = workerObject;
                }
            }
            return nearestWorkerUserCharacterObject;
        }

        /// <summary>
        /// Starts the worker job.
        /// </summary>
        /// <param name="userStructureObject">User structure object.</param>
        protected void StartWorkerJob(UserStructureObject userStructureObject)
        {
            UserCharacterObject nearestWorkerUserCharacterObject = null;
            float nearestWorkDistance = 10000f;
            // Until the initial tutorial is finished, one fixed character looked up by name takes
            // every job. Its idle state and distance are not checked.
            if (!IsInitTutorialFinished())
            {
                var character = GetCharacter("Donna");
                nearestWorkerUserCharacterObject = GetUserCharacterObjectByCharacterId(character.CharacterId);
            }
            else
            {
                // After the tutorial, only idle workers with no structure are candidates, and the
                // nearest one on the ground plane wins.
                foreach (var workerObject in UserCharacterObjectList.Where(x => x.CharacterType == "worker" && x.ActionType == "idle" && x.ActionUserStructureId == 0))
                {
                    Vector3 workerObjectPosition = new Vector3(workerObject.PositionX, 0f, workerObject.PositionZ);
                    Vector3 structureObjectPosition = new Vector3(userStructureObject.PositionX, 0f, userStructureObject.PositionZ);
                    Vector3 positionDiff = workerObjectPosition - structureObjectPosition;
                    positionDiff.y = 0f;
                    var job_distance = positionDiff.magnitude;

                    if (job_distance < nearestWorkDistance)
                    {
                        nearestWorkDistance = job_distance;
                        nearestWorkerUserCharacterObject = workerObject;
                    }
                }
            }
            // With no worker available, the structure stays at the head of the queue. A later
            // AssignWorkerJob call retries it.
            if (nearestWorkerUserCharacterObject != null)
            {
                // Recording the worker id on the structure makes AssignWorkerJob skip it. Removing
                // it from the queue lets the next structure reach the head.
                userStructureObject.WorkerUserCharacterId = nearestWorkerUserCharacterObject.UserCharacterId;

                WorkerQueueList.Remove(userStructureObject);

                // The worker is only marked pending here. Its target structure and real action are
                // set later through UpdateUserCharacterAction.
                nearestWorkerUserCharacterObject.ActionType = "pending";
                // Prebuild and broken structures, and adventure structures, mark the job as
                // long-term.
                nearestWorkerUserCharacterObject.LongTermAction = userStructureObject.ActionType == "prebuild" || 
                    userStructureObject.ActionType == "broken" || userStructureObject.StructureType == "adventure";

                UpdateAvailableWorkerCount();
                UpdateAvailableActionWorkerCount();
            }
        }

        /// <summary>
        /// Finishes the job.
        /// </summary>
        /// <param name="userStructureObject">User structure object.</param>
        protected void FinishCharacterJob(UserStructureObject userStructureObject)
        {
            // Takes the first worker or pet bound to this structure. If none is found, nothing
            // changes.
            var userCharacter = UserCharacterObjectList.FirstOrDefault(x => (x.CharacterType == "worker" || x.CharacterType == "pet") && x.ActionUserStructureId == userStructureObject.UserStructureId);
            if (userCharacter != null)
            {
                // The database row is updated and saved first. The view object's flags and the
                // available action worker count follow.
                var uc = GetUserCharacter(userCharacter.UserCharacterId);
                uc.ActionType = "finish_job";
                uc.Save();

                userCharacter.LongTermAction = false;
                UpdateAvailableActionWorkerCount();
                userCharacter.ActionType = "finish_job";
            }
        }

        #endregion

        #region queue

        /// <summary>
        /// Gets the total guest count.
        /// </summary>
        /// <returns>The total guest count.</returns>
        protected int GetTotalGuestCount()
        {
            var guest = 0;
            // Counts persisted characters whose master entry is a Guest. Each row is looked up
            // once in the master data.
            foreach(var userCharacter in UserCharacterList)
            {
                var character = GetCharacter(userCharacter.CharacterId);
                if(character is Guest)
                {
                    guest++;
                }
            }
            return guest;
        }

        /// <summary>
        /// Vehicles the spawn guest.
        /// </summary>
        /// <param name="userVehicleObject">User vehicle object.</param>
        public void VehicleSpawnGuest(UserVehicleObject userVehicleObject)
        {
            // Only a vehicle of type bus brings guests. Any other vehicle type does nothing.
            if(userVehicleObject.VehicleType == "bus")
            {
                // All spawns run in one transaction, so a failure partway does not leave only some
                // of the guests stored.
                TryRunInTransaction(() => 
                {
                    var positionX = SPAWN_POSITION_X;
                    var positionZ = SPAWN_POSITION_Z;
                    var numOfGuest = GetVehicleStopCapacity();
                    var bonusStayPeriod = GetBonusStayPeriod();
                    // The loop runs from 1 to the stop capacity inclusive, so a capacity of 3
                    // spawns exactly 3 regular guests and a capacity of 0 spawns none.
                    for(var i = 1; i <= numOfGuest; ++i)
                    {
                        SpawnGuest(positionX, positionZ, bonusStayPeriod);
                    }

                    // One unique guest is tried on top of the regular ones. It may be skipped when
                    // none is eligible.
                    SpawnUniqueGuest(positionX, positionZ, bonusStayPeriod);

                    if(CanSpawnSpecialWineDealer())
                    {
                        SpawnSpecialWineDealer(); 
                    }
                });
            }
        }

        /// <summary>
        /// Spawns the guest.
        /// </summary>
        /// <returns>The guest.</returns>
        /// <param name="positionX">Position x.</param>
        /// <param name="positionZ">Position z.</param>
        /// <param name="bonusStayPeriod">Bonus stay period.</param>
        /// <param name="specificCharacterId">Specific character identifier.</param>
        public UserCharacterObject SpawnGuest(float positionX, float positionZ, int bonusStayPeriod = 0, int specificCharacterId = 0)
        {
            Guest guest = null;
            if(specificCharacterId != 0)
            {
                // First throws when no guest has the requested id. Callers must pass an id that
                // exists in GuestList.
                guest = GuestList.First(x => x.CharacterId == specificCharacterId);
            }
            else
            {
                // Keeps guests unlocked at or below the vehicle stop's rating, then orders them by
                // a random key to pick one at random. The stop is looked up again for each guest,
                // and First throws if none qualify.
                guest = GuestList.Where(x => x.UnlockBusStopRating <= GetUserStructureObject("vehicle_stop", string.Empty).Rating).OrderBy(x => Random.Next()).First();
            }

            // Stay time is the guest's base period plus the bonus. For example, a period of 300
            // with a bonus of 60 gives 360.
            var userCharacter = new UserCharacter
            {
                CharacterId = guest.CharacterId,
                PositionX = positionX,
                PositionZ = positionZ,
                Rotation = 0f,
                ActionType = "idle",
                RemainStructureTime = 0,
                RemainStayingTime = guest.StayPeriod + bonusStayPeriod,
                RemainRefreshTime = 0,
                DesireFacilityState = "none",
                DesireServingSpotState = "none"
            };

            // A facility wish is set only when a desired facility exists. Otherwise the state
            // stays none.
            var facility = GetDesireStructure("facility");
            if (facility != null)
            {
                userCharacter.DesireFacilityId = facility.StructureId;
                userCharacter.DesireFacilityState = "present";
            }

            var servingSpot = GetDesireStructure("serving_spot");
            var itemObject = GenerateGuestItemDesire();
            // The item wish needs both a serving spot and a generated item. If either is missing,
            // the serving-spot state stays none and no item is wanted.
            if (servingSpot != null && itemObject != null)
            {
                userCharacter.DesireServingSpotId = servingSpot.StructureId;
                userCharacter.DesireServingSpotState = "present";

                userCharacter.DesireItemId = itemObject.ItemId;
                userCharacter.DesireItemQuantity = 1;
            }


            // Create stores the row and fills UserCharacterId, which the view lookup below needs.
            // The row must be created before GetUserCharacterObject is called.
            userCharacter.Create();

            UserCharacterList.Add(userCharacter);

            var userCharacterObject = GetUserCharacterObject(userCharacter.UserCharacterId);
            UserCharacterObjectList.Add(userCharacterObject);
            
            return userCharacterObject;
        }

        protected void GuestLeaveStructure(UserCharacterObject userCharacterObject)
        {
            var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
            // Only a guest serving at a structure can leave it, and the structure id must be
            // positive.
            if(userCharacter.ActionType == "serve" && userCharacter.ActionUserStructureId > 0)
            {
                var userStructureObject = GetUserStructure(userCharacter.ActionUserStructureId);
                TryRunInTransaction(() => {
                    lock(userCharacterObject.UpdateLock)
                    {
                        // Marks the facility wish served only when the structure left is the one
                        // the guest wanted. Both the view object and the saved row are updated.
                        if(userCharacter.DesireFacilityId == userStructureObject.StructureId)
                        {
                            userCharacterObject.DesireFacilityState = "served";

                            userCharacter.DesireFacilityState = "served";
                            userCharacter.Save();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Spawns the unique guest.
        /// </summary>
        /// <param name="positionX">Position x.</param>
        /// <param name="positionZ">Position z.</param>
        /// <param name="bonusStayPeriod">Bonus stay period.</param>
        public UserCharacterObject SpawnUniqueGuest(float positionX, float positionZ, int bonusStayPeriod = 0)
        {
            UniqueGuest uniqueGuest = null;
            if(uniqueGuest == null)
            {
                uniqueGuest = UniqueGuestList
                    .Where(x => x.UnlockLevel <= UserData.UserLevel && !HasUserCharacter(x.CharacterId))
                    .OrderBy(x => Random.Next()).FirstOrDefault();
            }

            // Returns null when every unlocked unique guest is already owned, or none is unlocked
            // at the current level.
            if (uniqueGuest == null)
            {
                return null;
            }

            var userCharacter = new UserCharacter
            {
                CharacterId = uniqueGuest.CharacterId,
                PositionX = positionX,
                PositionZ = positionZ,
                Rotation = 0f,
                ActionType = "idle",
                RemainStructureTime = 0,
                RemainStayingTime = uniqueGuest.StayPeriod + bonusStayPeriod,
                RemainRefreshTime = 0,
                DesireFacilityState = "none",
                DesireServingSpotState = "none"
            };

            var facility = GetDesireStructure("facility");
            if (facility != null)
            {
                userCharacter.DesireFacilityId = 0;
                userCharacter.DesireFacilityState = "none";
            }

            var servingSpot = GetDesireStructure("serving_spot");
            var itemObject = GenerateGuestItemDesire();
            // The item wish is set the same way as for a regular guest.
            if (servingSpot != null && itemObject != null)
            {
                userCharacter.DesireServingSpotId = servingSpot.StructureId;
                userCharacter.DesireServingSpotState = "present";

                userCharacter.DesireItemId = itemObject.ItemId;
                userCharacter.DesireItemQuantity = 1;
            }

            // As with regular guests, the row must be created before its view object is looked up
            // by the new id.
            userCharacter.Create();

            UserCharacterList.Add(userCharacter);

            var userCharacterObject = GetUserCharacterObject(userCharacter.UserCharacterId);
            UserCharacterObjectList.Add(userCharacterObject);
            
            return userCharacterObject;
        }

        /// <summary>
        /// Updates the has desire item state.
        /// </summary>
        /// <param name="userItemObject">User item object.</param>
        public void UpdateHasDesireItemState(UserItemObject userItemObject)
        {
            // Recomputes the flag for every character wanting this item. For example, holding 2 of
            // an item that a guest wants 1 of gives true, and holding 0 gives false.
            var list = UserCharacterObjectList.Where(x => x.DesireItemId == userItemObject.ItemId);
            foreach(var userCharacterObject in list)
            {
                userCharacterObject.HasDesireItem = userItemObject.Quantity >= userCharacterObject.DesireItemQuantity;
            }
        }

        protected Item GenerateGuestItemDesire()
        {
            // A scripted guest order sequence takes priority. A random guest item desire is used
            // only when the sequence yields nothing, and the result can still be null.
            var item = GetNextItemOrderSequenceItem("guest");
            if(item == null)
            {
                item = GetDesireItemByType("guest_item", true);
            }
            return item;
        }

        /// <summary>
        /// Completes the guest item desire.
        /// </summary>
        /// <param name="userCharacterObject">User character object.</param>
        public void CompleteGuestItemDesire(UserCharacterObject userCharacterObject)
        {
            // The wanted quantity is spent from the inventory before the wish is marked served.
            SpendItem(userCharacterObject.DesireItemId, userCharacterObject.DesireItemQuantity);
            PlayAudio("sfx_serve_item");
            userCharacterObject.DesireServingSpotState = "served";
            // Characters of type guest use the guest refresh period, and any other type uses the
            // unique guest period.
            userCharacterObject.RemainRefreshTime =  userCharacterObject.CharacterType == "guest" ? 
                GeneralConfig.GuestItemDesireRefreshPeriod :GeneralConfig.UniqueGuestItemDesireRefreshPeriod;

            // The row is changed in memory but not saved here. CollectGuestItemDesireReward saves
            // it, so these states reach the database only once the reward is collected.
            var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
            userCharacter.DesireServingSpotState = "served";
            userCharacter.RemainRefreshTime = userCharacterObject.CharacterType == "guest" ?
                 GeneralConfig.GuestItemDesireRefreshPeriod : GeneralConfig.UniqueGuestItemDesireRefreshPeriod;

            UpdateGuestItemServed();
            UpdateAchievementProgress("finish", "guest_order");
        }

        /// <summary>
        /// Collects the guest item desire reward.
        /// </summary>
        /// <param name="userCharacterObject">User character object.</param>
        public void CollectGuestItemDesireReward(UserCharacterObject userCharacterObject)
        {
            TryRunInTransaction(() => {
                var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
                // Saving here persists the served state and refresh time set by
                // CompleteGuestItemDesire.
                userCharacter.Save();

                var earnItemObjectList = new List<EarnItemObject>();

                // The list can hold up to two items: an expansion drop, if one is rolled, and the
                // character's own earn item, if it has an id above zero.
                var earnItemObject = GetExpansionItemDrop();
                if(earnItemObject != null)
                {
                    earnItemObjectList.Add(earnItemObject);
                }

                if(userCharacterObject.EarnItemId > 0)
                {
                    earnItemObject = new EarnItemObject
                    {
                        EarnQuantity = 1,
                        UserItemObject = GetUserItemObject(userCharacterObject.EarnItemId)
                    };

                    earnItemObjectList.Add(earnItemObject);
                }

                // The event reports the coin, XP and items before they are granted. Listeners see
                // the full reward in one message.
                RaiseEvent(UserCharacterActionFinished, new UserCharacterActionFinishedEventArgs
                    { UserCharacterId = userCharacterObject.UserCharacterId, EarnCoin = userCharacterObject.ItemOrderCoin, 
                        EarnXp = userCharacterObject.ItemOrderXp, EarnItemObjectList = earnItemObjectList });
                EarnCoin(userCharacterObject.ItemOrderCoin);
                EarnXp(userCharacterObject.ItemOrderXp);
                foreach(var earnedItemObject in earnItemObjectList)
                {
                    EarnItem(earnedItemObject.UserItemObject.ItemId, earnedItemObject.EarnQuantity);
                }

                var userItemObject = GetUserItemObject(userCharacterObject.DesireItemId);
                GoogleAnalytics.LogEvent("ServeGuest", "Level_" + UserData.UserLevel, userItemObject.ItemName, userItemObject.Quantity);

                // earnItemObject holds whichever item was assigned last: the character's earn item
                // if present, otherwise the expansion drop, which can be null.
                StatisticsService.LogItemServed(userCharacterObject, earnItemObject);
                StatisticsService.LogUserSpendCurrency("coin", false, "serve_guest", "guest", "serve_guest", userCharacterObject.ItemOrderCoin, string.Empty);
                StatisticsService.LogUserEarnXp("guest", "serve_guest", "serve_guest", userCharacterObject.ItemOrderXp);
            });

            // The commit runs after the transaction so the reward and the saved character row are
            // written together.
            CommitDatabase();
        }

        /// <summary>
        /// Rejects the guest item desire.
        /// </summary>
        /// <param name="userCharacterObject">User character object.</param>
        public void RejectGuestItemDesire(UserCharacterObject userCharacterObject)
        {
            // Uses the same type-based refresh period as a completed order. A rejected wish waits
            // just as long before it refreshes.
            var refreshPeriod =  userCharacterObject.CharacterType == "guest" ? GeneralConfig.GuestItemDesireRefreshPeriod:GeneralConfig.UniqueGuestItemDesireRefreshPeriod;
            userCharacterObject.DesireServingSpotState = "rejected";
            userCharacterObject.RemainRefreshTime = refreshPeriod;

            var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);

            userCharacter.DesireServingSpotState = "rejected";
            userCharacter.RemainRefreshTime = refreshPeriod;
            // Unlike a completed order, a rejection saves the row and commits at once.
            userCharacter.Save();

            ResetUserSessionByType("guest_item");
            
            CommitDatabase();
        }

        #endregion

        #region pet


        [Preload]
        protected IEnumerable<PetRewardChance> PetRewardChanceList 
        { 
            get
            {
                if (_PetRewardChanceList == null)
                {
                    // Loaded once on first access and cached, like the character rows.
                    _PetRewardChanceList = Connection.Table<PetRewardChance>().ToList();
                }
                return _PetRewardChanceList;
            }
        }

        /// <summary>
        /// Gets the pet reward item drop.
        /// </summary>
        /// <returns>The pet reward item drop.</returns>
        /// <param name="userStructureObject">User structure object.</param>
        private EarnItemObject GetPetRewardItemDrop(UserStructureObject userStructureObject)
        {
            // A roulette pick over cumulative chances. With chances 0.2 and 0.3 and a roll of
            // 0.35, the first check fails (0.35 > 0.2), total becomes 0.2, and the second succeeds
            // (0.35 <= 0.5).
            var random = (float) Random.NextDouble();
            var total = 0f;
            int itemId = 0;
            foreach (var petRewardChance in PetRewardChanceList.Where(x => x.CharacterId == userStructureObject.DiscoverCharacterId))
            {
                if (random <= petRewardChance.RewardChance + total)
                {
                    itemId = petRewardChance.ItemId;
                    break;
                }
                else
                {
                    total += petRewardChance.RewardChance;
                }
            }

            // When the chances for this character add up to less than the roll, no entry is hit,
            // itemId stays 0, and no item drops.
            if (itemId > 0)
            {
                return new EarnItemObject
                {
                    EarnQuantity = 1, 
                    UserItemObject = GetUserItemObject(itemId)
                };
            }
            else {
                return null;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Determines whether this instance [can buy character] the specified characterStatusObject.
        /// </summary>
        /// <returns><c>true</c> if this instance [can buy character] the specified characterStatusObject; otherwise, <c>false</c>.</returns>
        /// <param name="characterStatusObject">Character status object.</param>
        public bool CanBuyCharacter(CharacterStatusObject characterStatusObject)
        {
            ActionFailReason reason;
            // Convenience overload for callers that need only the yes-or-no answer.
            return CanBuyCharacter(characterStatusObject, out reason);
        }

        /// <summary>
        ///  Determines whether this instance [can buy character] the specified characterStatusObject.
        /// </summary>
        /// <returns><c>true</c> if this instance [can buy character] the specified characterStatusObject; otherwise, <c>false</c>.</returns>
        /// <param name="characterStatusObject">Character status object.</param>
        /// <param name="reason">Reason.</param>
        public bool CanBuyCharacter(CharacterStatusObject characterStatusObject, out ActionFailReason reason)
        {
            // Checks run in a fixed order: level, coin, gem, then each item. The first failure
            // returns at once, so reason carries a single flag. For example, a player lacking both
            // level and coin gets only NotEnoughLevel.
            reason = ActionFailReason.None;

            if(UserData.UserLevel < characterStatusObject.UnlockLevel)
            {
                reason |= ActionFailReason.NotEnoughLevel;
                return false;
            }

            if(!CanSpendCoin(characterStatusObject.RequireCoin))
            {
                reason |= ActionFailReason.NotEnoughCoin;
                return false;
            }

            if(!CanSpendGem(characterStatusObject.RequireGem))
            {
                reason |= ActionFailReason.NotEnoughGem;
                return false;
            }

            foreach(var itemRequirementObject in GetItemRequirementList("character", characterStatusObject.CharacterId))
            {
                if(!CanSpendItem(itemRequirementObject.UserItemObject.ItemId, itemRequirementObject.RequireQuantity))
                {
                    reason |= ActionFailReason.NotEnoughItem;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Buys the character.
        /// </summary>
        /// <param name="characterStatusObject">Character status object.</param>
        public void BuyCharacter(CharacterStatusObject characterStatusObject)
        {
            // Does not check affordability itself, so callers are expected to call CanBuyCharacter
            // first. Creating the character and spending the costs share one transaction.
            TryRunInTransaction(() => {
                var uc = new UserCharacter {
                    CharacterId = characterStatusObject.CharacterId,
                    PositionX = 0,
                    PositionZ = 0,
                    Rotation = 0,
                    ActionType = "idle",
                    RemainStructureTime = 0,
                    RemainStayingTime = -1,
                    HasDesireItem = false,
                    DesireItemQuantity = 0,
                    DesireItemId = 0,
                    EarnItemId = 0,
                    DesireFacilityId = 0,
                    DesireFacilityState = "none"
                };

                // The status object is flagged purchased before the row is created, so the UI view
                // changes even though storing follows.
                characterStatusObject.Purchased = true;

                // Create assigns the new UserCharacterId before the view object is looked up by
                // it.
                uc.Create();
                UserCharacterList.Add(uc);
                UserCharacterObjectList.Add(GetUserCharacterObject(uc.UserCharacterId));

                SpendCoin(characterStatusObject.RequireCoin);
                SpendGem(characterStatusObject.RequireGem);

                StatisticsService.LogUserSpendCurrency("coin", false, AnalyticsConstants.Source.BuyCharacter, AnalyticsConstants.Item.Character, AnalyticsConstants.Action.BuyCharacter, characterStatusObject.RequireCoin);
                StatisticsService.LogUserSpendCurrency("gem", false, AnalyticsConstants.Source.BuyCharacter, AnalyticsConstants.Item.Character, AnalyticsConstants.Action.BuyCharacter, characterStatusObject.RequireGem);

                // Each item requirement is spent with the same list CanBuyCharacter checked.
                foreach(var itemRequirementObject in GetItemRequirementList("character", characterStatusObject.CharacterId))
                {
                    SpendItem(itemRequirementObject.UserItemObject.ItemId, itemRequirementObject.RequireQuantity);
                }
            });

            // Counts and pet desires are recomputed after the transaction. The event is raised
            // last, once all state reflects the purchase.
            if(characterStatusObject.CharacterType == "worker")
            {
                UpdateAvailableWorkerCount();
                UpdateAvailableActionWorkerCount();
                UpdateTotalWorkerCount();
            }
            else if(characterStatusObject.CharacterType == "pet")
            {
                UpdatePetDesire();
            }

            RaiseEvent(CharacterBought, new CharacterBoughtEventArgs{CharacterId = characterStatusObject.CharacterId});
        }


        /// <summary>
        /// Determines whether this instance has worker to buy.
        /// </summary>
        /// <returns><c>true</c> if this instance has worker to buy; otherwise, <c>false</c>.</returns>
        public bool HasWorkerToBuy()
        {
            // Returns true at the first worker that is unlocked, buyable and not yet owned.
            foreach (var worker in WorkerList)
            {
                if (worker.UnlockLevel <= UserData.UserLevel && worker.CanBuy && !HasUserCharacter(worker.CharacterId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the new character count by type.
        /// </summary>
        /// <returns>The new character count by type.</returns>
        /// <param name="characterType">Character type.</param>
        public int GetNewCharacterCountByType(string characterType)
        {
            // Counts unlocked, buyable characters of the given type that the player does not own.
            // For example, three unlocked workers with one owned gives 2.
            return CharacterList.Where(x => x.CharacterType == characterType && x.CanBuy && x.UnlockLevel <= UserData.UserLevel).Count(x => !HasUserCharacter(x.CharacterId));
        }

        /// <summary>
        /// Determines whether this instance has user character the specified characterId.
        /// </summary>
        /// <returns><c>true</c> if this instance has user character the specified characterId; otherwise, <c>false</c>.</returns>
        /// <param name="characterId">Character identifier.</param>
        public bool HasUserCharacter(int characterId)
        {
            // Matches on the master CharacterId, not on UserCharacterId. It is true if any owned
            // character is of that kind.
            return UserCharacterList.Any(x => x.CharacterId == characterId);
        }

        /// <summary>
        /// Gets the new character count.
        /// </summary>
        /// <returns>The new character count.</returns>
        public int GetNewCharacterCount()
        {
            // Same count as the typed version, but workers and pets are counted together.
            return (from x in CharacterList where (x.CharacterType == "worker" || 
                                                    x.CharacterType == "pet") && 
                x.CanBuy && x.UnlockLevel <= UserData.UserLevel select x).Count(x => !HasUserCharacter(x.CharacterId));
        }

        /// <summary>
        /// Updates the user character action.
        /// </summary>
        /// <param name="userCharacterObject">User character object.</param>
        /// <param name="actionType">Action type.</param>
        /// <param name="actionUserStructureId">Action user structure identifier.</param>
        /// <param name="spot">Spot.</param>
        public void UpdateUserCharacterAction(UserCharacterObject userCharacterObject, string actionType, int actionUserStructureId = 0, int spot = 0)
        {
            // Runs in a transaction under the character's UpdateLock, so spot changes and the
            // saved action do not interleave with position updates or a guest leaving.
            TryRunInTransaction(() => {
                lock (userCharacterObject.UpdateLock)
                {
                    // Any pending forced leave is cleared whenever a new action is set.
                    userCharacterObject.ForceLeaveStructure = false;

                    var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
                    // Idle and leave release the spot the character currently holds, if it holds
                    // one.
                    if(actionType == "idle" || actionType == "leave")
                    {
                        var userStructureSpotObject = GetUserStructureSpotObject(userCharacterObject);
                        if(userStructureSpotObject != null)
                        {
                            UpdateUserStructureSpot(userStructureSpotObject, null);
                        }
                    }
                    else
                    {
                        var userStructureObject = GetUserStructureObject(actionUserStructureId);
                        var userStructureSpotObject = GetUserStructureSpotObject(userStructureObject.UserStructureId, spot);
                        // The action only starts when the requested spot exists and is free.
                        // Either way, the action type and structure id below are still stored on
                        // the character.
                        if(userStructureSpotObject != null && userStructureSpotObject.UserCharacterObject == null)
                        {
                            UpdateUserStructureSpot(userStructureSpotObject, userCharacterObject);

                            switch(actionType)
                            {
                                case "build":
                                    StartBuildAction(userStructureObject);
                                    break;
                                case "repair":
                                    StartRepairAction(userStructureObject);
                                    break;
                                case "search":
                                    StartSearchAction(userStructureObject);
                                    break;
                                case "remove":
                                    StartRemoveAction(userStructureObject);
                                    break;
                                case "order":
                                    // Checks whether the inventory already covers the wanted item,
                                    // but only when the character wants one.
                                    if(userCharacterObject.DesireItemId > 0)
                                    {
                                        var userItemObject = GetUserItemObject(userCharacterObject.DesireItemId);
                                        userCharacterObject.HasDesireItem = userItemObject.Quantity >= userCharacterObject.DesireItemQuantity;
                                    }
                                    break;
                                case "serve":
                                    // The serve timer starts at the structure's serve period on
                                    // both the view object and the row.
                                    userCharacterObject.RemainStructureTime = userStructureObject.ServePeriod;
                                    userCharacter.RemainStructureTime = userStructureObject.ServePeriod;
                                    break;
                                case "adventure":
                                    StartAdventureAction(userStructureObject);
                                    break;

                            }
                        }
                        // Runs for every non-idle action, whether or not the spot was taken.
                        ResetWorkerUserStructureId(userStructureObject);
                    }
                    // The view object and the row get the same action and structure. Only the row
                    // is saved, inside the transaction.
                    userCharacterObject.ActionUserStructureId = actionUserStructureId;
                    userCharacterObject.ActionType = actionType;

                    userCharacter.ActionUserStructureId = actionUserStructureId;
                    userCharacter.ActionType = actionType;
                    userCharacter.Save();

                    // Only workers change the worker availability counts.
                    if(userCharacterObject.CharacterType == "worker")
                    {
                        UpdateAvailableWorkerCount();
                        UpdateAvailableActionWorkerCount();
                    }
                }
            });
        }

        /// <summary>
        /// Updates the user character position.
        /// </summary>
        /// <param name="userCharacterObject">User character object.</param>
        public void UpdateUserCharacterPosition(UserCharacterObject userCharacterObject)
        {
            var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
            // Copies position and rotation from the view object to the row under the same lock as
            // action updates. It saves but does not commit, leaving that to a later commit.
            lock(userCharacterObject.UpdateLock)
            {
                userCharacter.PositionX = userCharacterObject.PositionX;
                userCharacter.PositionZ = userCharacterObject.PositionZ;
                userCharacter.Rotation = userCharacterObject.Rotation;
                userCharacter.Save();
            }
        }
    }
}
