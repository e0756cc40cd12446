/*
 * Keeps two groups of player data: finished craft output waiting at a structure, and the fetcher
 * (train) carts with their requested items and rewards. Each list property loads its database
 * table once, on first read, into an in-memory collection. Later changes are written both to the
 * row (Create/Save/Remove) and to that collection, so the two stay aligned. Fetcher carts move
 * through string states such as "idle", "loaded", "reward" and "reward_collected". Building cart
 * objects also counts carts into the shared fields _totalCart, _loadedCart and
 * _rewardCollectedCart, which the IsAll... checks compare later, so a list must be built before
 * those checks mean anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore.Core;
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;
using SQLite;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region User Factory Item
        /// <summary>
        /// Loads every UserFactoryItem row on the first read only; later reads return the same
        /// collection, which Add, Earn and Discard keep in step with the database.
        /// </summary>
        [Preload]
        protected ObservableCollection<UserFactoryItem> UserFactoryItemList
        {
            get
            {
                if (_UserFactoryItemList == null)
                {
                    var list = Connection.Table<UserFactoryItem>().ToList();
                    // Now place these sorted elements into the collection
                    _UserFactoryItemList = new ObservableCollection<UserFactoryItem>(list);
                }
                return _UserFactoryItemList;
            }
        }

        /// <summary>
        /// Inside a transaction, each waiting slot of the structure whose preceding slot is "empty"
        /// hands its recipe and state to that earlier slot and becomes empty itself, so queued work
        /// moves up the line. Afterwards slot 1 is started if it holds a recipe and is waiting.
        /// Example: slot 1 empty and slot 2 waiting become slot 1 waiting and slot 2 empty, and
        /// then slot 1 starts crafting.
        /// </summary>
        private void StartNextWaitingUserFactorySlot(int userStructureId)
        {
            var userStructure = GetUserStructure(userStructureId);

            TryRunInTransaction(delegate ()
            {

                // only get slot that is not empty
                var waitingSlot = GetUserFactorySlotObjectByUserStructureId(userStructureId).Where(x => x.State == "wait");
                foreach (var emptySlot in waitingSlot)
                {
                    // 2. shuffle next slot into empty slow
                    // get current emptySlot and waiting one
                    // then update userfactoryslot as shuffle

                    var isShuffle = false;

                    // For slot 1 this asks for slot 0; the null branch below treats that as
                    // nothing to shuffle.
                    var lastCraftingSlot = GetUserFactorySlotObject(userStructureId, emptySlot.Slot - 1);

                    if (lastCraftingSlot == null)
                    {
                        // emptySlot = slot1
                        // no slot to shuffle
                    }
                    else if (lastCraftingSlot.State == "empty")
                    {
                        isShuffle = true;
                    }

                    if (isShuffle)
                    {
                        // Both slot locks are taken, earlier slot first, before the two rows are
                        // reloaded and rewritten, so the pair changes as one step for other code
                        // that uses the same locks.
                        lock (lastCraftingSlot.UpdateLock)
                        {
                            lock (emptySlot.UpdateLock)
                            {
                                // shuffle : invalidate both slot
                                var empty = GetUserFactorySlot(lastCraftingSlot.UserFactorySlotId);
                                var wait = GetUserFactorySlot(emptySlot.UserFactorySlotId);

                                empty.ItemCraftRecipeId = wait.ItemCraftRecipeId;
                                empty.State = wait.State;
                                empty.Save();

                                wait.ItemCraftRecipeId = 0;
                                wait.State = "empty";
                                wait.Save();

                                // The cached slot objects are refreshed from the saved rows only
                                // after both writes, so they never show the job in both slots or
                                // in neither.
                                UpdateUserFactorySlotObject(empty);
                                UpdateUserFactorySlotObject(wait);
                            }
                        }
                    }
                }
            }
          );

            // 1. start first slot
            var firstSlot = GetUserFactorySlotObject(userStructureId, 1);

            // A slot 1 that is already crafting, is empty or has no recipe object is left as it
            // is.
            if (firstSlot.ItemCraftRecipeObject != null && firstSlot.State == "wait")
            {
                // start slot 1
                StartCraftAction(GetUserFactorySlotObject(firstSlot.UserFactorySlotId));
                UpdateUserFactorySlotObjectState(firstSlot);
            }
        }

        /// <summary>
        /// Returns null for an unknown id; Earn and Discard read UserStructureId from the result
        /// straight away, so they expect an id that exists.
        /// </summary>
        protected UserFactoryItem GetUserFactoryItem(int userFactoryItemId)
        {
            var userFactoryItem = UserFactoryItemList.FirstOrDefault(x => x.UserFactoryItemId == userFactoryItemId);
            return userFactoryItem;
        }

        /// <summary>
        /// Builds one item object for each factory item stored at the structure; a structure with
        /// none gives an empty list.
        /// </summary>
        public List<UserItemObject> GetUserFactoryItemByUserStructureId(int userStructureId)
        {
            return UserFactoryItemList
                .Where(x => x.UserStructureId == userStructureId)
                .Select(x => GetUserFactoryItemObject(x.UserFactoryItemId))
                .ToList();
        }

        /// <summary>
        /// The row is created first and then added to the cached collection, and
        /// UserFactoryItemUpdated carries the structure id so listeners can refresh that structure.
        /// </summary>
        public void AddUserFactoryItem(int userStructureId, int itemId, int quantity)
        {
            var userFactoryItem = new UserFactoryItem();
            userFactoryItem.UserStructureId = userStructureId;
            userFactoryItem.ItemId = itemId;
            userFactoryItem.Quantity = quantity;

            userFactoryItem.Create();

            // insert to collection first
            UserFactoryItemList.Add(userFactoryItem);

            RaiseEvent(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
            {
                UserStructureId = userStructureId
            });
        }

        /// <summary>
        /// In one transaction this adds the output to stock, grants XP derived from the recipe,
        /// deletes the factory item from the collection and the database, raises the update event
        /// with that XP, and advances achievements and statistics. The tutorial step is checked
        /// after the transaction.
        /// </summary>
        public void EarnUserFactoryItem(int userFactoryItemId)
        {
            var userFactoryItem = GetUserFactoryItem(userFactoryItemId);
            var userStructure = GetUserStructure(userFactoryItem.UserStructureId);

            // The quantity is kept here for the two achievement counters that run after the item
            // has been removed.
            int rawItemQuantity = userFactoryItem.Quantity;
            TryRunInTransaction(delegate ()
            {
                var item = GetItem(userFactoryItem.ItemId);
                EarnItem(userFactoryItem.ItemId, userFactoryItem.Quantity);

                // The recipe is looked up by produced item and structure; if none matches, the
                // structure's first recipe is used so that an XP value can still be computed.
                var itemCraftRecipeObject = GetItemCraftRecipeObject(userFactoryItem.ItemId, userStructure.StructureId);

                if (itemCraftRecipeObject == null)
                {
                    itemCraftRecipeObject = GetItemCraftRecipeForStructure(userStructure.StructureId).FirstOrDefault();
                }

                // Example: EarnXp 10 with a multiplier of 1.5 gives 15. Math.Round rounds halves
                // to even here, so 12.5 gives 12. The value is named coin but is granted through
                // EarnXp.
                var coin = (int)Math.Round(itemCraftRecipeObject.EarnXp * GeneralConfig.CraftXpMultiplier);

                EarnXp(coin);

                // remove from collection first
                UserFactoryItemList.Remove(userFactoryItem);

                userFactoryItem.Remove();

                RaiseEvent(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
                {
                    UserStructureId = userStructure.UserStructureId,
                    EarnXp = coin
                });

                var userStructureObject = GetUserStructureObject(userStructure.UserStructureId);

                // Each collection advances two counters: the general craft count and the count for
                // collecting this particular item id.
                UpdateAchievementProgress("craft", "item",
                        rawItemQuantity);

                // For Crafted Items
                UpdateAchievementProgress("collect", item.ItemId.ToString(),
                    rawItemQuantity);

                StatisticsService.LogUserEarnXp(
                    "Craft",
                    "Craft",
                    String.Format("craft_{0}_in_{1}",
                        itemCraftRecipeObject.UserItemObject.ItemName,
                        userStructureObject.StructureName), coin);

            });

            // The tutorial check runs outside the transaction, after all rewards have been
            // written.
            if (IsTutorialStarted("CollectCrafted1"))
            {
                FinishTutorial("CollectCrafted1");

                CheckStartTutorial();
            }
        }

        /// <summary>
        /// Discarding removes the item from the collection and the database and raises the update
        /// event, without adding stock or granting XP.
        /// </summary>
        public void DiscardUserFactoryItem(int userFactoryItemId)
        {
            var userFactoryItem = GetUserFactoryItem(userFactoryItemId);
            var userStructure = GetUserStructure(userFactoryItem.UserStructureId);

            // remove from collection first
            UserFactoryItemList.Remove(userFactoryItem);

            userFactoryItem.Remove();

            RaiseEvent(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
            {
                UserStructureId = userStructure.UserStructureId
            });
        }
        #endregion

        #region Fetcher
        /// <summary>
        /// Reward chance rows are loaded on the first read only and are then only read, never
        /// changed, in this code.
        /// </summary>
        [Preload]
        protected IEnumerable<FetcherRewardChance> FetcherRewardChanceList
        {
            get
            {
                if (_fetcherRewardChanceList == null)
                {
                    _fetcherRewardChanceList = Connection.Table<FetcherRewardChance>().ToList();
                }
                return _fetcherRewardChanceList;
            }
        }

        /// <summary>
        /// Weighted draw: a roll in [0, 1) is taken, and entries for this cart that the player's
        /// level has unlocked have their ItemChance added up in list order. The first entry whose
        /// running total reaches the roll is returned. Example: chances 0.5, 0.3 and 0.2 with roll
        /// 0.65 give totals 0.5 and then 0.8, so the second entry wins. If the unlocked chances add
        /// up to less than the roll, the loop ends without a match.
        /// </summary>
        protected FetcherRewardChance GetRewardItemByCart(List<FetcherRewardChance> fetcherRewardChanceList,
            int cart)
        {
            double roll = Random.NextDouble();

            float totalRange = 0;
            foreach (var fetcherRewardChance in fetcherRewardChanceList)
            {
                if (fetcherRewardChance.Cart == cart && UserDataObject.UserLevel >= fetcherRewardChance.UnlockLevel)
                {
                    totalRange += fetcherRewardChance.ItemChance;

                    if (totalRange >= roll)
                    {
                        return fetcherRewardChance;
                    }
                }
            }
            return new FetcherRewardChance(); // only when error
        }

        /// <summary>
        /// Spends the requested quantity, marks the slot "loaded" and saves it, then counts the
        /// cart so that IsAllSlotLoaded can compare the count with _totalCart.
        /// </summary>
        public FetcherItemObject SpendItemByFetcherItemObject(FetcherItemObject fetcherItemObject)
        {
            SpendItem(fetcherItemObject.RequestItemRequirementObject.UserItemObject.ItemId,
                   fetcherItemObject.RequestItemRequirementObject.RequireQuantity);
           
            // update slot to be loaded
            fetcherItemObject.SlotState = "loaded";
            UpdateUserFetcherSlot(fetcherItemObject);

            _loadedCart++;
            return fetcherItemObject;
        }

        /// <summary>
        /// Coin = multiplier × quantity × SellCoin, using the raw multiplier for "raw" items and
        /// the crafted one for every other type. Example: multiplier 0.5, quantity 3 and SellCoin 7
        /// give 10.5, which rounds to even, giving 10.
        /// </summary>
        protected int GetRewardCoin(UserItemObject userItemObject, int itemQuantity)
        {
            int coin = 0;

            bool isRaw = userItemObject.ItemType == "raw";
            float coinMultiplier = GeneralConfig.TrainRawItemRewardCoinMultiplier;
            if (!isRaw)
            {
                coinMultiplier = GeneralConfig.TrainCraftItemRewardCoinMultiplier;
            }

            coin = (int)Math.Round(coinMultiplier * itemQuantity * userItemObject.SellCoin);

            return coin;
        }

        /// <summary>
        /// "idle" uses the load XP multipliers and "reward" the reward XP multipliers, each chosen
        /// by raw or other item type and multiplied by quantity and SellXp. Any other status
        /// returns 0. Example: multiplier 2, quantity 4 and SellXp 3 give 24.
        /// </summary>
        protected int GetRewardXp(UserItemObject userItemObject, int itemQuantity, string fetcherSlotStatus)
        {
            int xp = 0;

            bool isRaw = userItemObject.ItemType == "raw";
            float xpMultiplier = GeneralConfig.TrainRawItemLoadXpMultiplier;
            switch (fetcherSlotStatus)
            {
                case "idle":
                    if (!isRaw)
                    {
                        xpMultiplier = GeneralConfig.TrainCraftItemLoadXpMultiplier;
                    }

                    xp = (int)Math.Round(xpMultiplier * itemQuantity * userItemObject.SellXp);

                    break;
                case "reward":
                    if (isRaw)
                    {
                        xpMultiplier = GeneralConfig.TrainRawItemRewardXpMultiplier;
                    }
                    else
                    {
                        xpMultiplier = GeneralConfig.TrainCraftItemRewardXpMultiplier;
                    }

                    // Get Xp from item
                    xp = (int)Math.Round(xpMultiplier * itemQuantity * userItemObject.SellXp);

                    break;
            }
            return xp;
        }

        /// <summary>
        /// Keeps only chance rows made for this exact number of carts and sorts them with the
        /// highest unlock level first, which is the order GetRewardItemByCart sums them in.
        /// </summary>
        protected List<FetcherRewardChance> GetFetcherRewardChanceListByTotalCart(int totalCart)
        {
            return FetcherRewardChanceList.Where(x => x.TotalCart == totalCart)
                .OrderByDescending(x => x.UnlockLevel).ToList();
        }

        /// <summary>
        /// Adds the cart's reward to stock, marks the slot "reward_collected", saves it and counts
        /// it for IsAllSlotRewardCollected.
        /// </summary>
        public void EarnRewardItemBySlot(FetcherItemObject fetcherItemObject, int slot)
        {
            // add item to stock
            EarnItem(fetcherItemObject.RewardUserItemObject.ItemId, fetcherItemObject.RewardItemQuantity);

            // update ui
            fetcherItemObject.SlotState = "reward_collected";
            UpdateUserFetcherSlot(fetcherItemObject);

            _rewardCollectedCart++;
        }

        /// <summary>
        /// True only when the loaded count equals the cart total; when both counters are 0 this is
        /// also true.
        /// </summary>
        public bool IsAllSlotLoaded()
        {
            bool isAllLoaded = false;
            if (_loadedCart == _totalCart)
            {
                isAllLoaded = true;
            }
            return isAllLoaded;
        }

        /// <summary>
        /// Same comparison as IsAllSlotLoaded, but for collected rewards.
        /// </summary>
        public bool IsAllSlotRewardCollected()
        {
            bool isAllLoaded = false;
            if (_rewardCollectedCart == _totalCart)
            {
                isAllLoaded = true;
            }
            return isAllLoaded;
        }

        /// <summary>
        /// Marks the fetcher "sent" and gives it a random trip time from the level config, then
        /// checks whether the fetcher session should reset and advances achievement and order
        /// counters. The row is saved only when a level config exists.
        /// </summary>
        protected void SendTrain(int userFetcherId)
        {

            // set last train
            var fetcher =
                UserFetcherList.FirstOrDefault(x => x.UserFetcherId == userFetcherId);

            if (fetcher != null)
            {
                fetcher.State = "sent";

                var levelConfig =
                    GetLevelConfig(UserData.UserLevel);

                if (levelConfig != null)
                {
                    // Random.Next excludes its upper bound, so limits of 30 and 60 give values
                    // from 30 to 59; remaining and total time start out equal.
                    var minutes = Random.Next(levelConfig.TrainMinTime, levelConfig.TrainMaxTime);
                    fetcher.RemainActionTime = fetcher.TotalActionTime = minutes;
                    fetcher.Save();
                }
            }
            IsFetcherOverTime(fetcher.StructureId);
            UpdateAchievementProgress("finish", "train station");

            UpdateTrainOrderCompleteCount();
        }

        /// <summary>
        /// Resets the fetcher session once more time has passed since it last started than the
        /// level's TrainSessionResetTime. That session's Session value feeds the base effort values
        /// when new requests are generated.
        /// </summary>
        protected void IsFetcherOverTime(int structureId)
        {
            var userSessionObject =
                GetUserSessionObjectByStructureIdAndSessionType(structureId, "fetcher");

            var levelConfig = LevelConfigList.FirstOrDefault(x => x.Level == UserData.UserLevel);

            if (CurrentGameTime - userSessionObject.LastStartTime > levelConfig.TrainSessionResetTime)
            {
                ResetUserSessionByStructureIdAndSessionType(structureId, "fetcher");
            }
        }

        /// <summary>
        /// Unpacks a stored slot row into the full overload, so saved carts go through the same
        /// construction and counting as new ones.
        /// </summary>
        public FetcherItemObject GetFetcherItemObject(UserFetcherSlot userFetcherSlot)
        {
            return GetFetcherItemObject(
                userFetcherSlot.RequestItemId,
                userFetcherSlot.RequestItemQuantity,
                userFetcherSlot.RewardItemId,
                userFetcherSlot.RewardItemQuantity,
                userFetcherSlot.State,
                userFetcherSlot.Slot,
                userFetcherSlot.UserFetcherId
                );
        }

        /// <summary>
        /// Builds a cart object from ids and quantities and looks up the request requirement,
        /// reward item and owning structure. It also counts "loaded" and "reward_collected" carts
        /// into the shared counters, so callers reset those counters before building a set of
        /// carts.
        /// </summary>
        public FetcherItemObject GetFetcherItemObject(int requestItemId, int requestItemQuantity, int rewardItemId,
            int rewardItemQuantity, string fetcherSlotStatus, int userFetcherSlot, int userFetcherId)
        {
            var fetcherItemObject = new FetcherItemObject();

            fetcherItemObject.RewardItemId = rewardItemId;
            fetcherItemObject.RewardItemQuantity = rewardItemQuantity;
            fetcherItemObject.Slot = userFetcherSlot;
            fetcherItemObject.SlotState = fetcherSlotStatus;
            fetcherItemObject.UserFetcherId = userFetcherId;

            fetcherItemObject.RequestItemRequirementObject = CreateItemRequirementObject(requestItemId,
                requestItemQuantity);

            fetcherItemObject.RewardUserItemObject = GetUserItemObject(rewardItemId);

            var userFetcher = GetUserFetcher(userFetcherId);
            fetcherItemObject.StructureId = userFetcher.StructureId;
           
            // Loaded and collected carts only update the counters; idle and reward carts also get
            // coin and XP previews computed from the requested item and quantity.
            switch (fetcherSlotStatus)
            {
                case "loaded":
                    _loadedCart++;
                    break;

                case "idle":
                    fetcherItemObject.RewardCoins = GetRewardCoin(fetcherItemObject.RequestItemRequirementObject.UserItemObject,
                        requestItemQuantity);
                    fetcherItemObject.RewardXp = GetRewardXp(fetcherItemObject.RequestItemRequirementObject.UserItemObject, requestItemQuantity,
                        fetcherSlotStatus);
                    break;

                case "reward":
                    fetcherItemObject.RewardCoins = GetRewardCoin(fetcherItemObject.RequestItemRequirementObject.UserItemObject,
                        requestItemQuantity);
                    fetcherItemObject.RewardXp = GetRewardXp(fetcherItemObject.RequestItemRequirementObject.UserItemObject, requestItemQuantity,
                        fetcherSlotStatus);
                    break;

                case "reward_collected":
                    _rewardCollectedCart++;
                    break;
            }


            return fetcherItemObject;
        }

        /// <summary>
        /// True when every slot of this fetcher is "locked", and also when the fetcher has no slots
        /// at all, because 0 equals 0.
        /// </summary>
        public bool IsAllFetcherSlotLocked(int userFetcherId)
        {
            int count = 0;
            foreach (var userFetcherSlot in UserFetcherSlotList)
            {
                if (userFetcherSlot.UserFetcherId == userFetcherId && userFetcherSlot.State == "locked")
                {
                    count++;
                }
            }

            if (count == UserFetcherSlotList.Count(x => x.UserFetcherId == userFetcherId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the three counters and, when every slot is locked, generates a new set of
        /// requests. Otherwise it rebuilds one cart object for each slot that has a request and
        /// adds up the coin and XP of "reward" slots onto the fetcher object.
        /// GetUserFetcherByStructureId creates the fetcher if it does not yet exist.
        /// </summary>
        public List<FetcherItemObject> GetFetcherItemObjecList(int structureId)
        {
            int userFetcherId = GetUserFetcherByStructureId(structureId).UserFetcherId;
            var fetcherItemObjectList = new List<FetcherItemObject>();

            var rewardCoin = 0;
            var rewardXp = 0;

            _totalCart = 0;
            _loadedCart = 0;
            _rewardCollectedCart = 0;

            if (IsAllFetcherSlotLocked(userFetcherId))
            {
                return CreateFetcherRequestItemObjectList(structureId);
            }

            foreach (var userFetcherSlot in UserFetcherSlotList)
            {
                // A slot with a RequestItemId of 0 holds no request; it is skipped and is not
                // counted in _totalCart.
                if (userFetcherSlot.RequestItemId > 0 && userFetcherSlot.UserFetcherId == userFetcherId)
                {
                    var fetcherItemObject = GetFetcherItemObject(userFetcherSlot);
                    fetcherItemObjectList.Add(fetcherItemObject);

                    if (userFetcherSlot.State == "reward")
                    {
                        // These sums give the same per-slot values that GetFetcherItemObject
                        // already set as previews on each reward cart.
                        rewardCoin += GetRewardCoin(fetcherItemObject.RequestItemRequirementObject.UserItemObject, userFetcherSlot.RequestItemQuantity);
                        rewardXp += GetRewardXp(fetcherItemObject.RequestItemRequirementObject.UserItemObject, userFetcherSlot.RequestItemQuantity,
                            "reward");
                    }

                    _totalCart++;
                }

            }

            var userFetcherObject = GetUserFetcherObjectByStructureId(structureId);
            userFetcherObject.RewardXp = rewardXp;
            userFetcherObject.RewardCoin = rewardCoin;

            return fetcherItemObjectList;
        }

        /// <summary>
        /// When the level config has crafted carts, this picks one random raw item and one random
        /// crafted item, sizes their quantities from effort values, and builds idle carts numbered
        /// 1..raw and then raw+1..raw+crafted, each with a rolled reward. Without a config, or with
        /// no crafted carts, it returns an empty list, but the session is still updated and the
        /// list cached.
        /// </summary>
        public List<FetcherItemObject> CreateFetcherRequestItemObjectList(int structureId)
        {
            var fetcherItemObjectList = new List<FetcherItemObject>();

            var userFetcher = GetUserFetcherByStructureId(structureId);

            var levelConfig = GetLevelConfig(UserData.UserLevel);
            _totalCart = 0;

            if (levelConfig != null && levelConfig.TrainCraftItemCart > 0)
            {
                var sendRawItemCart = levelConfig.TrainRawItemCart;
                var sendCraftItemCart = levelConfig.TrainCraftItemCart;
                var fetcherRewardChanceList =
                    GetFetcherRewardChanceListByTotalCart(sendRawItemCart + sendCraftItemCart);

                // The current fetcher session value serves as the level for the base effort
                // bonuses added below.
                var roleLevel = GetUserSessionByStructureIdAndSessionType(structureId, "fetcher").Session;

                var trainRawItemBaseEffortValue = GetTrainRawItemBaseEffortValue(roleLevel);
                var trainCraftItemBaseEffortValue = GetTrainCraftItemBaseEffortValue(roleLevel);

                var rawItemEffortValue = levelConfig.TrainRawItemEffortValue + trainRawItemBaseEffortValue;
                var craftItemRefortValue = levelConfig.TrainCraftItemEffortValue + trainCraftItemBaseEffortValue;
                var rawItemMaxQuantity = levelConfig.TrainRawItemMaxQuantity;
                var craftItemMaxQuantity = levelConfig.TrainCraftItemMaxQuantity;

                #region Raw item random
                // Candidates must be raw, loadable, unlocked at the player's level and have an
                // effort value of at least 1, which keeps the division below away from zero. An
                // empty list here leaves no index for Random.Next to pick.
                var rawItemList = ItemList.Where(x => x.ItemType == "raw"
                                                   && x.ItemType != "expansion"
                                                   && x.EffortValue >= 1
                                                   && x.UnlockLevel <= UserData.UserLevel
                                                   && x.LoadType == "loadable").ToList();

                var randomRawItem = rawItemList[Random.Next(0, rawItemList.Count)];
                // The total effort is divided by the item's effort, rounding halves away from
                // zero. Example: effort 25 with an item effort of 10 gives 2.5, which becomes 3.
                var rawItemQuantity =
                    (int)Math.Round((double)rawItemEffortValue / randomRawItem.EffortValue, MidpointRounding.AwayFromZero);

                // Integer division spreads the quantity over the carts and is then clamped to
                // between 1 and the maximum. Example: 12 over 2 carts is 6, which a maximum of 5
                // cuts to 5; 3 over 4 carts is 0, which becomes 1.
                var quantityPerCart = rawItemQuantity / sendRawItemCart;

                if (quantityPerCart > rawItemMaxQuantity)
                {
                    quantityPerCart = rawItemMaxQuantity;
                }
                else if (quantityPerCart <= 0)
                {
                    quantityPerCart = 1;
                }


                // Cart numbers start at 1; each number picks its reward chances and becomes the
                // slot number of the cart.
                for (int i = 1; i <= sendRawItemCart; i++)
                {
                    var fetcherRewardChance = GetRewardItemByCart(fetcherRewardChanceList, i);

                    fetcherItemObjectList.Add(GetFetcherItemObject(randomRawItem.ItemId, quantityPerCart,
                        fetcherRewardChance.ItemId, fetcherRewardChance.ItemQuantity, "idle",
                        i, userFetcher.UserFetcherId));

                    _totalCart++;

                }
                #endregion

                #region Crafted item random
                var craftItemList = ItemList.Where(x => x.ItemType == "crafted"
                                                   && x.ItemType != "expansion"
                                                   && x.EffortValue >= 1
                                                    && x.UnlockLevel <= UserData.UserLevel
                                                   && x.LoadType == "loadable").ToList();
                var randomCraftItem = craftItemList[Random.Next(0, craftItemList.Count)];

                var craftItemQuantity =
                    (int)Math.Round((double)craftItemRefortValue / randomCraftItem.EffortValue, MidpointRounding.AwayFromZero);

                quantityPerCart = craftItemQuantity / sendCraftItemCart;

                if (quantityPerCart > craftItemMaxQuantity)
                {
                    quantityPerCart = craftItemMaxQuantity;
                }
                else if (quantityPerCart <= 0)
                {
                    quantityPerCart = 1;
                }
                for (int i = 1; i <= sendCraftItemCart; i++)
                {
                    // Crafted carts continue after the raw ones: with 3 raw and 2 crafted carts
                    // they are numbered 4 and 5.
                    int cart = i + sendRawItemCart;
                    var fetcherRewardChance = GetRewardItemByCart(fetcherRewardChanceList, cart);

                    fetcherItemObjectList.Add(GetFetcherItemObject(randomCraftItem.ItemId, quantityPerCart,
                        fetcherRewardChance.ItemId, fetcherRewardChance.ItemQuantity, "idle",
                        cart, userFetcher.UserFetcherId));

                    _totalCart++;
                }
                #endregion
            }

            // The session update and the cache refresh run even when no carts were produced.
            UpdateUserSessionByStructureIdAndSessionType(structureId, "fetcher");
            // Cache the generated requests into context
            UpdateFetcherItemObjectList(fetcherItemObjectList);

            return fetcherItemObjectList;
        }

        /// <summary>
        /// Runs the side effect for the new state and then saves it: "idle" generates new requests,
        /// "sent" dispatches the train, "back" turns the carts into rewards and spawns a train
        /// vehicle, and "reward" or any other value is only stored. The fetcher is looked up
        /// without being created, so the structure must already have one.
        /// </summary>
        public void UpdateUserFetcherState(int structureId, string state)
        {
            var fetcher =
                UserFetcherList.FirstOrDefault(x => x.StructureId == structureId);

            switch (state)
            {
                case "idle":
                    CreateFetcherRequestItemObjectList(structureId);
                    break;

                case "sent":
                    SendTrain(fetcher.UserFetcherId);
                    break;

                case "reward":

                    break;

                case "back":
                    UpdateFetcherItemObjectState(structureId, "reward");

                    SpawnVehicle("train", true);

                    break;
            }


            fetcher.State = state;
            fetcher.Save();

            // Now also update the user fetcher in context
            UpdateUserFetcherObject(fetcher);
        }
        #endregion

        #region User Fetcher
        /// <summary>
        /// Fetcher rows are loaded on the first read only; CreateUserFetcher adds new ones to the
        /// same collection.
        /// </summary>
        [Preload]
        protected ObservableCollection<UserFetcher> UserFetcherList
        {
            get
            {
                if (_UserFetcherList == null)
                {
                    _UserFetcherList = new ObservableCollection<UserFetcher>(Connection.Table<UserFetcher>().ToList());
                }
                return _UserFetcherList;
            }
        }
        #endregion

        #region User Fetcher Slot
        /// <summary>
        /// Rows are sorted by Slot when first loaded, and new slots are added in order 1 to 5, so
        /// GetFetcherItemObjecList meets a fetcher's slots in slot order.
        /// </summary>
        [Preload]
        protected ObservableCollection<UserFetcherSlot> UserFetcherSlotList
        {
            get
            {
                if (_UserFetcherSlotList == null)
                {
                    _UserFetcherSlotList = new ObservableCollection<UserFetcherSlot>(Connection.Table<UserFetcherSlot>().OrderBy(i => i.Slot).ToList());
                }
                return _UserFetcherSlotList;
            }
        }
        #endregion

        #region UserFetcher
        /// <summary>
        /// The row is committed and added to UserFetcherList before its slots and requests are
        /// created. CreateFetcherRequestItemObjectList looks the fetcher up again by structure, and
        /// finding it in the collection stops a second fetcher from being created.
        /// </summary>
        protected UserFetcher CreateUserFetcher(int structureId)
        {


            var userFetcher = new UserFetcher
            {
                StructureId = structureId,
                State = "idle"
            };

            userFetcher.Create();

            CommitDatabase();
            UserFetcherList.Add(userFetcher);


            // Create 5 slot that link to fetcher
            CreateUserFetchSlot(userFetcher.UserFetcherId);

            // Upadte the context with fetcherItemObject
            CreateFetcherRequestItemObjectList(structureId);

            return userFetcher;
        }

        /// <summary>
        /// Creates slots 1 to 5 for the fetcher; they start with no request, so
        /// GetFetcherItemObjecList skips them until UpdateUserFetcherSlot fills them.
        /// </summary>
        protected void CreateUserFetchSlot(int userFetcherId)
        {
            var totalSlot = 5;
            for (int i = 1; i <= totalSlot; i++)
            {
                var userFetcherSlot = new UserFetcherSlot
                {
                    UserFetcherId = userFetcherId,
                    Slot = i
                };

                userFetcherSlot.Create();
                UserFetcherSlotList.Add(userFetcherSlot);
            }
        }

        /// <summary>
        /// Returns null when no fetcher has this id.
        /// </summary>
        protected UserFetcher GetUserFetcher(int userFetcherId)
        {
            var fetcher = UserFetcherList.FirstOrDefault(x => x.UserFetcherId == userFetcherId);
            return fetcher;
        }

        /// <summary>
        /// Get-or-create: a structure with no fetcher gets one made here, together with its slots
        /// and first requests.
        /// </summary>
        protected UserFetcher GetUserFetcherByStructureId(int structureId)
        {
            var fetcher = UserFetcherList.FirstOrDefault(x => x.StructureId == structureId);
            if (fetcher == null)
            {
                return CreateUserFetcher(structureId);
            }

            return fetcher;
        }
        #endregion

        #region UserFetcherSlot
        /// <summary>
        /// Finds the stored slot with the same number and fetcher, copies every request, reward and
        /// state field from the cart object onto it and saves it. The slot must already exist,
        /// since the result is used without a null check.
        /// </summary>
        public void UpdateUserFetcherSlot(FetcherItemObject fetcherItemObject)
        {
            var slot = UserFetcherSlotList.FirstOrDefault(x => x.Slot == fetcherItemObject.Slot && x.UserFetcherId == fetcherItemObject.UserFetcherId);

            slot.UserFetcherId = fetcherItemObject.UserFetcherId;
            slot.RequestItemId = fetcherItemObject.RequestItemRequirementObject.UserItemObject.ItemId;
            slot.RequestItemQuantity = fetcherItemObject.RequestItemRequirementObject.RequireQuantity;
            slot.RewardItemId = fetcherItemObject.RewardItemId;
            slot.RewardItemQuantity = fetcherItemObject.RewardItemQuantity;
            slot.State = fetcherItemObject.SlotState;

            slot.Save();
        }
        #endregion
    }
}
