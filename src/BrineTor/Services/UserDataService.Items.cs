/*
 * Keeps in-memory view objects for train fetchers, in-app purchase products and the player's
 * items, built lazily from database tables and cached in lists that are created once and then only
 * appended to. Lookups return a cached object when one matches, and otherwise build it from the
 * database row and add it to the cache. Operations such as rushing a fetcher, buying with gems or
 * earning items write the database row, then copy the new values onto the cached object, and often
 * run inside TryRunInTransaction. The purchase flow relies on order: InitIap attaches the store
 * handlers, Purchase stores the caller's callback, and the success or failure handler later
 * credits currency and invokes that callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using EvdaFen.Data;
using EvdaFen.Services.Iap;
using BrineTor.Models;
using BrineTor.Models.DB;
using System.Security.Cryptography;

using Debug = UnityEngine.Debug;
using EvdaFen.Net;
using EvdaFen.Diagnostics;
using EvdaFen.CustomerService;
using System.Diagnostics;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region UserFetcher

        /// <summary>
        /// Built once by converting every UserFetcherList row; lookups below append further objects
        /// when an id or structure is not yet present.
        /// </summary>
        [Preload]
        public List<UserFetcherObject> UserFetcherObjectList
        {
            get
            {
                if (_UserFetcherObjectList == null)
                {
                    _UserFetcherObjectList
                        = UserFetcherList.Select(x => CreateUserFetcherObject(x)).ToList();
                }

                return _UserFetcherObjectList;
            }
        }

        

        /// <summary>
        /// The check accepts zero remaining time as well as positive times, so a rush at zero still
        /// goes through the gem spend and the state change.
        /// </summary>
        public void RushUserFetcher(UserFetcherObject userFetcherObject)
        {
            if (userFetcherObject.RemainActionTime >= 0)
            {
                TryRunInTransaction(() =>
                    {
                        UpdateGemSpeedup();
                        var sku = "rush_for_fetcher_train";

                        StatisticsService.LogIapActionSequence("gem", 0, sku, userFetcherObject.RushGem, 
                            string.Empty, string.Empty, string.Empty);

                        StatisticsService.LogUserSpendCurrency("gem", true, "rush", "train", sku, userFetcherObject.RushGem, string.Empty);


                        // The gem spend, the zeroing of both the cached object and the database
                        // row, and the state change happen under the fetcher's ActionLock, so
                        // other code locking the same object never sees only some of these steps.
                        lock (userFetcherObject.ActionLock)
                        {
                            SpendGem(userFetcherObject.RushGem);

                            userFetcherObject.RemainActionTime = 0;

                            var userFetcher = GetUserFetcher(userFetcherObject.UserFetcherId);
                            // The cached object and the stored row are both zeroed; Save persists
                            // only the row, and UpdateUserFetcherObject then copies the row back
                            // onto the cache and recomputes RushGem for zero remaining time.
                            userFetcher.RemainActionTime = 0;

                            userFetcher.Save();

                            UpdateUserFetcherState(userFetcherObject.StructureId, "back");

                            UpdateUserFetcherObject(userFetcher);
                        }
                    });
            }
        }

        /// <summary>
        /// RushGem is not set here and keeps its default until UpdateUserFetcherObject runs, unlike
        /// the object built in GetUserFetcherObjectByStructureId.
        /// </summary>
        public UserFetcherObject CreateUserFetcherObject(UserFetcher userFetcher)
        {
            return new UserFetcherObject
            {
                StructureId = userFetcher.StructureId,
                UserFetcherId = userFetcher.UserFetcherId,
                State = userFetcher.State,
                RemainActionTime = userFetcher.RemainActionTime,
                TotalActionTime = userFetcher.TotalActionTime,
            };
        }

        /// <summary>
        /// After an append, the second scan returns the first cached object with the requested id;
        /// it returns null only if no cached object carries that id, for example when the row built
        /// here reports a different UserFetcherId.
        /// </summary>
        public UserFetcherObject GetUserFetcherObject(int userFetcherId)
        {
            var obj = UserFetcherObjectList.FirstOrDefault(x => x.UserFetcherId == userFetcherId);

            if (obj == null)
            {
                var userFetcher = this.GetUserFetcher(userFetcherId);
                obj = this.CreateUserFetcherObject(userFetcher);
                UserFetcherObjectList.Add(obj);
            }

            foreach (var userFetcherObject in UserFetcherObjectList)
            {
                if (userFetcherObject.UserFetcherId == userFetcherId)
                {
                    return userFetcherObject;
                }
            }


            return null;
        }

        /// <summary>
        /// Same lookup-or-append pattern as GetUserFetcherObject, keyed by structure and with
        /// RushGem computed from the row's remaining time; if several cached fetchers share a
        /// structure, the first one wins.
        /// </summary>
        public UserFetcherObject GetUserFetcherObjectByStructureId(int structureId)
        {
            var obj = UserFetcherObjectList.FirstOrDefault(x => x.StructureId == structureId);

            if (obj == null)
            {
                var userFetcher = this.GetUserFetcherByStructureId(structureId);
                obj = new UserFetcherObject
                    {
                        UserFetcherId = userFetcher.UserFetcherId,
                        StructureId = userFetcher.StructureId,
                        State = userFetcher.State,
                        RemainActionTime = userFetcher.RemainActionTime,
                        TotalActionTime = userFetcher.TotalActionTime,
                        RushGem = GetRushGem(userFetcher.RemainActionTime),
                    };
                UserFetcherObjectList.Add(obj);
            }

            foreach (var userFetcherObject in UserFetcherObjectList)
            {
                if (userFetcherObject.StructureId == structureId)
                {
                    return userFetcherObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies every field from the row onto the cached object, which is created and appended
        /// first if missing, so callers can pass a freshly saved row and get the synchronized
        /// object back.
        /// </summary>
        public UserFetcherObject UpdateUserFetcherObject(UserFetcher userFetcher)
        {
            var userFetcherObject = this.GetUserFetcherObject(userFetcher.UserFetcherId);
            userFetcherObject.StructureId = userFetcher.StructureId;
            userFetcherObject.State = userFetcher.State;
            userFetcherObject.RemainActionTime = userFetcher.RemainActionTime;
            userFetcherObject.TotalActionTime = userFetcher.TotalActionTime;
            userFetcherObject.RushGem = this.GetRushGem(userFetcher.RemainActionTime);

            return userFetcherObject;
        }

        /// <summary>
        /// Every slot of the structure gets the same state string before the whole set is written
        /// back in one transaction through UpdateFetcherItemObjectList.
        /// </summary>
        public void UpdateFetcherItemObjectState(int structureId, string userFetcherSlotState)
        {
            var fetcherItemObjectList = new List<FetcherItemObject>();
            foreach (var fetcherItemObject in GetFetcherItemObjecList(structureId))
            {
                fetcherItemObject.SlotState = userFetcherSlotState;
                fetcherItemObjectList.Add(fetcherItemObject);
            }

            UpdateFetcherItemObjectList(fetcherItemObjectList);
        }

        public FetcherItemObject GetFetcherItemObjectByTrainCart(int structureId, int slot)
        {
            var fetcherItemObject = new FetcherItemObject();
            // Returns null when no item of this structure has the requested slot.
            fetcherItemObject = GetFetcherItemObjecList(structureId).FirstOrDefault(x => x.Slot == slot);
            return fetcherItemObject;
        }

        /// <summary>
        /// All slot writes share one TryRunInTransaction call, so they are grouped into one
        /// transaction rather than one per slot.
        /// </summary>
        public void UpdateFetcherItemObjectList(List<FetcherItemObject> fetcherItemObjectList)
        {
            int index = 0;
            TryRunInTransaction(() =>
                {
                    while (index < fetcherItemObjectList.Count)
                    {
                        var fetcherItemObject = fetcherItemObjectList[index];
                        UpdateUserFetcherSlot(fetcherItemObject);
                        index++;
                    }
                });
        }

        #endregion

        #region Searching

        /// <summary>
        /// Callers pass negative counts to release reservations; the result is clamped at zero, so
        /// a count of 2 plus -3 becomes 0 rather than -1. The lock keeps concurrent adjustments
        /// from losing updates.
        /// </summary>
        void UpdateSearchingItemCount(int count)
        {
            lock (SearchItemLock)
            {
                SearchingItemCount += count;

                if (SearchingItemCount < 0)
                {
                    SearchingItemCount = 0;
                }
            }
        }

        #endregion

        #region BuildPanelItemRequirement

        /// <summary>
        /// The event object is created on first access, so the getter never returns null.
        /// </summary>
        public EventObject<UpdateBuildPanelItemRequirementEventArgs> UpdateBuildPanelItemRequirement
        {
            get
            {
                return _UpdateBuildPanelItemRequirement
                    ?? (_UpdateBuildPanelItemRequirement = new EventObject<UpdateBuildPanelItemRequirementEventArgs>());
            }
        }

        /// <summary>
        /// Called from EarnItem after a quantity change, so listeners receive the cached item
        /// object with its updated quantity.
        /// </summary>
        public void UpdateBuildPanelItemRequirementList(UserItemObject userItemObject)
        {
            RaiseEvent(UpdateBuildPanelItemRequirement,
                new UpdateBuildPanelItemRequirementEventArgs
                    {
                        UserItemObject = userItemObject,
                    });
        }

        #endregion

        #region Iap

        /// <summary>
        /// Loaded from the IapProduct table on first read and never reloaded.
        /// </summary>
        [Preload]
        public IEnumerable<IapProduct> IapProductList
        {
            get
            {
                if (_IapProductList == null)
                {
                    _IapProductList = Connection.Table<IapProduct>().ToList();
                }

                return _IapProductList;
            }
        }

        /// <summary>
        /// Reads the _IapProductList field rather than the IapProductList property, so
        /// IapProductList must have been read at least once before this list is first built.
        /// </summary>
        public List<IapProductObject> IapProductObjectList
        {
            get
            {
                if (_IapProductObjectList == null)
                {
                    _IapProductObjectList = _IapProductList.Select(x => CreateIapProductObject(x)).ToList();
                }

                return _IapProductObjectList;
            }
        }

        IapProductObject CreateIapProductObject(IapProduct iapProduct)
        {
            return new IapProductObject
                {
                    Name = iapProduct.Name,
                    CurrencyType = iapProduct.CurrencyType,
                    Description = iapProduct.Description,
                    Amount = iapProduct.Amount,
                    Sku = iapProduct.Sku,
                    Bonus = iapProduct.Bonus,
                    PurchaseCost = iapProduct.PurchaseCost,
                    IconPath = iapProduct.IconPath,
                };
        }

        public List<IapProductObject> GetIapProductObjectListByCurrencyType(string currencyType)
        {
            return IapProductObjectList.Where(x => x.CurrencyType == currencyType).ToList();
        }

        /// <summary>
        /// Falls back to the product table when the cached list lacks the SKU; First throws
        /// InvalidOperationException if no product row has that SKU at all.
        /// </summary>
        public IapProductObject GetIapProductObjectBySku(string sku)
        {
            var obj = IapProductObjectList.FirstOrDefault(x => x.Sku == sku);

            if (obj == null)
            {
                obj = CreateIapProductObject(IapProductList.First(x => x.Sku == sku));
                IapProductObjectList.Add(obj);
            }

            return obj;
        }

        /// <summary>
        /// Each call attaches a new PropertyChanged handler, while the purchase handlers are
        /// attached only once because of isPurchaseEventInited. Products are registered right away
        /// and again when the service reports Inited as true, so registration does not depend on
        /// whether initialization finishes before or after this call.
        /// </summary>
        public void InitIap()
        {
            var key = EvdaFenApplicationDetails.CurrentDetails.AndroidIapKey;
            var iapService = Mvx.Resolve<IIapService>();
            iapService.Init(key);
            iapService.PropertyChanged += (sender, e) =>
            {
                // The condition reads IapService.Instance rather than the service resolved above.
                if (e.PropertyName == "Inited" && IapService.Instance.Inited)
                {
                    RegisterProduct();
                }
            };

            if (!isPurchaseEventInited)
            {
                iapService.PurchaseSucceeded += OnPurchaseSucceeded;
                iapService.PurchaseFailed += OnPurchaseFailed;
                isPurchaseEventInited = true;
            }

            RegisterProduct();
        }

        private void RegisterProduct()
        {
            // Registers the SKU of every row in the product table with the store.
            IapService.Instance.RegisterProducts(IapProductList.Select(x => x.Sku).ToArray());
        }

        /// <summary>
        /// The event value dictionary is sent empty; the product id logged is whatever
        /// currentProductId holds at this time, and the stored callback is told the purchase
        /// failed.
        /// </summary>
        private void OnPurchaseFailed(object sender, EventArgs e)
        {
            var eventValue = new Dictionary<string, object>();
            Mvx.Resolve<StatisticsCollector>().LogIAP(currentProductId,
                EvdaFen.Diagnostics.IapState.IapFail, EvdaFen.Diagnostics.IapType.IapNormal, eventValue, string.Empty);

            if (Callback != null) Callback(false);
        }

        /// <summary>
        /// The product is looked up by the SKU the store reports, not by what was requested, and
        /// currency is credited before the callback receives true, so the caller's UI sees the new
        /// balance.
        /// </summary>
        private void OnPurchaseSucceeded(object sender, IapSucceededEventArgs e)
        {
            var sku = e.Sku;
            var iapProductObject = GetIapProductObjectBySku(sku);

            var eventValue = new Dictionary<string, object>();
            Mvx.Resolve<StatisticsCollector>().LogIAP(sku,
                EvdaFen.Diagnostics.IapState.IapSuccess, EvdaFen.Diagnostics.IapType.IapNormal, eventValue, e.OrderId);

            ConsumeProduct(e.OrderId, iapProductObject);
            if (Callback != null) Callback(true);
        }

        /// <summary>
        /// Only "coin" and "gem" products credit currency and update the payer type; any other
        /// currency type still gets an IAP record, the sound, the logs and the commit.
        /// CommitDatabase runs after the credit and the logging, and currentProductId is cleared
        /// afterward.
        /// </summary>
        public void ConsumeProduct(string orderId, IapProductObject iapProductObject)
        {
            CreateUserIapRecord(iapProductObject);
            switch (iapProductObject.CurrencyType)
            {
                case "coin":
                    EarnCoin(iapProductObject.Amount);
                    UpdatePayerType("coin");
                    break;
                case "gem":
                    EarnGem(iapProductObject.Amount);
                    UpdatePayerType("gem");
                    break;
            }

            PlayAudio("sfx_item_purchased");

            this.StatisticsService.LogIapPackage(iapProductObject.PurchaseCost, orderId, iapProductObject.Sku);
            this.StatisticsService.LogIapActionSequence(iapProductObject.CurrencyType, iapProductObject.Amount, "purchase", 0, orderId, string.Empty, string.Empty);
            this.StatisticsService.LogUserSpendCurrency("gem", false, "purchase", "iap", "iap", iapProductObject.Amount, orderId);

            CommitDatabase(false);
            currentProductId = string.Empty;

            CustomerService.Instance.SetHasUserPay();
        }

        /// <summary>
        /// Callback is a single shared field, so a second Purchase before the store answers
        /// replaces the first caller's callback, and only the latest caller is notified.
        /// </summary>
        public void Purchase(IapProductObject iapProductObject, Action<bool> callback)
        {
            var iapService = Mvx.Resolve<IIapService>();
            Callback = callback;
            iapService.Purchase(iapProductObject.Sku);
        }

        /// <summary>
        /// CanPurchase is the value that means a purchase may go ahead; the others name the first
        /// failed check.
        /// </summary>
        public enum IapFailReason
        {
            NetworkNotAvailable,
            NotInited,
            NotAvailable,
            CanPurchase,
        }

        /// <summary>
        /// Checks run in a fixed order: network first, then initialization, then availability, so
        /// an offline device reports NetworkNotAvailable even if the service is also not
        /// initialized.
        /// </summary>
        public IapFailReason CanPurchase()
        {
            if (!HttpRequest.IsInternetConnectionAvailable)
            {
                return IapFailReason.NetworkNotAvailable;
            }

            var iapService = Mvx.Resolve<IIapService>();

            if (!iapService.Inited)
            {
                return IapFailReason.NotInited;
            }
            else if (!iapService.Available)
            {
                return IapFailReason.NotAvailable;
            }
            else
            {
                return IapFailReason.CanPurchase;
            }
        }

        #endregion

        #region UserItem

        /// <summary>
        /// Created on first access; EarnItem raises this event after each quantity change.
        /// </summary>
        public EventObject<UserItemQuantityChangedEventArgs> UserItemQuantityChanged
        {
            get
            {
                return _UserItemQuantityChanged ?? (_UserItemQuantityChanged = new EventObject<UserItemQuantityChangedEventArgs>());
            }
        }

        public EventObject<UserItemOrderRejectedEventArgs> UserItemOrderRejected
        {
            get
            {
                return _UserItemOrderRejected ?? (_UserItemOrderRejected = new EventObject<UserItemOrderRejectedEventArgs>());
            }
        }

        /// <summary>
        /// 避免建立新的对象，频繁调用GetUserItemObject
        /// </summary>
        public List<UserItemObject> UserItemObjectList
        {
            // Starts empty and is filled only by GetUserItemObject, one item at a time on first
            // request.
            get
            {
                if (_UserItemObjectList == null)
                {
                    _UserItemObjectList = new List<UserItemObject>();
                }

                return _UserItemObjectList;
            }
        }

        /// <summary>
        /// Item id 0 is rejected with a log and a null result; any other id must exist in ItemList,
        /// because the item's fields are read without a null check.
        /// </summary>
        public UserItemObject GetUserItemObject(int itemId)
        {
            if (itemId == 0)
            {
                Debug.Log("Warning: item id is zero.");
                return null;
            }

            var obj = UserItemObjectList.FirstOrDefault(x => x.ItemId == itemId);

            if (obj == null)
            {
                var item = this.GetItem(itemId);
                // GetUserItem creates a zero-quantity row when none exists, so a first lookup also
                // persists a new UserItem.
                var userItem = GetUserItem(itemId);
                obj = new UserItemObject
                          {
                              ItemId = item.ItemId,
                              UnlockLevel = item.UnlockLevel,
                              ItemName = item.ItemName,
                              Description = item.Description,
                              EffortValue = item.EffortValue,
                              FoodType = item.FoodType,
                              BuyGem = item.BuyGem,
                              SellCoin = item.SellCoin,
                              SellXp = item.SellXp,
                              IconPath = item.IconPath,
                              ItemType = item.ItemType,
                              Quantity = userItem == null ? 0 : userItem.Quantity,
                              ItemRecipeLevel = item.ItemRecipeLevel,
                          };

                var recipe = GetItemCraftRecipeByItemId(itemId);
                var resourceStructureId = GetStructureIdForResourceItem(itemId);
                var adventureStructureId = GetStructureIdForAdventureItem(itemId);

                // The producing structure is chosen by precedence: a craft recipe first, then a
                // resource structure, then an adventure structure. If none applies, StructureId,
                // StructureIconPath and CraftPeriod keep their defaults. The icon always comes
                // from the structure's level-1 rating.
                if (recipe != null)
                {
                    var rating = GetStructureRating(recipe.StructureId, 1);

                    obj.StructureId = recipe.StructureId;
                    obj.StructureIconPath = rating.IconPath;
                    obj.CraftPeriod = recipe.CraftPeriod;
                }
                else if (resourceStructureId > 0)
                {
                    var rating = GetStructureRating(resourceStructureId, 1);
                    obj.StructureId = resourceStructureId;
                    obj.StructureIconPath = rating.IconPath;


                    // For resource items the craft period is the resource structure's cooldown.
                    obj.CraftPeriod = (GetStructure(resourceStructureId) as Resource).CooldownPeriod;
                }
                else if (adventureStructureId > 0)
                {
                    var rating = GetStructureRating(adventureStructureId, 1);
                    obj.StructureId = adventureStructureId;
                    obj.StructureIconPath = rating.IconPath;

                    obj.CraftPeriod = 0;
                }

                UserItemObjectList.Add(obj);
            }
            return obj;
        }

        [Preload]
        public IEnumerable<Item> ItemList
        {
            get
            {
                if (_ItemList == null)
                {
                    _ItemList = Connection.Table<Item>().ToList();
                }

                return _ItemList;
            }
        }

        public Item GetItemByIconName(string iconName)
        {
            return ItemList.FirstOrDefault(x => x.ItemName.Equals(iconName));
        }

        protected Item GetItem(int itemId)
        {
            return ItemList.FirstOrDefault(x => x.ItemId == itemId);
        }

        protected Item GetItem(string itemName)
        {
            return ItemList.FirstOrDefault(x => x.ItemName == itemName);
        }

        /// <summary>
        /// Matches only items unlocked exactly at the given level, not at lower levels, skips any
        /// item listed in SpecialWineItemConfigList, and keeps only "raw" and "crafted" types.
        /// </summary>
        protected IEnumerable<Item> GetLevelUnlockedItem(int userLevel)
        {
            var result = new List<Item>();
            foreach (var item in ItemList)
            {
                if (SpecialWineItemConfigList.Any(x => x.ItemId == item.ItemId))
                {
                    continue;
                }

                if (item.UnlockLevel != userLevel)
                    continue;

                if (item.ItemType != "raw" && item.ItemType != "crafted")
                    continue;

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Picks a random item whose effort value lies in the session's window for the given type;
        /// any other type returns an empty Item. When distinctItem is true, items that some
        /// character already desires are skipped.
        /// </summary>
        protected Item GetDesireItemByType(string sessionType, bool distinctItem = true)
        {
            var minEffortValue = 0;
            var maxEffortValue = 0;
            var session = GetUserSessionObjectByType(sessionType);
            var sessionConfig = GetSessionConfig(session.Session);

            switch (sessionType)
            {
                case "guest_item":
                    minEffortValue = sessionConfig.GuestItemMinEffortValue;
                    maxEffortValue = sessionConfig.GuestItemMaxEffortValue;
                    break;
                case "unique_guest_item":
                    minEffortValue = sessionConfig.UniqueGuestItemMinEffortValue;
                    maxEffortValue = sessionConfig.UniqueGuestItemMaxEffortValue;
                    break;
                default:
                    return new Item();
            }

            var itemList = ItemList.Where(x =>
                                          x.EffortValue >= minEffortValue
                                          && x.EffortValue <= maxEffortValue
                                          && x.FoodType != "not_servable"
                                          && x.UnlockLevel <= UserDataObject.UserLevel
                                          ).ToList();
            var itemListCount = itemList.Count;
            // Each skipped item lowers itemListCount, and each kept item i is returned if the
            // random value is below i/itemListCount. With 4 candidates, none skipped, and a random
            // value of 0.6, the checks are 0.25 and 0.5, and the third item wins at 0.75. When
            // every candidate is skipped, the session is reset and the search repeats without the
            // distinct rule.
            if (itemList.Count > 0)
            {
                this.UpdateUserSessionBySessionType(sessionType);
                var randomValue = Random.NextDouble();
                var i = 1;
                foreach (var item in itemList)
                {
                    if (distinctItem && UserCharacterObjectList.Any(x => x.DesireItemId == item.ItemId))
                    {
                        itemListCount--;
                        if (itemListCount <= 0)
                        {
                            ResetUserSessionByType(sessionType);
                            return GetDesireItemByType(sessionType, false);
                        }
                    }
                    else
                    {
                        if (randomValue < (float)i / itemListCount)
                        {
                            return item;
                        }

                        i++;
                    }
                }
            }
            else
            {
                // With no candidates in the first session, the first item in the table is returned
                // as a last resort.
                if (session.Session == 1)
                {
                    Debug.Log("no item match for this session");
                    return ItemList.First();
                }
            }

           
            // Reached when no candidates exist outside session 1, or when skips make the walk end
            // without a pick. For example, with 3 candidates where the third is skipped, the
            // checks are 1/3 and 2/3, so a random value of 0.7 falls through. The session is reset
            // and the search repeats without the distinct rule.
            ResetUserSessionByType(sessionType);
            return GetDesireItemByType(sessionType, false);
        }

        private List<Item> GetItemListByItemType(string itemType)
        {
            // The unlock window is capped at level 15 and spans OrderBoardItemLevelRange levels
            // below that cap. At level 20 with a range of 5, the window is 10 to 15; at level 3,
            // the lower bound is -2, so every item of the type up to level 3 qualifies.
            var maxUnlockLevel = UserDataObject.UserLevel <= 15 ? UserDataObject.UserLevel : 15;

            var minUnlockLevel = maxUnlockLevel - GeneralConfig.OrderBoardItemLevelRange;

            return ItemList.Where(x => x.UnlockLevel >= minUnlockLevel
                                       && x.UnlockLevel <= maxUnlockLevel
                                       && x.ItemType == itemType).ToList();
        }

        /// <summary>
        /// Loaded from the UserItem table once; later rows are added to this collection by
        /// GetUserItem, so its observers see the additions.
        /// </summary>
        [Preload]
        public ObservableCollection<UserItem> UserItemList
        {
            get
            {
                if (_UserItemList == null)
                {
                    var userItemList = Connection.Table<UserItem>().ToList();
                    _UserItemList = new ObservableCollection<UserItem>(userItemList);
                }

                return _UserItemList;
            }
        }

        /// <summary>
        /// Id 0 is mapped to item 1. A missing row is created with quantity 0, persisted through
        /// Create and cached, so this method never returns null.
        /// </summary>
        protected UserItem GetUserItem(int itemId)
        {
            if (itemId == 0)
            {
                itemId = 1;
            }

            var userItem = UserItemList.FirstOrDefault(x => x.ItemId == itemId);

            if (userItem == null)
            {
                userItem = new UserItem
                {
                    ItemId = itemId,
                    Quantity = 0,
                };

                userItem.Create();
                UserItemList.Add(userItem);
            }

            return userItem;
        }

        /// <summary>
        /// Free space must strictly exceed stored items plus items still being searched. With a
        /// capacity of 50, 45 stored and 4 searching, 50 &gt; 49 is true; with 5 searching, it is
        /// false.
        /// </summary>
        public bool CanEarnItem()
        {
            return GetStorageCount() > GetStorageUserItemCount() + SearchingItemCount;
        }

        /// <summary>
        /// Storage space is not checked here, so callers must check CanEarnItem themselves. The
        /// quantity change, the save, the cache mirror and the build-panel update all happen under
        /// the row's UpdateLock. The quantity-changed event is raised after the lock is released
        /// and carries the argument id, which can differ from the row's id when 0 was passed.
        /// </summary>
        public void EarnItem(int itemId, int quantity = 1)
        {
            var userItem = GetUserItem(itemId);

            lock (userItem.UpdateLock)
            {
                userItem.Quantity += quantity;
                userItem.Save();
                var userItemObject = GetUserItemObject(userItem.ItemId);
                userItemObject.Quantity = userItem.Quantity;
                UpdateHasDesireItemState(userItemObject);
                UpdateBuildPanelItemRequirementList(userItemObject);
            }

            if (UserItemQuantityChanged != null)
            {
                RaiseEvent(UserItemQuantityChanged,
                           new UserItemQuantityChangedEventArgs
                               {
                                   ItemId = itemId,
                               });
            }
        }

        /// <summary>
        /// The cost is BuyGem times quantity, so 4 units of a 3-gem item cost 12 gems. Spending and
        /// earning share one transaction, so they are grouped together.
        /// </summary>
        public void BuyItemWithGem(int itemId, int quantity = 1)
        {
            var item = GetItem(itemId);

            this.TryRunInTransaction(() =>
                {
                    this.SpendGem(item.BuyGem * quantity);
                    this.EarnItem(itemId, quantity);
                });
        }

        /// <summary>
        /// True when the held quantity is at least the requested one; holding 5 and asking for 5
        /// succeeds. Because GetUserItem creates missing rows, an unknown item returns false with
        /// quantity 0 and leaves a new row behind.
        /// </summary>
        public bool CanSpendItem(int itemId, int quantity = 1)
        {
            var userItem = GetUserItem(itemId);

            return userItem != null && !(userItem.Quantity < quantity);
        }

        #endregion
    }
}
