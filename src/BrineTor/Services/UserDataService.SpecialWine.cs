/*
 * Tracks per-player session counters, wine items held in structures or in storage, and the
 * special-wine crafting catalogue. Each of these is read from a database table on first access and
 * then cached in memory. Session rows live in UserSessionList and are mirrored into
 * UserSessionObject copies; every create, save or reset calls UpdateUserSessionObject so the
 * mirror matches the row. CraftSpecialWine spends the chosen ingredients, records their order,
 * picks the special wine whose requirement rows match them and starts a slot for it. A wine item
 * moves from a structure into storage when its UserStructureId is set to 0, and each add, move or
 * removal raises UserWineItemUpdated.
 */
namespace BrineTor.Services {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using EvdaFen.Data;
    using BrineTor.Models;
    using BrineTor.Models.DB;
    using UnityEngine;
    using Cirrious.CrossCore.Core;

    public partial class UserDataService : MvxMainThreadDispatchingObject {
        #region User Session
        /// <summary>
        /// Looks up the config row for a session number and returns its base effort value, or 0
        /// when no row has that session, so callers get a neutral value instead of null.
        /// </summary>
        public int GetTrainCraftItemBaseEffortValue(int session) {
            var sessionConfig = SessionConfigList.FirstOrDefault(x => x.Session == session);
            if(sessionConfig != null) {
                return sessionConfig.TrainCraftItemBaseEffortValue;
            }
            return 0;
        }

        /// <summary>
        /// Loaded once from the UserSession table and cached; later reads return the same
        /// collection, so rows added through the Create methods below must also be added here to
        /// stay visible.
        /// </summary>
        [Preload]
        public ObservableCollection<UserSession> UserSessionList {
            get {
                if(_userSessionList == null) {
                    _userSessionList = new ObservableCollection<UserSession>(Connection.Table<UserSession>().ToList());
                }
                return _userSessionList;
            }
        }
        /// <summary>
        /// Finds the session for one structure and type, creating and persisting a new one
        /// (starting at session 1) when none exists, so callers never receive null.
        /// </summary>
        protected UserSession GetUserSessionByStructureIdAndSessionType(
            int structureId
            , string sessionType) {
            var userSession = UserSessionList.FirstOrDefault(
                x => x.StructureId == structureId && x.SessionType == sessionType);
            if(userSession == null) {
                userSession = CreateUserSessionByStructureIdAndSessionType(
                    structureId, 
                    sessionType);
            }
            return userSession;
        }
        /// <summary>
        /// Matches on type alone, ignoring StructureId, so if several structures share a type the
        /// first row in list order is returned.
        /// </summary>
        protected UserSession GetUserSessionByType(
            string sessionType) {
            var userSession = UserSessionList.FirstOrDefault(
                x => x.SessionType == sessionType);
            if(userSession == null) {
                userSession = CreateUserSession(sessionType);
            }
            return userSession;
        }
        /// <summary>
        /// Advances the counter and wraps it back to 1 once it reaches the number of config rows.
        /// With 4 rows the sequence is 1, 2, 3, 1, so the value equal to the count is never stored.
        /// </summary>
        protected UserSession UpdateUserSessionBySessionType(
            string sessionType) {
            var userSession = GetUserSessionByType(sessionType);
            userSession.Session = userSession.Session + 1;
            if(userSession.Session >= SessionConfigList.Count()) {
                userSession.Session = 1;
            }
            // Saves before refreshing the mirror so the UserSessionObject never shows a value that
            // was not persisted.
            userSession.Save();
            UpdateUserSessionObject(userSession);
            return userSession;
        }
        /// <summary>
        /// Same advance-and-wrap as the type-only version, but it also stamps LastStartTime with
        /// the current game time, which the type-only version does not touch.
        /// </summary>
        protected UserSession UpdateUserSessionByStructureIdAndSessionType(
            int structureId, 
            string sessionType) {
            var userSession = GetUserSessionByStructureIdAndSessionType(
                structureId, 
                sessionType);
            userSession.Session = userSession.Session + 1;
            if(userSession.Session >= SessionConfigList.Count()) {
                userSession.Session = 1;
            }
            userSession.LastStartTime = CurrentGameTime;
            userSession.Save();
            UpdateUserSessionObject(userSession);
            return userSession;
        }
        /// <summary>
        /// Sets the counter back to 1 without touching LastStartTime, creating the session first if
        /// it does not exist yet.
        /// </summary>
        protected UserSession ResetUserSessionByStructureIdAndSessionType(
            int structureId, 
            string sessionType) {
            var userSession = GetUserSessionByStructureIdAndSessionType(
                structureId, 
                sessionType);
            userSession.Session = 1;
            userSession.Save();
            UpdateUserSessionObject(userSession);
            return userSession;
        }
        /// <summary>
        /// The new row is persisted, added to the cached list and mirrored in that order. The
        /// mirror lookup keys on UserSessionId, so the row must carry its id by the time
        /// UpdateUserSessionObject runs.
        /// </summary>
        protected UserSession CreateUserSession(
            string sessionType) {
            var userSession = new UserSession();
            userSession.Session = 1;
            userSession.SessionType = sessionType;
            userSession.Create();
            UserSessionList.Add(userSession);
            UpdateUserSessionObject(userSession);
            return userSession;
        }
        /// <summary>
        /// Like CreateUserSession but also records the structure and sets LastStartTime at
        /// creation, so the start time of a fresh structure session is the moment it was created.
        /// </summary>
        protected UserSession CreateUserSessionByStructureIdAndSessionType(
            int structureId, 
            string sessionType) {
            var userSession = new UserSession();
            userSession.Session = 1;
            userSession.StructureId = structureId;
            userSession.SessionType = sessionType;
            userSession.LastStartTime = CurrentGameTime;
            userSession.Create();
            UserSessionList.Add(userSession);
            UpdateUserSessionObject(userSession);
            return userSession;
        }
        /// <summary>
        /// Public entry point that resets a type's counter to 1. It creates the session if it is
        /// missing, so calling it on an unknown type leaves a new persisted row behind.
        /// </summary>
        public void ResetUserSessionByType(
            string sessionType) {
            var userSession = GetUserSessionByType(sessionType);
            userSession.Session = 1;
            userSession.Save();
            UpdateUserSessionObject(userSession);
        }
        #endregion

