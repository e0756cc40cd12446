namespace BrineTor.Services
{
    using Cirrious.CrossCore.Core;
    using EvdaFen.Data;
    using BrineTor.Models;
    using BrineTor.Models.DB;
    using BrineTor.ViewModels;
    using SQLite;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using UnityEngine;
#if platform_android
    using UnityEngine.SocialPlatforms.GameCenter;
#endif
    using Random = System.Random;

    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region events
        public EventObject<AchievementUpdatedEventArgs> AchievementUpdated
        {
            get { return _AchievementUpdated ?? (_AchievementUpdated = new EventObject<AchievementUpdatedEventArgs>()); }
        }

        public EventObject<AdventureItemUpdatedEventArgs> UserAdventureUpdated
        {
            get { return _UserAdventureUpdated ?? (_UserAdventureUpdated = new EventObject<AdventureItemUpdatedEventArgs>()); }
        }
        #endregion

        #region Local DB
        public List<UserAchievementObject> UserAchievementObjectList
        {
            get
            {
                if (_UserAchievementObjectList == null)
                {
                    _UserAchievementObjectList = UserAchievementList.Select(x => 
                    {
                        return CreateUserAchievementObject(x);
                    }).ToList();
                }

                return _UserAchievementObjectList;
            }
        }

        protected UserAchievementObject CreateUserAchievementObject(UserAchievement userAchievement)
        {
            var achievement = GetAchievement(userAchievement.AchievementId);
            return new UserAchievementObject
            {
                AchievementId = achievement.AchievementId,
                OrderId = achievement.OrderId,
                Name = achievement.Name,
                StarLevel = achievement.StarLevel,
                ActionType = achievement.ActionType,
                ReferenceType = achievement.ReferenceType,
                TypeName = achievement.TypeName,
                Description = achievement.Description,
                KeepRecord = achievement.KeepRecord,
                Amount = achievement.Amount,
                Level = achievement.Level,
                GemReward = achievement.GemReward,
                LevelReward = achievement.LevelReward,
                Period = achievement.Period,
                GoogleAchievementId = achievement.GoogleAchievementId,
                AppleAchievementId = achievement.AppleAchievementId,
                AmazonAchievementId = achievement.AmazonAchievementId,
                IconPath = achievement.IconPath,
                UserAchievementId = userAchievement.UserAchievementId,
                CurrentProgress = userAchievement.CurrentProgress,
                State = userAchievement.State,
            };
        }

        public UserAchievementObject GetUserAchievementObject(int achievementId)
        {
            var result = new UserAchievementObject();
            return result;
        }

        public void CheckUserAchievementProgress(IList<int> previousVersion)
        {
            var list = AchievementList.Where(x => x.StarLevel == 1);
            foreach (var achievement in list)
            {
                if (!UserAchievementObjectList.Any(x => x.AchievementId == achievement.AchievementId))
                {
                    var userAchievement = CreateUserAchievement(achievement.AchievementId);
                    UserAchievementList.Add(userAchievement);
                    UserAchievementObjectList.Add(CreateUserAchievementObject(userAchievement));
                }
            }

            if (previousVersion[0] == 0 && previousVersion[1] > 5)
                return;

            var rewardedList = UserAchievementObjectList.Where(x => x.State == "rewarded");
            foreach (var rewarded in rewardedList)
            {
                this.EarnGem(rewarded.GemReward);
                this.StatisticsService.LogUserSpendCurrency("gem", false, "achievement_complete", "achievement", "achievement_" + rewarded.AchievementId + "_complete", rewarded.GemReward);
            }

            var idleFactoryStructureCount = UserStructureObjectList.Count(x => x.UserStructureId > 0 && x.StructureType == "factory" && !x.IsAnimalType && x.ActionType == "idle");
            var achievementBuildFactory = UserAchievementObjectList.FirstOrDefault(x => x.ActionType == "build" && x.ReferenceType == "factory" && x.State == "started");
            if (achievementBuildFactory != null && idleFactoryStructureCount > achievementBuildFactory.CurrentProgress)
            {
                this.UpdateAchievementProgress("build", "factory", idleFactoryStructureCount - achievementBuildFactory.CurrentProgress);
            }

            idleFactoryStructureCount = UserStructureObjectList.Count(x => x.UserStructureId > 0 && x.StructureType == "factory" && x.IsAnimalType && x.ActionType == "idle");
            achievementBuildFactory = UserAchievementObjectList.FirstOrDefault(x => x.ActionType == "build" && x.ReferenceType == "animal" && x.State == "started");
            if (achievementBuildFactory != null && idleFactoryStructureCount > achievementBuildFactory.CurrentProgress)
            {
                this.UpdateAchievementProgress("build", "animal", idleFactoryStructureCount - achievementBuildFactory.CurrentProgress);
            }

            idleFactoryStructureCount = UserStructureObjectList.Count(x => x.UserStructureId > 0 && x.StructureType == "resource");
            achievementBuildFactory = UserAchievementObjectList.FirstOrDefault(x => x.ActionType == "build" && x.ReferenceType == "resource" && x.State == "started");
            if (achievementBuildFactory != null && idleFactoryStructureCount > achievementBuildFactory.CurrentProgress)
            {
                this.UpdateAchievementProgress("build", "resource", idleFactoryStructureCount - achievementBuildFactory.CurrentProgress);
            }

            achievementBuildFactory = UserAchievementObjectList.FirstOrDefault(x => x.ActionType == "unlock" && x.ReferenceType == "land" && x.State == "started");
            if (achievementBuildFactory != null)
            {
                var coin1Count = TileGroupList.Count(x => x.UnlockCoin == 1);
                var unlockedTileCount = UserTileGroupList.Count();
                if (achievementBuildFactory.CurrentProgress < unlockedTileCount - coin1Count)
                {
                    this.UpdateAchievementProgress("unlock", "land", unlockedTileCount - coin1Count - achievementBuildFactory.CurrentProgress);
                }
            }
        }

        [Preload]
        public ObservableCollection<UserAchievement> UserAchievementList
        {
            get
            {
                if (_UserAchievementList == null)
                {
                    var array = Connection.Table<UserAchievement>();
                    _UserAchievementList = new ObservableCollection<UserAchievement>(array);

                    if (_UserAchievementList.Count == 0)
                    {
                        var achievementList = AchievementList.Where(x => x.StarLevel <= 1).OrderBy(x => x.OrderId);
                        foreach (var achievement in achievementList)
                        {
                            var userAchievement = CreateUserAchievement(achievement.AchievementId);
                            UserAchievementList.Add(userAchievement);
                            _UserAchievementObjectList?.Add(CreateUserAchievementObject(userAchievement));
                        }
                    }
                }

                return _UserAchievementList;
            }
        }

        private UserAchievement CreateUserAchievement(int achievementId)
        {
            var u = new UserAchievement
            {
                AchievementId = achievementId,
                State = "started",
                CurrentProgress = 0,
            };

            u.Create();
            return u;
        }

        private UserAchievement GetUserAchievement(int userAchievementId)
        {
            var result = UserAchievementList.FirstOrDefault(x => x.UserAchievementId == userAchievementId);
            return result;
        }

        public List<UserAchievementObject> GetUserAchievementObjectList()
        {
            var list = new List<UserAchievementObject>();
            var rewardedCount = 0;
            var orderId = 0;
            foreach (var userAchievement in UserAchievementList.OrderBy(x => x.AchievementId))
            {
                var userAchievementObject = CreateUserAchievementObject(userAchievement);
                if (orderId != userAchievementObject.OrderId)
                {
                    orderId = userAchievementObject.OrderId;
                    rewardedCount = 0;
                }

                switch (userAchievement.State)
                {
                    case "started":
                        list.Add(userAchievementObject);
                        break;
                    case "finished":
                        list.Add(userAchievementObject);
                        break;
                    case "rewarded":
                        rewardedCount += 1;
                        if (rewardedCount == AchievementList.Count(x => x.OrderId == userAchievementObject.OrderId))
                            list.Add(userAchievementObject);
                        break;
                    default:
                        break;
                }
            }

            return list.Where(x => x.OrderId > 0).OrderBy(x => x.OrderId).ToList();
        }

        public void UpdateAchievementProgress(string actionType, string referenceType = "", int amount = 0, bool isTimeUpdate = false)
        {
            List<UserAchievementObject> userAchievementObjectList = new List<UserAchievementObject>();
            if (!string.IsNullOrEmpty(referenceType))
            {
                userAchievementObjectList = UserAchievementObjectList.Where(x => x.ActionType == actionType && x.ReferenceType == referenceType && x.State != "rewarded").ToList();
            }
            else
            {
                userAchievementObjectList = UserAchievementObjectList.Where(x => x.ActionType == actionType && x.State != "rewarded").ToList();
            }

            foreach (var userAchievementObject in userAchievementObjectList)
            {
                if (isTimeUpdate && userAchievementObject.Period <= 0)
                    continue;

                var userAchievement = GetUserAchievement(userAchievementObject.UserAchievementId);
                if (actionType == "login") {
                    var userKeyValueObject = GetUserKeyValueObject("achievement_login_day");
                    if (userKeyValueObject == null) {
                        userKeyValueObject = CreateUserKeyValueObject("achievement_login_day", System.DateTime.Now.ToString());
                    }

                    var t = DateTime.Now.Subtract(Convert.ToDateTime(userKeyValueObject.Value));

                    var name = t.TotalHours;
                    if (name >= 24) {
                        if (name < 48) {
                            userAchievement.CurrentProgress += 1;
                        } else if (name >= 48) {
                            userAchievement.CurrentProgress = 1;
                        }

                        userKeyValueObject.Value = System.DateTime.Now.ToString();
                        this.UpdateUserKeyValue(userKeyValueObject);
                    }
                }
                else if (actionType == "upgrade") {
                    var progress = UserStructureBoostObjectList.Count(x => x.BoostRating == userAchievementObject.Level);
                    userAchievement.CurrentProgress = progress;
                }
                else {
                    userAchievement.CurrentProgress += (amount != 0 ? amount : 1);
                }

                if (userAchievement.CurrentProgress >= userAchievementObject.Amount)
                {
                    userAchievement.State = "finished";
                    userAchievementObject.RemainTime = 0;
                    userAchievementObject.IsCountDown = false;

                    if (actionType == "finish" && !string.IsNullOrEmpty(referenceType) && referenceType == "achievement") {
                        var userStructureObject = GetUserStructureObject("house", string.Empty);
                        ActionFailReason actionFailReason;
                        if (CanUpgradeUserStructure(userStructureObject, out actionFailReason)) {
                            UpgradeUserStructure(userStructureObject);
                        }

                        AfterCollectAchievementReward(userAchievementObject);
                    } else {
                        RaiseEvent(AchievementUpdated, new AchievementUpdatedEventArgs { IsReward = true, UserAchievementObject = userAchievementObject, Amount = amount, CurrentProgress = userAchievement.CurrentProgress });
                    }

                    this.StatisticsService.LogAchievementState(userAchievement.AchievementId, userAchievement.State);
                }
                else if (userAchievementObject.Period > 0 && userAchievementObject.RemainTime <= 0 && userAchievementObject.IsCountDown && userAchievement.State == "started")
                {
                    userAchievement.CurrentProgress = 0;
                    userAchievementObject.RemainTime = 0;
                    userAchievementObject.IsCountDown = false;
                }

                if (userAchievementObject.Period != 0 && userAchievementObject.RemainTime <= 0 && !userAchievementObject.IsCountDown && userAchievement.State == "started")
                {
                    userAchievementObject.RemainTime = userAchievementObject.Period;
                    userAchievement.CurrentProgress = 0;
                    userAchievementObject.IsCountDown = true;
                }

                userAchievement.Save();
                userAchievementObject.CurrentProgress = userAchievement.CurrentProgress;
                userAchievementObject.State = userAchievement.State;

                if (actionType == "finish" && referenceType == "achievement" && userAchievement.State == "started")
                {
                    break;
                }
            }
        }

        // List the achievements of the same order for popup panel
        public List<UserAchievementObject> GetAchievementList(UserAchievementObject userAchievementObject)
        {
            var list = new List<UserAchievementObject>();
            foreach (var achievement in GetAchievementListByOrder(userAchievementObject.OrderId))
            {
                list.Add(new UserAchievementObject
                {
                    Amount = achievement.Amount,
                    IconPath = achievement.IconPath,
                    Name = achievement.Name,
                    Description = achievement.Description
                });
            }

            return list;
        }

        public void AfterCollectAchievementReward(UserAchievementObject userAchievementObject)
        {
            var userAchievement = GetUserAchievement(userAchievementObject.UserAchievementId);
            userAchievement.State = "rewarded";
            userAchievement.Save();

            userAchievementObject.State = "rewarded";
            this.StatisticsService.LogAchievementState(userAchievement.AchievementId, userAchievement.State);

            var newUserAchievementObject = userAchievementObject;
            var achievement = GetAchievement(userAchievementObject.OrderId, userAchievementObject.StarLevel + 1);
            if (achievement != null)
            {
                var userAchievement2 = CreateUserAchievement(achievement.AchievementId);
                UserAchievementList.Add(userAchievement2);
                if (achievement.KeepRecord)
                {
                    userAchievement2.CurrentProgress = userAchievementObject.CurrentProgress;
                    if (userAchievement2.CurrentProgress >= achievement.Amount)
                    {
                        userAchievement2.State = "finished";
                    }
                }
                else
                {
                    userAchievement2.CurrentProgress = userAchievementObject.Amount;
                }

                if (achievement.Period != 0)
                {
                    userAchievement2.CurrentProgress = 0;
                }

                userAchievement2.Save();
                newUserAchievementObject = CreateUserAchievementObject(userAchievement2);
                for (var i = 0; i < UserAchievementObjectList.Count; i++) {
                    if (UserAchievementObjectList[i].UserAchievementId == userAchievementObject.UserAchievementId) {
                        UserAchievementObjectList[i] = newUserAchievementObject;
                    }
                }
            }

            this.RaiseEvent(AchievementUpdated, new AchievementUpdatedEventArgs { IsUpdate = true, UserAchievementObject = userAchievementObject, UpdatedUserAchievementObject = newUserAchievementObject });
            this.UpdateAchievementProgress("finish", "achievement", 0);
        }

        [Preload]
        public IEnumerable<Achievement> AchievementList
        {
            get
            {
                if (_AchievementList == null)
                {
                    _AchievementList = Connection.Table<Achievement>().ToList();
                }

                return _AchievementList;
            }
        }

        Achievement GetAchievement(int achievementId)
            => AchievementList.FirstOrDefault(x => x.AchievementId == achievementId);

        private Achievement GetAchievement(int orderId, int starLevel)
            => AchievementList.FirstOrDefault(x => x.OrderId == orderId && x.StarLevel == starLevel);

        private IEnumerable<Achievement> GetAchievementListByOrder(int orderId)
            => AchievementList.Where(x => x.OrderId == orderId);

        [Preload]
        public List<AdventureConfig> AdventureConfigList
        {
            get
            {
                if (_AdventureConfigList == null)
                {
                    _AdventureConfigList = Connection.Table<AdventureConfig>().ToList();
                }

                return _AdventureConfigList;
            }
        }

        public List<ItemRequirementObject> GetAdventureItemRequirementList(UserStructureObject userStructureObject)
        {
            return GetItemRequirementList("adventure", userStructureObject.StructureId);
        }

        [Preload]
        public List<AdventureRewardChance> AdventureRewardChanceList
        {
            get {
                if (_AdventureRewardChanceList == null)
                    _AdventureRewardChanceList = Connection.Table<AdventureRewardChance>().ToList();

                return _AdventureRewardChanceList;
            }
        }

        public List<AdventureRewardChanceObject> AdventureRewardChanceObjectList = new List<AdventureRewardChanceObject>();

        protected AdventureRewardChanceObject CreateAdventureRewardChanceObject(AdventureRewardChance adventureRewardChance)
        {
            var result = new AdventureRewardChanceObject
            {
                StructureId = adventureRewardChance.StructureId,
                TotalItemCount = adventureRewardChance.TotalItemCount,
                UserItemObject = this.GetUserItemObject(adventureRewardChance.ItemId),
                RandomType = adventureRewardChance.RandomType,
                ItemQuantity = adventureRewardChance.ItemQuantity,
                UnlockLevel = adventureRewardChance.UnlockLevel,
                ItemChance = adventureRewardChance.ItemChance,
                BaseItemChance = 0,
            };

            return result;
        }

        public object RemoveCharacterLock = new object();

        #endregion

        public List<FetcherItemObject> FetcherItemObjectList = new List<FetcherItemObject>();

        public Random Random = new Random();

        /// <summary>
        /// Character object constructing
        /// default value -1 is usually to set all character constructing id to -1
        /// </summary>
        protected int constructingId = -1;

        #region SearchTimer

        public object SearchItemLock = new object();

        #endregion

        #region Customer Service

        public string DeveloperPayload = "EVNETIX-DeveloperPayload";
        string currentProductId = string.Empty;

        #endregion

        #region LevelUpPanel

        public List<LevelUpPanelItemObject> LevelUpPanelRewardObjectList = new List<LevelUpPanelItemObject>();
        public List<LevelUpPanelItemObject> LevelUpPanelUnlockItemObjectList = new List<LevelUpPanelItemObject>();

        #endregion

        List<int> _IndexList = new List<int>();
        List<int> _CharacterIdList = new List<int>();

        public CustomFormat CustomFormat = new CustomFormat();
        
        public List<SpecialWineIngredientObject> SpecialWineIngredientObjectList = new List<SpecialWineIngredientObject>();

        List<UserTutorialDialog> _checkPointSaveList = new List<UserTutorialDialog>();

        #region ServerCheck

        public object UpdateLock = new object();
        public string ForceUpdateMessage = string.Empty;
        public string StoreURL = string.Empty;

        #endregion

        object dbLock = new object();
        object gameProgressLock = new object();
    }
}
