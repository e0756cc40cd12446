/*
 * Holds the game's content tables and the player's save in caches that fill on first use from one
 * SQLite connection, and keeps them in step: writing methods change the database row and also the
 * cached row list and, where already built, the cached view objects. Writes gather in one open
 * transaction. TryRunInTransaction nests a savepoint inside it and counts the nesting depth, so a
 * CommitDatabase asked for inside an action is held back until the outermost action ends.
 * CheckUserDatabase creates the save tables and, on an empty save, a new game. Vehicle views
 * combine content rows, the saved cooldown, and the state and rating of the structure each vehicle
 * needs.
 */
namespace BrineTor.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Core;
    using Cirrious.MvvmCross.Plugins.Sound;
    using EvdaFen;
    using EvdaFen.Data;
    using EvdaFen.Services.Analytics;
    using BrineTor.Constants;
    using BrineTor.Models;
    using BrineTor.Models.DB;
    using SQLite;

    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region Fields

        public const float SPAWN_POSITION_X = 53f;
        public const float SPAWN_POSITION_Z = 38.7f;
        public const int UserActionRecordMaxSecond = 300;
        /// <summary>
        /// Key of the row in the key-value save table that stores the player's A/B group;
        /// GetABTestGroup reads and writes it.
        /// </summary>
        private const string ABTestGroupKey = "ab_test_group";

        // content
        private IEnumerable<Achievement> _AchievementList;
        private IEnumerable<AdjacentTileGroup> _AdjacentTileGroupList;
        private List<AdventureConfig> _AdventureConfigList;
        private List<AdventureRewardChance> _AdventureRewardChanceList;
        private IEnumerable<Bubble> _BubbleList;
        private IEnumerable<Character> _CharacterList;
        private IEnumerable<DialogGroup> _DialogGroupList;
        private IEnumerable<Dialog> _DialogList;
        private DropChanceZone _DropChanceZone;
        private IEnumerable<DropSequence> _DropSequenceList;
        private IEnumerable<ExpansionItemChance> _ExpansionItemChanceList;
        private IEnumerable<FacilityEventCharacter> _FacilityEventCharacterList;
        private List<FacilityEventCharacterObject> _FacilityEventCharacterObjectList;
        private IEnumerable<FacilityEvent> _FacilityEventList;
        private List<FacilityEventObject> _FacilityEventObjectList;
        private IEnumerable<FactorySlot> _FactorySlotList;
        private IEnumerable<FetcherRewardChance> _fetcherRewardChanceList;
        private Models.DB.GeneralConfig _generalConfig;
        private IEnumerable<IapProduct> _IapProductList;
        private List<IapProductObject> _IapProductObjectList;
        private IEnumerable<ItemCraftRecipe> _ItemCraftRecipeList;
        private List<ItemCraftRecipeObject> _ItemCraftRecipeObjectList;
        private IEnumerable<Item> _ItemList;
        private IEnumerable<ItemOrderSequence> _ItemOrderSequenceList;
        private IEnumerable<ItemRequirement> _ItemRequirementList;
        private IEnumerable<ItemReward> _ItemRewardList;
        private IEnumerable<LevelBundleMapping> _levelBundleMappingList;
        private IEnumerable<LevelConfig> _levelConfigList;
        private ObservableCollection<LockedUserStructure> _LockedUserStructureList;
        private IEnumerable<OrderBoardCharacter> _OrderBoardCharacterList;
        private List<OrderBoardConfig> _OrderBoardConfigList;
        private IEnumerable<PetRewardChance> _PetRewardChanceList;
        private IEnumerable<ResourceItem> _ResourceItemList;
        private IEnumerable<SessionConfig> _sessionConfig;
        private IEnumerable<SpecialWineCraftConfig> _SpecialWineCraftConfigList;
        private IEnumerable<SpecialWineHaggle> _SpecialWineHaggleList;
        private SpecialWineHaggleObject _SpecialWineHaggleObject;
        private IEnumerable<SpecialWineIngredient> _SpecialWineIngredientList;
        private IEnumerable<SpecialWineItemConfig> _SpecialWineItemConfigList;
        private IEnumerable<SpecialWineItemRequirement> _SpecialWineItemRequirement;
        private List<SpecialWineItemRequirementObject> _SpecialWineItemRequirementObjectList;
        private List<SpecialWineObject> _SpecialWineObjectList;
        private IEnumerable<SpotAnimation> _SpotAnimationList;
        private IEnumerable<StructureBuildCount> _StructureBuildCountList;
        private IEnumerable<Structure> _StructureList;
        private IEnumerable<StructureRating> _StructureRatingList;
        private IEnumerable<StructureRepair> _StructureRepairList;
        private Dictionary<int, TileGroup> _TileGroupDictionary;
        private IEnumerable<TileGroup> _TileGroupList;
        private IEnumerable<TutorialDialog> _TutorialDialogList;
        private List<TutorialDialogObject> _TutorialDialogObjectList;
        private IEnumerable<Vehicle> _VehicleList;
        private IEnumerable<VehicleRating> _VehicleRatingList;

        // save
        private ObservableCollection<UserAchievement> _UserAchievementList;
        private List<UserAchievementObject> _UserAchievementObjectList;
        private UserActionRecord _UserActionRecord;
        private UserActionRecordObject _UserActionRecordObject;
        private ObservableCollection<UserAdventureSlot> _UserAdventureSlotList;
        private List<UserAdventureSlotObject> _UserAdventureSlotObjectList;
        private List<UserCharacter> _UserCharacterList;
        private ObservableCollection<UserCharacterObject> _UserCharacterObjectList;
        private ObservableCollection<UserCurrency> _userCurrencyList;
        private Models.DB.UserData _userData;
        private UserDataObject _UserDataObject;
        private UserDropChanceZone _UserDropChanceZone;
        private ObservableCollection<UserFactoryItem> _UserFactoryItemList;
        private ObservableCollection<UserFactorySlot> _UserFactorySlotList;
        private List<UserFactorySlotObject> _UserFactorySlotObjectList;
        private ObservableCollection<UserFetcher> _UserFetcherList;
        private List<UserFetcherObject> _UserFetcherObjectList;
        private ObservableCollection<UserFetcherSlot> _UserFetcherSlotList;
        private ObservableCollection<UserItem> _UserItemList;
        private List<UserItemObject> _UserItemObjectList;
        private ObservableCollection<UserItemOrderSequence> _UserItemOrderSequenceList;
        private ObservableCollection<UserKeyValue> _UserKeyValueList;
        private ObservableCollection<UserOrderBoardItem> _UserOrderBoardItemList;
        private List<UserOrderBoardItemObject> _UserOrderBoardItemObjectList;
        private ObservableCollection<UserOrderBoardRecord> _UserOrderBoardRecordList;
        private List<UserOrderBoardRecordObject> _UserOrderBoardRecordObjectList;
        private ObservableCollection<UserSession> _userSessionList;
        private List<UserSessionObject> _UserSessionObjectList;
        private ObservableCollection<UserSpecialWineIngredient> _userSpecialWineIngredientList;
        private List<UserSpecialWineIngredientObject> _userSpecialWineIngredientObjectList;
        private ObservableCollection<UserSpecialWineSlot> _UserSpecialWineSlotList;
        private List<UserSpecialWineSlotObject> _userSpecialWineSlotObjectList;
        private List<UserStructureBoost> _UserStructureBoostList;
        private ObservableCollection<UserStructure> _UserStructureList;
        private ObservableCollection<UserStructureObject> _UserStructureObjectList;
        /// <summary>
        /// Tile group id mapped to that group's user tiles.
        /// </summary>
        private Dictionary<int, IList<UserTile>> _TileGroupIdToUserTileDictionary;
        private Dictionary<int, UserTileGroup> _UserTileGroupDictioanry;
        private ObservableCollection<UserTileGroup> _UserTileGroupList;
        private ObservableCollection<UserTileGroupObject> _UserTileGroupObjectList;
        private IEnumerable<UserTile> _UserTileList;
        private List<UserTutorialDialog> _UserTutorialDialogList;
        private ObservableCollection<UserVehicle> _UserVehicleList;
        private List<UserVehicleObject> _UserVehicleObjectList;
        private ObservableCollection<UserWineItem> _UserWineItemList;
        private ObservableCollection<UserWineItemRecord> _UserWineItemRecordList;
        private ObservableCollection<UserStructureObject> _VisibleUserStructureObjectList;
        private List<UserStructureObject> _WorkerQueueList;

        // events
        private EventObject<AchievementUpdatedEventArgs> _AchievementUpdated;
        private EventObject<CharacterBoughtEventArgs> _CharacterBought;
        private EventObject<FacilityEventUpdatedEventArgs> _FacilityEventUpdated;
        private EventObject<OrderBoardTimeChangedEventArgs> _OrderBoardTimeChanged;
        private EventObject<StructureBuiltEventArgs> _StructureBuilt;
        private EventObject<TutorialUpdatedEventArgs> _TutorialUpdated;
        private EventObject<UpdateBuildPanelItemRequirementEventArgs> _UpdateBuildPanelItemRequirement;
        private EventObject<AdventureItemUpdatedEventArgs> _UserAdventureUpdated;
        private EventObject<UserCharacterActionFinishedEventArgs> _UserCharacterActionFinished;
        private EventObject<UserFactoryItemUpdatedEventArgs> _UserFactoryItemUpdated;
        private EventObject<UserItemOrderRejectedEventArgs> _UserItemOrderRejected;
        private EventObject<UserItemQuantityChangedEventArgs> _UserItemQuantityChanged;
        private EventObject<UserLevelUpEventArgs> _userLevelUp;
        private EventObject<UserStructureActionFinishedEventArgs> _UserStructureActionFinished;
        private EventObject<UserStructureCurrencySpentEventArgs> _UserStructureCurrencySpent;
        private EventObject<UserTileGroupUnlockedEventArgs> _UserTileGroupUnlocked;
        private EventObject<UserWineItemUpdatedEventArgs> _UserWineItemUpdated;
        private EventObject<VehicleSpawnedEventArgs> _VehicleSpawned;

        // state
        private float _gameProgressLastEvaluatedGameTime;
        private bool _gameTimeInited;
        private int _totalCart;
        private int _loadedCart;
        private int _rewardCollectedCart;
        /// <summary>
        /// Depth of nested TryRunInTransaction calls now running; 0 means no savepoint is open.
        /// </summary>
        private int _transactionLevel;
        /// <summary>
        /// Set when CommitDatabase is asked for while the depth is above 0; the outermost
        /// TryRunInTransaction then runs the commit.
        /// </summary>
        private bool _commitRequested;
        /// <summary>
        /// Checkpoint mode for that held-back commit; it stays true only if every held-back request
        /// asked for passive.
        /// </summary>
        private bool _commitRequestedPassive;
        private bool isPurchaseEventInited;
        private Action<bool> Callback;
        private GoogleAnalytics _GoogleAnalytics;
        private StatisticsService _StatisticsService;
        private IMvxSound _IMvxSound;

        #endregion

        public UserDataService()
        {
            // The connection is taken once here and every database call in this class goes through
            // it.
            Connection = IDataAccessObjectExtensionMethods.Connection;
            Mvx.TaggedTrace(GetType().Name, "Created on the connected database");
        }

        #region Services

        public GoogleAnalytics GoogleAnalytics
        {
            // Built on first use and kept for later calls.
            get { return _GoogleAnalytics ?? (_GoogleAnalytics = new GoogleAnalytics()); }
        }

        public StatisticsService StatisticsService
        {
            // Resolved from the container on first use; later calls reuse the same instance.
            get { return _StatisticsService ?? (_StatisticsService = Mvx.Resolve<StatisticsService>()); }
        }

        /// <summary>
        /// The sound plug-in once a view has registered it; null before.
        /// </summary>
        public IMvxSound IMvxSound
        {
            get
            {
                // TryResolve leaves the field null when nothing is registered, so each call tries
                // again until a view registers the plug-in, and from then on the instance is
                // cached.
                if (_IMvxSound == null)
                {
                    Mvx.TryResolve(out _IMvxSound);
                }
                return _IMvxSound;
            }
        }

        public float CurrentGameTime { get; private set; }

        public float GetProgressTimeOffset()
        {
            // Example: game time 130 with the last evaluation at 100 gives an offset of 30.
            return GameTime.CurrentGameTime - _gameProgressLastEvaluatedGameTime;
        }

        public void RaiseEvent<T>(EventObject<T> e, T args)
        {
            // The service itself is passed as the sender to every subscriber.
            e.Raise(this, args);
        }

        #endregion

        #region Database

        /// <summary>
        /// Opens the transaction the game's writes gather in until CommitDatabase, unless one is open.
        /// </summary>
        public bool TryBeginDatabaseTransaction()
        {
            // All three database methods lock the same object, so one thread's transaction steps
            // cannot interleave with another's.
            lock (dbLock)
            {
                // Returns false when a transaction is already open, so only the call that actually
                // opened one gets true.
                if (Connection.IsInTransaction)
                    return false;
                Connection.BeginTransaction();
                return true;
            }
        }

        /// <summary>
        /// Runs the action inside a savepoint; an exception rolls back what the action wrote and is logged.
        /// </summary>
        public void TryRunInTransaction(Action action)
        {
            lock (dbLock)
            {
                // A savepoint nests inside whatever transaction is open, so a failure undoes only
                // this action's writes.
                var savePoint = Connection.SaveTransactionPoint();
                _transactionLevel++;
                try
                {
                    action();
                    // Releasing the savepoint keeps the action's writes inside the enclosing
                    // transaction.
                    Connection.Release(savePoint);
                }
                catch (Exception e)
                {
                    // The exception is not rethrown, so the caller carries on as if the action had
                    // returned normally.
                    Mvx.TaggedError(GetType().Name, "Transaction rolled back: {0}", e);
                    // ROLLBACK TO undoes the writes but leaves the savepoint open, so the RELEASE
                    // that follows closes it and savepoints do not pile up.
                    Connection.RollbackTo(savePoint);
                    Connection.Execute("RELEASE " + savePoint);
                }
                finally
                {
                    // In finally, the depth drops on both the success path and the failure path.
                    _transactionLevel--;
                }

                // Example: an inner action asks for a commit, so the flag is set; the inner call
                // ends at depth 1 and does nothing; the outer call ends at depth 0 and commits.
                if (_transactionLevel == 0 && _commitRequested)
                {
                    CommitDatabase(_commitRequestedPassive);
                }
            }
        }

        /// <summary>
        /// Commits the open transaction, then checkpoints the log: passive (no waiting) or full.
        /// Asked inside TryRunInTransaction, it waits until the outermost one ends.
        /// </summary>
        public void CommitDatabase(bool isPassive = true)
        {
            lock (dbLock)
            {
                if (_transactionLevel > 0)
                {
                    // Passive only if every request was passive. A passive request followed by a
                    // full one gives full; the first request is taken as it is.
                    _commitRequestedPassive = _commitRequested ? _commitRequestedPassive && isPassive : isPassive;
                    _commitRequested = true;
                    return;
                }

                // The flag is cleared before committing, so a later nested call does not repeat
                // this commit.
                _commitRequested = false;
                // With no transaction open, only the checkpoint runs.
                if (Connection.IsInTransaction)
                {
                    Connection.Commit();
                }
                // The checkpoint copies the write-ahead log into the main database file; PASSIVE
                // skips what is busy, FULL waits for it.
                Connection.ExecuteScalar<int>(isPassive ? "PRAGMA wal_checkpoint(PASSIVE)" : "PRAGMA wal_checkpoint(FULL)");
            }
        }

        public void CommitUser()
        {
            UserData.Save();
        }

        #endregion

        #region Start

        /// <summary>
        /// There is no update server: the installed version never has to be updated.
        /// </summary>
        public bool ForceUpdate;
        public bool ShowCloseButton = true;

        public void CheckConfig()
        {
            ForceUpdate = false;
            Mvx.TaggedTrace(GetType().Name, "CheckConfig: no update server, no forced update");
        }

        /// <summary>
        /// Creates the save tables Database.Upgrade does not, and a new game where the save has none.
        /// </summary>
        public void CheckUserDatabase()
        {
            // CreateTable leaves an existing table and its rows in place, so these calls are
            // harmless on every start.
            Connection.CreateTable<UserTutorialDialog>();
            Connection.CreateTable<UserFetcher>();
            Connection.CreateTable<UserFetcherSlot>();
            Connection.CreateTable<UserSession>();
            Connection.CreateTable<UserTile>();
            Connection.CreateTable<UserStructureBoost>();
            Connection.CreateTable<UserOrderBoardItem>();
            Connection.CreateTable<UserSpecialWineSlot>();
            Connection.CreateTable<UserSpecialWineIngredient>();
            Connection.CreateTable<UserWineItem>();
            Connection.CreateTable<UserWineItemRecord>();
            Connection.CreateTable<UserVehicle>();
            Connection.CreateTable<UserIapRecord>();

            // Any UserData row means an existing game; only an empty UserData table leads to a new
            // one.
            if (Connection.Table<Models.DB.UserData>().Count() > 0)
                return;

            Mvx.TaggedTrace(GetType().Name, "New game");
            // If any step below throws, all the new-game rows roll back together, yet the commit
            // below still runs; the next start then finds no UserData row and builds the new game
            // again.
            TryRunInTransaction(() =>
            {
                new Models.DB.UserData { UserLevel = 1, LaunchTime = DateTime.Now, SignOutTime = DateTime.Now }.Create();

                // the workers nobody can buy come with the resort
                foreach (var worker in WorkerList.Where(x => !x.CanBuy && x.UnlockLevel <= 1))
                {
                    new UserCharacter
                    {
                        CharacterId = worker.CharacterId,
                        ActionType = "idle",
                        RemainStayingTime = -1,
                        DesireFacilityState = "none"
                    }.Create();
                }

                // the free land (unlock coin 1) is unlocked as the player unlocks land, on the loaded save
                foreach (var progress in PreloadAsync())
                {
                }
                // The empty loop above drains PreloadAsync for its side effect: every [Preload]
                // list loads now, after the rows above were written. ToList takes the matching
                // tile groups before AddUserTileGroup starts writing.
                foreach (var tileGroup in TileGroupList.Where(x => x.UnlockCoin == 1).ToList())
                {
                    AddUserTileGroup(tileGroup.TileGroupId);
                }
            });
            // A FULL checkpoint, so the new game reaches the main database file before play
            // starts.
            CommitDatabase(false);
        }

        /// <summary>
        /// Evaluates each [Preload] property once, yielding the progress from 0 to 1 (boxed float).
        /// </summary>
        public IEnumerable PreloadAsync()
        {
            // Public and non-public instance properties are both searched, and the attribute also
            // counts when it is inherited.
            var properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.IsDefined(typeof(PreloadAttribute), true)).ToList();
            for (int i = 0; i < properties.Count; i++)
            {
                // Running the getter fills its cache and the value is discarded.
                // DoNotWrapExceptions lets a getter's exception surface as itself. Nothing loads
                // until the caller enumerates, one property per step; with four properties the
                // yields are 0.25, 0.5, 0.75 and 1, and with none there are no yields.
                properties[i].GetValue(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                yield return (float)(i + 1) / properties.Count;
            }
        }

        public string GetABTestGroup()
        {
            var debugger = EVNETIXDebugger.Instance;
            // The debugger setting overrides the group without touching the stored one.
            if (debugger != null && debugger.EnableABTest)
            {
                return debugger.ABTest.ToString();
            }

            // On the first call with nothing stored, A or B is picked at random and saved, so
            // later calls and later runs return the same group.
            var userKeyValueObject = GetUserKeyValueObject(ABTestGroupKey);
            if (userKeyValueObject == null)
            {
                userKeyValueObject = CreateUserKeyValueObject(ABTestGroupKey, Random.Next(2) == 0 ? "A" : "B");
            }
            return userKeyValueObject.Value;
        }

        #endregion

        #region UserKeyValue

        [Preload]
        protected ObservableCollection<UserKeyValue> UserKeyValueList
        {
            get
            {
                // Loaded once from the table; later inserts must also be added to this list, as
                // CreateUserKeyValueObject does, or lookups miss them.
                if (_UserKeyValueList == null)
                {
                    _UserKeyValueList = new ObservableCollection<UserKeyValue>(Connection.Table<UserKeyValue>().ToList());
                }
                return _UserKeyValueList;
            }
        }

        public UserKeyValueObject GetUserKeyValueObject(string key)
        {
            // With duplicate keys the first cached row wins. Each call returns a fresh copy, and
            // edits reach the save only through UpdateUserKeyValue.
            var userKeyValue = UserKeyValueList.FirstOrDefault(x => x.Key == key);
            return userKeyValue == null ? null : CreateUserKeyValueObject(userKeyValue);
        }

        public UserKeyValueObject CreateUserKeyValueObject(string key, string value)
        {
            var userKeyValue = new UserKeyValue { Key = key, Value = value };
            // The row is written before it is cached, so GetUserKeyValueObject finds it without
            // reloading the table.
            userKeyValue.Create();
            UserKeyValueList.Add(userKeyValue);
            return CreateUserKeyValueObject(userKeyValue);
        }

        private UserKeyValueObject CreateUserKeyValueObject(UserKeyValue userKeyValue)
        {
            return new UserKeyValueObject
            {
                UserKeyValueId = userKeyValue.UserKeyValueId,
                Key = userKeyValue.Key,
                Value = userKeyValue.Value
            };
        }

        public void UpdateUserKeyValue(UserKeyValueObject userKeyValueObject)
        {
            // First throws when the id is not in the cached list. Only Value is written back; a
            // changed Key is ignored.
            var userKeyValue = UserKeyValueList.First(x => x.UserKeyValueId == userKeyValueObject.UserKeyValueId);
            userKeyValue.Value = userKeyValueObject.Value;
            userKeyValue.Save();
        }

        #endregion

        #region UserTileGroup

        /// <summary>
        /// Unlocks the tile group: the structures standing locked on it become the player's.
        /// </summary>
        public void AddUserTileGroup(int tileGroupId)
        {
            // A group that is already unlocked is left as it is, so repeated calls do nothing.
            if (GetUserTileGroup(tileGroupId) != null)
                return;

            var lockedUserStructureObjectList = GetLockedUserStructureObjectByTileGroupId(tileGroupId);

            var userTileGroup = new UserTileGroup { TileGroupId = tileGroupId };
            userTileGroup.Create();
            // The row goes into both the list and the dictionary; Dictionary.Add would throw on a
            // repeated id, which the check above rules out.
            UserTileGroupList.Add(userTileGroup);
            UserTileGroupDictionary.Add(tileGroupId, userTileGroup);
            if (_UserTileGroupObjectList != null)
            {
                // objects made later read the unlock from the save
                GetUserTileGroupObject(tileGroupId).IsUnlocked = true;
            }

            foreach (var lockedUserStructureObject in lockedUserStructureObjectList)
            {
                // Each locked structure standing on the group is passed on to be unlocked.
                UnlockUserStructure(GetLockedUserStructure(lockedUserStructureObject.LockedUserStructureId));
            }
        }

        #endregion

        #region Vehicle

        [Preload]
        protected IEnumerable<Vehicle> VehicleList
        {
            // Content is read once and never reloaded.
            get { return _VehicleList ?? (_VehicleList = Connection.Table<Vehicle>().ToList()); }
        }

        [Preload]
        protected IEnumerable<VehicleRating> VehicleRatingList
        {
            get { return _VehicleRatingList ?? (_VehicleRatingList = Connection.Table<VehicleRating>().ToList()); }
        }

        [Preload]
        protected ObservableCollection<UserVehicle> UserVehicleList
        {
            get
            {
                if (_UserVehicleList == null)
                {
                    _UserVehicleList = new ObservableCollection<UserVehicle>(Connection.Table<UserVehicle>().ToList());
                }
                return _UserVehicleList;
            }
        }

        public List<UserVehicleObject> UserVehicleObjectList
        {
            get
            {
                if (_UserVehicleObjectList == null)
                {
                    // One view per content vehicle, not per save row; building the list creates
                    // any missing save rows through GetUserVehicle.
                    _UserVehicleObjectList = VehicleList.Select(x => CreateUserVehicleObject(x)).ToList();
                }
                return _UserVehicleObjectList;
            }
        }

        private UserVehicleObject CreateUserVehicleObject(Vehicle vehicle)
        {
            var userVehicleObject = new UserVehicleObject
            {
                VehicleId = vehicle.VehicleId,
                VehicleType = vehicle.VehicleType,
                RequireStructureId = vehicle.RequireStructureId,
                RemainCooldownTime = GetUserVehicle(vehicle.VehicleId).RemainCooldownTime,
                IconPath = vehicle.IconPath,
                BundleName = vehicle.BundleName,
                PrefabPath = vehicle.PrefabPath
            };
            var userStructureObject = GetUserStructureObjectByStructureId(vehicle.RequireStructureId);
            // With no structure found, Unlocked and SpawnPeriod keep their defaults and the
            // cooldown is not reset.
            if (userStructureObject != null)
            {
                UpdateUserVehicleObject(userVehicleObject, userStructureObject);
            }
            return userVehicleObject;
        }

        /// <summary>
        /// The save's row of the vehicle; a vehicle the save has none of gets one.
        /// </summary>
        protected UserVehicle GetUserVehicle(int vehicleId)
        {
            // A missing row is created here, so callers never get null.
            var userVehicle = UserVehicleList.FirstOrDefault(x => x.VehicleId == vehicleId);
            if (userVehicle == null)
            {
                userVehicle = new UserVehicle { VehicleId = vehicleId };
                userVehicle.Create();
                UserVehicleList.Add(userVehicle);
            }
            return userVehicle;
        }

        public UserVehicleObject GetUserVehicleObject(string vehicleType)
        {
            return UserVehicleObjectList.FirstOrDefault(x => x.VehicleType == vehicleType);
        }

        public int GetVehicleRatingSpawnPeriod(int vehicleId, int rating)
        {
            var vehicleRating = VehicleRatingList.FirstOrDefault(x => x.VehicleId == vehicleId && x.Rating == rating);
            // A vehicle and rating pair with no row gives a period of 0.
            return vehicleRating == null ? 0 : vehicleRating.SpawnPeriod;
        }

        /// <summary>
        /// Guests a bus brings: the capacity of the vehicle stop at its rating.
        /// </summary>
        public int GetVehicleStopCapacity()
        {
            var vehicleStop = GetUserStructureObject("vehicle_stop", string.Empty);
            // No vehicle stop gives 0 guests.
            return vehicleStop == null ? 0 : vehicleStop.ResortCapacity;
        }

        /// <summary>
        /// After a repair or an upgrade: the vehicles the structure serves follow its state and rating.
        /// </summary>
        public void UpdateUserVehicleObjectByUserStructureObject(UserStructureObject userStructureObject)
        {
            foreach (var userVehicleObject in UserVehicleObjectList.Where(x => x.RequireStructureId == userStructureObject.StructureId))
            {
                // Each view is changed under its own UpdateLock, so code that locks the same
                // object sees Unlocked, SpawnPeriod and the cooldown change together.
                lock (userVehicleObject.UpdateLock)
                {
                    UpdateUserVehicleObject(userVehicleObject, userStructureObject);
                }
            }
        }

        private void UpdateUserVehicleObject(UserVehicleObject userVehicleObject, UserStructureObject userStructureObject)
        {
            // Unlocked needs a real structure row (id above 0) that is not broken, under repair,
            // prebuilding or building; for example, a structure under repair gives false.
            userVehicleObject.Unlocked = userStructureObject.UserStructureId > 0 &&
                userStructureObject.ActionType != ActionConstants.BROKEN &&
                userStructureObject.ActionType != ActionConstants.REPAIR &&
                userStructureObject.ActionType != ActionConstants.PREBUILD &&
                userStructureObject.ActionType != ActionConstants.BUILD;
            userVehicleObject.SpawnPeriod = GetVehicleRatingSpawnPeriod(userVehicleObject.VehicleId, userStructureObject.Rating);

            // The cooldown restarts only once it has run out. Example: unlocked, cooldown 0,
            // period 120 sets both the view and the saved row to 120; with 45 seconds left,
            // nothing changes.
            if (userVehicleObject.Unlocked && userVehicleObject.RemainCooldownTime <= 0)
            {
                userVehicleObject.RemainCooldownTime = userVehicleObject.SpawnPeriod;
                var userVehicle = GetUserVehicle(userVehicleObject.VehicleId);
                userVehicle.RemainCooldownTime = userVehicleObject.SpawnPeriod;
                userVehicle.Save();
            }
        }

        public void SpawnVehicle(string vehicleType, bool animate = false)
        {
            var userVehicleObject = GetUserVehicleObject(vehicleType);
            // An unknown type only logs a warning and raises no event.
            if (userVehicleObject == null)
            {
                Mvx.TaggedWarning(GetType().Name, "No vehicle {0}", vehicleType);
                return;
            }
            RaiseEvent(VehicleSpawned, new VehicleSpawnedEventArgs { UserVehicleObject = userVehicleObject, Animate = animate });
        }

        /// <summary>
        /// At the start the vehicles of fetchers stand at their station unless they are out.
        /// </summary>
        public void StartGameSpawnFetcherVehicle()
        {
            foreach (var userVehicleObject in UserVehicleObjectList.Where(x => x.Unlocked))
            {
                var userStructureObject = GetUserStructureObjectByStructureId(userVehicleObject.RequireStructureId);
                // Only fetcher structures qualify; a fetcher in the SENT state is out, so its
                // vehicle is not placed.
                if (userStructureObject.StructureType == "fetcher" &&
                    GetUserFetcherObjectByStructureId(userStructureObject.StructureId).State != FetcherConstants.SENT)
                {
                    SpawnVehicle(userVehicleObject.VehicleType);
                }
            }
        }

        #endregion

        #region Misc

        public int GetRushGem(int seconds)
        {
            if (seconds <= 0)
                return 0;
            // Rounds up. With SecondPerGem 60: 61 seconds cost 2 gems, 60 seconds cost 1, and 0 or
            // fewer seconds cost nothing.
            return (int)Math.Ceiling((double)seconds / GeneralConfig.SecondPerGem);
        }

        /// <summary>
        /// Items a search keeps room for in the storage until they are delivered.
        /// </summary>
        public int SearchingItemCount { get; private set; }

        /// <summary>
        /// Delivers what a search found to the storage, giving back the room the search kept for it.
        /// </summary>
        protected void AddToDeliveryQueue(EarnItemObject earnItemObject)
        {
            // The found quantity is added to the item, and the same quantity is then taken off
            // SearchingItemCount.
            EarnItem(earnItemObject.UserItemObject.ItemId, earnItemObject.EarnQuantity);
            UpdateSearchingItemCount(-earnItemObject.EarnQuantity);
        }

        public bool CanSendData { get; private set; }

        public bool CanUpdateRecord { get; private set; }

        public Guid PostNotification(int secondsFromNow, string iconPath, string title, string message, StructureType structureType, string sound)
        {
            // The id is made here and never given to the scheduler, which receives only the delay
            // and the message. Without a registered scheduler nothing is scheduled, but an id is
            // still returned.
            var notificationId = Guid.NewGuid();
            MgrScheduledNotificationService notificationService;
            if (Mvx.TryResolve(out notificationService))
            {
                notificationService.ScheduleNotification(secondsFromNow, message);
            }
            return notificationId;
        }

        public void CreateUserIapRecord(IapProductObject iapProductObject)
        {
            // The record is written straight to the table and not kept in any cached list.
            new UserIapRecord
            {
                Sku = iapProductObject.Sku,
                CurrencyType = iapProductObject.CurrencyType,
                Amount = iapProductObject.Amount,
                PurchaseTime = DateTime.Now
            }.Create();
        }

        #endregion
    }
}
