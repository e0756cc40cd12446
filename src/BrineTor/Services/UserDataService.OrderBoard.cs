/*
 * Handles the game's item inventory, level-up rewards, storage counts, resource and sequence
 * lookups, and the order board, all as one part of UserDataService. Table-backed lists are read
 * from Connection on first access and then cached in backing fields, and user-facing objects are
 * built from those rows through GetUserItemObject and GetItem. The order board keeps three things
 * in step: persisted records, the cached UserOrderBoardRecordObjectList, and the pools _IndexList
 * and _CharacterIdList. GetUserOrderBoardRecordObjectList tops the board up to the counts set for
 * the player's level. SendUserOrderBoard and RefreshUserOrderBoard free or reset a record and then
 * call it again to refill the board.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cirrious.CrossCore.Core;
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region Items

        /// <summary>
        /// Removes quantity from the stored count, persists it, and pushes the new count into the
        /// shared UserItemObject so that build-panel requirements and desire state see it. The
        /// persisted change and the view updates are made under the item's UpdateLock. The change
        /// event is raised after the lock is released.
        /// </summary>
        public void SpendItem(int itemId, int quantity = 1)
        {
            var userItem = GetUserItem(itemId);

            lock (userItem.UpdateLock)
            {
                // No lower bound is applied, so the result is whatever the subtraction gives.
                userItem.Quantity -= quantity;
                userItem.Save();
                
                // The cached display object is fetched again by ItemId and given the new quantity,
                // so every view that holds it shows the change.
                var newUserItemObject = GetUserItemObject(userItem.ItemId);
                    
                newUserItemObject.Quantity = userItem.Quantity;
                
                UpdateBuildPanelItemRequirementList(newUserItemObject);
                UpdateHasDesireItemState(newUserItemObject);
            }
            
            RaiseEvent(UserItemQuantityChanged, new UserItemQuantityChangedEventArgs { ItemId = itemId, });
        }

        /// <summary>
        /// The per-unit price is rounded before it is multiplied by quantity. For example, if
        /// SellCoin times the multiplier is 2.5, it rounds to 3, and a quantity of 4 gives 12.
        /// </summary>
        public int GetSellItemCoin(int itemId, int quantity = 1)
        {
            var item = GetItem(itemId);
            var coin = (int)Math.Round(item.SellCoin * GeneralConfig.StorageSellCoinMultiplier, 
                MidpointRounding.AwayFromZero) * quantity;

            // Any result below 1, including one from a zero or negative quantity, is raised to 1,
            // so a sale always gives at least one coin.
            if (coin < 1)
            {
                coin = 1;
            }

            return coin;
        }

        #endregion

        #region ItemRequirement

        [Preload]
        protected IEnumerable<ItemRequirement> ItemRequirementList
        {
            get
            {
                if (_ItemRequirementList == null)
                {
                    _ItemRequirementList = Connection.Table<ItemRequirement>().ToList();
                }
                return _ItemRequirementList;
            }
        }

        /// <summary>
        /// Returns one requirement object for each table row matching all three keys.
        /// referenceParam defaults to 0, so callers that omit it match only rows stored with 0. An
        /// empty list means nothing is required.
        /// </summary>
        public List<ItemRequirementObject> GetItemRequirementList(
            string itemRequirementType, int referenceId, int referenceParam = 0)
        {
            return ItemRequirementList
                .Where(x => x.Type == itemRequirementType 
                            && x.ReferenceId == referenceId 
                            && x.ReferenceParam == referenceParam)
                .Select(x => new ItemRequirementObject 
                {
                    RequireQuantity = x.Quantity,
                    UserItemObject = GetUserItemObject(x.ItemId),
                })
                .ToList();
        }

        /// <summary>
        /// Wraps a single item with a requirement count, without reading the requirement table. The
        /// default quantity of 0 makes a requirement that any stock satisfies.
        /// </summary>
        public ItemRequirementObject CreateItemRequirementObject(int itemId, int requireQuantity = 0)
        {
            return new ItemRequirementObject
            {
                UserItemObject = GetUserItemObject(itemId),
                RequireQuantity = requireQuantity,
            };
        }

        #endregion

        #region ItemReward

        [Preload]
        protected IEnumerable<ItemReward> ItemRewardList
        {
            get
            {
                if (_ItemRewardList == null)
                {
                    _ItemRewardList = Connection.Table<ItemReward>().ToList();
                }
                return _ItemRewardList;
            }
        }

        /// <summary>
        /// Returns a deferred query over the cached reward rows, so filtering runs each time the
        /// result is enumerated.
        /// </summary>
        protected IEnumerable<ItemReward> GetItemRewardList(string itemRewardType, int referenceId)
        {
            return ItemRewardList
                .Where(x => x.Type == itemRewardType 
                       && x.ReferenceId == referenceId);
        }

        /// <summary>
        /// Keeps rewards whose LevelUpXp lies between the current UserXp and stackXp, both ends
        /// inclusive. For example, UserXp 100 and stackXp 180 keep thresholds 100 through 180, and
        /// if stackXp is below UserXp the result is empty.
        /// </summary>
        protected IEnumerable<ItemReward> GetItemRewardList(
            string itemRewardType, int referenceId, int stackXp)
        {
            return ItemRewardList
                .Where(x => x.Type == itemRewardType 
                       && x.ReferenceId == referenceId 
                       && x.LevelUpXp >= UserData.UserXp
                       && x.LevelUpXp <= stackXp);
        }

        /// <summary>
        /// Grants the item rewards for one level, collects them into the level-up panel list, and
        /// raises UserLevelUp when anything was granted or a level-up happened. The panel lists are
        /// reset first, so each call reports only its own rewards.
        /// </summary>
        public void CheckReward(int amount, bool isLevelUp = false)
        {
            var level = UserData.UserLevel;

            // On a level-up, UserLevel has already moved on, so the rewards are looked up for the
            // level just finished.
            if (isLevelUp)
            {
                level--;
            }

            var itemRewardList = GetItemRewardList("level", level);

            ResetLevelUpPanelRewardObjectList();
            ResetLevelUpPanelUnlockItemObjectList();

            foreach (var itemReward in itemRewardList)
            {
                // For an ordinary XP gain, only thresholds crossed by this gain are kept, that is,
                // those from UserXp minus amount up to UserXp. For example, UserXp 150 and amount
                // 30 keep LevelUpXp 120 through 150. A negative amount or a level-up keeps every
                // reward row for the level.
                if (amount >= 0 && !isLevelUp
                    && (itemReward.LevelUpXp < UserData.UserXp - amount 
                    || itemReward.LevelUpXp > UserData.UserXp))
                {
                    continue;
                }

                // Rows with ItemId 0 give no item and are left out of the panel.
                if (itemReward.ItemId == 0)
                {
                    continue;
                }

                var item = GetItem(itemReward.ItemId);
                var levelUpPanelRewardObject = new LevelUpPanelItemObject
                {
                    ItemIconPath = item.IconPath,
                    ItemName = item.ItemName,
                    ItemQuantity = itemReward.Quantity,
                };
                
                LevelUpPanelRewardObjectList.Add(levelUpPanelRewardObject);

                EarnItem(itemReward.ItemId, itemReward.Quantity);
            }

            if (LevelUpPanelRewardObjectList.Count > 0 || isLevelUp)
            {
                // Unlocks are checked for the level just reached, which is one above the reward
                // level.
                CheckLevelUnlockedStructureAndItem(level + 1);
                
                GoogleAnalytics.LogScreen("Level_" + level + 1);

                RaiseEvent(UserLevelUp, new UserLevelUpEventArgs 
                {
                    UserLevelRewardObject = CreateUserLevelRewardObject(level, isLevelUp),
                    LevelUpPanelRewardObjectList = LevelUpPanelRewardObjectList,
                    LevelUpPanelUnlockItemObjectList = LevelUpPanelUnlockItemObjectList,
                });
            }
        }

        /// <summary>
        /// Assigns a new list rather than clearing the old one, so a list already passed out in
        /// earlier UserLevelUp event args stays unchanged.
        /// </summary>
        public void ResetLevelUpPanelRewardObjectList()
        {
            LevelUpPanelRewardObjectList = new List<LevelUpPanelItemObject>();
        }

        public void ResetLevelUpPanelUnlockItemObjectList()
        {
            LevelUpPanelUnlockItemObjectList = new List<LevelUpPanelItemObject>();
        }

        #endregion

        #region Storage
        
        /// <summary>
        /// Lists only items of the given type that the user holds at least one of.
        /// </summary>
        public List<UserItemObject> GetStorageItemList(string itemType)
        {
            return ItemList.Where(x => x.ItemType == itemType)
                .Select(x => GetUserItemObject(x.ItemId))
                .Where(x => x.Quantity > 0)
                .ToList();
        }
        
        /// <summary>
        /// Unlike GetStorageItemList, this keeps items with zero quantity.
        /// </summary>
        public List<UserItemObject> GetStorageItemListByLoadType(string loadType)
        {
            return ItemList.Where(x => x.LoadType == loadType)
                .Select(x => GetUserItemObject(x.ItemId))
                .ToList();
        }

        /// <summary>
        /// Capacity counts only while the storage structure is idle. If it is missing or in any
        /// other action state, the capacity is 0.
        /// </summary>
        public int GetStorageCount()
        {
            var structure = GetUserStructureObject("storage", string.Empty);

            if (structure != null && structure.ActionType == "idle")
            {
                return structure.StorageCount;
            }

            return 0;
        }

        /// <summary>
        /// Sums the quantities of all held items, skipping the "quest" type, to get the amount held
        /// against storage capacity.
        /// </summary>
        public int GetStorageUserItemCount()
        {
            int count = 0;
            
            foreach (var userItem in UserItemList)
            {
                var item = GetItem(userItem.ItemId);
                
                if (item.ItemType != "quest")
                {
                    count += userItem.Quantity;
                }
            }
            
            return count;
        }

        #endregion
        
        #region ResourceItem
        
        [Preload]
        protected IEnumerable<ResourceItem> ResourceItemList
        {
            get
            {
                if (_ResourceItemList == null)
                {
                    _ResourceItemList = Connection.Table<ResourceItem>().ToList();
                }
                return _ResourceItemList;
            }
        }
        
        /// <summary>
        /// Uses the first resource row for the structure. It returns null when the structure
        /// produces no resource.
        /// </summary>
        public EarnItemObject GetResourceItemForStructure(int structureId)
        {
            var resourceItem = ResourceItemList.FirstOrDefault(x => x.StructureId == structureId);

            if (resourceItem == null)
            {
                return null;
            }
                
            return new EarnItemObject
            {
                EarnQuantity = resourceItem.Quantity,
                UserItemObject = GetUserItemObject(resourceItem.ItemId),
            };
        }

        /// <summary>
        /// Reverse lookup of GetResourceItemForStructure. It returns 0 when no structure yields the
        /// item.
        /// </summary>
        public int GetStructureIdForResourceItem(int itemId)
        {
            var resourceItem = ResourceItemList.FirstOrDefault(x => x.ItemId == itemId);

            return resourceItem == null ? 0 : resourceItem.StructureId;
        }
        
        #endregion
        
        #region ItemOrderSequence

        [Preload]
        public IEnumerable<ItemOrderSequence> ItemOrderSequenceList
        {
            get
            {
                if (_ItemOrderSequenceList == null)
                {
                    _ItemOrderSequenceList = Connection.Table<ItemOrderSequence>().ToList();
                }
                return _ItemOrderSequenceList;
            }
        }

        protected ItemOrderSequence GetItemOrderSequence(int itemOrderSequenceId)
        {
            return ItemOrderSequenceList
                .FirstOrDefault(x => x.ItemOrderSequenceId == itemOrderSequenceId);
        }
        
        #endregion
        
        #region UserItemOrderSequence

        [Preload]
        public ObservableCollection<UserItemOrderSequence> UserItemOrderSequenceList
        {
            get
            {
                if (_UserItemOrderSequenceList == null)
                {
                    var list = Connection.Table<UserItemOrderSequence>().ToList();

                    _UserItemOrderSequenceList = new ObservableCollection<UserItemOrderSequence>(list);
                }
                return _UserItemOrderSequenceList;
            }
        }

        protected UserItemOrderSequence GetUserItemOrderSequence(string orderType)
        {
            return UserItemOrderSequenceList
                .FirstOrDefault(x => x.OrderType == orderType);
        }
        
        /// <summary>
        /// Returns the next item in a fixed per-type sequence and advances the user's position in
        /// it. A missing position row is created at Count 1, saved, and added to the cached list.
        /// </summary>
        protected Item GetNextItemOrderSequenceItem(string orderType)
        {
            var userItemOrderSequence = UserItemOrderSequenceList.FirstOrDefault(x => x.OrderType == orderType);

            if (userItemOrderSequence == null)
            {
                userItemOrderSequence = new UserItemOrderSequence
                {
                    Count = 1,
                    OrderType = orderType,
                };

                userItemOrderSequence.Create();
                UserItemOrderSequenceList.Add(userItemOrderSequence);
            }
            
            // The sequence row whose Count equals the user's current position is the next item.
            var itemOrderSequence = ItemOrderSequenceList
                .FirstOrDefault(x => x.OrderType == orderType 
                                && x.Count == userItemOrderSequence.Count);
            
            // Only a found row advances and saves the position. For example, Count 3 returns the
            // item of row 3 and stores 4. Once past the last row, every call returns null without
            // changing Count.
            if (itemOrderSequence != null)
            {
                userItemOrderSequence.Count++;
                userItemOrderSequence.Save();
                
                return GetItem(itemOrderSequence.ItemId);
            }
            
            return null;
        }
        
        #endregion
        
        #region UserOrderBoard

        /// <summary>
        /// Created lazily on first access, and the same instance is returned afterwards.
        /// </summary>
        public EventObject<OrderBoardTimeChangedEventArgs> OrderBoardTimeChanged
        {
            get
            {
                return _OrderBoardTimeChanged
                    ?? (_OrderBoardTimeChanged = new EventObject<OrderBoardTimeChangedEventArgs> {
                    });
            }
        }

        /// <summary>
        /// Built once from the persisted records. Afterwards it is kept in step by
        /// GetUserOrderBoardRecordObject, which adds to it, and by RefreshUserOrderBoard, which
        /// removes from it.
        /// </summary>
        public List<UserOrderBoardRecordObject> UserOrderBoardRecordObjectList
        {
            get
            {
                if (_UserOrderBoardRecordObjectList == null)
                {
                    _UserOrderBoardRecordObjectList = UserOrderBoardRecordList
                        .Select(x => CreateUserOrderBoardRecordObject(x))
                        .ToList();
                }
                return _UserOrderBoardRecordObjectList;
            }
        }

        /// <summary>
        /// OrderBoardType comes from how many item objects belong to the record: 1 gives single, 2
        /// gives double and 3 gives triple. Any other count leaves the type unset. The reward
        /// values are copied from the record, and are 0 until a reward has been rolled.
        /// </summary>
        public UserOrderBoardRecordObject CreateUserOrderBoardRecordObject(
            UserOrderBoardRecord userOrderBoardRecord)
        {
            var userOrderBoardRecordObject = new UserOrderBoardRecordObject();

            userOrderBoardRecordObject.UserOrderBoardRecordId = 
                userOrderBoardRecord.UserOrderBoardRecordId;
            userOrderBoardRecordObject.Index = userOrderBoardRecord.Index;
            userOrderBoardRecordObject.RemainCooldownTime = 
                userOrderBoardRecord.RemainCooldownTime;
            userOrderBoardRecordObject.CharacterId = userOrderBoardRecord.CharacterId;
            userOrderBoardRecordObject.CharacterIconPath = 
                GetOrderBoardCharacter(userOrderBoardRecord.CharacterId).IconPath;
            userOrderBoardRecordObject.RewardCoin = userOrderBoardRecord.RewardCoin;
            userOrderBoardRecordObject.RewardXp =  userOrderBoardRecord.RewardXp;

            var count = UserOrderBoardItemObjectList
                .Where(x => x.UserOrderBoardRecordId == userOrderBoardRecord.UserOrderBoardRecordId)
                .Count();

            switch (count)
            {
                case 1:
                    userOrderBoardRecordObject.OrderBoardType = "single";
                    break;
                case 2:
                    userOrderBoardRecordObject.OrderBoardType = "double";
                    break;
                case 3:
                    userOrderBoardRecordObject.OrderBoardType = "triple";
                    break;
            }
            
            return userOrderBoardRecordObject;
        }

        /// <summary>
        /// Returns the cached object for the record's id. If there is none, it creates one and adds
        /// it to the cache, so later lookups get the same instance.
        /// </summary>
        public UserOrderBoardRecordObject GetUserOrderBoardRecordObject(
            UserOrderBoardRecord userOrderBoardRecord)
        {
            var userOrderBoardRecordObject = UserOrderBoardRecordObjectList
                .FirstOrDefault(x => x.UserOrderBoardRecordId 
                                == userOrderBoardRecord.UserOrderBoardRecordId);
                               
            if (userOrderBoardRecordObject == null)
            {
                userOrderBoardRecordObject = CreateUserOrderBoardRecordObject(
                    userOrderBoardRecord);
                UserOrderBoardRecordObjectList.Add(userOrderBoardRecordObject);
            }

            return userOrderBoardRecordObject;
        }

        /// <summary>
        /// Only RemainCooldownTime is copied from the record. The reward and type fields on the
        /// object keep their current values.
        /// </summary>
        public UserOrderBoardRecordObject UpdateUserOrderBoardRecordObject(
            UserOrderBoardRecord userOrderBoardRecord)
        {
            var userOrderBoardRecordObject = GetUserOrderBoardRecordObject(userOrderBoardRecord);
            
            userOrderBoardRecordObject.RemainCooldownTime = userOrderBoardRecord.RemainCooldownTime;
            
            return userOrderBoardRecordObject;
        }

        /// <summary>
        /// Tops the board up to the single, double and triple order counts set for the player's
        /// level. It first classifies the existing records, then creates records of each type in
        /// that order until the total is reached. Passing a record object means that record is
        /// being refilled: it is handed on to CreateUserOrderBoardRecord, and a refill is forced
        /// even when no count is short.
        /// </summary>
        public List<UserOrderBoardRecordObject> GetUserOrderBoardRecordObjectList(
            UserOrderBoardRecordObject userOrderBoardRecordObject = null)
        {
            var orderBoardConfig = GetOrderBoardConfig(UserDataObject.UserLevel);

            var singleCount = orderBoardConfig.SingleOrderCount;
            var doubleCount = orderBoardConfig.DoubleOrderCount;
            var tripleCount = orderBoardConfig.TripleOrderCount;
            var coinGroupChance = orderBoardConfig.CoinGroupChance;
            var xpGroupChance = orderBoardConfig.XpGroupChance;
            var currentSingleCount = 0;
            var currentDoubleCount = 0;
            var currentTripleCount = 0;
            var totalCount = singleCount + doubleCount + tripleCount;
            var created = false;

            // When the board is already full and nothing is being refilled, only the HasEnoughItem
            // flags are refreshed.
            if (totalCount <= UserOrderBoardRecordList.Count 
                && userOrderBoardRecordObject == null)
            {
                UpdateUserOrderBoardObjectListHasEnoughItem();

                return UserOrderBoardRecordObjectList;
            }

            // The slot pool holds board positions 1 through 9 and is filled only when empty, so it
            // keeps its contents between calls.
            if (_IndexList.Count == 0)
            {
                for (var i = 1; i <= 9; i++)
                {
                    _IndexList.Add(i);
                }
            }

            if (_CharacterIdList.Count == 0)
            {
                foreach (var orderBoardCharacter in OrderBoardCharacterList)
                {
                    _CharacterIdList.Add(orderBoardCharacter.OrderBoardCharacterId);
                }
            }
            
            // Removes the slots and characters already taken by existing records from the pools,
            // and counts each record's items to classify it. A record with no items, or more than
            // three, counts toward no type.
            foreach (var userOrderBoardRecord in UserOrderBoardRecordList)
            {
                var itemCount = 0;
                
                _IndexList.Remove(userOrderBoardRecord.Index);
                _CharacterIdList.Remove(userOrderBoardRecord.CharacterId);

                foreach (var userOrderBoardItem in UserOrderBoardItemList)
                {
                    if (userOrderBoardRecord.UserOrderBoardRecordId
                        == userOrderBoardItem.UserOrderBoardRecordId)
                    {
                        itemCount++;
                    }
                }

                switch (itemCount)
                {
                    case 1:
                        currentSingleCount++;
                        break;
                    case 2:
                        currentDoubleCount++;
                        break;
                    case 3:
                        currentTripleCount++;
                        break;
                }
            }
            
            // Also returns before HasEnoughItem is refreshed, as do the early returns inside the
            // loops below.
            if (totalCount <= (currentDoubleCount + currentSingleCount + currentTripleCount))
            {
                return UserOrderBoardRecordObjectList;
            }

            // The shortfalls are filled in a fixed order: single, then double, then triple. For
            // example, if the level allows 2 single, 1 double and 1 triple and the board has 1
            // single and 1 double, one single and then one triple are created, and the method
            // returns once the total of 4 is reached.
            var count = singleCount - currentSingleCount;
            
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    if (userOrderBoardRecordObject != null)
                    {
                        created = true;
                    }
                    
                    CreateUserOrderBoardRecord("single", userOrderBoardRecordObject);
                    currentSingleCount++;

                    if (totalCount <= (currentDoubleCount + currentSingleCount + currentTripleCount))
                    {
                        return UserOrderBoardRecordObjectList;
                    }
                }
            }
            
            count = doubleCount - currentDoubleCount;
            
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    if (userOrderBoardRecordObject != null)
                    {
                        created = true;
                    }
                    
                    CreateUserOrderBoardRecord("double", userOrderBoardRecordObject);
                    currentDoubleCount++;

                    if (totalCount <= (currentDoubleCount + currentSingleCount + currentTripleCount))
                    {
                        return UserOrderBoardRecordObjectList;
                    }
                }
            }
            
            count = tripleCount - currentTripleCount;
            
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    if (userOrderBoardRecordObject != null)
                    {
                        created = true;
                    }
                    
                    CreateUserOrderBoardRecord("triple", userOrderBoardRecordObject);
                    currentTripleCount++;

                    if (totalCount <= (currentDoubleCount + currentSingleCount + currentTripleCount))
                    {
                        return UserOrderBoardRecordObjectList;
                    }
                }
            }

            // If a record was passed but no type was short, it is still refilled as a single.
            if (userOrderBoardRecordObject != null && !created)
            {
                CreateUserOrderBoardRecord("single", userOrderBoardRecordObject);
            }

            UpdateUserOrderBoardObjectListHasEnoughItem();

            return UserOrderBoardRecordObjectList;
        }

        /// <summary>
        /// Totals each item's SellCoin and SellXp times its required quantity, and sets
        /// HasEnoughItem false if any required amount cannot be spent. A reward is rolled only
        /// while the record's RewardCoin is 0, so a reward stays fixed until the rush path resets
        /// it.
        /// </summary>
        protected void UpdateUserOrderBoardRecordReward(
            UserOrderBoardRecordObject userOrderBoardRecordObject, string orderBoardType)
        {
            var totalCoin = 0;
            var totalXp = 0;
            float coinGroupChance = 0;
            float xpGroupChance = 0;
            bool isEnoughItem = true;
            var largestItemUserItemObject = new UserItemObject();
            var largestItemRequireQuantity = 0;
            
            var userOrderBoardItemObjectList =
                GetUserOrderBoardItemObjectList(userOrderBoardRecordObject);
            
            foreach (var userOrderBoardItemObject in userOrderBoardItemObjectList)
            {
                totalCoin += userOrderBoardItemObject.ItemRequirementObject.UserItemObject.SellCoin
                    * userOrderBoardItemObject.ItemRequirementObject.RequireQuantity;

                totalXp += userOrderBoardItemObject.ItemRequirementObject.UserItemObject.SellXp
                    * userOrderBoardItemObject.ItemRequirementObject.RequireQuantity;
                
                if (!CanSpendItem(userOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemId,
                    userOrderBoardItemObject.ItemRequirementObject.RequireQuantity))
                {
                    isEnoughItem = false;
                }
                
                if (largestItemRequireQuantity 
                    < userOrderBoardItemObject.ItemRequirementObject.RequireQuantity)
                {
                    largestItemRequireQuantity = 
                        userOrderBoardItemObject.ItemRequirementObject.RequireQuantity;
                    largestItemUserItemObject = userOrderBoardItemObject
                        .ItemRequirementObject.UserItemObject;
                }
            }

            var userOrderBoardRecord = GetUserOrderBoardRecord(
                userOrderBoardRecordObject.UserOrderBoardRecordId);
            
            if (userOrderBoardRecord.RewardCoin == 0)
            {   
                var random = Random.NextDouble();
                var orderBoardConfig = GetOrderBoardConfig(UserDataObject.UserLevel);

                // A draw below the level's CoinGroupChance gives the coin-group multipliers. Any
                // other draw gives the XP-group multipliers.
                if (random >= orderBoardConfig.CoinGroupChance)
                {
                    coinGroupChance = GeneralConfig.OrderBoardXpGroupCoinMultiplier;
                    xpGroupChance = GeneralConfig.OrderBoardXpGroupXpMultipler;
                }
                else
                {
                    coinGroupChance = GeneralConfig.OrderBoardCoinGroupCoinMultiplier;
                    xpGroupChance = GeneralConfig.OrderBoardCoinGroupXpMultipler;
                }

                // Both totals are rounded away from zero and then raised to at least 1. For
                // example, 40 coin times 1.5 gives 60, and 0.4 rounds to 0 and becomes 1.
                totalCoin = (int)Math.Round(totalCoin * coinGroupChance, MidpointRounding.AwayFromZero);
                totalXp = (int)Math.Round(totalXp * xpGroupChance, MidpointRounding.AwayFromZero);

                if (totalCoin <= 0)
                {
                    totalCoin = 1;
                }

                if (totalXp <= 0)
                {
                    totalXp = 1;
                }

                // The rolled values are saved to the record and copied onto the shown object, so
                // later calls skip the roll.
                userOrderBoardRecord.RewardCoin = totalCoin;
                userOrderBoardRecord.RewardXp = totalXp;
                userOrderBoardRecord.Save();

                userOrderBoardRecordObject.RewardCoin = totalCoin;
                userOrderBoardRecordObject.RewardXp = totalXp;
            }
            
            userOrderBoardRecordObject.HasEnoughItem = isEnoughItem;
        }
        
        /// <summary>
        /// Completes an order. It pays the stored reward, replaces the record, spends the required
        /// items, and then updates completion counts, achievements and statistics.
        /// </summary>
        public void SendUserOrderBoard(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            StatisticsService.LogOrderBoardAction(
                StatisticsService.OrderBoardAction.Send, userOrderBoardRecordObject);
            
            // The item list is captured before RefreshUserOrderBoard removes the record, because
            // the loop below needs it for spending and logging.
            var userOrderBoardItemObjectList = 
                GetUserOrderBoardItemObjectList(userOrderBoardRecordObject);

            EarnCoin(userOrderBoardRecordObject.RewardCoin);
            EarnXp(userOrderBoardRecordObject.RewardXp);
            RefreshUserOrderBoard(userOrderBoardRecordObject);

            var itemName = string.Empty;
            
            foreach (var userOrderBoardItemObject in userOrderBoardItemObjectList)
            {
                SpendItem(userOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemId,
                    userOrderBoardItemObject.ItemRequirementObject.RequireQuantity);

                // Builds a log label made of "name_quantity::" for each item. For example, two
                // items give "Wheat_3::Egg_2::".
                itemName = itemName + userOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemName
                    + "_" + userOrderBoardItemObject.ItemRequirementObject.RequireQuantity
                    + "::";
            }
            
            UpdateOrderBoardCompleteCount();
            UpdateAchievementProgress("finish", "order_board", 0);
            
            GoogleAnalytics.LogEvent("CompleteOrderBoard", 
                "Level_" + UserData.UserLevel, itemName, 1);
            StatisticsService.LogUserEarnXp("order_board", "finish_order_board", 
                "finish_order_board", userOrderBoardRecordObject.RewardXp);
            StatisticsService.LogUserSpendCurrency("coin", false, "finish_order_board", 
                "order_board", "finish_order_board", userOrderBoardRecordObject.RewardCoin);
        }

        /// <summary>
        /// A rush keeps the same record and refills it with new items. Otherwise the record is
        /// deleted and a new one is generated in its place.
        /// </summary>
        public void RefreshUserOrderBoard(UserOrderBoardRecordObject userOrderBoardRecordObject, 
            bool isRush = false)
        {
            if (isRush)
            {
                var userOrderBoardRecord = GetUserOrderBoardRecord(
                    userOrderBoardRecordObject.UserOrderBoardRecordId);
                // Setting RewardCoin to 0 makes UpdateUserOrderBoardRecordReward roll a new reward
                // for the refilled order.
                userOrderBoardRecord.RemainCooldownTime = 0;
                userOrderBoardRecord.RewardCoin = 0;
                userOrderBoardRecord.Save();

                UpdateUserOrderBoardRecordObject(userOrderBoardRecord);

                RemoveUserOrderBoardItemList(userOrderBoardRecordObject);
                // The record object is passed so that this same record is refilled, even when the
                // board otherwise counts as full.
                GetUserOrderBoardRecordObjectList(userOrderBoardRecordObject);
            }
            else
            {
                RemoveUserOrderBoardRecord(userOrderBoardRecordObject);
                UserOrderBoardRecordObjectList.Remove(userOrderBoardRecordObject);
                GetUserOrderBoardRecordObjectList();
            
                // The freed slot and character go back into the pools only after the board has
                // been topped up. This keeps them out of the pools while the replacement is
                // created.
                _IndexList.Add(userOrderBoardRecordObject.Index);
                _CharacterIdList.Add(userOrderBoardRecordObject.CharacterId);

                // Flags the detached object so that holders of this instance can tell it is no
                // longer on the board.
                userOrderBoardRecordObject.Removed = true;
            }
        }
        #endregion
    }
}