        #region User Session Object
        /// <summary>
        /// Built on first access by copying every cached session row. Later sessions reach this
        /// list only through GetUserSessionObject, which appends any that are missing.
        /// </summary>
        public List<UserSessionObject> UserSessionObjectList {
            get {
                if(_UserSessionObjectList == null) {
                    _UserSessionObjectList = UserSessionList
                        .Select(x => CreateUserSessionObject(x)).ToList();
                }
                return _UserSessionObjectList;
            }
        }
        /// <summary>
        /// Copies every field, including UserSessionId, into a new detached object; changes to the
        /// copy do not flow back to the database row.
        /// </summary>
        public UserSessionObject CreateUserSessionObject(
            UserSession userSession) {
            var userSessionObject = new UserSessionObject();
            userSessionObject.UserSessionId = userSession.UserSessionId;
            userSessionObject.SessionType = userSession.SessionType;
            userSessionObject.StructureId = userSession.StructureId;
            userSessionObject.Session = userSession.Session;
            userSessionObject.LastStartTime = userSession.LastStartTime;
            return userSessionObject;
        }
        /// <summary>
        /// Finds the mirror by session id and appends a new copy when it is absent, so the list
        /// grows on demand instead of being rebuilt.
        /// </summary>
        public UserSessionObject GetUserSessionObject(UserSession userSession) {
            var userSessionObject = UserSessionObjectList.FirstOrDefault(
                x => x.UserSessionId == userSession.UserSessionId);
            if(userSessionObject == null) {
                userSessionObject = CreateUserSessionObject(userSession);
                UserSessionObjectList.Add(userSessionObject);
            }
            return userSessionObject;
        }
        /// <summary>
        /// When no mirror exists, CreateUserSession already adds one through
        /// UpdateUserSessionObject, and the second UpdateUserSessionObject call then finds that
        /// entry and returns it rather than adding a duplicate.
        /// </summary>
        public UserSessionObject GetUserSessionObjectByType(string sessionType) {
            var userSessionObject = UserSessionObjectList.FirstOrDefault(
                x => x.SessionType == sessionType);
            if(userSessionObject == null) {
                var userSession = CreateUserSession(sessionType);
                userSessionObject = UpdateUserSessionObject(userSession);
            }
            return userSessionObject;
        }
        /// <summary>
        /// Same create-on-miss pattern as GetUserSessionObjectByType, keyed on both structure id
        /// and session type.
        /// </summary>
        public UserSessionObject GetUserSessionObjectByStructureIdAndSessionType(
            int structureId 
            , string sessionType) {
            var userSessionObject = UserSessionObjectList.FirstOrDefault(
                x => x.StructureId == structureId && x.SessionType == sessionType);
            if(userSessionObject == null) {
                var userSession = CreateUserSessionByStructureIdAndSessionType(
                    structureId, 
                    sessionType);
                userSessionObject = UpdateUserSessionObject(userSession);
            }
            return userSessionObject;
        }
        /// <summary>
        /// Refreshes every field except the id from the row onto its mirror, creating the mirror
        /// first if needed, and returns it so callers can use the synced copy directly.
        /// </summary>
        public UserSessionObject UpdateUserSessionObject(UserSession userSession) {
            var userSessionObject = GetUserSessionObject(userSession);
            userSessionObject.SessionType = userSession.SessionType;
            userSessionObject.StructureId = userSession.StructureId;
            userSessionObject.Session = userSession.Session;
            userSessionObject.LastStartTime = userSession.LastStartTime;
            return userSessionObject;
        }
        #endregion

