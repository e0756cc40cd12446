/*
 * Works out what building, repairing and upgrading a structure costs and earns, checks whether the
 * player can afford each action, and carries the action out against both the in-memory
 * UserStructureObject and its persisted UserStructure. Each action follows the same path. A Can*
 * method reports the first unmet requirement as an ActionFailReason. The action method spends coin
 * or gem and items inside TryRunInTransaction and raises UserStructureCurrencySpent. It then
 * either starts a timed action by writing matching timer fields to both copies, or calls the
 * Finish* method at once. Finish* methods set ActionType back to "idle", award XP, raise
 * UserStructureActionFinished, advance tutorials and call CommitDatabase.
 */
namespace BrineTor.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Cirrious.CrossCore.Core;
    using EvdaFen;
    using EvdaFen.Data;
    using BrineTor.Models;
    using BrineTor.Models.DB;
    using UnityEngine;

    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region Methods - Get

        /// <summary>
        /// Lists catalog structures for the build menu, described at rating 1 with their build
        /// costs. The filter has three cases: isSpecial false gives non-special structures of
        /// structureType; isSpecial true with an empty structureType gives every special structure
        /// of any type; isSpecial true with a type gives only the special structures of that type.
        /// For example, ("factory", true) returns special factories only, and ("factory", false)
        /// returns ordinary factories only.
        /// </summary>
        public List<StructureStatusObject> GetBuildStructureStatusObjectList(string structureType, bool isSpecial = false)
        {
            List<StructureStatusObject> ret = new List<StructureStatusObject>();
            // This default filter is computed first and is then replaced in either special case
            // below.
            List<Structure> structureList = this.StructureList.Where(x => x.StructureType == structureType && !x.IsSpecial).ToList();
            if(isSpecial && string.IsNullOrEmpty(structureType))
            {
                structureList = this.StructureList.Where(x => x.IsSpecial).ToList();
            }
            else if(isSpecial && !string.IsNullOrEmpty(structureType))
            {
                // isSpecial is known to be true on this branch, so this keeps only the special
                // structures of the requested type.
                structureList = this.StructureList.Where(x => x.StructureType == structureType && x.IsSpecial == isSpecial).ToList();
            }

            foreach (var structure in structureList)
            {
                // Both lookups describe building a new copy, so the rating is fixed at 1 rather
                // than taken from any existing structure.
                var structureBuildCount = this.GetStructureBuildCount(structure.StructureId);
                var structureRating = this.GetStructureRating(structure.StructureId, 1);
                // IsAnimalType and EarnGem depend on the structureType argument, not on each
                // structure's own type. In the all-specials case the argument is empty, so every
                // entry gets false and 0. LevelLocked is true when the user is below the unlock
                // level: level 4 against unlock 5 is locked, level 5 is not.
                var structureStatusObject = new StructureStatusObject {
                    StructureId = structure.StructureId,
                    StructureName = structure.StructureName,
                    StructureType = structure.StructureType,
                    Description = structure.Description,
                    IsAnimalType = structureType == "factory" ? (structure as Factory).IsAnimalType : false,
                    StructureCount = this.GetUserStructureCount(structure.StructureId, true),
                    StructureMaxCount = this.GetStructureMaxCount(structure.StructureId),
                    UnlockLevel = structureRating.UnlockLevel,
                    LevelLocked = UserData.UserLevel < structureRating.UnlockLevel,
                    RequireCoin = structureBuildCount.BuildCoin,
                    RequireGem = structureBuildCount.BuildGem,
                    RequirePeriod = structureBuildCount.BuildPeriod,
                    EarnXp = structureBuildCount.EarnXp,
                    EarnGem = structureType == "resource" ? (structure as Resource).EarnGem : 0,
                    Rating = structureRating.Rating,
                    IconPath = structureRating.IconPath,
                };
                ret.Add(structureStatusObject);
            }
            return ret;
        }

        /// <summary>
        /// Describes the repair of an owned structure. Display fields come from its current rating,
        /// and cost, period and XP come from the repair table. RequireGem is not assigned, because
        /// repair charges only coin.
        /// </summary>
        public StructureStatusObject GetRepairStructureStatusObject(UserStructureObject userStructureObject)
        {
            var structureRating = this.GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating);
            var structureRepair = this.GetStructureRepair(userStructureObject.StructureId);
            return new StructureStatusObject {
                StructureId = userStructureObject.StructureId,
                StructureName = userStructureObject.StructureName,
                StructureType = userStructureObject.StructureType,
                Description = userStructureObject.Description,
                IsAnimalType = userStructureObject.IsAnimalType,
                StructureCount = this.GetUserStructureCount(userStructureObject.StructureId, true),
                ResortCapacity = structureRating.ResortCapacity,
                UnlockLevel = structureRating.UnlockLevel,
                LevelLocked = UserData.UserLevel < structureRating.UnlockLevel,
                RequireCoin = structureRepair.RepairCoin,
                RequirePeriod = structureRepair.RepairPeriod,
                EarnXp = structureRepair.EarnXp,
                Rating = structureRating.Rating,
                IconPath = structureRating.IconPath,
            };
        }

        /// <summary>
        /// Describes an owned structure with build costs, taking rating data from the structure's
        /// current rating rather than from rating 1 as the list method does.
        /// </summary>
        public StructureStatusObject GetBuildStructureStatusObject(UserStructureObject userStructureObject)
        {
            var structureRating = GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating);
            var structureBuildCount = GetStructureBuildCount(userStructureObject.StructureId);
            return new StructureStatusObject {
                StructureId = userStructureObject.StructureId,
                StructureName = userStructureObject.StructureName,
                StructureType = userStructureObject.StructureType,
                Description = userStructureObject.Description,
                StructureCount = this.GetUserStructureCount(userStructureObject.StructureId, true),
                IsAnimalType = userStructureObject.IsAnimalType,
                ResortCapacity = structureRating.ResortCapacity,
                UnlockLevel = structureRating.UnlockLevel,
                LevelLocked = UserData.UserLevel < structureRating.UnlockLevel,
                RequireCoin = structureBuildCount.BuildCoin,
                RequireGem = structureBuildCount.BuildGem,
                RequirePeriod = structureBuildCount.BuildPeriod,
                EarnXp = structureBuildCount.EarnXp,
                Rating = structureRating.Rating,
                IconPath = structureRating.IconPath,
            };
        }

        /// <summary>
        /// Describes the next upgrade step, using costs, period and XP from the target rating's
        /// row.
        /// </summary>
        public StructureStatusObject GetUpgradeStructureStatusObject(UserStructureObject userStructureObject)
        {
            // Example: a structure at rating 2 shows rating 3's figures. At max rating it shows
            // its own current rating's figures, because no higher row is looked up.
            var toRating = userStructureObject.IsMaxRating ? userStructureObject.Rating : userStructureObject.Rating + 1;
            var structureRating = GetStructureRating(userStructureObject.StructureId, toRating);
            return new StructureStatusObject {
                StructureId = userStructureObject.StructureId,
                StructureName = userStructureObject.StructureName,
                StructureType = userStructureObject.StructureType,
                Description = userStructureObject.Description,
                IsAnimalType = userStructureObject.IsAnimalType,
                StructureCount = this.GetUserStructureCount(userStructureObject.StructureId, true),
                ResortCapacity = structureRating.ResortCapacity,
                UnlockLevel = structureRating.UnlockLevel,
                LevelLocked = UserData.UserLevel < structureRating.UnlockLevel,
                RequireCoin = structureRating.UpgradeCoin,
                RequireGem = structureRating.UpgradeGem,
                RequirePeriod = structureRating.UpgradePeriod,
                EarnXp = structureRating.EarnXp,
                Rating = structureRating.Rating,
                IconPath = structureRating.IconPath,
            };
            
        }

        #endregion

        #region Methods - Repair

        /// <summary>
        /// Convenience overload that discards the failure reason.
        /// </summary>
        public bool CanRepairStructure(UserStructureObject userStructureObject)
        {
            ActionFailReason reason;
            return this.CanRepairStructure(userStructureObject, out reason);
        }

        /// <summary>
        /// Checks in order: unlock level from the repair table, coin, then each required item. The
        /// method returns at the first failure, so although reason is combined with |=, it holds
        /// exactly one flag on false and None on true. Gem is never checked, which matches
        /// RepairUserStructure, which spends only coin.
        /// </summary>
        public bool CanRepairStructure(UserStructureObject userStructureObject, out ActionFailReason reason)
        {
            var structureRepair = this.GetStructureRepair(userStructureObject.StructureId);
            reason = ActionFailReason.None;
            if (UserData.UserLevel < structureRepair.UnlockLevel)
            {
                reason |= ActionFailReason.NotEnoughLevel;
                return false;
            }
            if (!this.CanSpendCoin(structureRepair.RepairCoin))
            {
                reason |= ActionFailReason.NotEnoughCoin;
                return false;
            }
            // The third argument is fixed at 1 for repair. Build passes the build count's Count
            // and upgrade passes the target rating.
            var itemRequirementList = this.GetItemRequirementList("repair", userStructureObject.StructureId, 1);
            foreach (var item in itemRequirementList)
            {
                if (!this.CanSpendItem(item.UserItemObject.ItemId, item.RequireQuantity))
                {
                    reason |= ActionFailReason.NotEnoughItem;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Spends the repair's coin and items and hands the structure to the worker queue instead
        /// of starting a timer directly. Spending here is unconditional; the affordability rules
        /// live in CanRepairStructure. Tutorial steps are advanced after the transaction block.
        /// </summary>
        public void RepairUserStructure(UserStructureObject userStructureObject)
        {
            this.TryRunInTransaction(() => {
                var structureRepair = this.GetStructureRepair(userStructureObject.StructureId);
                // When RepairCoin is 0, amount stays 0 and no currency-spent event is raised
                // below.
                var amount = 0;
                var currencyType = string.Empty;
                if (structureRepair.RepairCoin > 0)
                {
                    amount = structureRepair.RepairCoin;
                    currencyType = "coin";
                    this.SpendCoin(structureRepair.RepairCoin);
                }

                var itemRequirementList = this.GetItemRequirementList("repair", userStructureObject.StructureId, 1);
                foreach (var item in itemRequirementList)
                {
                    this.SpendItem(item.UserItemObject.ItemId, item.RequireQuantity);
                }
                if (amount > 0)
                {
                    this.RaiseEvent(this.UserStructureCurrencySpent, new UserStructureCurrencySpentEventArgs {
                                            UserStructureId = userStructureObject.UserStructureId,
                                            Amount = amount,
                                            CurrencyType = currencyType,
                                        });
                }
                // Queuing comes after all spending and the event, so the structure enters the
                // queue already paid for.
                this.AddToWorkerQueueList(userStructureObject);
            });
            // The first three repair tutorials are mutually exclusive, so at most one of them
            // advances.
            if (IsTutorialStarted("RepairHouse1"))
            {
                this.TutorialTransition("RepairHouse1");
            }
            else if (IsTutorialStarted("RepairStorage1"))
            {
                this.TutorialTransition("RepairStorage1");
            }
            else if (IsTutorialStarted("RepairBusStop1"))
            {
                this.TutorialTransition("RepairBusStop1");
            }

            // This check stands apart from the chain above, so the wine factory tutorial can
            // advance even when one of the other repair tutorials also did.
            if (IsTutorialStarted("RepairSpecialWineFactory1"))
            {
                this.TutorialTransition("RepairSpecialWineFactory1");
            }

        }

        /// <summary>
        /// Starts the repair timer by writing RepairPeriod into both the view object and the
        /// persisted row, so that each shows the same progress. RushGem is set only on the view
        /// object. The row is saved here, but unlike StartBuildAction this method does not call
        /// CommitDatabase.
        /// </summary>
        private void StartRepairAction(UserStructureObject userStructureObject)
        {
            var structureRepair = this.GetStructureRepair(userStructureObject.StructureId);
            // The chained assignment sets remaining and total time to the same period, so the
            // action starts at zero progress. For example, a 60-unit period gives 60/60.
            userStructureObject.RemainActionTime = userStructureObject.TotalActionTime = structureRepair.RepairPeriod;
            userStructureObject.ActionType = "repair";
            userStructureObject.RushGem = this.GetRushGem(userStructureObject.RemainActionTime);
            var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
            userStructure.RemainActionTime = userStructure.TotalActionTime = structureRepair.RepairPeriod;
            userStructure.ActionType = "repair";
            userStructure.Save();
        }

        /// <summary>
        /// Completes a repair. It returns both copies to "idle", grants the repair table's XP,
        /// raises UserStructureActionFinished with Rating 1 and logs the XP under "repair_" plus
        /// the structure name. Tutorial handling and CommitDatabase run after the transaction
        /// block, in that order.
        /// </summary>
        public void FinishRepairAction(UserStructureObject userStructureObject)
        {
            this.TryRunInTransaction(() => {
                var structure = this.GetStructure(userStructureObject.StructureId);
                var structureRepair = this.GetStructureRepair(userStructureObject.StructureId);
                userStructureObject.ActionType = "idle";
                var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
                userStructure.ActionType = "idle";
                userStructure.Save();
                this.UpdateUserVehicleObjectByUserStructureObject(userStructureObject);
                this.EarnXp(structureRepair.EarnXp);
                this.RaiseEvent(this.UserStructureActionFinished, new UserStructureActionFinishedEventArgs {
                                    UserStructureId = userStructureObject.UserStructureId,
                                    Rating = 1,
                                    EarnXp = structureRepair.EarnXp,
                                    StructureActionType = "repair",
                                });
                this.StatisticsService.LogUserEarnXp("structure", "repair", string.Format("repair_{0}", userStructureObject.StructureName), structureRepair.EarnXp);
            });
            // Only one tutorial in this chain is finished. The bus stop and wine factory steps
            // start named follow-up tutorials instead of the default next one.
            if (this.IsTutorialStarted("RepairHouse1"))
            {
                this.FinishTutorial("RepairHouse1");
                this.CheckStartTutorial();
            }
            else if (this.IsTutorialStarted("RepairStorage1"))
            {
                this.FinishTutorial("RepairStorage1");
                this.CheckStartTutorial();
            }
            else if (this.IsTutorialStarted("RepairBusStop1"))
            {
                this.FinishTutorial("RepairBusStop1");
                this.CheckStartTutorial("SpawnGuestBus1");
            }
            else if (this.IsTutorialStarted("RepairSpecialWineFactory1"))
            {
                this.FinishTutorial("RepairSpecialWineFactory1");
                this.CheckStartTutorial("FinishRepairSpecialWineFactory1");
            }
            CommitDatabase();
        }

        #endregion

        #region Methods - Build

        /// <summary>
        /// Places a placeholder structure the player is still positioning. It gets a temporary id
        /// from constructingId and ActionType "prebuild", and is added to the object list.
        /// BuildUserStructure later calls Create on it and re-keys it under its new id.
        /// </summary>
        public void PreBuildStructure(int structureId)
        {
            var userStructure = this.CreateUserStructure(structureId, 0f, 0f, 0);
            // Taking the current value and then decrementing gives each placeholder its own id. If
            // constructingId is N, this one gets N and the next gets N-1.
            userStructure.UserStructureId = this.constructingId;
            --this.constructingId;
            userStructure.ActionType = "prebuild";
            this.AddUserStructureObjectToList(userStructure);
            this.UserDataObject.HasPreBuildStructure = true;
        }

        /// <summary>
        /// Discards placeholder structures that are still in "prebuild" and have no worker assigned
        /// or pending. It removes them from both the entity list and the object list, then rolls
        /// back build tutorials the player had reached but not completed.
        /// </summary>
        public void RemovePreBuildStructure(bool checkTutorial = true)
        {
            // The ToList copy lets the loop remove entries from the same collection it is
            // filtering.
            foreach (var userStructureObject in this.UserStructureObjectList.Where(x => x.ActionType == "prebuild" && x.WorkerUserCharacterId == 0 && !x.IsWaitingWorker).ToList())
            {
                var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
                // When no persisted row exists for the id, only the view object is removed.
                if (userStructure != null)
                {
                    this.UserStructureList.Remove(userStructure);
                    userStructure.Remove();
                }
                this.RemoveUserStructureObjectFromList(userStructureObject);
            }
            // The flag is cleared even when some placeholders were kept because a worker was
            // already attached.
            this.UserDataObject.HasPreBuildStructure = false;
            if (checkTutorial)
            {
                // The player got past the build panel but did not confirm, so both steps are reset
                // and tutorials are checked again from the start.
                if (this.IsTutorialFinished("BuildPanel1") && !this.IsTutorialFinished("ConfirmBuild1"))
                {
                    this.ResetTutorial("BuildButton1");
                    this.ResetTutorial("BuildPanel1");
                    this.CheckStartTutorial();
                }
                // The chicken build tutorial restarts only when no chicken factory exists yet.
                if (this.IsTutorialFinished("BuildChickenPanel1") && this.GetUserStructureObject("factory", "Chicken") == null)
                {
                    this.ResetTutorial("BuildChickenButton1");
                    this.ResetTutorial("BuildChickenPanel1");
                    this.CheckStartTutorial("BuildChickenButton1");
                }
                // The serving spot tutorial restarts while at most one serving spot of that
                // structure id is counted. These three checks are independent, so more than one
                // rollback can happen in one call.
                if (this.IsTutorialFinished("BuildServingSpotPanel1") &&
                    this.GetUserStructureCount(this.GetUserStructureObject("serving_spot", string.Empty).StructureId, true) <= 1
                    )
                {
                    this.ResetTutorial("BuildServingSpotButton1");
                    this.ResetTutorial("BuildServingSpotTab1");
                    this.ResetTutorial("BuildServingSpotPanel1");
                    this.CheckStartTutorial("BuildServingSpotButton1");
                }
            }
        }

        public bool CanBuildStructure(UserStructureObject userStructureObject)
        {
            ActionFailReason reason;
            return this.CanBuildStructure(userStructureObject, out reason);
        }

        /// <summary>
        /// Checks in order: rating-1 unlock level, coin, gem, each required item, then a free
        /// worker. It stops at the first failure, so reason carries a single flag on false.
        /// Animal-type structures skip the worker check.
        /// </summary>
        public bool CanBuildStructure(UserStructureObject userStructureObject, out ActionFailReason reason)
        {
            var structureRating = this.GetStructureRating(userStructureObject.StructureId, 1);
            reason = ActionFailReason.None;
            if (UserData.UserLevel < structureRating.UnlockLevel)
            {
                reason |= ActionFailReason.NotEnoughLevel;
                return false;
            }
            var structureBuildCount = this.GetStructureBuildCount(userStructureObject.StructureId);
            if (!this.CanSpendCoin(structureBuildCount.BuildCoin))
            {
                reason |= ActionFailReason.NotEnoughCoin;
                return false;
            }
            // Both currencies are checked here, but BuildUserStructure spends at most one of them,
            // preferring coin.
            if (!this.CanSpendGem(structureBuildCount.BuildGem))
            {
                reason |= ActionFailReason.NotEnoughGem;
                return false;
            }
            // Item requirements are keyed by the build count's Count, unlike repair's fixed 1.
            var itemRequirementList = this.GetItemRequirementList("build", userStructureObject.StructureId, structureBuildCount.Count);
            foreach (var item in itemRequirementList)
            {
                if (!this.CanSpendItem(item.UserItemObject.ItemId, item.RequireQuantity))
                {
                    reason |= ActionFailReason.NotEnoughItem;
                    return false;
                }
            }
            // The test is for exactly 0 free workers, using AvailableWorkerCount, while search
            // uses AvailableActionWorkerCount.
            if (UserDataObject.AvailableWorkerCount == 0 && !userStructureObject.IsAnimalType)
            {
                reason |= ActionFailReason.NotEnoughWorker;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns a placeholder into a real structure. It persists and re-keys it, positions it,
        /// creates its spots, spends coin or gem plus items, and then starts or finishes the build
        /// inside the same transaction block. Afterwards it steers tutorials, clears
        /// HasPreBuildStructure, raises StructureBuilt and logs the build to analytics.
        /// </summary>
        public void BuildUserStructure(UserStructureObject userStructureObject, bool rush = false)
        {
            this.TryRunInTransaction(() => {
                var preBuildUserStructure = this.GetUserStructure(userStructureObject.UserStructureId);
                // The entry is removed under the placeholder id before Create and added back under
                // the id read after Create. The id is then copied to the view object, so the
                // dictionary and later lookups use the same key.
                this.UserStructureDictionary.Remove(preBuildUserStructure.UserStructureId);
                preBuildUserStructure.Create();
                this.UserStructureDictionary.Add(preBuildUserStructure.UserStructureId, preBuildUserStructure);
                userStructureObject.UserStructureId = preBuildUserStructure.UserStructureId;
                this.MoveUserStructure(userStructureObject);
                this.CreateUserStructureSpotForUserStructure(userStructureObject);

                var structureBuildCount = this.GetStructureBuildCount(userStructureObject.StructureId);
                var amount = 0;
                var currencyType = string.Empty;
                // Only one currency is charged. Example: BuildCoin 100 with BuildGem 5 spends 100
                // coin and no gem, while BuildCoin 0 with BuildGem 5 spends 5 gem.
                if (structureBuildCount.BuildCoin > 0)
                {
                    amount = structureBuildCount.BuildCoin;
                    currencyType = "coin";
                    this.SpendCoin(structureBuildCount.BuildCoin);
                }
                else if (structureBuildCount.BuildGem > 0)
                {
                    amount = structureBuildCount.BuildGem;
                    currencyType = "gem";
                    this.SpendGem(structureBuildCount.BuildGem);
                }

                var itemRequirementList = this.GetItemRequirementList("build", userStructureObject.StructureId, structureBuildCount.Count);
                foreach (var item in itemRequirementList)
                {
                    this.SpendItem(item.UserItemObject.ItemId, item.RequireQuantity);
                }
                if (amount > 0)
                {
                    this.RaiseEvent(this.UserStructureCurrencySpent, new UserStructureCurrencySpentEventArgs {
                                    UserStructureId = userStructureObject.UserStructureId,
                                    Amount = amount,
                                    CurrencyType = currencyType,
                                });
                }

                // A zero BuildPeriod completes the build immediately, inside the same transaction
                // block as the spending.
                if (structureBuildCount.BuildPeriod > 0)
                {
                    this.StartBuildAction(userStructureObject);
                }
                else
                {
                    this.FinishBuildAction(userStructureObject);
                }
            });

            // If ConfirmBuild1 has neither started nor finished, the default next tutorial is
            // checked. Otherwise, once the chicken panel step is done and OpenFeedMaker1 is not,
            // that tutorial is started by name.
            if (!this.IsTutorialStarted("ConfirmBuild1") && !this.IsTutorialFinished("ConfirmBuild1"))
            {
                this.CheckStartTutorial();
            }
            else if (this.IsTutorialFinished("BuildChickenPanel1") && !this.IsTutorialFinished("OpenFeedMaker1"))
            {
                this.CheckStartTutorial("OpenFeedMaker1");
            }
            this.UserDataObject.HasPreBuildStructure = false;
            this.RaiseEvent(this.StructureBuilt, new StructureBuiltEventArgs { StructureId = userStructureObject.StructureId });
            this.GoogleAnalytics.LogEvent("Build", userStructureObject.StructureType, userStructureObject.StructureName);
        }

        /// <summary>
        /// Starts the build timer on both copies, as StartRepairAction does for repairs. It also
        /// calls CommitDatabase and plays the construction sound.
        /// </summary>
        private void StartBuildAction(UserStructureObject userStructureObject)
        {
            var structureBuildCount = this.GetStructureBuildCount(userStructureObject.StructureId);
            userStructureObject.RemainActionTime = userStructureObject.TotalActionTime = structureBuildCount.BuildPeriod;
            userStructureObject.ActionType = "build";
            userStructureObject.RushGem = this.GetRushGem(userStructureObject.RemainActionTime);
            var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
            userStructure.RemainActionTime = userStructure.TotalActionTime = structureBuildCount.BuildPeriod;
            userStructure.ActionType = "build";
            userStructure.Save();
            CommitDatabase();
            this.PlayAudio("sfx_construction");
        }

        /// <summary>
        /// Completes a build. It returns both copies to "idle" and creates factory slots for
        /// factories. It grants the XP of the structure's current rating and raises
        /// UserStructureActionFinished with Rating 1. It refreshes the serving spot count for
        /// serving spots and updates build achievements.
        /// </summary>
        public void FinishBuildAction(UserStructureObject userStructureObject)
        {
            this.TryRunInTransaction(() => {
                var structure = this.GetStructure(userStructureObject.StructureId);
                var structureRating = this.GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating);
                var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
                userStructureObject.ActionType = "idle";
                userStructure.ActionType = "idle";
                userStructure.Save();
                if (userStructureObject.StructureType == "factory")
                {
                    this.CreateUserFactorySlotForUserStructure(userStructure);
                }
                this.EarnXp(structureRating.EarnXp);
                this.RaiseEvent(this.UserStructureActionFinished, new UserStructureActionFinishedEventArgs {
                                    UserStructureId = userStructureObject.UserStructureId,
                                    Rating = 1,
                                    EarnXp = structureRating.EarnXp,
                                    StructureActionType = "build",
                                });
                if (userStructureObject.StructureType == "serving_spot")
                {
                    this.UpdateServiceSpotCount();
                }
                this.StatisticsService.LogUserEarnXp("structure", "build", string.Format("build_{0}", structure.StructureName), structureRating.EarnXp);
                // The two branches cover both values of IsAnimalType. Animal structures count
                // toward "animal" instead of their structure type.
                if (!userStructureObject.IsAnimalType)
                {
                    this.UpdateAchievementProgress("build", userStructureObject.StructureType);
                }
                else if (userStructureObject.IsAnimalType)
                {
                    this.UpdateAchievementProgress("build", "animal");
                }
            });
            // Tutorial handling runs after the transaction block, and CommitDatabase comes last.
            if (this.IsTutorialStarted("FinishBuild1"))
            {
                this.FinishTutorial("FinishBuild1");
                this.CheckStartTutorial();
            }
            CommitDatabase();
        }

        #endregion

        #region Methods - Upgrade

        public bool CanUpgradeUserStructure(UserStructureObject userStructureObject)
        {
            ActionFailReason reason;
            return this.CanUpgradeUserStructure(userStructureObject, out reason);
        }

        /// <summary>
        /// Checks max rating first, then unlock level, coin, gem and items, all taken from the next
        /// rating's row. The row is looked up before the max check, but at max rating the method
        /// returns MaxRating without reading it. Only the first failure is reported.
        /// </summary>
        public bool CanUpgradeUserStructure(UserStructureObject userStructureObject, out ActionFailReason reason)
        {
            var structureRating = this.GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating + 1);
            reason = ActionFailReason.None;
            if (userStructureObject.IsMaxRating)
            {
                reason |= ActionFailReason.MaxRating;
                return false;
            }
            if (structureRating.UnlockLevel > this.UserDataObject.UserLevel)
            {
                reason |= ActionFailReason.NotEnoughLevel;
                return false;
            }
            if (!this.CanSpendCoin(structureRating.UpgradeCoin))
            {
                reason |= ActionFailReason.NotEnoughCoin;
                return false;
            }
            if (!this.CanSpendGem(structureRating.UpgradeGem))
            {
                reason |= ActionFailReason.NotEnoughGem;
                return false;
            }
            // Items are keyed by the target rating. For example, going from 2 to 3 uses
            // requirement key 3.
            var itemRequirementList = this.GetItemRequirementList("upgrade", userStructureObject.StructureId, userStructureObject.Rating + 1);
            foreach (var item in itemRequirementList)
            {
                if (!this.CanSpendItem(item.UserItemObject.ItemId, item.RequireQuantity))
                {
                    reason |= ActionFailReason.NotEnoughItem;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pays for an upgrade to the next rating and then starts or finishes it. The target
        /// rating's row and the starting rating text are captured before any change. The analytics
        /// label reads the rating after start or finish. An instant upgrade from 2 logs "2-&gt;3";
        /// a timed one logs "2-&gt;2", because the rating only rises when FinishUpgradeAction runs.
        /// </summary>
        public void UpgradeUserStructure(UserStructureObject userStructureObject)
        {
            var fromRating = userStructureObject.Rating.ToString();
            var structureRating = this.GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating + 1);
            this.TryRunInTransaction(() => {
                var amount = 0;
                var currencyType = string.Empty;
                // As in BuildUserStructure, coin is charged if set, and otherwise gem. The two are
                // never both charged.
                if (structureRating.UpgradeCoin > 0)
                {
                    amount = structureRating.UpgradeCoin;
                    currencyType = "coin";
                    this.SpendCoin(structureRating.UpgradeCoin);
                }
                else if (structureRating.UpgradeGem > 0)
                {
                    amount = structureRating.UpgradeGem;
                    currencyType = "gem";
                    this.SpendGem(structureRating.UpgradeGem);
                }
                var itemRequirementList = this.GetItemRequirementList("upgrade", userStructureObject.StructureId, userStructureObject.Rating + 1);
                foreach (var item in itemRequirementList)
                {
                    this.SpendItem(item.UserItemObject.ItemId, item.RequireQuantity);
                }

                // The currency event and both spend logs are skipped for upgrades that cost no
                // coin or gem. Item spending above still happens.
                if (amount > 0)
                {
                    this.RaiseEvent(this.UserStructureCurrencySpent, new UserStructureCurrencySpentEventArgs {
                                    UserStructureId = userStructureObject.UserStructureId,
                                    Amount = amount,
                                    CurrencyType = currencyType,
                                });
                    var itemId = string.Format("upgrade_for_{0}", userStructureObject.StructureName);
                    this.StatisticsService.LogIapActionSequence(currencyType, 0, itemId, amount);
                    this.StatisticsService.LogUserSpendCurrency(
                        currencyType,
                        true,
                        "upgrade",
                        this.GetGameSystemByStructureType(userStructureObject.StructureType),
                        itemId,
                        amount,
                        string.Empty
                    );
                }
                // The storage update runs when the upgrade is paid for, before a timed upgrade
                // finishes.
                if (userStructureObject.StructureType == "storage")
                {
                    this.UpdateStorageUpgrade();
                }
            });
            // The start-or-finish choice is made outside the transaction block, unlike
            // BuildUserStructure, which makes it inside.
            if (structureRating.UpgradePeriod > 0)
            {
                this.StartUpgradeAction(userStructureObject);
            }
            else
            {
                this.FinishUpgradeAction(userStructureObject);
            }
            this.GoogleAnalytics.LogEvent("Upgrade", userStructureObject.StructureType, string.Format("{0}->{1}", fromRating, userStructureObject.Rating));
        }

        /// <summary>
        /// Starts a timed upgrade. It frees every spot on the structure first, then writes the
        /// target rating's UpgradePeriod to both copies and saves the row. CommitDatabase is not
        /// called here.
        /// </summary>
        private void StartUpgradeAction(UserStructureObject userStructureObject)
        {
            var structureRating = this.GetStructureRating(userStructureObject.StructureId, userStructureObject.Rating + 1);
            this.FreeAllUserStructureSpot(userStructureObject);
            userStructureObject.RemainActionTime = userStructureObject.TotalActionTime = structureRating.UpgradePeriod;
            userStructureObject.ActionType = "upgrade";
            userStructureObject.RushGem = this.GetRushGem(userStructureObject.RemainActionTime);

            var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
            userStructure.RemainActionTime = userStructure.TotalActionTime = structureRating.UpgradePeriod;
            userStructure.ActionType = "upgrade";
            userStructure.Save();
        }

        /// <summary>
        /// Raises the rating by one on both copies and reloads rating-dependent fields from the new
        /// rating's row. It grants that row's XP and raises UserStructureActionFinished with the
        /// new rating.
        /// </summary>
        public void FinishUpgradeAction(UserStructureObject userStructureObject)
        {
            this.TryRunInTransaction(() => {
                var structure = this.GetStructure(userStructureObject.StructureId);

                var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
                // The persisted rating is incremented first, so the row lookup below reads the new
                // rating's data.
                userStructure.Rating += 1;
                userStructure.ActionType = "idle";
                userStructure.Save();

                var structureRating = this.GetStructureRating(userStructure.StructureId, userStructure.Rating);

                userStructureObject.SpotCount = structureRating.SpotCount;
                userStructureObject.StorageCount = structureRating.StorageCount;
                userStructureObject.ResortCapacity = structureRating.ResortCapacity;
                userStructureObject.IconPath = structureRating.IconPath;
                userStructureObject.BundleName = structureRating.BundleName;
                userStructureObject.PrefabPath = structureRating.PrefabPath;
                // Example: going from 2 to 3 when the structure's max rating is 3 sets IsMaxRating
                // true, so CanUpgradeUserStructure then returns MaxRating.
                userStructureObject.IsMaxRating = structureRating.Rating >= this.GetMaxStructureRating(userStructureObject.StructureId);

                // The view object's rating is incremented separately, after its other fields were
                // copied, so the event below carries the new value.
                userStructureObject.Rating += 1;
                userStructureObject.ActionType = "idle";

                this.EarnXp(structureRating.EarnXp);

                this.RaiseEvent(this.UserStructureActionFinished, new UserStructureActionFinishedEventArgs {
                                    UserStructureId = userStructureObject.UserStructureId,
                                    Rating = userStructureObject.Rating,
                                    EarnXp = structureRating.EarnXp,
                                    StructureActionType = "upgrade",
                                });
                this.UpdateUserVehicleObjectByUserStructureObject(userStructureObject);
                this.StatisticsService.LogUserEarnXp("structure", "upgrade", string.Format("upgrade_{0}", structure.StructureName), structureRating.EarnXp);
            });
            CommitDatabase();
        }

        #endregion

        #region Methods - Collect

        /// <summary>
        /// Ends a finished "event" action by returning both copies to "idle". Any other action
        /// type, or remaining time above 0, leaves the structure unchanged.
        /// </summary>
        public void CollectUserStructure(UserStructureObject userStructureObject)
        {
            if (userStructureObject.ActionType == "event" && userStructureObject.RemainActionTime == 0)
            {
                var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
                userStructure.ActionType = "idle";
                userStructure.Save();
                userStructureObject.ActionType = "idle";
            }
        }

        /// <summary>
        /// Sets both copies to "idle" whatever the current ActionType is.
        /// </summary>
        public void FinishCooldownAction(UserStructureObject userStructureObject)
        {
            var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
            userStructure.ActionType = "idle";
            userStructure.Save();
            userStructureObject.ActionType = "idle";
        }

        #endregion

        #region Methods - Search

        /// <summary>
        /// Search needs only a free action worker. A count of 0 or below fails with
        /// NotEnoughWorker.
        /// </summary>
        public bool CanSearchUserStructure(UserStructureObject userStructureObject, out ActionFailReason reason)
        {
            reason = ActionFailReason.None;
            if (UserDataObject.AvailableActionWorkerCount <= 0)
            {
                reason |= ActionFailReason.NotEnoughWorker;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the structure's resource yield to the searching item count when it has one, then
        /// queues it for a worker either way. A null resource item skips only the count update.
        /// </summary>
        public void SearchUserStructure(UserStructureObject userStructureObject)
        {
            var earnItemObject = this.GetResourceItemForStructure(userStructureObject.StructureId);
            if (earnItemObject != null)
            {
                this.UpdateSearchingItemCount(earnItemObject.EarnQuantity);
            }
            this.AddToWorkerQueueList(userStructureObject);
            if (this.IsTutorialStarted("SearchResource1"))
            {
                this.TutorialTransition("SearchResource1");
            }
        }

        #endregion
    }
}
