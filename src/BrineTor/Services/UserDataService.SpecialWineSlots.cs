/*
 * Runs the special-wine crafting feature of the user-data service. Read-only configuration
 * (ingredient slots per structure, haggle rows per dealer) and the player's own rows (a wine slot
 * per user structure, ingredient rows per slot) are loaded lazily from the SQLite connection and
 * cached in collections. Each player row has a view-model "object" mirror kept in a parallel list,
 * and each method that changes a slot or ingredient row calls Save or Create on it, then refreshes
 * its mirror through an Update...Object method so the two agree. Creating a slot also seeds its
 * ingredient rows, and finishing a craft rolls a star quality, adds a wine item and empties the
 * ingredients. Haggling works on one shared SpecialWineHaggleObject whose Dealer is read, so it
 * must already be set.
 */
namespace BrineTor.Services
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Linq;

    using Cirrious.CrossCore.Core;

    using EvdaFen.Data;

    using BrineTor.Models;
    using BrineTor.Models.DB;

    using SQLite;

    using UnityEngine;
    using System.Collections.ObjectModel;

    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region special wine ingredient
        /// <summary>
        /// Configuration rows are read on the first get and cached as a list. Later reads reuse
        /// that list and never query the table again.
        /// </summary>
        [Preload]
        public IEnumerable<SpecialWineIngredient> SpecialWineIngredientList
        {
            get
            {
                this._SpecialWineIngredientList = this._SpecialWineIngredientList ?? (from x in this.Connection.Table<SpecialWineIngredient>()
                                                                                      select x).ToList();
                return this._SpecialWineIngredientList;
            }
        }

        /// <summary>
        /// Returns null when no configuration row matches both the structure and the slot. If
        /// several rows match, the first in table order wins.
        /// </summary>
        public SpecialWineIngredient GetSpecialWineIngredient(int structureId,int slot)
        {
            return this.SpecialWineIngredientList.FirstOrDefault(x => x.StructureId == structureId && x.Slot == slot);
        }
        /// <summary>
        /// Deferred Where over the cached list, so the filter runs again each time the caller
        /// enumerates the result.
        /// </summary>
        public IEnumerable<SpecialWineIngredient> GetSpecialWineIngredientListForStructure(int structureId)
        {
            return this.SpecialWineIngredientList.Where(x => x.StructureId == structureId);
        }
        /// <summary>
        /// Prefers the entries already in SpecialWineIngredientObjectList for this structure, and
        /// consults configuration only when none match. The fallback objects are not added back to
        /// that list, so each call that reaches it builds new instances. Example: structure 7 with
        /// configuration slots 1, 2 and 3 and no cached entries yields three new objects.
        /// </summary>
        public List<SpecialWineIngredientObject> GetSpecialWineIngredientObjectList(int structureId)
        {
            var defaultSpecialWineIngredientObjectList = new List<SpecialWineIngredientObject>();

            foreach (var specialWineIngredientObject in this.SpecialWineIngredientObjectList)
            {
                if (specialWineIngredientObject.StructureId == structureId)
                {
                    defaultSpecialWineIngredientObjectList.Add(specialWineIngredientObject);
                }
            }

            if (defaultSpecialWineIngredientObjectList.Count > 0)
            {
                return defaultSpecialWineIngredientObjectList;
            }

            // Copies only the structure, ingredient type and slot from each configuration row.
            foreach (var specialWineIngredient in this.GetSpecialWineIngredientListForStructure(structureId))
            {
                var data = new SpecialWineIngredientObject
                               {
                                   StructureId = specialWineIngredient.StructureId,
                                   IngredientType = specialWineIngredient.IngredientType,
                                   Slot = specialWineIngredient.Slot
                               };

                defaultSpecialWineIngredientObjectList.Add(data);
            }

            return defaultSpecialWineIngredientObjectList;
        }
        #endregion

        #region user special wine slot
        /// <summary>
        /// Slot rows are loaded once into an ObservableCollection, so rows added later by
        /// CreateUserSpecialWineSlot raise change notifications to anything bound to it.
        /// </summary>
        [Preload]
        public ObservableCollection<UserSpecialWineSlot> UserSpecialWineSlotList
        {
            get
            {
                if (_UserSpecialWineSlotList == null)
                {
                    _UserSpecialWineSlotList = new ObservableCollection<UserSpecialWineSlot>(Connection.Table<UserSpecialWineSlot>().ToList());
                }
                return _UserSpecialWineSlotList;
            }
        }
        /// <summary>
        /// Get-or-create. A user structure with no slot row gets one built on demand from
        /// GetUserStructureObject(userStructureId, 0). That also seeds its ingredient rows and
        /// mirror, so the first lookup for a structure can write to the database.
        /// </summary>
        public UserSpecialWineSlot GetUserSpecialWineSlot(int userStructureId)
        {
            var userSpecialWineSlot = UserSpecialWineSlotList.FirstOrDefault(x => x.UserStructureId == userStructureId);
            if (userSpecialWineSlot == null)
            {
                userSpecialWineSlot = CreateUserSpecialWineSlot(GetUserStructureObject(userStructureId, 0));
            }
            return userSpecialWineSlot;
        }

        /// <summary>
        /// Starts a craft. The remaining and total craft times are both set to craftTime, so
        /// progress begins at zero (craftTime 600 gives 600 of 600 left). Unlike
        /// GetUserSpecialWineSlot, this looks the slot up without creating it, so the row must
        /// already exist. After the save, the structure is flagged as crafting and the mirror is
        /// refreshed.
        /// </summary>
        public void UpdateUserSpecialWineSlot(int userStructureId, int itemId, string state,int craftTime)
        {
            var userSpecialWineSlot = UserSpecialWineSlotList.FirstOrDefault(x => x.UserStructureId == userStructureId);


            userSpecialWineSlot.ItemId = itemId;
            userSpecialWineSlot.State = state;
            userSpecialWineSlot.RemainCraftTime = craftTime;
            userSpecialWineSlot.TotalCraftTime = craftTime;

            userSpecialWineSlot.Save();
            var userStructureObject = GetUserStructureObject(userSpecialWineSlot.UserStructureId);
            userStructureObject.IsCrafting = true;
            UpdateUserSpecialWineSlotObject(userSpecialWineSlot);
        }

        /// <summary>
        /// Builds an empty slot with zero times and creates it. The mirror is then refreshed, which
        /// adds it to the mirror list when absent, so the slot is mirrored exactly once whether or
        /// not that list was built yet. Finally the row joins the cached collection and one
        /// ingredient row is seeded per configuration slot of the structure.
        /// </summary>
        public UserSpecialWineSlot CreateUserSpecialWineSlot(UserStructureObject userStructureObject)
        {
            var userSpecialWineSlot = new UserSpecialWineSlot
                                          {
                                              UserStructureId = userStructureObject.UserStructureId,
                                              State = "empty",
                                              RemainCraftTime = 0,
                                              TotalCraftTime = 0
                                          };

            userSpecialWineSlot.Create();
            UpdateUserSpecialWineSlotObject(userSpecialWineSlot);
            UserSpecialWineSlotList.Add(userSpecialWineSlot);

            CreateUserSpecialWineIngredientByUserStructure(userStructureObject);
            return userSpecialWineSlot;
        }
        /// <summary>
        /// Returns the slot to "empty" with no item. The craft times, the ingredient rows and the
        /// structure's IsCrafting flag are left as they are.
        /// </summary>
        public void ResetUserSpecialWineSlot(int userStructureId)
        {
            var userSpecialWineSlot = UserSpecialWineSlotList.FirstOrDefault(x => x.UserStructureId == userStructureId);

            userSpecialWineSlot.ItemId = 0;
            userSpecialWineSlot.State = "empty";
            userSpecialWineSlot.Save();
            UpdateUserSpecialWineSlotObject(userSpecialWineSlot); 
        }

        /// <summary>
        /// Only the "empty" case does any work: it completes a craft. Any other value, "started"
        /// included, skips the switch's work and only saves the row and refreshes the mirror; the
        /// state argument is written to the row only in the "empty" branch.
        /// </summary>
        public void UpdateUserSpecialWineSlotState(UserSpecialWineSlot userSpecialWineSlot, string state)
        {
            var userWineItemId = 0;
            switch (state)
            {
                case "empty":
                    {
                        // One uniform draw in [0,1) is compared against the thresholds, 3-star
                        // first, so Star2Chance acts as a cumulative bound. Example: Star3Chance
                        // 0.1 and Star2Chance 0.4 with a draw of 0.25 give quality 2, and a draw
                        // of 0.7 falls through to quality 1.
                        var randomQuality = this.Random.NextDouble();
                        var quality = 1;
                        var specialWineItemConfig = this.SpecialWineItemConfigList.FirstOrDefault(x => x.ItemId == userSpecialWineSlot.ItemId);

                        if (specialWineItemConfig.Star3Chance >= randomQuality)
                        {
                            quality = 3;
                        }
                        else if (specialWineItemConfig.Star2Chance >= randomQuality)
                        {
                            quality = 2;
                        }
                        userSpecialWineSlot.State = state;
                        // The crafted wine gets the rolled quality, and its UserWineItemId is
                        // later passed to the mirror refresh so the slot shows the produced wine
                        // rather than the base item.
                        userWineItemId = this.AddUserWineItem(userSpecialWineSlot.ItemId, userSpecialWineSlot.UserStructureId, quality).UserWineItemId;
                        // The ingredient rows are emptied and the structure stops crafting, so the
                        // slot is ready for its next recipe.
                        this.ResetUserSpecialWineIngredient(userSpecialWineSlot.UserStructureId);

                        var userStructureObject = this.GetUserStructureObject(userSpecialWineSlot.UserStructureId);
                        userStructureObject.IsCrafting = false;

                        // Starts the finish-craft tutorial only when it has neither started nor
                        // finished, so it can fire once at most.
                        if (!IsTutorialStarted("FinishCraftSpecialWine1") && !IsTutorialFinished("FinishCraftSpecialWine1"))
                        {
                            CheckStartTutorial("FinishCraftSpecialWine1");
                        }
                    }
                    break;
                case "started":
                    break;
            }
            
            userSpecialWineSlot.Save();

            UpdateUserSpecialWineSlotObject(userSpecialWineSlot, userWineItemId);
        }
        /// <summary>
        /// Does nothing once no time remains. The gem cost is derived from the remaining time
        /// before that time is zeroed, and the work runs inside a transaction while holding the
        /// mirror's ActionLock, so concurrent rushes of the same slot run one after another.
        /// </summary>
        public void RushUserSpecialWineSlot(UserSpecialWineSlotObject userSpecialWineSlotObject)
        {
            if (userSpecialWineSlotObject.RemainCraftTime > 0)
            {
                TryRunInTransaction(
                    () =>
                        {
                            lock (userSpecialWineSlotObject.ActionLock)
                            {
                                SpendGem(GetRushGem(userSpecialWineSlotObject.RemainCraftTime));
                                userSpecialWineSlotObject.RemainCraftTime = 0;
                                // Goes through GetUserSpecialWineSlot, so a missing row would be
                                // created rather than returned as null.
                                var userSpecialWineSlot = this.GetUserSpecialWineSlot(userSpecialWineSlotObject.UserStructureId);
                                userSpecialWineSlot.RemainCraftTime = 0;
                                userSpecialWineSlot.Save();
                                // Passes the mirror's current UserWineItemId through, because the
                                // refresh overwrites that field and the default of 0 would drop
                                // the wine item it shows.
                                this.UpdateUserSpecialWineSlotObject(userSpecialWineSlot, userSpecialWineSlotObject.UserWineItemId);
                            }
                        });
            }
        }
        #endregion

        #region user special wine slot object
        /// <summary>
        /// Built on first access with one mirror per cached slot row. Later slots are appended by
        /// GetUserSpecialWineSlotObject.
        /// </summary>
        [Preload]
        public List<UserSpecialWineSlotObject> UserSpecialWineSlotObjectList
        {
            get
            {
                if (_userSpecialWineSlotObjectList == null)
                {
                    _userSpecialWineSlotObjectList = (from x in UserSpecialWineSlotList
                                                      select CreateUserSpecialObject(x)).ToList();
                }
                return _userSpecialWineSlotObjectList;
            }
        }

        /// <summary>
        /// Snapshot copy of the row. UserItemObject is set only when an item is assigned, and
        /// UserWineItemId keeps its default.
        /// </summary>
        public UserSpecialWineSlotObject CreateUserSpecialObject(UserSpecialWineSlot userSpecialWineSlot)
        {
            var userSpecialWineSlotObject = new UserSpecialWineSlotObject
            {
                UserSpecialWineSlotId = userSpecialWineSlot.UserSpecialWineSlotId,
                UserStructureId = userSpecialWineSlot.UserStructureId,
                State = userSpecialWineSlot.State,
                RemainCraftTime = userSpecialWineSlot.RemainCraftTime,
                TotalCraftTime = userSpecialWineSlot.TotalCraftTime
            };

            if (userSpecialWineSlot.ItemId != 0)
            {
                userSpecialWineSlotObject.UserItemObject = GetUserItemObject(userSpecialWineSlot.ItemId);
            }


            return userSpecialWineSlotObject;
        }
        /// <summary>
        /// Returns null when the structure has no mirror, and unlike GetUserSpecialWineSlot it
        /// never creates one.
        /// </summary>
        public UserSpecialWineSlotObject GetUserSpecialWineSlotObjectByUserStructureId(int userStructureId)
        {
            return UserSpecialWineSlotObjectList.FirstOrDefault(x => x.UserStructureId == userStructureId);
        }

        /// <summary>
        /// Matches on the slot id. When no mirror exists yet, one is built from the row and
        /// appended to the shared list, so callers always receive an instance to write into.
        /// </summary>
        public UserSpecialWineSlotObject GetUserSpecialWineSlotObject(UserSpecialWineSlot userSpecialWineSlot)
        {
            var userSpecialWineSlotObject = UserSpecialWineSlotObjectList.FirstOrDefault(x => x.UserSpecialWineSlotId == userSpecialWineSlot.UserSpecialWineSlotId);

            if (userSpecialWineSlotObject == null)
            {
                userSpecialWineSlotObject = new UserSpecialWineSlotObject
                                     {
                                         UserSpecialWineSlotId = userSpecialWineSlot.UserSpecialWineSlotId,
                                         UserStructureId = userSpecialWineSlot.UserStructureId,
                                         State = userSpecialWineSlot.State,
                                         RemainCraftTime = userSpecialWineSlot.RemainCraftTime,
                                         TotalCraftTime = userSpecialWineSlot.TotalCraftTime
                                     };
                if (userSpecialWineSlot.ItemId != 0)
                {
                    userSpecialWineSlotObject.UserItemObject = GetUserItemObject(userSpecialWineSlot.ItemId);
                }

                UserSpecialWineSlotObjectList.Add(userSpecialWineSlotObject);
            }

            return userSpecialWineSlotObject;
        }
        /// <summary>
        /// Copies every mirrored field from the row. When an item is assigned, a nonzero
        /// userWineItemId selects the wine-item view (a crafted result) and 0 selects the plain
        /// item view. When the row's ItemId is 0, UserItemObject is left as it was.
        /// </summary>
        public void UpdateUserSpecialWineSlotObject(UserSpecialWineSlot userSpecialWineSlot, int userWineItemId = 0)
        {
            var userSpecialWineSlotObject = this.GetUserSpecialWineSlotObject(userSpecialWineSlot);
            userSpecialWineSlotObject.UserSpecialWineSlotId = userSpecialWineSlot.UserSpecialWineSlotId;
            userSpecialWineSlotObject.UserStructureId = userSpecialWineSlot.UserStructureId;
            userSpecialWineSlotObject.State = userSpecialWineSlot.State;
            userSpecialWineSlotObject.UserWineItemId = userWineItemId;
            if (userSpecialWineSlot.ItemId != 0)
            {
                if (userWineItemId != 0)
                {
                    userSpecialWineSlotObject.UserItemObject = GetUserWineItemObject(userWineItemId);
                }
                else
                {
                    userSpecialWineSlotObject.UserItemObject = GetUserItemObject(userSpecialWineSlot.ItemId);
                }
            }
            userSpecialWineSlotObject.RemainCraftTime = userSpecialWineSlot.RemainCraftTime;
            userSpecialWineSlotObject.TotalCraftTime = userSpecialWineSlot.TotalCraftTime;
        }

        #endregion

        #region user special wine ingredient
        /// <summary>
        /// Ingredient rows are loaded once into an observable collection, and rows made by
        /// CreateUserSpecialWineIngredientByUserStructure are appended here.
        /// </summary>
        [Preload]
        public ObservableCollection<UserSpecialWineIngredient> UserSpecialWineIngredientList
        {
            get
            {
                if (_userSpecialWineIngredientList == null)
                {
                    _userSpecialWineIngredientList = new ObservableCollection<UserSpecialWineIngredient>(this.Connection.Table<UserSpecialWineIngredient>().ToList());
                }
                return _userSpecialWineIngredientList;
            }
        }
        /// <summary>
        /// Materialized with ToList, so callers can modify and save the rows while iterating
        /// without the filter running again.
        /// </summary>
        protected List<UserSpecialWineIngredient> GetUserSpecialWineIngredientList(int userStructureId)
        {
            return this.UserSpecialWineIngredientList.Where(x => x.UserStructureId == userStructureId).ToList();
        }
        public UserSpecialWineIngredient GetUserSpecialWineIngredient(int userSpecialWineIngredientId)
        {
            return this.UserSpecialWineIngredientList.FirstOrDefault(x => x.UserSpecialWineIngredientId == userSpecialWineIngredientId);
        }
        public UserSpecialWineIngredient GetUserSpecialWineIngredient(int userStructureId, int slot)
        {
            return this.UserSpecialWineIngredientList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.Slot == slot);
        }
        /// <summary>
        /// Idempotent seeding: one row is created per configuration slot, and slots that already
        /// have a row are skipped. Example: configuration slots 1 to 3 with an existing row for
        /// slot 2 create rows for slots 1 and 3 only, and a second call creates nothing.
        /// </summary>
        public void CreateUserSpecialWineIngredientByUserStructure(UserStructureObject userStructureObject)
        {
            var specialWineIngredientList = this.GetSpecialWineIngredientListForStructure(userStructureObject.StructureId);
            foreach (var specialWineIngredient in specialWineIngredientList)
            {
                    var userSpecialWineIngredient = this.GetUserSpecialWineIngredient(userStructureObject.UserStructureId, specialWineIngredient.Slot);
                    if (userSpecialWineIngredient == null)
                    {
                        userSpecialWineIngredient = new UserSpecialWineIngredient
                                                       {
                                                           UserStructureId = userStructureObject.UserStructureId,
                                                           ItemId = 0,
                                                           Slot = specialWineIngredient.Slot
                                                       };
                        userSpecialWineIngredient.Create();
                        this.UserSpecialWineIngredientList.Add(userSpecialWineIngredient);
                        this.UpdateUserSpecialWineIngredientObject(userSpecialWineIngredient);
                    }
            }
        }

        /// <summary>
        /// Requires an existing row for the structure and slot pair. It sets the ingredient item,
        /// saves the row and refreshes its mirror.
        /// </summary>
        public void UpdateUserSpecialWineIngredient(int userStructureId, int itemId, int slot)
        {
            var userSpecialWineIngredient = GetUserSpecialWineIngredient(userStructureId, slot);
            userSpecialWineIngredient.ItemId = itemId;
            userSpecialWineIngredient.Save();
            UpdateUserSpecialWineIngredientObject(userSpecialWineIngredient);
        }
        /// <summary>
        /// Empties every ingredient of the structure by setting ItemId to 0. The rows themselves
        /// are kept for the next craft.
        /// </summary>
        public void ResetUserSpecialWineIngredient(int userStructureId)
        {
            var userSpecialWineIngredientList = this.GetUserSpecialWineIngredientList(userStructureId);
            foreach (var userSpecialWineIngredient in userSpecialWineIngredientList)
            {
                userSpecialWineIngredient.ItemId = 0;
                userSpecialWineIngredient.Save();
                this.UpdateUserSpecialWineIngredientObject(userSpecialWineIngredient);
            }
        }
        #endregion

        #region user special wine ingredient object
        /// <summary>
        /// Starts empty and is not preloaded. Entries are added on demand by
        /// GetUserSpecialWineIngredientObject and by the fallback in
        /// GetUserSpecialWineIngredientObjectList.
        /// </summary>
        public List<UserSpecialWineIngredientObject> UserSpecialWineIngredientObjectList
        {
            get
            {
                if (_userSpecialWineIngredientObjectList == null)
                {
                    _userSpecialWineIngredientObjectList = new List<UserSpecialWineIngredientObject>();
                }
                return _userSpecialWineIngredientObjectList;
            }
        }

        /// <summary>
        /// Get-or-create keyed on the ingredient id. A new mirror for an empty slot gets a blank
        /// UserItemObject instead of one looked up by item id.
        /// </summary>
        public UserSpecialWineIngredientObject GetUserSpecialWineIngredientObject(UserSpecialWineIngredient userSpecialWineIngredient)
        {
            var userSpecialWineIngredientObject =
                this.UserSpecialWineIngredientObjectList.FirstOrDefault(
                    x => x.UserSpecialWineIngredientId == userSpecialWineIngredient.UserSpecialWineIngredientId);
            if (userSpecialWineIngredientObject == null)
            {
                userSpecialWineIngredientObject = new UserSpecialWineIngredientObject
                                                      {
                                                          UserSpecialWineIngredientId = userSpecialWineIngredient.UserSpecialWineIngredientId,
                                                          UserStructureId = userSpecialWineIngredient.UserStructureId,
                                                          Slot = userSpecialWineIngredient.Slot,
                                                          UserItemObject = (userSpecialWineIngredient.ItemId != 0) ? this.GetUserItemObject(userSpecialWineIngredient.ItemId) : new UserItemObject()
                                                      };
                this.UserSpecialWineIngredientObjectList.Add(userSpecialWineIngredientObject);
            }
            return userSpecialWineIngredientObject;
        }
        /// <summary>
        /// Returns the cached mirrors for the structure sorted by Slot. When none are cached,
        /// mirrors are built from the stored rows, added to the shared list and returned in row
        /// order, with a null UserItemObject for empty slots.
        /// </summary>
        public List<UserSpecialWineIngredientObject> GetUserSpecialWineIngredientObjectList(UserStructureObject userStructureObject)
        {
            var userSpecialWineIngredientObjectList =
                (from x in
                     this.UserSpecialWineIngredientObjectList.Where(x => x.UserStructureId == userStructureObject.UserStructureId)
                 orderby x.Slot
                 select x).ToList();

            if (userSpecialWineIngredientObjectList.Count == 0)
            {
                var userSpecialWineIngredientList = this.GetUserSpecialWineIngredientList(userStructureObject.UserStructureId);
                foreach (var userSpecialWineIngredient in userSpecialWineIngredientList)
                {
                    var userSpecialWineIngredientObject = new UserSpecialWineIngredientObject
                                                              {
                                                                  UserSpecialWineIngredientId = userSpecialWineIngredient.UserSpecialWineIngredientId,
                                                                  UserStructureId = userSpecialWineIngredient.UserStructureId,
                                                                  Slot = userSpecialWineIngredient.Slot,
                                                                  UserItemObject = (userSpecialWineIngredient.ItemId != 0)?this.GetUserItemObject(userSpecialWineIngredient.ItemId) : null
                                                              };
                    UserSpecialWineIngredientObjectList.Add(userSpecialWineIngredientObject);
                    userSpecialWineIngredientObjectList.Add(userSpecialWineIngredientObject);
                }
            }

            return userSpecialWineIngredientObjectList;
        }

        /// <summary>
        /// Get-or-create, then refresh the item, structure and slot from the row. An ItemId of 0
        /// replaces the item with a blank UserItemObject.
        /// </summary>
        public UserSpecialWineIngredientObject UpdateUserSpecialWineIngredientObject(UserSpecialWineIngredient userSpecialWineIngredient)
        {
            var userSpecialWineIngredientObject = GetUserSpecialWineIngredientObject(userSpecialWineIngredient);
            userSpecialWineIngredientObject.UserItemObject = (userSpecialWineIngredient.ItemId != 0)
                                                                 ? GetUserItemObject(
                                                                     userSpecialWineIngredient.ItemId)
                                                                 : new UserItemObject();
            userSpecialWineIngredientObject.UserStructureId = userSpecialWineIngredient.UserStructureId;
            userSpecialWineIngredientObject.Slot = userSpecialWineIngredient.Slot;
            return userSpecialWineIngredientObject;
        }
        #endregion


        #region special wine Haggle
        /// <summary>
        /// Lazily created with ActionType "idle". The setter replaces the whole instance, and
        /// HaggleSpecialWine mutates whichever instance is current.
        /// </summary>
        public SpecialWineHaggleObject SpecialWineHaggleObject
        {
            get { return this._SpecialWineHaggleObject ?? (this._SpecialWineHaggleObject = new SpecialWineHaggleObject{ActionType = "idle"}); }
            set { this._SpecialWineHaggleObject = value; }
        }

        /// <summary>
        /// Haggle configuration rows are cached as a list after the first read.
        /// </summary>
        [Preload]
        public IEnumerable<SpecialWineHaggle> SpecialWineHaggleList
        {
            get
            {
                this._SpecialWineHaggleList = this._SpecialWineHaggleList ?? (from x in this.Connection.Table<SpecialWineHaggle>()
                                                                              select x).ToList();
                return this._SpecialWineHaggleList;
            }
        }

        /// <summary>
        /// The number of haggle rows for a dealer is the highest haggle level HaggleSpecialWine
        /// will look up for that dealer.
        /// </summary>
        protected int GetMaxDealerHaggle(int characterId)
        {
            return this.SpecialWineHaggleList.Count(x => x.CharacterId == characterId);
        }

        /// <summary>
        /// Builds the next offer for the current dealer and writes it into the shared haggle
        /// object. A haggleTime of 0 means "use the item's stored HaggleTime".
        /// </summary>
        public SpecialWineHaggleObject HaggleSpecialWine(UserItemObject userWineItemObject, string actionType = "idle", int haggleTime = 0)
        {
            var specialWineItemConfig = this.SpecialWineItemConfigList.FirstOrDefault(x => x.ItemId == userWineItemObject.ItemId);
            var maxDealerHaggle = this.GetMaxDealerHaggle(this.SpecialWineHaggleObject.Dealer.CharacterId);
            if (haggleTime == 0)
            {
                haggleTime = userWineItemObject.HaggleTime;
            }
            // The haggle level is the wine's base Haggle plus the haggle count, capped at the
            // dealer's maximum. Example: base 2 plus 3 haggles against a dealer with 4 rows gives
            // 5, which is capped to 4.
            var currentHaggle = specialWineItemConfig.Haggle + haggleTime;
            if (currentHaggle >= maxDealerHaggle)
            {
                currentHaggle = maxDealerHaggle;
            }

            // The row matching both the capped level and the dealer supplies the base leave chance
            // and the reward.
            var specialWineHagggle = this.SpecialWineHaggleList.FirstOrDefault(x => x.Haggle == currentHaggle && x.CharacterId == this.SpecialWineHaggleObject.Dealer.CharacterId);
            var leaveChance = specialWineHagggle.LeaveChance;

            // Higher-quality wine subtracts its own configured reduction from the leave chance.
            // Qualities outside 1 to 3 get no reduction.
            switch (userWineItemObject.Quality)
            {
                case 1:
                    leaveChance -= specialWineItemConfig.Star1LeaveReduce;
                    break;
                case 2:
                    leaveChance -= specialWineItemConfig.Star2LeaveReduce;
                    break;
                case 3:
                    leaveChance -= specialWineItemConfig.Star3LeaveReduce;
                    break;
            }

            this.SpecialWineHaggleObject.UserWineItem = userWineItemObject;
            this.SpecialWineHaggleObject.LeaveChance = leaveChance;
            this.SpecialWineHaggleObject.RemainThinkingTime = 3;
            this.SpecialWineHaggleObject.RemainThinkingTime = 3;
            this.SpecialWineHaggleObject.HaggleTime = haggleTime;
            this.SpecialWineHaggleObject.BubbleText = this.GetSpecialWineDealerBubbleText(actionType, this.SpecialWineHaggleObject.Dealer.CharacterId, haggleTime);
            this.SpecialWineHaggleObject.RewardType = specialWineHagggle.RewardType;
            // Coin and gem rewards scale the item's value by 1 plus Multiplier and truncate toward
            // zero: SellCoin 200 with Multiplier 0.25 gives 250, and with -0.1 gives 180. Only the
            // field for this RewardType is written, and RewardType tells readers which one
            // applies.
            switch (specialWineHagggle.RewardType)
            {
                case "coin":
                    this.SpecialWineHaggleObject.RewardCoin = (int)(userWineItemObject.SellCoin * (1 + (specialWineHagggle.Multiplier)));
                    break;
                case "gem":
                    this.SpecialWineHaggleObject.RewardGem = (int)(userWineItemObject.BuyGem * (1 + (specialWineHagggle.Multiplier)));
                    break;
                case "item":
                    this.SpecialWineHaggleObject.RewardItem = this.GetUserItemObject(specialWineHagggle.ItemId);
                    this.SpecialWineHaggleObject.RewardItemQuantity = specialWineHagggle.ItemQuantity;
                    break;
            }

            // The action type is stored last. The shared object is then passed on so the haggle
            // count it now holds is recorded against the wine item.
            this.SpecialWineHaggleObject.ActionType = actionType;
            this.UpdateUserWineItemHaggleTime(this.SpecialWineHaggleObject);
            return this.SpecialWineHaggleObject;
        }
        #endregion
    }
}