        #region User Wine Item
        /// <summary>
        /// Created lazily with the null-coalescing assignment, so the same event instance is
        /// returned on every access and subscribers attached early still receive later raises.
        /// </summary>
        public EventObject<UserWineItemUpdatedEventArgs> UserWineItemUpdated {
            get {
                return _UserWineItemUpdated 
                    ?? (_UserWineItemUpdated = new EventObject<UserWineItemUpdatedEventArgs>());
            }
        }
        /// <summary>
        /// Merges the static item definition, looked up by the wine row's ItemId, with the
        /// per-player fields of the wine row into one view object; IsRewardClaimed is checked
        /// against the item id, not the wine row.
        /// </summary>
        public UserItemObject GetUserWineItemObject(int userWineItemId) {
            var userWineItem = GetUserWineItem(userWineItemId);
            var item = GetItem(userWineItem.ItemId);
            var userWineItemObject = new UserItemObject() {
                // Base on item table
                ItemId = item.ItemId, 
                UnlockLevel = item.UnlockLevel, 
                ItemName = item.ItemName, 
                Description = item.Description, 
                EffortValue = item.EffortValue, 
                BuyGem = item.BuyGem, 
                SellCoin = item.SellCoin, 
                SellXp = item.SellXp, 
                IconPath = item.IconPath, 

                // Base on UserItemObject
                UserWineItemId = userWineItem.UserWineItemId, 
                UserStructureId = userWineItem.UserStructureId, 
                HaggleTime = userWineItem.HaggleTime, 
                Quality = userWineItem.Quality, 
                
                // Other
                IsRewardClaimed = IsRewardClaimed(item.ItemId)
            };
            return userWineItemObject;
        }
        /// <summary>
        /// Returns null when the structure holds no wine, so callers can tell an empty structure
        /// from a filled one; otherwise it builds the same merged object as GetUserWineItemObject.
        /// </summary>
        public UserItemObject GetUserWineItemObjectByUserStructureId(int userStructureId) {
            var userWineItem = GetUserWineItemByUserStructureId(userStructureId);
            if(userWineItem == null) {
                return null;
            }
            var item = GetItem(userWineItem.ItemId);
            var userWineItemObject = new UserItemObject() {
                // Base on item table
                ItemId = item.ItemId, 
                UnlockLevel = item.UnlockLevel, 
                ItemName = item.ItemName, 
                Description = item.Description, 
                EffortValue = item.EffortValue, 
                BuyGem = item.BuyGem, 
                SellCoin = item.SellCoin, 
                SellXp = item.SellXp, 
                IconPath = item.IconPath, 

                // Base on UserItemObject
                UserWineItemId = userWineItem.UserWineItemId, 
                UserStructureId = userWineItem.UserStructureId, 
                HaggleTime = userWineItem.HaggleTime, 
                Quality = userWineItem.Quality, 

                // Other
                IsRewardClaimed = IsRewardClaimed(item.ItemId)
            };
            return userWineItemObject;
        }
        #endregion

