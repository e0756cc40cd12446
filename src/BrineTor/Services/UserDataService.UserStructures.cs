/*
 * Keeps the player's placed and locked structures in lazily loaded observable collections, and
 * builds UserStructureObject views that merge each record with its structure definition, rating
 * and repair data. UserStructureObjectList and VisibleUserStructureObjectList are derived from
 * UserStructureList and LockedUserStructureList, and the add, remove and replace helpers keep the
 * id dictionary, raw lists and object lists in step. Unlocking turns a locked record into a
 * created and saved UserStructure and re-points its existing view object. Rushing spends gems
 * inside a transaction to zero the remaining action time, logs statistics and raises an event.
 */
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrineTor.Services
{
    public partial class UserDataService : Cirrious.CrossCore.Core.MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// Reads the whole LockedUserStructure table into memory, then keeps only rows whose
        /// TileGroupId has no user tile group (GetUserTileGroup returns null). The result is
        /// cached, so tile groups added later do not re-filter it.
        /// </summary>
        [Preload]
        public ObservableCollection<LockedUserStructure> LockedUserStructureList
        {
            get
            {
                if (_LockedUserStructureList == null)
                {
                    _LockedUserStructureList = new ObservableCollection<LockedUserStructure>(
                        Connection.Table<LockedUserStructure>().ToList().Where(x => GetUserTileGroup(x.TileGroupId) == null));
                }

                return _LockedUserStructureList;
            }
        }
        /// <summary>
        /// Linear search over the cached list; returns null when no row has that id, which
        /// GetUserStructureObject relies on when passed a locked id of 0.
        /// </summary>
        public LockedUserStructure GetLockedUserStructure(int lockedUserStructureId)
        {
            return LockedUserStructureList.FirstOrDefault(x => x.LockedUserStructureId == lockedUserStructureId);
        }
        /// <summary>
        /// Picks the lowest rating at or above the requested one, e.g. rows rated 1, 3 and 5 with
        /// rating 2 give the row rated 3; null if none qualify.
        /// </summary>
        public LockedUserStructure GetLockedUserStructure(int structureId, int rating)
        {
            return LockedUserStructureList.Where(x => x.StructureId == structureId && x.Rating >= rating).OrderBy(x => x.Rating).FirstOrDefault();
        }

        /// <summary>
        /// Placed structures come first, then locked ones built with a null UserStructure. Reading
        /// this forces both source lists to load.
        /// </summary>
        [Preload]
        public ObservableCollection<UserStructureObject> UserStructureObjectList
        {
            get
            {
                if (_UserStructureObjectList == null)
                {
                    _UserStructureObjectList = new ObservableCollection<UserStructureObject>();
                    foreach (var userStructure in UserStructureList)
                    {
                        _UserStructureObjectList.Add(CreateUserStructureObject(userStructure));
                    }

                    foreach (var lockedUserStructure in LockedUserStructureList)
                    {
                        _UserStructureObjectList.Add(CreateUserStructureObject(null, lockedUserStructure));
                    }
                }

                return _UserStructureObjectList;
            }
        }
        /// <summary>
        /// Entries come from GetUserStructureObject, so they are the same instances held in
        /// UserStructureObjectList, in the same order. Because it is a separate collection, each
        /// add or remove must be mirrored on both lists.
        /// </summary>
        [Preload]
        public ObservableCollection<UserStructureObject> VisibleUserStructureObjectList
        {
            get
            {
                if (_VisibleUserStructureObjectList == null)
                {
                    var list = new List<UserStructureObject>();
                    list.AddRange(UserStructureList.Select(x => GetUserStructureObject(x.UserStructureId)));
                    list.AddRange(LockedUserStructureList.Select(x => GetUserStructureObject(0, x.LockedUserStructureId)));

                    _VisibleUserStructureObjectList = new ObservableCollection<UserStructureObject>(list);
                }

                return _VisibleUserStructureObjectList;
            }
        }

        /// <summary>
        /// At least one argument must be non-null, or reading lockedUserStructure.StructureId
        /// throws. When both are given, position, rotation and state come from userStructure, while
        /// LockedUserStructureId and TileGroupId still come from lockedUserStructure. Locked views
        /// look up rating 1, get ActionType "locked" and zero timers.
        /// </summary>
        public UserStructureObject CreateUserStructureObject(UserStructure userStructure, LockedUserStructure lockedUserStructure = null)
        {
            var structure = GetStructure(userStructure == null ? lockedUserStructure.StructureId : userStructure.StructureId);
            // Rating is taken from the returned StructureRating row, not from the record, so this
            // lookup must not return null.
            var structureRating = GetStructureRating(structure.StructureId, userStructure == null ? 1 : userStructure.Rating);
            var structureRepair = GetStructureRepair(structure.StructureId);
            // Only placed structures can carry a facility event; locked views get null.
            var facilityEventObject = userStructure == null ? null : GetFacilityEventObject(userStructure.FacilityEventId);

            // Subtype fields are chosen by type tests, e.g. EarnGem comes from Resource if the
            // definition is one, else TreasureBox, else 0. IsAnimalType casts to Factory whenever
            // StructureType is "factory". HasGuestInside is true when any spot of this structure
            // has UserCharacterId above 0. RepairLevel is 0 when no repair row exists.
            var userStructureObject = new UserStructureObject
            {
                LockedUserStructureId = lockedUserStructure == null ? 0 : lockedUserStructure.LockedUserStructureId,
                TileGroupId = lockedUserStructure == null ? 0 : lockedUserStructure.TileGroupId,
                UserStructureId = userStructure == null ? 0 : userStructure.UserStructureId,
                Rating = structureRating.Rating,
                IsMaxRating = structureRating.Rating >= GetMaxStructureRating(structure.StructureId),
                PositionX = userStructure == null ? lockedUserStructure.PositionX : userStructure.PositionX,
                PositionZ = userStructure == null ? lockedUserStructure.PositionZ : userStructure.PositionZ,
                Rotation = userStructure == null ? lockedUserStructure.Rotation : userStructure.Rotation,
                ActionType = userStructure == null ? "locked" : userStructure.ActionType,
                RemainActionTime = userStructure == null ? 0 : userStructure.RemainActionTime,
                TotalActionTime = userStructure == null ? 0 : userStructure.TotalActionTime,
                DiscoverCharacterId = userStructure == null ? 0 : userStructure.DiscoverCharacterId,
                IsCrafting = userStructure != null && IsStructureCrafting(userStructure.UserStructureId),
                StructureId = structure.StructureId,
                StructureName = structure.StructureName,
                StructureType = structure.StructureType,
                Description = structure.Description,
                IsAnimalType = structure.StructureType == "factory" && (structure as Factory).IsAnimalType,
                SizeX = structure.SizeX,
                SizeZ = structure.SizeZ,
                CanMove = structure.CanMove,
                NeedWorker = structure.NeedWorker,
                EarnCoin = (structure is TreasureBox) ? (structure as TreasureBox).EarnCoin : 0,
                EarnGem = (structure is Resource) ? (structure as Resource).EarnGem : ((structure is TreasureBox) ? (structure as TreasureBox).EarnGem : 0),
                HasGuestInside = userStructure != null && UserStructureSpotList.Any(x => x.UserStructureId == userStructure.UserStructureId && x.UserCharacterId > 0),
                SearchPeriod = (structure is Resource) ? (structure as Resource).SearchPeriod : 0,
                CooldownPeriod = (structure is Resource) ? (structure as Resource).CooldownPeriod : (structure is SpecialWineTable) ? (structure as SpecialWineTable).CooldownPeriod : 0,
                SearchXp = (structure is Resource) ? (structure as Resource).SearchXp : 0,
                RemovePeriod = (structure is Obstacle) ? (structure as Obstacle).RemovePeriod : (structure is TreasureBox) ? (structure as TreasureBox).RemovePeriod : 0,
                RemoveXp = (structure is Obstacle) ? (structure as Obstacle).RemoveXp : (structure is TreasureBox) ? (structure as TreasureBox).RemoveXp : 0,
                ServePeriod = (structure is Facility) ? (structure as Facility).ServePeriod : 0,
                FacilityEventObject = facilityEventObject,
                BonusGuestStayPeriod = (structure is Decoration) ? (structure as Decoration).BonusGuestStayPeriod : 0,
                SpotCount = structureRating.SpotCount,
                StorageCount = structureRating.StorageCount,
                ResortCapacity = structureRating.ResortCapacity,
                IconPath = structureRating.IconPath,
                BundleName = structureRating.BundleName,
                PrefabPath = structureRating.PrefabPath,
                RepairLevel = (structureRepair == null) ? 0 : structureRepair.UnlockLevel,
                WorkerUserCharacterId = 0
            };
            return userStructureObject;
        }
        /// <summary>
        /// A userStructureId of 0 means search by locked id; otherwise by user id. On a miss a new
        /// object is built but not added to any list, so callers get a detached copy. If both id
        /// lookups return null, CreateUserStructureObject throws.
        /// </summary>
        public UserStructureObject GetUserStructureObject(int userStructureId, int lockedUserStructureId = 0)
        {
            var userStructureObject = userStructureId == 0 ? UserStructureObjectList.FirstOrDefault(x => x.LockedUserStructureId == lockedUserStructureId) :
                UserStructureObjectList.FirstOrDefault(x => x.UserStructureId == userStructureId);
            if (userStructureObject == null)
            {
                var userStructure = GetUserStructure(userStructureId);
                var lockedUserStructure = GetLockedUserStructure(lockedUserStructureId);
                userStructureObject = CreateUserStructureObject(userStructure, lockedUserStructure);
            }
            return userStructureObject;
        }
        /// <summary>
        /// Returns the first view of that definition, which may be a locked one.
        /// </summary>
        public UserStructureObject GetUserStructureObjectByStructureId(int structureId)
        {
            return UserStructureObjectList.FirstOrDefault(x => x.StructureId == structureId);
        }
        /// <summary>
        /// Only string.Empty selects the type search; any other name, including null, matches by
        /// name alone and ignores structureType.
        /// </summary>
        public UserStructureObject GetUserStructureObject(string structureType, string structureName = "")
        {
            return (structureName == string.Empty) ? UserStructureObjectList.FirstOrDefault(x => x.StructureType == structureType) :
                UserStructureObjectList.FirstOrDefault(x => x.StructureName == structureName);
        }

        /// <summary>
        /// Set only when UserStructureList first loads; ToDictionary throws if two rows share an
        /// id.
        /// </summary>
        IDictionary<int, UserStructure> UserStructureDictionary { get; set; }
        /// <summary>
        /// Reads every UserStructure row once and builds the id dictionary from the same instances.
        /// </summary>
        [Preload]
        public ObservableCollection<UserStructure> UserStructureList
        {
            get
            {
                if (_UserStructureList == null)
                {
                    _UserStructureList = new ObservableCollection<UserStructure>(Connection.Table<UserStructure>().ToList());

                    UserStructureDictionary = _UserStructureList.ToDictionary(x => x.UserStructureId);
                }

                return _UserStructureList;
            }
        }
        /// <summary>
        /// New records start at rating 1, "idle", with no remaining time. The id is not set here;
        /// callers call Create() before using UserStructureId.
        /// </summary>
        protected virtual UserStructure CreateUserStructure(int structureId, float positionX, float positionZ, int rotation, bool isInvisible = false)
        {
            var userStructure = new UserStructure
            {
                StructureId = structureId,
                Rating = 1,
                PositionX = positionX,
                PositionZ = positionZ,
                Rotation = rotation,
                RemainActionTime = 0,
                ActionType = "idle"
            };
            return userStructure;
        }
        /// <summary>
        /// Order matters: the raw record must be in the dictionary and list before
        /// GetUserStructureObject runs. Dictionary.Add throws on a duplicate id.
        /// </summary>
        private void AddUserStructureObjectToList(UserStructure userStructure)
        {
            UserStructureDictionary.Add(userStructure.UserStructureId, userStructure);
            UserStructureList.Add(userStructure);
            // With the object list already loaded, this lookup misses the new id and builds a
            // fresh object, which is then added.
            UserStructureObjectList.Add(GetUserStructureObject(userStructure.UserStructureId));
            // This second lookup now finds the object just added, so the same instance goes into
            // the visible list.
            VisibleUserStructureObjectList.Add(GetUserStructureObject(userStructure.UserStructureId));
        }
        private void RemoveUserStructureObjectFromList(UserStructureObject userStructureObject)
        {
            // After the dictionary entry is gone, GetUserStructure falls back to the list search,
            // which still finds the record because the list removal happens on the next line.
            UserStructureDictionary.Remove(userStructureObject.UserStructureId);
            UserStructureList.Remove(GetUserStructure(userStructureObject.UserStructureId));
            UserStructureObjectList.Remove(userStructureObject);
            VisibleUserStructureObjectList.Remove(userStructureObject);
        }
        /// <summary>
        /// The view object is kept and mutated rather than replaced, so both object lists keep
        /// referring to the same instance.
        /// </summary>
        private void ReplaceUserStructureObjectToList(LockedUserStructure lockedUserStructure, UserStructure userStructure)
        {
            UserStructureDictionary.Add(userStructure.UserStructureId, userStructure);
            UserStructureList.Add(userStructure);

            // The locked row leaves the cached list; the object lookup below still works because
            // it searches UserStructureObjectList, not LockedUserStructureList.
            LockedUserStructureList.Remove(lockedUserStructure);

            // Must run before LockedUserStructureId is cleared, since the search matches on that
            // id.
            var userStructureObject = GetUserStructureObject(0, lockedUserStructure.LockedUserStructureId);
            userStructureObject.LockedUserStructureId = 0;
            userStructureObject.UserStructureId = userStructure.UserStructureId;
        }

        /// <summary>
        /// Uses the dictionary when it is built and holds the id, otherwise a linear list search;
        /// null when absent.
        /// </summary>
        protected UserStructure GetUserStructure(int userStructureId)
        {
            if (UserStructureDictionary == null || !UserStructureDictionary.ContainsKey(userStructureId))
            {
                return UserStructureList.FirstOrDefault(x => x.UserStructureId == userStructureId);
            }
            else
            {
                return UserStructureDictionary[userStructureId];
            }
        }
        /// <summary>
        /// Same lowest-qualifying-rating rule as the locked overload, over placed records.
        /// </summary>
        protected UserStructure GetUserStructure(int structureId, int rating)
        {
            return UserStructureList.Where(x => x.StructureId == structureId && x.Rating >= rating).OrderBy(x => x.Rating).FirstOrDefault();
        }
        /// <summary>
        /// Locked and broken records never count. When includePreBuild is true, "prebuild" records
        /// are also excluded; when false, they count as owned.
        /// </summary>
        public bool HasUserStructure(int structureId, int rating = 1, bool includePreBuild = true)
        {
            if (includePreBuild)
            {
                return UserStructureList.Any(x => x.StructureId == structureId && x.Rating >= rating &&
                    x.ActionType != "locked" && x.ActionType != "broken" && x.ActionType != "prebuild");
            }
            else
            {
                return UserStructureList.Any(x => x.StructureId == structureId && x.Rating >= rating &&
                    x.ActionType != "locked" && x.ActionType != "broken");
            }
        }
        /// <summary>
        /// Counts definitions whose rating-1 unlock level is at or below the user level, outside
        /// the listed types, that the user has no record of. A definition unlocking at level 5 is
        /// skipped for a level 4 user. Passing false to HasUserStructure means a prebuild counts as
        /// owned.
        /// </summary>
        public int GetNewStructureCount()
        {
            return StructureList.Where(x => x.StructureType != "obstacle" && x.StructureType != "treasure_box" &&
                x.StructureType != "house" && x.StructureType != "storage" && x.StructureType != "special_wine_storage" &&
                x.StructureType != "fetcher" && x.StructureType != "adventure" && x.StructureType != "special_wine_table" &&
                x.StructureType != "order_board" && x.StructureType != "vehicle_stop" && x.StructureType != "decoration" &&
                GetStructureRating(x.StructureId, 1).UnlockLevel <= UserData.UserLevel).Count(
                x => HasUserStructure(x.StructureId, 1, false) == false);
        }
        /// <summary>
        /// isSpecial wins and ignores structureType; the other branches exclude special
        /// definitions. The factory branch also matches the animal flag through a Factory cast.
        /// </summary>
        public int GetNewStructureCountByType(string structureType, bool isAnimalType = false, bool isSpecial = false)
        {
            if (isSpecial)
            {
                return StructureList.Where(x => x.IsSpecial && GetStructureRating(x.StructureId, 1).UnlockLevel <= UserData.UserLevel).Count(
                    x => HasUserStructure(x.StructureId, 1, false) == false);
            }
            else if (structureType == "factory")
            {
                return StructureList.Where(x => x.StructureType == structureType && !x.IsSpecial && (x as Factory).IsAnimalType == isAnimalType &&
                    GetStructureRating(x.StructureId, 1).UnlockLevel <= UserData.UserLevel).Count(
                    x => HasUserStructure(x.StructureId, 1, false) == false);
            }
            else
            {
                return StructureList.Where(x => x.StructureType == structureType && !x.IsSpecial &&
                    GetStructureRating(x.StructureId, 1).UnlockLevel <= UserData.UserLevel).Count(
                    x => HasUserStructure(x.StructureId, 1, false) == false);
            }
        }

        /// <summary>
        /// With includePreBuild, prebuild views count and repair level is ignored. Without it,
        /// prebuild views are excluded and so are views whose RepairLevel is above the user level;
        /// a RepairLevel of 0 always passes.
        /// </summary>
        public int GetUserStructureCount(int structureId, bool includePreBuild = false)
        {
            if (includePreBuild)
            {
                return UserStructureObjectList.Count(x => x.StructureId == structureId
                    && x.ActionType != "locked" && x.ActionType != "broken");
            }
            else
            {
                return UserStructureObjectList.Count(
                    x => x.StructureId == structureId && x.ActionType != "locked" && x.ActionType != "prebuild" && x.ActionType != "broken" &&
                         x.RepairLevel <= UserData.UserLevel);
            }
        }
        /// <summary>
        /// Also skips views still in "build", and needs at least the given rating.
        /// </summary>
        public int GetUserStructureCountForQuestTask(int structureId, int rating)
        {
            return UserStructureObjectList.Count(
                x => x.StructureId == structureId && x.Rating >= rating && x.ActionType != "build" && x.ActionType != "locked" && x.ActionType != "broken" && x.ActionType != "prebuild");
        }

        /// <summary>
        /// Deferred query: it re-reads UserStructureList and calls GetStructure per record on each
        /// enumeration.
        /// </summary>
        public IEnumerable<UserStructure> GetUserStructureListByType(string structureType)
        {
            return UserStructureList.Where(x => GetStructure(x.StructureId).StructureType == structureType);
        }

        private void UnlockUserStructure(LockedUserStructure lockedUserStructure)
        {
            var userStructure = CreateUserStructure(lockedUserStructure.StructureId, lockedUserStructure.PositionX, lockedUserStructure.PositionZ, lockedUserStructure.Rotation);
            // Create() must run before the record is added, because the dictionary is keyed on
            // UserStructureId.
            userStructure.Create();
            ReplaceUserStructureObjectToList(lockedUserStructure, userStructure);
            // Finds the re-pointed view by its new user id.
            var userStructureObject = GetUserStructureObject(userStructure.UserStructureId);

            // Any repair row for this definition makes the unlocked structure start "broken";
            // otherwise it is "idle". View and record are set together so they agree.
            if (StructureRepairList.FirstOrDefault(x => x.StructureId == userStructure.StructureId) != null)
            {
                userStructureObject.ActionType = "broken";
                userStructure.ActionType = "broken";
                userStructure.Save();
            }
            else
            {
                userStructureObject.ActionType = "idle";
                userStructure.ActionType = "idle";
                userStructure.Save();
            }
            // Runs after ActionType is set; factories also get their slots.
            CreateUserStructureSpotForUserStructure(userStructureObject);
            var structure = GetStructure(userStructure.StructureId);
            if (structure is Factory)
            {
                CreateUserFactorySlotForUserStructure(userStructure);
            }
        }

        public void RushUserStructure(UserStructureObject userStructureObject)
        {
            // Nothing happens when no time remains, so no gems are spent.
            if (userStructureObject.RemainActionTime > 0)
            {
                TryRunInTransaction(() =>
                {
                    // The view's ActionLock serialises this rush with other code that locks the
                    // same object; RushGem is read several times inside it.
                    lock (userStructureObject.ActionLock)
                    {
                        UpdateGemSpeedup();

                        var productOrService = $"rush_for_{userStructureObject.StructureName}";
                        StatisticsService.LogIapActionSequence("gem", 0, productOrService, userStructureObject.RushGem);
                        StatisticsService.LogUserSpendCurrency("gem", true, "rush", GetGameSystemByStructureType(userStructureObject.StructureType),
                            productOrService, userStructureObject.RushGem);
                        // Gems are spent before the timers are zeroed on the view and the saved
                        // record.
                        SpendGem(userStructureObject.RushGem);
                        userStructureObject.RemainActionTime = 0;
                        var userStructure = GetUserStructure(userStructureObject.UserStructureId);
                        userStructure.RemainActionTime = 0;
                        userStructure.Save();

                        this.RaiseEvent(UserStructureCurrencySpent, new UserStructureCurrencySpentEventArgs()
                        {
                            UserStructureId = userStructureObject.UserStructureId,
                            Amount = userStructureObject.RushGem,
                            CurrencyType = "gem"
                        });
                    }
                    // Runs after the lock is released but still inside the transaction delegate,
                    // so the action update sees RemainActionTime already at 0.
                    GoogleAnalytics.LogEvent("Rush", userStructureObject.StructureType, userStructureObject.StructureName, userStructureObject.RushGem);
                    UpdateUserStructureObjectAction(userStructureObject);
                });
            }
        }
    }
}
