/*
 * Reads game configuration from the SQLite Connection and caches it: structures of every kind,
 * their ratings, build-count rows and repair rows. Each list property loads its table on first
 * access and keeps the list in a private field, so later reads and lookups use memory and skip the
 * database. Reading StructureList also builds StructureDictionary, which GetStructure(int) uses
 * once it exists. The level-up helper joins rating rows, structures and items into entries added
 * to LevelUpPanelUnlockItemObjectList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Models.DB;
using SQLite;
using UnityEngine;
using Random = System.Random;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region Properties

        /// <summary>
        /// Loads and merges seventeen typed tables into one Structure list on first access;
        /// ToDictionary throws ArgumentException if two loaded rows share a StructureId.
        /// </summary>
        [Preload]
        public IEnumerable<Structure> StructureList {
            get 
            { 
                if (_StructureList == null)
                {
                    // Each query keeps only rows whose StructureType text matches its table, so a
                    // row typed differently in its own table is left out of the merged list.
                    _StructureList = 
                        (from x in Connection.Table<House>() where x.StructureType == "house" select x).Cast<Structure>().Union(
                        (from x in Connection.Table<Storage>() where x.StructureType == "storage" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<SpecialWineStorage>() where x.StructureType == "special_wine_storage" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Resource>() where x.StructureType == "resource" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Factory>() where x.StructureType == "factory" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<SpecialWineFactory>() where x.StructureType == "special_wine_factory" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<ServingSpot>() where x.StructureType == "serving_spot" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Facility>() where x.StructureType == "facility" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Decoration>() where x.StructureType == "decoration" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Obstacle>() where x.StructureType == "obstacle" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<OrderBoard>() where x.StructureType == "order_board" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Fetcher>() where x.StructureType == "fetcher" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<Adventure>() where x.StructureType == "adventure" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<PetHouse>() where x.StructureType == "pet_house" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<VehicleStop>() where x.StructureType == "vehicle_stop" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<SpecialWineTable>() where x.StructureType == "special_wine_table" select x).Cast<Structure>()).Union(
                        (from x in Connection.Table<TreasureBox>() where x.StructureType == "treasure_box" select x).Cast<Structure>()).ToList();
                    // Built only here, together with the cached list, so the dictionary stays null
                    // until StructureList has been read once.
                    StructureDictionary = _StructureList.ToDictionary(x => x.StructureId);
                }

                return _StructureList;
            }

        }
        /// <summary>
        /// On the first call the dictionary is null, so reading StructureList loads both caches and
        /// then does a linear search; later calls use the dictionary. An unknown id throws in both
        /// cases (InvalidOperationException or KeyNotFoundException).
        /// </summary>
        public Structure GetStructure(int structureId)
        {
            return StructureDictionary == null ? 
                StructureList.First(x => x.StructureId == structureId) : 
                StructureDictionary[structureId];
        }

        public Structure GetStructure(string name)
        {
            // Uses an ordinal, case-sensitive comparison and throws if no structure has that name.
            return StructureList.First(x => x.StructureName.Equals(name));
        }

        /// <summary>
        /// Picks a random structure of the type that passes HasUserStructure(id, 1, true); ordering
        /// by a fresh random key per element shuffles the candidates, and the result is null when
        /// none qualify.
        /// </summary>
        protected Structure GetDesireStructure(string structureType)
        {
            return StructureList
                .Where(x => x.StructureType == structureType && HasUserStructure(x.StructureId, 1, true))
                .OrderBy(x => Random.Next())
                .FirstOrDefault();
        }

        /// <summary>
        /// Filters and chooses in the same way as the single-argument overload.
        /// </summary>
        protected Structure GetDesireStructure(string structureType, string foodType)
        {
            return StructureList
                .Where(x => x.StructureType == structureType && HasUserStructure(x.StructureId, 1, true))
                .OrderBy(x => Random.Next())
                .FirstOrDefault();
        }

        public IEnumerable<Structure> GetLevelUnlockedStructure(int userLevel)
        {
            // Takes rating-1 rows whose UnlockLevel equals the level exactly. Evaluation is
            // deferred, and GetStructure throws if a rating row names a missing structure.
            return StructureRatingList.Where(x => x.Rating == 1 && x.UnlockLevel == userLevel).Select(x => GetStructure(x.StructureId));
        }
        /// <summary>
        /// Adds entries for items first, then for structures. Nothing clears the list here, so
        /// calling twice for a level adds duplicate entries.
        /// </summary>
        public void CheckLevelUnlockedStructureAndItem(int userLevel)
        {
            LevelUpPanelItemObject levelUpPanelItemObject;
            foreach (Item item in GetLevelUnlockedItem(userLevel))
            {
                    levelUpPanelItemObject = new LevelUpPanelItemObject()
                    {
                        ItemName = item.ItemName,
                        ItemIconPath= item.IconPath
                    };
                    LevelUpPanelUnlockItemObjectList.Add(levelUpPanelItemObject);
            }

            foreach (Structure structure in GetLevelUnlockedStructure(userLevel))
            {
                    levelUpPanelItemObject = new LevelUpPanelItemObject()
                    {
                        StructureIconPath = GetStructureRating(structure.StructureId,1).IconPath,
                        StructureName = structure.StructureName
                    };
                    LevelUpPanelUnlockItemObjectList.Add(levelUpPanelItemObject);
            }
        }
        #endregion


        #region StructureRatingList

        [Preload]
        public IEnumerable<StructureRating> StructureRatingList
        {
            get
            {
                if (_StructureRatingList == null)
                {
                    _StructureRatingList =
                        (from x in Connection.Table<StructureRating>() select x).ToList();
                }

                return _StructureRatingList;
            }
        }

        public StructureRating GetStructureRating(int structureId, int rating)
        {
            // Throws if the structure has no row at that rating.
            return StructureRatingList.First(x => x.StructureId == structureId && x.Rating == rating);
        }

        public int GetMaxStructureRating(int structureId)
        {
            // Counts rows and assumes ratings run 1..n without gaps: rows rated 1, 2 and 3 give a
            // maximum of 3.
            return StructureRatingList.Count(x => x.StructureId == structureId);
        }

        #endregion

        #region StructureBuildCountList

        [Preload]
        public IEnumerable<StructureBuildCount> StructureBuildCountList
        {
            get
            {
                if (_StructureBuildCountList == null)
                {
                    _StructureBuildCountList =
                        (from x in Connection.Table<StructureBuildCount>() select x).ToList();
                }

                return _StructureBuildCountList;
            }
        }

        public StructureBuildCount GetStructureBuildCount(int structureId, int buildCount = 0)
        {
            // By default this is the next build number: one more than the count from
            // GetUserStructureCount, e.g. 4 owned gives 5.
            int currentBuildCount = GetUserStructureCount(structureId, false) + 1;
            int structureMaxCount = GetStructureMaxCount(structureId);
            
            // A positive buildCount replaces that default.
            if (buildCount > 0)
            {
                currentBuildCount = buildCount;
            }
            // Clamps to the level-limited maximum: 5 with a maximum of 3 becomes 3. When the
            // maximum is 0 there is no clamp, and the lookup usually returns null.
            if (currentBuildCount > structureMaxCount && structureMaxCount > 0)
            {
                currentBuildCount = structureMaxCount;
            }
            return StructureBuildCountList.FirstOrDefault(x =>x.StructureId == structureId && x.Count == currentBuildCount);
        }
        public int GetStructureMaxCount(int structureId)
        {
            // Counts build-count rows already unlocked at the user's level: rows unlocking at 1, 5
            // and 10 give 2 at level 6.
            return StructureBuildCountList
                .Count(x => x.StructureId == structureId && x.UnlockLevel <= UserData.UserLevel);
        }

        #endregion

        #region StructureRepairList

        [Preload]
        public IEnumerable<StructureRepair> StructureRepairList
        {
            get
            {
                if (_StructureRepairList == null)
                {
                    _StructureRepairList =
                        (from x in Connection.Table<StructureRepair>() select x).ToList();
                }

                return _StructureRepairList;
            }
        }

        public StructureRepair GetStructureRepair(int structureId)
        {
            // Returns the first matching row, or null if the structure has no repair data.
            return StructureRepairList.FirstOrDefault(x => x.StructureId == structureId);
        }

        #endregion

    }
}