        #region Special Wine Item
        /// <summary>
        /// Config rows are read once and cached as a list. CraftSpecialWine filters them by
        /// SpecialItemId to get the wines reachable from a given guest item.
        /// </summary>
        [Preload]
        public IEnumerable<SpecialWineItemConfig> SpecialWineItemConfigList {
            get {
                if(_SpecialWineItemConfigList == null) {
                    _SpecialWineItemConfigList = 
                        Connection.Table<SpecialWineItemConfig>().ToList();
                }
                return _SpecialWineItemConfigList;
            }
        }
        /// <summary>
        /// Holds the craft period per item; CraftSpecialWine looks it up by the guest item's id
        /// before any structure boost is applied.
        /// </summary>
        [Preload]
        public IEnumerable<SpecialWineCraftConfig> SpecialWineCraftConfigList {
            get {
                if(_SpecialWineCraftConfigList == null) {
                    _SpecialWineCraftConfigList = 
                        Connection.Table<SpecialWineCraftConfig>().ToList();
                }
                return _SpecialWineCraftConfigList;
            }
        }
        /// <summary>
        /// Each row says one ItemId is needed for one SpecialWineItemId. The matching loop in
        /// CraftSpecialWine resets its count when the wine id changes between rows, so rows for the
        /// same wine are expected to sit next to each other.
        /// </summary>
        [Preload]
        public IEnumerable<SpecialWineItemRequirement> SpecialWineItemRequirementList {
            get {
                if(_SpecialWineItemRequirement == null) {
                    _SpecialWineItemRequirement = 
                        Connection.Table<SpecialWineItemRequirement>().ToList();
                }
                return _SpecialWineItemRequirement;
            }
        }
        /// <summary>
        /// Spends each selected ingredient, records it in order, finds the special wine whose full
        /// requirement set equals the selection, and starts the structure's slot with that wine and
        /// a craft period.
        /// </summary>
        public UserItemObject CraftSpecialWine(
            UserStructureObject userStructureObject
            , List<UserItemObject> userItemObjectList) {
            
            var userItemObject = new UserItemObject();

            // Initialize variable
            UserItemObject uniqueGuestUserItemObject = null;
            // Maps each candidate special wine id to how many requirement rows it has; a wine
            // matches only when the number of satisfied requirements reaches this total.
            var dict = new Dictionary<int, int>();
            var count = 0;
            var isCrafted = false;
            // Ingredient order starts at 1 and increases once per item, so the first selected item
            // is stored with index 1.
            var orderIndex = 1;
            int period = 0;

            // Spend item and save record
            foreach(var x in userItemObjectList) {
                SpendItem(x.ItemId, 1);
                // The item typed "unique_guest" decides which special wines are candidates; if
                // several are selected, the last one in the list wins.
                if(x.ItemType == "unique_guest") {
                    uniqueGuestUserItemObject = x;
                }
                UpdateUserSpecialWineIngredient(
                    userStructureObject.UserStructureId, 
                    x.ItemId,
                    orderIndex
                );
                orderIndex++;
            }

            // Determine result
            if(uniqueGuestUserItemObject != null) {
                var specialWineItemConfigList = 
                    SpecialWineItemConfigList.Where(
                        x => x.SpecialItemId == uniqueGuestUserItemObject.ItemId
                    );
                // The base craft period comes from the guest item's craft config row and is passed
                // through GetStructureBoostCraftPeriod together with the structure.
                period = GetStructureBoostCraftPeriod(
                    userStructureObject, 
                    SpecialWineCraftConfigList.FirstOrDefault(
                        x => x.ItemId == uniqueGuestUserItemObject.ItemId
                    ).CraftPeriod
                );
                var specialWineItemRequirementList = 
                    new List<SpecialWineItemRequirement>();

                // Preparation
                foreach(var specialWineItemConfig in specialWineItemConfigList) {
                    // Dictionary.Add throws on a repeated key, so each candidate ItemId must
                    // appear only once among the configs for this guest.
                    dict.Add(specialWineItemConfig.ItemId, 0);
                    foreach(var specialWineItemRequirement 
                        in SpecialWineItemRequirementList) {
                        if(specialWineItemRequirement.SpecialWineItemId 
                            == specialWineItemConfig.ItemId) {
                            specialWineItemRequirementList.Add(specialWineItemRequirement);
                            dict[specialWineItemConfig.ItemId] 
                                = dict[specialWineItemConfig.ItemId] + 1;
                        }
                    }
                }

                // Seek result item
                var specialWineItemId = 0;
                // Walks the requirement rows grouped by wine. For each row, count goes up once if
                // any selected item has that row's ItemId. Example: wine 10 needs items A, B and
                // C, so dict[10] is 3; with A, B and C selected, count reaches 3 on the third row,
                // equals the selection size of 3, and wine 10 is the result.
                foreach(var specialWineItemRequirement 
                        in specialWineItemRequirementList) {
                    // Initialize variable and check
                    if(specialWineItemId != specialWineItemRequirement.SpecialWineItemId) {
                        specialWineItemId 
                            = specialWineItemRequirement.SpecialWineItemId;
                        count = 0;
                    }
                    foreach(var specialWineItemRequirementItem in userItemObjectList) {
                        if(specialWineItemRequirementItem.ItemId
                            == specialWineItemRequirement.ItemId) {
                            count++;
                            break;
                        }
                    }
                    // Both tests are needed: matching the requirement total ensures every
                    // requirement was met, and matching the selection size ensures no extra item
                    // was selected. Four items chosen for a three-item recipe therefore fail.
                    if(count == dict[specialWineItemRequirement.SpecialWineItemId]
                        && count == userItemObjectList.Count) {

                        userItemObject 
                            = GetUserItemObject(specialWineItemRequirement.SpecialWineItemId);
                        isCrafted = true;
                        break;
                    }
                }
                // When no recipe matches, the result falls back to the first row of the whole
                // config list, not just the rows for this guest.
                if(!isCrafted) {
                    userItemObject = GetUserItemObject(
                        SpecialWineItemConfigList.First().ItemId
                    );
                }
            } else {
                Debug.Log("why no unique guest item!!!?");
            }
            // During the first special wine tutorial the period is forced to 2, overriding the
            // boosted value, and the tutorial is then marked finished so only one craft gets the
            // short period.
            if(IsTutorialStarted("CraftSpecialWine1")) {
                period = 2;
                FinishTutorial("CraftSpecialWine1");
            }
            // The slot is always started, even without a guest item; in that case it gets the
            // ItemId of the freshly constructed result object and a period of 0 unless the
            // tutorial applies.
            UpdateUserSpecialWineSlot(
                userStructureObject.UserStructureId,
                userItemObject.ItemId,
                "started",
                period);
            return userItemObject;
        }

