/*
 * Keeps the user's structure boosts and map tile groups in memory for the game's service layer.
 * Each table is read once through a lazily filled cache field. User boost rows are paired with the
 * StructureBoost definition for the same structure and boost type to build view objects holding
 * multipliers, totals and description text. UpgradeStructureBoost raises a rating, saves it,
 * spends the required items and then recomputes sell coin, craft period and XP for that structure.
 * For tile groups, the first read of TileGroupList also marks unlocked groups and their direct
 * neighbours as visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore.Core;
using EvdaFen;
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// Reads the whole UserStructureBoost table on first access only. Rows created later are
        /// appended to this same list in GetUserStructureBoostByBoostType, so lookups find them
        /// without a new query.
        /// </summary>
        [Preload]
        protected List<UserStructureBoost> UserStructureBoostList 
        {
            get 
            {
                if (_UserStructureBoostList == null)
                {
                    _UserStructureBoostList = Connection.Table<UserStructureBoost>().ToList();
                }

                return _UserStructureBoostList;
            }
        }

        /// <summary>
        /// Starts every new boost at rating 0 and calls Create on it. It does not add the row to
        /// UserStructureBoostList; GetUserStructureBoostByBoostType does that after calling it.
        /// </summary>
        protected UserStructureBoost CreateUserStructureBoost (int structureId, string boostType)
        {
            UserStructureBoost userStructureBoost = new UserStructureBoost
            { 
                StructureId = structureId,
                BoostType = boostType,
                BoostRating = 0,
            };
            userStructureBoost.Create();

            return userStructureBoost;
        }
            
        public UserStructureBoostObject CreateUserStructureBoostObject (UserStructureBoost userStructureBoost)
        {
           
             // FirstOrDefault gives null when no definition matches, and the next line reads
             // structureBoost with no check, so each user boost needs a StructureBoost with the
             // same StructureId and BoostType.
             StructureBoost structureBoost = StructureBoostList.FirstOrDefault(x => x.StructureId == userStructureBoost.StructureId && x.BoostType == userStructureBoost.BoostType);
             // The multiplier grows linearly with rating: rating 3 with a step of 0.05 gives 0.15,
             // and rating 0 gives 0.
             float boostMultiplier = GetStructureBoostMultiplier(userStructureBoost.BoostRating, structureBoost.BoostMultiplier);


             // NextBoostRating and NextBoostMultipler preview rating + 1. TotalRating starts at 0
             // and is filled in later by either GetStructureBoostTotalRating overload.
             // IsMaxBoostRating compares against BoostCount, not MaxBoostRating.
             UserStructureBoostObject userStructureBoostObject = new UserStructureBoostObject
             {
                       
                        UserStructureBoostId = userStructureBoost.UserStructureBoostId,
                        BoostType = userStructureBoost.BoostType,
                        BoostRating = userStructureBoost.BoostRating,
                        NextBoostRating = userStructureBoost.BoostRating + 1,
                        StructureId = userStructureBoost.StructureId,
                        StartBoostRating = structureBoost.StartBoostRating,
                        MaxBoostRating = structureBoost.MaxBoostRating,
                        TotalRating = 0,
                        BoostMultiplier = boostMultiplier,
                        NextBoostMultipler = GetStructureBoostMultiplier(userStructureBoost.BoostRating + 1, structureBoost.BoostMultiplier),
                        IsMaxBoostRating = (userStructureBoost.BoostRating == structureBoost.BoostCount) ? true : false,
                        BoostTypeInfoText = GetStructureBoostDescription(structureBoost, boostMultiplier),
             };

             return userStructureBoostObject;
        }

        /// <summary>
        /// Recomputes the rating-dependent fields from the stored row after its rating changes.
        /// </summary>
        public UserStructureBoostObject UpdateUserStructureBoostObject (UserStructureBoost userStructureBoost)
        {
                StructureBoost structureBoost = StructureBoostList.FirstOrDefault(x => x.StructureId == userStructureBoost.StructureId && x.BoostType == userStructureBoost.BoostType);
                float boostMultiplier = GetStructureBoostMultiplier(userStructureBoost.BoostRating, structureBoost.BoostMultiplier);

                // Changes the existing object returned by GetUserStructureBoostObject instead of
                // building a new one, so every holder of that reference sees the new values.
                // StartBoostRating and MaxBoostRating keep what they already held.
                UserStructureBoostObject userStructureBoostObject = GetUserStructureBoostObject(userStructureBoost);
                userStructureBoostObject.UserStructureBoostId = userStructureBoost.UserStructureBoostId;
                userStructureBoostObject.StructureId = userStructureBoost.StructureId;
                userStructureBoostObject.BoostType = userStructureBoost.BoostType;
                userStructureBoostObject.BoostMultiplier = boostMultiplier;
                userStructureBoostObject.NextBoostMultipler = GetStructureBoostMultiplier(userStructureBoost.BoostRating + 1, structureBoost.BoostMultiplier);
                userStructureBoostObject.BoostRating = userStructureBoost.BoostRating;
                // Sums the ratings of all boost objects with the same StructureId in
                // UserStructureBoostObjectList, so the total comes from the view objects, not from
                // the database rows.
                userStructureBoostObject.TotalRating = GetStructureBoostTotalRating(userStructureBoost);
                userStructureBoostObject.IsMaxBoostRating = (userStructureBoost.BoostRating == structureBoost.BoostCount) ? true : false;
                userStructureBoostObject.BoostTypeInfoText = GetStructureBoostDescription (structureBoost, boostMultiplier);

                return userStructureBoostObject;
        }
        /// <summary>
        /// Returns at most one structure object per StructureId among those that pass
        /// CanStructureBoost.
        /// </summary>
        public List<UserStructureObject> GetUserStructureListForUserStructureBoost()
        {
            List<UserStructureObject> userStructureObjectList = new List<UserStructureObject>();

            foreach (UserStructureObject userStructureObject in UserStructureObjectList)
            {
                // remove duplicate structure

                if (userStructureObjectList.Any(x => x.StructureId == userStructureObject.StructureId))
                {
                    continue;
                }

                if (CanStructureBoost(userStructureObject))
                {
                    userStructureObjectList.Add(userStructureObject);
                }
            }
            return userStructureObjectList;
        }

        /// <summary>
        /// Works in two passes. The first sums the ratings of all boosts on the structure. The
        /// second writes that sum into every one of those objects. Example: coin 2, xp 1 and
        /// speed_up 0 give 3, and each of the three objects gets TotalRating 3.
        /// </summary>
        public int GetStructureBoostTotalRating(UserStructureObject userStructureObject)
        {
            int totalRating = 0;

            List<UserStructureBoostObject> userStructureBoostObjectListForUserStructureObject = GetUserStructureBoostObjectListByUserStructureObject(userStructureObject);

            foreach (UserStructureBoostObject userStructureBoostObject in userStructureBoostObjectListForUserStructureObject)
            {
                totalRating = totalRating + userStructureBoostObject.BoostRating;
            }
            foreach (UserStructureBoostObject userStructureBoostObject in userStructureBoostObjectListForUserStructureObject)
            {
                userStructureBoostObject.TotalRating = totalRating;
            }
            return totalRating;
        }

        protected float GetStructureBoostMultiplier (int boostRating, float boostMultiplier)
        {
            float multiplier = 0;
            multiplier = boostMultiplier * boostRating;
            return multiplier;
        }

        /// <summary>
        /// Upgrades are blocked once the structure's combined TotalRating equals MaxBoostRating, so
        /// the cap is shared by all boost types of that structure.
        /// </summary>
        public bool CanUpgradeStructureBoost(UserStructureBoostObject userStructureBoostObject)
        {
            if (userStructureBoostObject.TotalRating == userStructureBoostObject.MaxBoostRating)
            {
                return false;
            }

            return true;
        }

        public bool CanUpgradeStructureBoostType(UserStructureBoostObject userStructureBoostObject)
        {
            bool canUpgrade = false;
            // Matches on StructureId alone and takes the first definition of any boost type, then
            // compares this boost's rating with that definition's BoostCount.
            StructureBoost structureBoost = StructureBoostList.FirstOrDefault(x => x.StructureId == userStructureBoostObject.StructureId) ;
           

            if (userStructureBoostObject.BoostRating == structureBoost.BoostCount)
            {
               canUpgrade = true;
            }

            return canUpgrade;
        }

        /// <summary>
        /// A rating of 0 jumps straight to the start rating, and any other rating goes up by one:
        /// (0, 3) gives 3 and (3, 3) gives 4.
        /// </summary>
        private int GetUserStructureBoostNextRating (int currentBoostRating, int startBoostRating)
        {
            if (currentBoostRating == 0)
            {
                currentBoostRating = startBoostRating;
            }
            else
            {
                currentBoostRating = currentBoostRating + 1;
            }

            return  currentBoostRating;
        }

        public int GetStructureBoostStartBoostRating (UserStructureObject userStructureObject)
        {
           // Reads the first definition for the structure with no null check, so at least one
           // StructureBoost must exist for that StructureId.
           return StructureBoostList.FirstOrDefault(x=>x.StructureId == userStructureObject.StructureId).StartBoostRating;
        }
        /// <summary>
        /// Reads ratings from the boost view objects. UpgradeStructureBoost calls it before
        /// changing the rating, so it returns the total as it was before the upgrade.
        /// </summary>
        protected int GetStructureBoostTotalRating (UserStructureBoost userStructureBoost)
        {
            int totalRating = 0;
            IEnumerable<UserStructureBoostObject> userStructureBoostObjectList = UserStructureBoostObjectList.Where(x => x.StructureId == userStructureBoost.StructureId);
            foreach (UserStructureBoostObject userStructureBoostObject in userStructureBoostObjectList)
            {
                totalRating = totalRating + userStructureBoostObject.BoostRating;
            }

            return totalRating;
        }

        protected string GetStructureBoostDescription (StructureBoost structureBoost, float boostMultiplier)
        {
            string description = string.Empty;

            // Only the sign depends on the boost type: coin and xp add, speed_up subtracts, and
            // any other type gets no sign.
            switch (structureBoost.BoostType)
            {
                    case "coin":
                        description = "+";
                        break;
                    case "speed_up":
                        description = "-";
                        break;
                    case "xp":
                        description = "+";
                        break;

            }

            // The multiplier is shown as a percentage: 0.25 on a coin boost gives "+25%", and 0.25
            // on speed_up gives "-25%".
            description = string.Format ("{0}{1}%", description, boostMultiplier * 100);
            return description;
        }

        /// <summary>
        /// Gets the boost row for this structure and type, or creates one at rating 0 if none
        /// exists yet.
        /// </summary>
        protected UserStructureBoost GetUserStructureBoostByBoostType(UserStructureObject userStructureObject , string boostType)
        {
           
            UserStructureBoost userStructureBoost =  UserStructureBoostList.FirstOrDefault(x => x.StructureId == userStructureObject.StructureId && x.BoostType == boostType);
            if (userStructureBoost == null)
            {
                userStructureBoost = CreateUserStructureBoost(userStructureObject.StructureId, boostType);
                // Adds the new row to the cache, so a second call for the same pair finds it
                // instead of creating another row.
                UserStructureBoostList.Add(userStructureBoost);

            }

            return userStructureBoost;
        }
            
        public void UpgradeStructureBoost (UserStructureBoostObject userStructureBoostObject)
        {
                // Looks up the stored row by id. A boost object whose id has no row in the cache
                // would make the next lines throw.
                UserStructureBoost userStructureBoost = UserStructureBoostList.FirstOrDefault(x => x.UserStructureBoostId == userStructureBoostObject.UserStructureBoostId);

                // The total is taken before the increment, so the item cost depends on the old
                // total. Example: StartBoostRating 1 and old total 2 charge the requirements for
                // rating 3.
                int totalRating = GetStructureBoostTotalRating (userStructureBoost);
                userStructureBoost.BoostRating = userStructureBoost.BoostRating + 1;
                userStructureBoost.Save();

                // Only requirements with a non-zero quantity come back, so nothing is spent for
                // zero entries.
                foreach (ItemRequirementObject itemRequirementObject in GetStructureBoostItemRequirement (userStructureBoostObject.StartBoostRating + totalRating))
                {
                       SpendItem (itemRequirementObject.UserItemObject.ItemId ,itemRequirementObject.RequireQuantity);
                       
                }

                // Must run before FinishStructureBoostAction, because the sell coin, craft period
                // and XP helpers read BoostMultiplier from UserStructureBoostObjectList. The
                // return value is not used; the update works by changing the existing object in
                // place.
                UpdateUserStructureBoostObject (userStructureBoost);

                FinishStructureBoostAction (userStructureBoostObject);

                UpdateAchievementProgress ("upgrade", "factory", 0, false);

        }

        /// <summary>
        /// Passes the boost rating to GetItemRequirementList for the "boost" requirements and
        /// leaves out entries that need zero items, so callers only show or spend real costs.
        /// </summary>
        public List<ItemRequirementObject> GetStructureBoostItemRequirement (int boostRating)
        {
                List <ItemRequirementObject> requirementList = new List<ItemRequirementObject>();

                foreach (ItemRequirementObject itemRequirementObject in GetItemRequirementList ("boost", 0, boostRating))
                {
                    if (itemRequirementObject.RequireQuantity == 0)
                    {
                        continue;
                    }

                    requirementList.Add (itemRequirementObject);
                }

                return requirementList;

        }

        /// <summary>
        /// Recomputes the values a boost affects for one structure: SellCoin for that structure's
        /// user items, and CraftPeriod and EarnXp for its craft recipes.
        /// </summary>
        public void FinishStructureBoostAction (UserStructureBoostObject userStructureBoostObject)
        {
                IEnumerable<UserItemObject> userItemObjectList = UserItemObjectList.Where(x => x.StructureId == userStructureBoostObject.StructureId);
                foreach (UserItemObject userItemObject in userItemObjectList)
                {
                    // update new sell coin amount
                    userItemObject.SellCoin = GetStructureBoostSellCoin (userItemObject);
                }

                IEnumerable<ItemCraftRecipeObject> itemCraftRecipeObjectList = ItemCraftRecipeObjectList.Where (x => x.StructureId == userStructureBoostObject.StructureId);

                foreach (ItemCraftRecipeObject itemCraftRecipeObject in itemCraftRecipeObjectList)
                {
                    // update new craft period
                    itemCraftRecipeObject.CraftPeriod = GetStructureBoostCraftPeriod (itemCraftRecipeObject);
                    // XP is scaled by the recipe's output quantity through
                    // GetStructureBoostSellXp.
                    itemCraftRecipeObject.EarnXp = GetStructureBoostSellXp (itemCraftRecipeObject.UserItemObject, itemCraftRecipeObject.Quantity);
                }
        }

        /// <summary>
        /// Without a speed_up boost the recipe's own period is returned unchanged. That branch
        /// reads itemCraftRecipe with no null check, so a recipe must exist there.
        /// </summary>
        public int GetStructureBoostCraftPeriod (ItemCraftRecipeObject itemCraftRecipeObject)
        {
                ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(itemCraftRecipeObject.ItemCraftRecipeId);
                UserStructureBoostObject userStructureBoostObject = UserStructureBoostObjectList.FirstOrDefault(x => x.StructureId == itemCraftRecipeObject.StructureId && x.BoostType == "speed_up");
                if (userStructureBoostObject != null)
                {
                        if (itemCraftRecipe != null)
                        {
                                // Shortens the base period and rounds up: 100 with a multiplier of
                                // 0.15 gives 85, and 10 with 0.15 gives 8.5, which rounds up to 9.
                                return (int)Math.Ceiling(itemCraftRecipe.CraftPeriod * (1 - userStructureBoostObject.BoostMultiplier));
                        }
                        else 
                        {
                                return 0;
                        }
                }
                else
                {
                        return  itemCraftRecipe.CraftPeriod;
                }

        }

        /// <summary>
        /// Same reduction applied to a period supplied by the caller. A speed_up boost at rating 0
        /// has multiplier 0 and leaves the period unchanged.
        /// </summary>
        public int GetStructureBoostCraftPeriod (UserStructureObject userStructureObject, int craftPeriod)
        {

                UserStructureBoostObject userStructureBoostObject = UserStructureBoostObjectList.FirstOrDefault(x => x.StructureId == userStructureObject.StructureId && x.BoostType == "speed_up");

                if (userStructureBoostObject != null)
                {

                        // Rounding up means a partial second still counts: 7 with a multiplier of
                        // 0.5 gives 3.5, which becomes 4.
                        return (int)Math.Ceiling(craftPeriod * (1 - userStructureBoostObject.BoostMultiplier));

                }
                else
                {
                        return craftPeriod;
                }

        }
        /// <summary>
        /// XP for selling an item, raised by the structure's xp boost when one exists.
        /// </summary>
        public int GetStructureBoostSellXp(UserItemObject userItemObject, int quantity = 1)
        {
                Item item = GetItem(userItemObject.ItemId);

                UserStructureBoostObject userStructureBoostObject = UserStructureBoostObjectList.FirstOrDefault(x => x.StructureId == userItemObject.StructureId && x.BoostType == "xp");
                if (userStructureBoostObject != null)
                {
                        // Rounds up per unit before multiplying by quantity: SellXp 5 with a
                        // multiplier of 0.1 gives 5.5, which rounds to 6, and a quantity of 3 then
                        // gives 18, not the 17 that rounding 16.5 would give.
                        return (int)Math.Ceiling(item.SellXp * (1 + userStructureBoostObject.BoostMultiplier)) * quantity;
                }
                else
                {
                        return item.SellXp * quantity;
                }

        }

        /// <summary>
        /// Coin for selling an item, raised by the structure's coin boost. It uses the same
        /// per-unit rounding as the XP version.
        /// </summary>
        public int GetStructureBoostSellCoin(UserItemObject userItemObject, int quantity = 1)
        {
                Item item = GetItem(userItemObject.ItemId);
                UserStructureBoostObject userStructureBoostObject = UserStructureBoostObjectList.FirstOrDefault(x => x.StructureId == userItemObject.StructureId && x.BoostType == "coin");
                if (userStructureBoostObject != null)
                {
                        // SellCoin 10 with a multiplier of 0.25 gives 12.5, which rounds up to 13
                        // per unit before the quantity is applied.
                        return (int)Math.Ceiling(item.SellCoin * (1 + userStructureBoostObject.BoostMultiplier)) * quantity;
                }
                else
                {
                        return item.SellCoin * quantity;
                }

        }

        public EventObject<UserTileGroupUnlockedEventArgs> UserTileGroupUnlocked 
        {
            get 
            {
                // Creates the event object on first access and then returns the same instance each
                // time.
                return _UserTileGroupUnlocked ?? (_UserTileGroupUnlocked = new EventObject<UserTileGroupUnlockedEventArgs>());
            }
        }

        /// <summary>
        /// Reads the whole UserTile table once and keeps it as a List.
        /// </summary>
        [Preload]
        protected IEnumerable<UserTile> UserTileList 
        {
            get 
            {
                if (_UserTileList == null)
                {
                    List<UserTile> userTileList = Connection.Table<UserTile>().ToList();
                    _UserTileList = new List<UserTile>(userTileList);
                }

                return _UserTileList;
            }
        }

        /// <summary>
        /// Linear search that returns null for an unknown id.
        /// </summary>
        protected UserTile GetUserTile(int userTileId)
        {
            return UserTileList.FirstOrDefault(x => x.UserTileId == userTileId);
        }
        /// <summary>
        /// Linear search that returns null when no tile sits at that row and column.
        /// </summary>
        protected UserTile GetUserTileByRowColumn(int row, int column)
        {
            return UserTileList.FirstOrDefault(x => x.Row == row && x.Column == column);
        }

        /// <summary>
        /// Groups the cached tiles by TileGroupId once. Tiles added to _UserTileList later only
        /// show up here if this cache field is reset.
        /// </summary>
        [Preload]
        protected Dictionary<int, IList<UserTile>> TileGroupIdToUserTileDictionary 
        {
            get 
            {
                if (_TileGroupIdToUserTileDictionary == null)
                {
                    _TileGroupIdToUserTileDictionary = new Dictionary<int, IList<UserTile>>();

                    foreach (UserTile userTile in UserTileList)
                    {
                        IList<UserTile> userTileList;

                        // The first tile of a group creates that group's list, and later tiles of
                        // the same group are added to it.
                        if (!_TileGroupIdToUserTileDictionary.TryGetValue(userTile.TileGroupId, out userTileList))
                        {
                            _TileGroupIdToUserTileDictionary[userTile.TileGroupId] = userTileList = new List<UserTile>();
                        }

                        userTileList.Add(userTile);
                    }
                }

                return _TileGroupIdToUserTileDictionary;
            }
        }

        /// <summary>
        /// Returns an empty list for a group with no tiles instead of null. For known groups it
        /// returns the cached list itself.
        /// </summary>
        public IEnumerable<UserTile> GetUserTileListByTileGroupId(int tileGroupId)
        {
            IList<UserTile> userTileList;
            if(TileGroupIdToUserTileDictionary.TryGetValue(tileGroupId, out userTileList))
            {
                return userTileList;
            }
            else
            {
                return new List<UserTile>();
            }
        }

        /// <summary>
        /// On first read it loads every tile group and sets Visible on each unlocked group that
        /// appears in an adjacency pair, and on any locked group next to an unlocked one. Example:
        /// for pair (1, 2) with only group 1 unlocked, both become visible; a pair where both
        /// groups are locked changes nothing.
        /// </summary>
        [Preload]
        protected IEnumerable<TileGroup> TileGroupList
        {
            get
            {
                if (_TileGroupList == null)
                {
                    // The field is assigned before the loop on purpose. GetTileGroup goes through
                    // TileGroupDictionary, which builds itself from this property; with the field
                    // already set, that call returns the list instead of starting this loading
                    // block again.
                    _TileGroupList = Connection.Table<TileGroup>().ToList();


                   // A HashSet, so a group that appears in several pairs is counted once.
                   HashSet<TileGroup> visibleTileGroupList = new HashSet<TileGroup>();


                   // check adjacent group exist 
                    foreach (AdjacentTileGroup adjacentTileGroup in AdjacentTileGroupList)
                    {
                        UserTileGroup tileGroup1 = GetUserTileGroup(adjacentTileGroup.TileGroup1Id);
                        UserTileGroup tileGroup2 = GetUserTileGroup(adjacentTileGroup.TileGroup2Id);
                        // A group counts as unlocked when GetUserTileGroup finds a UserTileGroup
                        // for its id.
                        if (tileGroup1 != null)
                        {
                            visibleTileGroupList.Add(GetTileGroup(tileGroup1.TileGroupId));

                            if (tileGroup2 == null)
                            {
                                // add new tile group not exist

                                visibleTileGroupList.Add(GetTileGroup(adjacentTileGroup.TileGroup2Id));
                            }
                        }

                        if (tileGroup2 != null)
                        {
                            visibleTileGroupList.Add(GetTileGroup(tileGroup2.TileGroupId));

                            if (tileGroup1 == null)
                            {
                                // add new tile group not exist

                                visibleTileGroupList.Add(GetTileGroup(adjacentTileGroup.TileGroup1Id));
                            }

                        }
                    }

                    // set tile group visible
                    foreach (TileGroup visibleTileGroup in visibleTileGroupList )
                    {
                        // The dictionary holds the same TileGroup instances as _TileGroupList, so
                        // setting Visible here updates the cached list.
                        visibleTileGroup.Visible = true;
                    }

                }

                return _TileGroupList;
            }
        }


        [Preload]
        protected Dictionary<int, TileGroup> TileGroupDictionary
        {
            get
            {
                if (_TileGroupDictionary == null)
                {
                    // Keyed by TileGroupId. ToDictionary throws if two groups share an id.
                    _TileGroupDictionary = TileGroupList.ToDictionary(x => x.TileGroupId);

                }
                return _TileGroupDictionary;
            }
        }

        protected TileGroup GetTileGroup(int TileGroupId)
        {
            // The indexer throws KeyNotFoundException for an unknown id, while GetUserTileGroup
            // returns null in that case.
            return TileGroupDictionary [TileGroupId];
        }

        protected TileGroup GetTileGroup(float positionX, float positionZ)
        {
            // Compares positions with exact float equality, so the coordinates must match the
            // stored values exactly.
            return TileGroupList.FirstOrDefault(x => x.PositionX == positionX && x.PositionZ == positionZ);
        }

        public List<UserStructureObject> GetLockedUserStructureObjectByTileGroupId (int TileGroupId)
        {
            // Structures with UserStructureId 0 are treated as locked, meaning they are listed for
            // the group but have no user row yet.
            return UserStructureObjectList.Where(x => x.UserStructureId == 0 && x.TileGroupId == TileGroupId).ToList();
        }

        public ObservableCollection<UserTileGroupObject> UserTileGroupObjectList
        {
            get 
            {
                if (_UserTileGroupObjectList == null)
                {
                    // Builds one object per tile group on first access. IsUnlocked and
                    // HasEnoughCoin are copied at that moment and are not recomputed here later.
                    _UserTileGroupObjectList = new ObservableCollection<UserTileGroupObject>(TileGroupList.Select(x => CreateUserTileGroupObject (x)));
                }

                return _UserTileGroupObjectList;
            }
        }

        public UserTileGroupObject CreateUserTileGroupObject (TileGroup tileGroup)
        {
            UserTileGroup userTileGroup = GetUserTileGroup(tileGroup.TileGroupId);
            UserTileGroupObject userTileGroupObject = new UserTileGroupObject
            {
                IsUnlocked = userTileGroup == null ? false : true,
                TileGroupId = tileGroup.TileGroupId,
                UnlockLevel = tileGroup.UnlockLevel,
                Available = tileGroup.Available,
                UnlockCoin = tileGroup.UnlockCoin,
                HasEnoughCoin = UserDataObject.UserCoin >= tileGroup.UnlockCoin,
                EarnXp = tileGroup.EarnXp,
                PositionX = tileGroup.PositionX,
                PositionZ = tileGroup.PositionZ,
            };

            return userTileGroupObject;

        }

        public UserTileGroupObject GetUserTileGroupObject (int tileGroupId)
        {
            // Prefers the object in the shared collection so callers get the same instance the
            // collection holds.
            UserTileGroupObject userTileGroupObject = UserTileGroupObjectList.FirstOrDefault(x => x.TileGroupId == tileGroupId);
            if (userTileGroupObject == null)
            {
                // The fallback object is not added to UserTileGroupObjectList. GetTileGroup throws
                // for an id with no tile group.
                userTileGroupObject = CreateUserTileGroupObject(GetTileGroup (tileGroupId));
            }

            return userTileGroupObject;
        }

        /// <summary>
        /// Reads the UserTileGroup table once into an ObservableCollection.
        /// </summary>
        [Preload]
        protected ObservableCollection<UserTileGroup> UserTileGroupList 
        {
            get 
            {
                if (_UserTileGroupList == null)
                {
                    List<UserTileGroup> userTileGroup = Connection.Table<UserTileGroup>().ToList();
                    _UserTileGroupList = new ObservableCollection<UserTileGroup>(userTileGroup);
                }

                return _UserTileGroupList;
            }
        }

        /// <summary>
        /// Built once from UserTileGroupList and keyed by TileGroupId; duplicate ids make
        /// ToDictionary throw. Later changes to the collection do not reach this dictionary by
        /// themselves.
        /// </summary>
        [Preload]
        protected Dictionary<int , UserTileGroup> UserTileGroupDictionary 
        {
            get 
            {
                if (_UserTileGroupDictioanry == null)
                {
                    _UserTileGroupDictioanry = UserTileGroupList.ToDictionary(x=>x.TileGroupId);
                }

                return _UserTileGroupDictioanry;
            }
        }

        /// <summary>
        /// Returns null for a group the user has not unlocked. The visibility pass and
        /// CreateUserTileGroupObject rely on that null to tell locked groups from unlocked ones.
        /// </summary>
        protected UserTileGroup GetUserTileGroup(int TileGroupId)
        {
            UserTileGroup userTileGroup;
            if (UserTileGroupDictionary.TryGetValue(TileGroupId, out userTileGroup))
            {
                return userTileGroup;
            }
            else
            {
                return null;
            }
        }

        public bool CanUnlockUserTileGroup(UserTileGroupObject userTileGroupObject)
        {
            ActionFailReason actionFailReason;
            // Calls the overload that reports a failure reason and ignores the reason, returning
            // only the yes-or-no answer.
            return CanUnlockUserTileGroup(userTileGroupObject, out actionFailReason);

        }
    }
}
