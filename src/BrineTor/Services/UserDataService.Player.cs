/*
 * Tracks a player's progress, currency and a per-player action record, backed by SQLite rows
 * cached in lazily loaded properties. Each change writes the database row first and then copies
 * the new value onto an in-memory object (UserDataObject or UserActionRecordObject) that the rest
 * of the game reads. The action-record counters only change once CheckUserActionRecord has turned
 * on CanUpdateRecord. That method also decides when the record is sent to StatisticsService. XP,
 * coin and gem methods also keep level data, tile-group coin status and statistics in step after
 * each change.
 */
using System.Collections.Generic;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using SQLite;
using EvdaFen;
using System.Linq;
using System;
using EvdaFen.Data;
using System.Collections.ObjectModel;
using System.Collections;
using BrineTor.Models;
using BrineTor.Models.DB;
using Cirrious.CrossCore.Plugins;
using BrineTor.Services;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region UpdateUserActionRecord

        /// <summary>
        /// Counter updates in this region all follow one pattern: do nothing unless CanUpdateRecord
        /// is set, change the database row, Save it, then mirror the value onto
        /// UserActionRecordObject. Here the object is incremented separately rather than copied
        /// from the row.
        /// </summary>
        public void UpdateCraftItemCount()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.CraftedItemCount += 1;
                UserActionRecord.Save();
                UserActionRecordObject.CraftedItemCount++;
            }
        }

        public void UpdateResourceCollected()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.ResourceCollected += 1;
                UserActionRecord.Save();
                UserActionRecordObject.ResourceCollected++;
            }
        }

        /// <summary>
        /// Adds the spent amount rather than one; SpendCoin calls this after every coin spend with
        /// a positive amount.
        /// </summary>
        public void UpdateCoinSpend(int coinAmount)
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.CoinSpend += coinAmount;
                UserActionRecord.Save();
                UserActionRecordObject.CoinSpend += coinAmount;

            }
        }

        public void UpdateGemSpend(int gemAmount)
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.GemSpend += gemAmount;
                UserActionRecord.Save();
                UserActionRecordObject.GemSpend += gemAmount;

            }
        }

        /// <summary>
        /// Merges the new payer type into the stored one. Stored "coin" plus "gem" gives "both",
        /// stored "gem" plus "coin" gives "both", and stored "n" takes whatever payerType was
        /// passed. Any other stored value, such as "both", is left as it is.
        /// </summary>
        public void UpdatePayerType(string payerType)
        {
            if (CanUpdateRecord)
            {
                switch (UserActionRecord.Payer)
                {
                    case ("coin"):
                        if (payerType == "gem")
                            UserActionRecord.Payer = "both";
                        break;
                    case ("gem"):
                        if (payerType == "coin")
                            UserActionRecord.Payer = "both";
                        break;
                    case ("n"):
                        UserActionRecord.Payer = payerType;
                        break;
                    default:
                        break;
                }
                // Copied before Save, so the object matches the row whichever switch branch ran.
                UserActionRecordObject.Payer = UserActionRecord.Payer;
                UserActionRecord.Save();

            }
        }

        public void UpdateGuestItemServed()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.GuestItemServed += 1;
                UserActionRecord.Save();
                // Copied from the row rather than incremented separately, so the object cannot
                // drift from the saved count.
                UserActionRecordObject.GuestItemServed = UserActionRecord.GuestItemServed;

            }
        }

        public void UpdateOrderBoardCompleteCount()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.OrderBoardCompleteCount += 1;
                UserActionRecord.Save();
                UserActionRecordObject.OrderBoardCompleteCount = UserActionRecord.OrderBoardCompleteCount;

            }
        }

        /// <summary>
        /// Replaces the stored value with a fresh total of SpotCount over every "serving_spot"
        /// structure. For example, two serving spots with 2 and 3 spots store 5.
        /// </summary>
        public void UpdateServiceSpotCount()
        {
            if (CanUpdateRecord)
            {
                var totalSpotCount = 0;

                foreach (var userStructure in UserStructureObjectList)
                {
                    if (userStructure.StructureType == "serving_spot")
                    {
                        totalSpotCount += userStructure.SpotCount;
                    }

                }

                UserActionRecord.ServingSpotCount = totalSpotCount;
                UserActionRecord.Save();
                UserActionRecordObject.ServingSpotCount = UserActionRecord.ServingSpotCount;
            }
        }



        public void UpdateGemInstantBuyResource()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.GemInstantBuyResource += 1;
                UserActionRecord.Save();
                UserActionRecordObject.GemInstantBuyResource = UserActionRecord.GemInstantBuyResource;

            }
        }

        public void UpdateGemSpeedup()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.GemSpeedup += 1;
                UserActionRecord.Save();
                UserActionRecordObject.GemSpeedup = UserActionRecord.GemSpeedup;

            }
        }

        /// <summary>
        /// Reverses the usual direction: the session time kept on the in-memory object is written
        /// to the row as a string. CheckUserActionRecord treats the string "0" as a first launch.
        /// </summary>
        public void UpdateSessionTime()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.SesstionTime = UserActionRecordObject.SesstionTime.ToString();
                UserActionRecord.Save();
            }
        }

        public void UpdateUnlockSlotCount()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.SlotUnlock += 1;
                UserActionRecord.Save();
                UserActionRecordObject.SlotUnlock = UserActionRecord.SlotUnlock;


            }
        }

        public void UpdateStorageUpgrade()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.StorageUpgrade += 1;
                UserActionRecord.Save();
                UserActionRecordObject.StorageUpgrade = UserActionRecord.StorageUpgrade;

            }
        }

        /// <summary>
        /// Once set, CheckUserActionRecord returns at its first line, so neither the second record
        /// nor the regular log is sent again.
        /// </summary>
        public void UpdateIsSentSecondRecord()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.IsSentSecondRecord = true;
                UserActionRecord.Save();
                UserActionRecordObject.IsSentSecondRecord = true;

            }
        }

        public void UpdateSpecialWineCraftedCount()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.SpecialWineCraftedCount += 1;
                UserActionRecord.Save();
                UserActionRecordObject.SpecialWineCraftedCount = UserActionRecord.SpecialWineCraftedCount;

            }
        }



        public void UpdateTrainOrderCompleteCount()
        {
            if (CanUpdateRecord)
            {
                UserActionRecord.TrainOrderCompleteCount += 1;
                UserActionRecord.Save();
                UserActionRecordObject.TrainOrderCompleteCount = UserActionRecord.TrainOrderCompleteCount;
            }
        }

        /// <summary>
        /// Fills the snapshot fields on UserActionRecordObject from the current in-memory lists,
        /// with nothing written to the database. It is called just before each send to
        /// StatisticsService. The UserStructureId &gt; 0 checks limit several counts to structures
        /// that carry a positive id.
        /// </summary>
        public void UpdateExtraValue()
        {
            if (CanUpdateRecord)
            {
                UserActionRecordObject.ResourceBuilt =
                    UserStructureObjectList.Count(x => x.StructureType == "resource" && x.UserStructureId > 0);
                UserActionRecordObject.DecorationBuilt =
                    UserStructureObjectList.Count(x => x.StructureType == "decoration" && x.UserStructureId > 0);
                // Factories are split by IsAnimalType. Non-animal factories count as FactoryBuilt
                // and animal factories count as AnimalBuilt.
                UserActionRecordObject.FactoryBuilt =
                    UserStructureObjectList.Count(x => x.StructureType == "factory" && !x.IsAnimalType && x.UserStructureId > 0);
                UserActionRecordObject.AnimalBuilt =
                    UserStructureObjectList.Count(x => x.StructureType == "factory" && x.IsAnimalType && x.UserStructureId > 0);
                UserActionRecordObject.UsedStorage =
                    GetStorageUserItemCount();
                UserActionRecordObject.TotalStorage =
                    GetStorageCount();
                // Counts the player's tile groups minus the tile groups whose UnlockCoin is 1.
                UserActionRecordObject.LandUnlock =
                    UserTileGroupList.Count() - TileGroupList.Count(x => x.UnlockCoin == 1);

                UserActionRecordObject.CollectableCraftedItemCount =
                        UserFactoryItemList.Count();
                UserActionRecordObject.Coin = UserDataObject.UserCoin;
                UserActionRecordObject.Gem = UserDataObject.UserGem;

                // Counts achievements whose state is anything other than "started" and whose
                // OrderId is positive.
                UserActionRecordObject.AchievementCompleteCount = UserAchievementObjectList.Count(x => x.State != "started" && x.OrderId>0);
                UserActionRecordObject.IdleWorkerCount = UserDataObject.AvailableWorkerCount;
                UserActionRecordObject.WorkerCount = UserDataObject.TotalWorkerCount;
                UserActionRecordObject.IdleServingSpotCount = UserStructureObjectList.Count(x =>  x.StructureType == "serving_spot" && x.UserStructureId > 0 &&  !x.HasGuestInside);
                // A resource structure counts as collectable once its remaining action time has
                // reached zero, unless it is in "cooldown".
                UserActionRecordObject.CollectableResource =
                    UserStructureObjectList.Count(x => x.StructureType == "resource" && x.RemainActionTime <= 0 && x.ActionType != "cooldown");
                UserActionRecordObject.BuildingFactoryCount =
                    UserStructureObjectList.Count(x => x.StructureType == "factory" && !x.IsAnimalType && x.ActionType == "build" && x.RemainActionTime > 0);
                UserActionRecordObject.CraftingFactoryCount =
                    UserStructureObjectList.Count(x => x.StructureType == "factory" && !x.IsAnimalType && x.IsCrafting);
                UserActionRecordObject.IdleFactoryCount =
                    UserStructureObjectList.Count(x => x.StructureType == "factory" && !x.IsAnimalType && !x.IsCrafting);
                UserActionRecordObject.IdleGuestCount =
                    UserCharacterObjectList.Count(x => x.CharacterType == "guest" && x.ActionType == "idle");
                UserActionRecordObject.RequestingGuestCount =
                    UserCharacterObjectList.Count(x => x.CharacterType == "guest" && x.ActionType == "order");
            }

        }

        #endregion

        #region CheckUserActionRecord

        /// <summary>
        /// Runs the send schedule, which is measured from FirstLaunchTime. Within 48 hours it
        /// enables both sending and recording. Between 24 and 48 hours it also sends the one-off
        /// second record, passing true. It then always tries the regular send. For example, at 30
        /// hours the second record is sent and marked, then a regular record follows. At 50 hours
        /// the flags are not set here, so the regular send happens only if CanSendData was already
        /// true.
        /// </summary>
        public void CheckUserActionRecord()
        {
            if (UserActionRecordObject.IsSentSecondRecord)
                return;
            // While the stored session time is still "0", FirstLaunchTime is reset to now on every
            // call, so the 24 and 48 hour windows start from the latest such call.
            if (UserActionRecord.SesstionTime == "0")
            {
                UserActionRecord.FirstLaunchTime = DateTime.Now;
                UserActionRecord.Save();
            }

            double diffLaunch = (DateTime.Now - UserActionRecord.FirstLaunchTime).TotalHours;


            if (diffLaunch <= 48)
            {
                CanSendData = true;
                CanUpdateRecord = true;
                if (diffLaunch >= 24 && !UserActionRecordObject.IsSentSecondRecord)
                {
                    // The extra values and serving-spot total are refreshed first so the second
                    // record carries current numbers.
                    UpdateExtraValue();
                    UpdateServiceSpotCount();
                    StatisticsService.LogUserActionRecord(UserActionRecordObject,true);
                    // Marking the record as sent must follow the send. CanUpdateRecord was set
                    // just above, so this update is not skipped.
                    UpdateIsSentSecondRecord();
                }
            }
            LogUserActionRecord();

        }

        /// <summary>
        /// Sends a regular record, passing false, but only when CheckUserActionRecord has enabled
        /// sending. The snapshot fields are refreshed just before the send.
        /// </summary>
        public void LogUserActionRecord()
        {
            if (CanSendData)
            {
                UpdateExtraValue();
                StatisticsService.LogUserActionRecord(UserActionRecordObject, false);
            }
        }

        #endregion

        #region event

        /// <summary>
        /// Both event objects are created on first access and the same instance is returned
        /// afterwards, so subscribers and RaiseEvent share one object.
        /// </summary>
        public EventObject<UserLevelUpEventArgs> UserLevelUp
        {
            get { return _userLevelUp = _userLevelUp ?? new EventObject<UserLevelUpEventArgs>(); }
        }

        public EventObject<VehicleSpawnedEventArgs> VehicleSpawned
        {
            get { return _VehicleSpawned = _VehicleSpawned ?? new EventObject<VehicleSpawnedEventArgs>(); }
        }



        #endregion

        /// <summary>
        /// Built once from the stored user row, the coin and gem currency rows, and the current
        /// level's config. It is then kept current by the Earn, Spend and Update methods rather
        /// than rebuilt. The four sequence fields start at 0 here.
        /// </summary>
        public UserDataObject UserDataObject
        {
            get
            {
                if (_UserDataObject == null)
                {
                    _UserDataObject = new UserDataObject
                    {
                        UserLevel = UserData.UserLevel,
                        UserXp = UserData.UserXp,
                        LevelUpXp = GetLevelConfig(UserData.UserLevel).LevelUpXp,
                        UserCoin = GetUserCurrency("coin").Amount,
                        UserGem = GetUserCurrency("gem").Amount,
                        DropSequenceCount = UserData.DropSequenceCount,
                        GameTime = UserData.GameTime,
                        LaunchVersion = UserData.LaunchVersion,
                        CoinActionSequence = 0,
                        CoinPurchaseSequence = 0,
                        GemActionSequence = 0,
                        GemPurchaseSequence = 0,
                        ABTestGroup = GetABTestGroup(),
                    };
                    _UserDataObject.AvailableWorkerCount = UserCharacterObjectList.Count(x => x.CharacterType == "worker" && x.ActionType == "idle");
                    _UserDataObject.TotalWorkerCount = UserCharacterObjectList.Count(x => x.CharacterType == "worker");
                    // This first-time count leaves out only "order" and "build" workers.
                    // UpdateAvailableActionWorkerCount uses a different filter.
                    _UserDataObject.AvailableActionWorkerCount = UserCharacterObjectList.Count(x => x.CharacterType == "worker" && x.ActionType != "order" && x.ActionType != "build");
                }
                return _UserDataObject;
            }
        }

        /// <summary>
        /// All workers that are in "Idle" action state.
        /// </summary>
        public void UpdateAvailableWorkerCount()
        {
            // Recounts from UserCharacterObjectList and overwrites the cached value. Call it after
            // a worker's action changes so the count does not go stale.
            UserDataObject.AvailableWorkerCount = UserCharacterObjectList.Count(x => x.CharacterType == "worker" && x.ActionType == "idle");
        }

        public void UpdateTotalWorkerCount()
        {
            UserDataObject.TotalWorkerCount = UserCharacterObjectList.Count(x => x.CharacterType == "worker");
        }

        public void UpdateAvailableActionWorkerCount()
        {
            // Counts workers that are not repairing, building or on an adventure, and are not in a
            // long-term action.
            UserDataObject.AvailableActionWorkerCount = UserCharacterObjectList.Count(x => x.CharacterType == "worker" && x.ActionType != "repair" && x.ActionType != "build" && x.ActionType != "adventure" && !x.LongTermAction);
        }

       

        #region UserData

        /// <summary>
        /// Loaded once from the first row of the UserData table, so that table must hold at least
        /// one row. Later changes go through this cached instance and its Save.
        /// </summary>
        [Preload]
        protected Models.DB.UserData UserData
        {
            get
            {
                if (_userData == null)
                {
                    _userData = Connection.Table<Models.DB.UserData>().First();
                }
                return _userData;
            }
        }

        /// <summary>
        /// Returns true only on the run where the stored row is not yet Inited. That run stamps
        /// launch and sign-out times and the launch version. It sets coin and gem to the level 1
        /// config's EarnCoin and EarnGem, replacing any amount rather than adding to it. Every
        /// later call returns false and changes nothing.
        /// </summary>
        public bool CheckInitGameInFirstLaunch()
        {
            if (!UserData.Inited)
            {
                Mvx.TaggedTrace(GetType().Name, "Init game in first launch");
                UserData.Inited = true;
                UserData.LaunchTime = DateTime.Now;
                UserData.SignOutTime = DateTime.Now;
                UserData.LaunchVersion = ApplicationDetails.CurrentDetails.ApplicationVersion;
                UserData.Save();

                var levelConfig = GetLevelConfig(1);
                var coin = GetUserCurrency("coin");
                var gem = GetUserCurrency("gem");
                //Assign start level coin and gem
                coin.Amount = levelConfig.EarnCoin;
                coin.Save();
                gem.Amount = levelConfig.EarnGem;
                gem.Save();

                CommitDatabase(false);
                return true;
            }
            return false;
        }

        public DateTime GetLaunchTime()
        {
            return UserData.LaunchTime;
        }

        public DateTime GetSignOutTime()
        {
            return UserData.SignOutTime;
        }

        /// <summary>
        /// Saves both the wall-clock sign-out time and the current in-game time, so GetSignOutTime
        /// and the UserDataObject GameTime reflect the last call.
        /// </summary>
        public void UpdateSignOutTime()
        {
            UserData.SignOutTime = DateTime.Now;
            UserData.GameTime = GameTime.CurrentGameTime;
            UserData.Save();
        }

        /// <summary>
        /// Adds XP and rolls over as many levels as the total covers. For example, at a level
        /// needing 100 with 80 XP, earning 50 gives 130. The loop subtracts 100 and moves up a
        /// level, leaving 30. If the next level needs 200, the loop stops and 30 is saved.
        /// </summary>
        public void EarnXp(int amount)
        {
            if (amount <= 0)
                return;
            PlayAudio("sfx_xp_gain");
            // The running total starts from the in-memory XP, read before the lock is taken.
            int stackXp = UserDataObject.UserXp + amount;
            bool updated = false;
            bool gemBonus = false;
            var levelConfig = GetLevelConfig(UserData.UserLevel);

            lock (UserDataObject.XpLock)
            {
                TryRunInTransaction(() =>
                {
                    // This increment is replaced by stackXp further down, so the saved XP is the
                    // remainder after any level-ups.
                    UserData.UserXp += amount;
                    while (levelConfig != null && stackXp >= levelConfig.LevelUpXp && !gemBonus)
                    {
                        // Levels rise only while the level is below the number of LevelConfig
                        // rows. At that point the XP is set to the level's LevelUpXp, gemBonus
                        // ends the loop, and XP stays at that value.
                        if (UserData.UserLevel < LevelConfigList.Count())
                        {
                            stackXp -= levelConfig.LevelUpXp;
                            UserData.UserLevel += 1;
                        }
                        else
                        {
                            stackXp = levelConfig.LevelUpXp;
                            gemBonus = true;
                        }
                        levelConfig = GetLevelConfig(UserData.UserLevel);

                        updated = true;
                    }
                    UserData.UserXp = stackXp;
                    UserData.Save();
                    UserDataObject.LevelUpXp = GetLevelConfig(UserData.UserLevel).LevelUpXp;
                    UserDataObject.UserLevel = UserData.UserLevel;
                    UserDataObject.UserXp = UserData.UserXp;

                    // Receives the earned amount and whether any level changed, still inside the
                    // transaction.
                    CheckReward(amount, updated);
                });
            }

            // Tile-group coin status and the level statistic are refreshed only when at least one
            // level was gained.
            if (updated){

                UpdateTileGroupHasEnoughCoin();
                StatisticsService.LogUserLevel();

			}
        }

        /// <summary>
        /// Raises the level one step at a time up to targetLevel, resetting XP to 0 at each step. A
        /// target at or below the current level does nothing. Each step raises UserLevelUp with a
        /// reward object built with isLevelUp true, so every level passed grants its own coin and
        /// gem reward.
        /// </summary>
        public void CheatLevelUp(int targetLevel)
        {
            while (UserDataObject.UserLevel < targetLevel)
            {
                UserData.UserLevel += 1;
                UserData.UserXp = 0;
                UserData.Save();
                UserDataObject.LevelUpXp = GetLevelConfig(UserData.UserLevel).LevelUpXp;
                UserDataObject.UserLevel = UserData.UserLevel;
                UserDataObject.UserXp = UserData.UserXp;
                this.RaiseEvent(UserLevelUp, new UserLevelUpEventArgs()
                {
                    UserLevelRewardObject = CreateUserLevelRewardObject(UserData.UserLevel, true),
                    LevelUpPanelRewardObjectList = new List<LevelUpPanelItemObject>(),
                    LevelUpPanelUnlockItemObjectList = new List<LevelUpPanelItemObject>()
                });
            }
        }

        #endregion UserData



        #region UserCurrency

        /// <summary>
        /// Loaded once as an observable copy of the UserCurrency table. GetUserCurrency adds new
        /// rows to it, so later lookups find them.
        /// </summary>
        [Preload]
        public ObservableCollection<UserCurrency> UserCurrencyList
        {
            get
            {
                if (_userCurrencyList == null)
                {
                    _userCurrencyList = new ObservableCollection<UserCurrency>(Connection.Table<UserCurrency>().ToList());
                }
                return _userCurrencyList;
            }
        }

        /// <summary>
        /// Returns the row for the currency type, creating and storing one with Amount 0 if none
        /// exists. A Can… check on an unseen type therefore succeeds only for amounts of 0 or less.
        /// </summary>
        public Models.DB.UserCurrency GetUserCurrency(string currencyType)
        {
            var userCurrency = UserCurrencyList.FirstOrDefault(x => x.CurrencyType == currencyType);
            if (userCurrency == null)
            {
                userCurrency = new UserCurrency();
                userCurrency.CurrencyType = currencyType;
                userCurrency.Amount = 0;
                userCurrency.Create();
                UserCurrencyList.Add(userCurrency);
            }
            return userCurrency;
        }

        /// <summary>
        /// Non-positive amounts are ignored. The row is saved before the in-memory coin value,
        /// tile-group coin status and the "earn_coins" achievement progress are updated.
        /// </summary>
        public void EarnCoin(int amount)
        {
            if (amount <= 0)
                return;
            var userCurrency = GetUserCurrency("coin");
            userCurrency.Amount += amount;
            userCurrency.Save();
            UserDataObject.UserCoin = userCurrency.Amount;
            UpdateTileGroupHasEnoughCoin();
            PlayAudio("sfx_xp_gain");
            UpdateAchievementProgress("earn_coins", string.Empty, amount, false);
        }

        public bool CanSpendCoin(int amount)
        {
            return GetUserCurrency("coin").Amount >= amount;
        }

        /// <summary>
        /// Rejects only non-positive amounts; comparing against the balance is left to
        /// CanSpendCoin. Each spend is also added to the action record through UpdateCoinSpend.
        /// </summary>
        public void SpendCoin(int amount)
        {
            if (amount <= 0)
                return;
            var userCurrency = GetUserCurrency("coin");
            userCurrency.Amount -= amount;
            userCurrency.Save();
            UserDataObject.UserCoin = userCurrency.Amount;
            UpdateTileGroupHasEnoughCoin();
            UpdateCoinSpend(amount);

        }

        public void EarnGem(int amount)
        {
            if (amount <= 0)
                return;
            var userCurrency = GetUserCurrency("gem");
            userCurrency.Amount += amount;
            userCurrency.Save();
            UserDataObject.UserGem = userCurrency.Amount;
            PlayAudio("sfx_slot_reward_gem");
        }

        public bool CanSpendGem(int amount)
        {
            return GetUserCurrency("gem").Amount >= amount;
        }

        /// <summary>
        /// Same flow as SpendCoin, except there is no tile-group refresh and the spend is recorded
        /// through UpdateGemSpend.
        /// </summary>
        public void SpendGem(int amount)
        {
            if (amount <= 0)
                return;
            var userCurrency = GetUserCurrency("gem");
            userCurrency.Amount -= amount;
            userCurrency.Save();
            UserDataObject.UserGem = userCurrency.Amount;
            UpdateGemSpend(amount);
        }

        /// <summary>
        /// Update purchase sequence for AB test
        /// </summary>
        public void UpdateIapPurchaseSequence(string currencyType)
        {
            var userCurrency = GetUserCurrency(currencyType);
            // A purchase resets the action count. For example, after three actions and one
            // purchase, PurchaseSequence goes from 0 to 1 and ActionSequence from 3 to 0.
            userCurrency.PurchaseSequence += 1;
            userCurrency.ActionSequence = 0;
            userCurrency.Save();
        }

        /// <summary>
        /// Update action sequence for AB test
        /// </summary>
        /// <param name="currencyType">Currency type.</param>
        public void UpdateIapActionSequence(string currencyType)
        {
            var userCurrency = GetUserCurrency(currencyType);
            userCurrency.ActionSequence += 1;
            userCurrency.Save();
        }

        #endregion UserCurrency

        #region UserLevel

        /// <summary>
        /// Loaded once from the first GeneralConfig row; the table must not be empty.
        /// </summary>
        [Preload]
        public Models.DB.GeneralConfig GeneralConfig
        {
            get
            {
                if (_generalConfig == null)
                {
                    _generalConfig = Connection.Table<Models.DB.GeneralConfig>().First();
                }

                return _generalConfig;
            }
        }

        /// <summary>
        /// Its row count is also the highest level EarnXp will step up to.
        /// </summary>
        [Preload]
        public IEnumerable<LevelConfig> LevelConfigList
        {
            get
            {
                if (_levelConfigList == null)
                {
                    _levelConfigList = Connection.Table<Models.DB.LevelConfig>().ToList();
                }
                return _levelConfigList;
            }
        }

        /// <summary>
        /// Returns null when no config row has that level.
        /// </summary>
        public Models.DB.LevelConfig GetLevelConfig(int userLevel)
        {
            return LevelConfigList.FirstOrDefault(x => x.Level == userLevel);
        }

        /// <summary>
        /// Create a UserLevelRewardObject, which include level-up reward, to be holded until level up ceremony complete.
        /// </summary>
        public UserLevelRewardObject CreateUserLevelRewardObject(int userLevel, bool isLevelUp)
        {
            // The returned object records the stored current level, while its coin and gem amounts
            // come from the config of userLevel.
            var levelConfig = GetLevelConfig(userLevel);
            var userLevelRewardObject = new UserLevelRewardObject()
            {
                UserLevel = UserData.UserLevel,
                IsLevelUp = isLevelUp,
                CoinAmount = levelConfig.EarnCoin,
                GemAmount = levelConfig.EarnGem,
                XpAmount = 0,
            };

            // Only a real level-up grants the reward and logs each non-zero amount as a
            // "level_up_reward" gain (the false argument) before playing the sound.
            if (isLevelUp)
            {
                EarnCoin(levelConfig.EarnCoin);
                EarnGem(levelConfig.EarnGem);

                if (levelConfig.EarnCoin > 0)
                    StatisticsService.LogUserSpendCurrency("coin", false, "level_up_reward", "level_up", "level_up_reward", levelConfig.EarnCoin, string.Empty);
                if (levelConfig.EarnGem > 0)
                    StatisticsService.LogUserSpendCurrency("gem", false, "level_up_reward", "level_up", "level_up_reward", levelConfig.EarnGem, string.Empty);

                PlayAudio("sfx_quest_completed");
            }
            return userLevelRewardObject;
        }

        #endregion UserLevel


        #region LevelBundleMapping
        /// <summary>
        /// No ToList is called here, unlike LevelConfigList, so the cached value is the sqlite-net
        /// query itself.
        /// </summary>
        [Preload]
        public IEnumerable<LevelBundleMapping> LevelBundleMappingList
        {
            get
            {
                if (_levelBundleMappingList == null)
                {
                    _levelBundleMappingList = Connection.Table<LevelBundleMapping>();
                }
                return _levelBundleMappingList;
            }
        }

        /// <summary>
        /// Returns null when no mapping has that level.
        /// </summary>
        public Models.DB.LevelBundleMapping GetLevelBundleMapping(int userLevel)
        {
            return LevelBundleMappingList.FirstOrDefault(x => x.Level == userLevel);
        }
        #endregion LevelBundleMapping
    }
}