        /// <summary>
        /// Rows with UserStructureId 0 are stored wines; any other value names the structure that
        /// currently holds the wine.
        /// </summary>
        [Preload]
        protected ObservableCollection<UserWineItem> UserWineItemList {
            get {
                if(_UserWineItemList == null) {
                    var userWineItemList = Connection.Table<UserWineItem>().ToList();
                    _UserWineItemList = new ObservableCollection<UserWineItem>(userWineItemList);
                }
                return _UserWineItemList;
            }
        }
        /// <summary>
        /// Returns only stored wines, those with UserStructureId 0, each rebuilt as a merged view
        /// object.
        /// </summary>
        public List<UserItemObject> GetUserWineItemList() {
            var userWineItemObjectList = UserWineItemList
                .Where(x => x.UserStructureId == 0)
                .Select(x => GetUserWineItemObject(x.UserWineItemId)).ToList();
            return userWineItemObjectList;
        }
        /// <summary>
        /// Returns null when no cached row has this id.
        /// </summary>
        protected UserWineItem GetUserWineItem(int userWineItemId) {
            var userWineItem = UserWineItemList.FirstOrDefault(x => x.UserWineItemId == userWineItemId);
            return userWineItem;
        }
        /// <summary>
        /// Returns the first wine held by the structure, or null when it holds none.
        /// </summary>
        protected UserWineItem GetUserWineItemByUserStructureId(int userStructureId) {
            var userWineItem = UserWineItemList.FirstOrDefault(x => x.UserStructureId == userStructureId);
            return userWineItem;
        }
        /// <summary>
        /// Persists the new row, adds it to the cache and raises UserWineItemUpdated with the
        /// structure id, so listeners learn which structure now holds a wine.
        /// </summary>
        protected UserWineItem AddUserWineItem(int itemId, int userStructureId, int quality) {
            var userWineItem = new UserWineItem() {
                ItemId = itemId, 
                UserStructureId = userStructureId, 
                Quality = quality
            };
            userWineItem.Create();
            UserWineItemList.Add(userWineItem);
            RaiseEvent(UserWineItemUpdated, new UserWineItemUpdatedEventArgs() {
                UserStructureId = userStructureId
            });
            return userWineItem;
        }
        /// <summary>
        /// True when there is room for one more stored wine. Example: capacity 5 with 4 stored
        /// gives 5 &gt;= 5, so true; with 5 stored it is false, and it is always false when the
        /// storage count is 0.
        /// </summary>
        public bool CanEarnUserWineItem() {
            return GetSpecialWineStorageCount() >= GetUserWineItemList().Count + 1;
        }
        /// <summary>
        /// The structure is fetched before its id is cleared, so the event still reports the
        /// structure the wine left rather than 0.
        /// </summary>
        public void EarnUserWineItem(UserItemObject userWineItemObject) {
            var userWineItem = GetUserWineItem(userWineItemObject.UserWineItemId);
            var userStructure = GetUserStructure(userWineItemObject.UserStructureId);
            // The in-memory object and the database row are both set to 0 inside the transaction,
            // which moves the wine into storage and makes it appear in GetUserWineItemList.
            TryRunInTransaction(() => {
                userWineItemObject.UserStructureId = 0;
                userWineItem.UserStructureId = 0;
                userWineItem.Save();
                RaiseEvent(UserWineItemUpdated, new UserWineItemUpdatedEventArgs() {
                    UserStructureId = userStructure.UserStructureId
                });
            });
            UpdateSpecialWineCraftedCount();
        }
        /// <summary>
        /// Removes the row from the cache and from the database, then raises the event with the
        /// structure id taken from the caller's object.
        /// </summary>
        public void RemoveUserWineItem(UserItemObject userWineItemObject) {
            var userWineItem = GetUserWineItem(userWineItemObject.UserWineItemId);
            UserWineItemList.Remove(userWineItem);
            userWineItem.Remove();
            RaiseEvent(UserWineItemUpdated, new UserWineItemUpdatedEventArgs() {
                UserStructureId = userWineItemObject.UserStructureId
            });
        }
        /// <summary>
        /// Capacity counts only while the special wine storage structure exists and is idle; in any
        /// other action state it reports 0, so CanEarnUserWineItem returns false.
        /// </summary>
        public int GetSpecialWineStorageCount() {
            var storage = GetUserStructureObject(
                "special_wine_storage", string.Empty);
            if(storage != null && storage.ActionType == "idle") {
                return storage.StorageCount;
            }
            return 0;
        }
        #endregion

        #region Special Wine Item Requirement
        /// <summary>
        /// Built once from the requirement rows; each row is resolved to a full item object when
        /// the list is first read.
        /// </summary>
        public List<SpecialWineItemRequirementObject> 
            SpecialWineItemRequirementObjectList {
            get {
                if(_SpecialWineItemRequirementObjectList == null) {
                    _SpecialWineItemRequirementObjectList = 
                        SpecialWineItemRequirementList
                        .Select(x => CreateSpecialWineItemRequirementObject(x))
                        .ToList();
                }
                return _SpecialWineItemRequirementObjectList;
            }
        }
        /// <summary>
        /// Filters the cached requirement objects down to those for the given special wine, keyed
        /// on its SpecialWineItem's ItemId.
        /// </summary>
        public List<SpecialWineItemRequirementObject> 
            GetSpecialWineRequirementItemObjectList(
            SpecialWineObject specialWineObject) {
            var specialWineItemRequirementList = SpecialWineItemRequirementObjectList.Where(
                x => x.SpecialWineItemId == specialWineObject.SpecialWineItem.ItemId).ToList();
            return specialWineItemRequirementList;
        }
        /// <summary>
        /// IsSpecialItem is set when the required item's type is "unique_guest", the same marker
        /// CraftSpecialWine uses to find the guest ingredient.
        /// </summary>
        public SpecialWineItemRequirementObject CreateSpecialWineItemRequirementObject(
            SpecialWineItemRequirement specialWineItemRequirement) {
            var specialWineItemRequirementObject = new SpecialWineItemRequirementObject() {
                SpecialWineItemId = specialWineItemRequirement.SpecialWineItemId, 
                RequireItemObject = GetUserItemObject(specialWineItemRequirement.ItemId), 
                IsHidden = specialWineItemRequirement.IsHidden, 
            };
            specialWineItemRequirementObject.IsSpecialItem 
                = specialWineItemRequirementObject.RequireItemObject.ItemType == 
                "unique_guest";
            return specialWineItemRequirementObject;
        }
        #endregion

        #region Special Wine Object
        /// <summary>
        /// Cached after the first build, so later changes to wine rows or claimed rewards are not
        /// reflected here; GetSpecialWineObjectList builds a fresh list on each call.
        /// </summary>
        public List<SpecialWineObject> SpecialWineObjectList {
            get {
                if(_SpecialWineObjectList == null) {
                    _SpecialWineObjectList = GetSpecialWineObjectList();
                }
                return _SpecialWineObjectList;
            }
        }
        /// <summary>
        /// Builds one entry per special wine config, in config order, describing whether the player
        /// has crafted it, whether it has any requirement rows and its unclaimed first-craft
        /// reward.
        /// </summary>
        public List<SpecialWineObject> GetSpecialWineObjectList() {
            var specialWineObjectList = new List<SpecialWineObject>();
            foreach(var specialWineItemConfig in SpecialWineItemConfigList) {
                var specialWineObject = new SpecialWineObject();
                specialWineObject.SpecialWineItem 
                    = GetUserItemObject(specialWineItemConfig.ItemId);
                // A wine counts as crafted when any current wine row, stored or in a structure,
                // has its item id.
                if(UserWineItemList.Any(
                    x => x.ItemId == specialWineItemConfig.ItemId)) {
                    specialWineObject.IsCrafted = true;
                } else {
                    specialWineObject.IsCrafted = false;
                }
                if(SpecialWineItemRequirementList.Any(
                    x => x.SpecialWineItemId == 
                    specialWineObject.SpecialWineItem.ItemId)) {
                    specialWineObject.HaveMaterial = true;
                } else {
                    specialWineObject.HaveMaterial = false;
                }
                // RewardGem is filled only for crafted wines, so uncrafted entries keep the
                // object's default.
                if(specialWineObject.IsCrafted) {
                    specialWineObject.RewardGem 
                        = GetSpecialWineFirstTimeCraftedReward(
                            specialWineItemConfig.ItemId);
                }
                specialWineObjectList.Add(specialWineObject);
            }
            return specialWineObjectList;
        }
        /// <summary>
        /// Returns 0 once the reward is claimed; otherwise it multiplies the item's BuyGem by the
        /// configured factor and rounds halves away from zero. For example, a factor of 0.5 with
        /// BuyGem 25 gives 12.5, which rounds to 13.
        /// </summary>
        public int GetSpecialWineFirstTimeCraftedReward(int itemId) {
            var reward = 0;
            if(IsRewardClaimed(itemId)) {
                reward = 0;
            } else {
                var item = ItemList.FirstOrDefault(x => x.ItemId == itemId);
                reward = (int)Math.Round(
                    (GeneralConfig.SpecialWineFirstTimeCraftReward * item.BuyGem), 
                    MidpointRounding.AwayFromZero);
            }
            return reward;
        }
        /// <summary>
        /// Pays the gems held on the object, then clears RewardGem so the same object cannot pay
        /// twice.
        /// </summary>
        public void EarnSpecialWineFirstTimeCraftedReward(
            SpecialWineObject specialWienObject) {
            // Captured before clearing so the statistics log below reports the amount actually
            // paid rather than 0.
            var rewardGem = specialWienObject.RewardGem;
            EarnGem(specialWienObject.RewardGem);
            specialWienObject.RewardGem = 0;
            CreateUserWineItemRecord(specialWienObject.SpecialWineItem.ItemId);
            UpdateAchievementProgress(
                "discover", 
                "special_wine_factory", 
                0, 
                false);
            StatisticsService.LogUserSpendCurrency("gem", 
                false, "special_wine_haggle_first_time_craft", 
                "special_wine", 
                string.Format("{0}_first_time_craft_reward", 
                specialWienObject.SpecialWineItem.ItemName), 
                rewardGem, 
                string.Empty);
        }
        #endregion
    }
}
