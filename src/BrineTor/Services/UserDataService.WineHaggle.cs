/*
 * Runs the special wine dealer's haggle session and the records and events around it, as one part
 * of the user data service. A single SpecialWineHaggleObject holds the current session:
 * GetSpecialWineHaggleObject reuses it, or replaces it when its ActionType is "idle", and
 * UpdateSpecialWineHaggleObjectState moves it on by an action string. Each step picks dealer
 * bubble text from SpecialWineDealerBubbleList. A "deal" pays the reward and removes the wine
 * item, and a "haggle_fail" stores the haggle count and puts the wine table into cooldown. Wine
 * item records are read from the SQLite table once and then kept in memory.
 */
using System;
using System.Collections.Generic;
using BrineTor.Models;
using Cirrious.CrossCore.Core;
using System.Collections.ObjectModel;
using UnityEngine;
using EvdaFen.Data;
using System.IO;
using System.Linq;
using System.Collections;
using BrineTor.Models.DB;
using SQLite;
using BrineTor.Constants;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        #region Wine
        [Preload]
        public ObservableCollection<UserWineItemRecord> UserWineItemRecordList
        {
            get
            {
                // The whole UserWineItemRecord table is read only on first access; after that the
                // cached collection is returned, so new records must be added to it (as
                // CreateUserWineItemRecord does) to be seen by IsRewardClaimed.
                if (_UserWineItemRecordList == null)
                {

                    var dbUserWineItemRecordList = Connection.Table<UserWineItemRecord>().ToList();
                    _UserWineItemRecordList = new ObservableCollection<UserWineItemRecord>(dbUserWineItemRecordList);
                }
                return _UserWineItemRecordList;
            }
        }
        /// <summary>
        /// Adds the record to the cached list after calling Create on it; nothing here stops a
        /// second record with the same item id.
        /// </summary>
        protected void CreateUserWineItemRecord(int itemId)
        {
            var record = new UserWineItemRecord()
            {
                ItemId = itemId,
            };
            record.Create();
            this.UserWineItemRecordList.Add(record);
        }
        /// <summary>
        /// True as soon as any cached record has this item id, so an empty table means nothing is
        /// claimed; the first call may trigger the table load.
        /// </summary>
        protected bool IsRewardClaimed(int itemId)
        {
            if (UserWineItemRecordList.Any(x => x.ItemId == itemId))
            {
                return true;
            }
            return false;
        }

        protected void UpdateUserWineItemHaggleTime(SpecialWineHaggleObject specialWineHaggleObject)
        {
            // The wine item is matched by UserWineItemId; if none matches, nothing is changed or
            // saved.
            var userWineItem = this.UserWineItemList.FirstOrDefault(x => x.UserWineItemId == specialWineHaggleObject.UserWineItem.UserWineItemId);
            if (userWineItem != null)
            {
                userWineItem.HaggleTime = specialWineHaggleObject.HaggleTime;
                userWineItem.Save();
            }
        }
        #endregion
        #region Building Structures
        private IDictionary<int, Structure> StructureDictionary { get; set; }

        /// <summary>
        /// Gets the structure built event.
        /// </summary>
        public EventObject<StructureBuiltEventArgs> StructureBuilt
        {
            get
            {
                // Created on first use and then reused, so handlers attached earlier stay on the
                // same event instance.
                if (_StructureBuilt == null)
                {
                    _StructureBuilt = new EventObject<StructureBuiltEventArgs>();
                }
                return this._StructureBuilt;
            }
        }

        #endregion
        #region User Structures
        /// <summary>
        /// Gets the user structure action finished.
        /// </summary>
        /// <value>
        /// The user structure action finished.
        /// </value>
        public EventObject<UserStructureActionFinishedEventArgs> UserStructureActionFinished
        {
            get
            {
                if (_UserStructureActionFinished == null)
                {
                    _UserStructureActionFinished = new EventObject<UserStructureActionFinishedEventArgs>();
                }
                return this._UserStructureActionFinished;
            }
        }

        /// <summary>
        /// Gets the user structure currency spent.
        /// </summary>
        /// <value>
        /// The user structure currency spent.
        /// </value>
        public EventObject<UserStructureCurrencySpentEventArgs> UserStructureCurrencySpent
        {
            get
            {
                if (_UserStructureCurrencySpent == null)
                {
                    _UserStructureCurrencySpent = new EventObject<UserStructureCurrencySpentEventArgs>();
                }
                return this._UserStructureCurrencySpent;
            }
        }
        #endregion
        #region Special Wine
        public SpecialWineHaggleObject GetSpecialWineHaggleObject(UserCharacterObject userCharcterObject)
        {
            // Requires SpecialWineHaggleObject to already be set; any state other than "idle"
            // keeps the current session, so an unfinished haggle carries over between calls.
            if (SpecialWineHaggleObject.ActionType == "idle")
            {
                 SpecialWineHaggleObject = CreateSpecialWineHaggleObject(userCharcterObject);
            }
            return SpecialWineHaggleObject;
        }
        public SpecialWineHaggleObject CreateSpecialWineHaggleObject(UserCharacterObject userCharcterObject)
        {
            // Assigns the shared field as well as returning it, so calling this directly discards
            // any session in progress.
            SpecialWineHaggleObject = new SpecialWineHaggleObject();
            SpecialWineHaggleObject.Dealer = userCharcterObject;
            SpecialWineHaggleObject.BubbleText = GetSpecialWineDealerBubbleText("idle", userCharcterObject.CharacterId);
            return SpecialWineHaggleObject;
        }
        /// <summary>
        /// Runs the side effects for the given action, then stores that action as ActionType, which
        /// is what GetSpecialWineHaggleObject later checks against "idle".
        /// </summary>
        public SpecialWineHaggleObject UpdateSpecialWineHaggleObjectState(string haggleActionType)
        {
            switch (haggleActionType)
            {
                case "haggle":
                    // Starting a haggle sets RemainHaggleTime to 3 and shows "thinking" text
                    // rather than text keyed by "haggle".
                    SpecialWineHaggleObject.RemainHaggleTime = 3;
                    SpecialWineHaggleObject.BubbleText = GetSpecialWineDealerBubbleText("thinking", SpecialWineHaggleObject.Dealer.CharacterId);
                    break;
                case "deal":
                    SpecialWineHaggleObject.BubbleText = GetSpecialWineDealerBubbleText(haggleActionType, SpecialWineHaggleObject.Dealer.CharacterId);
                    // The reward call resets HaggleTime to 0, saves it and removes the wine item,
                    // so the session cannot be paid twice for the same item.
                    GetSpecialWineHaggleReward();
                    break;
                case "haggle_success":
                    // The next haggle count is passed on, e.g. HaggleTime 0 gives 1; bubble text
                    // is left unchanged in this branch.
                    HaggleSpecialWine(SpecialWineHaggleObject.UserWineItem, haggleActionType, SpecialWineHaggleObject.HaggleTime + 1);
                    UpdateAchievementProgress("haggle", "haggle_success", 0, false);
                    break;
                case "haggle_fail":
                    SpecialWineHaggleObject.BubbleText = GetSpecialWineDealerBubbleText(haggleActionType, SpecialWineHaggleObject.Dealer.CharacterId);
                    // The current haggle count is saved before the dealer leaves, so it is kept
                    // for that wine item.
                    UpdateUserWineItemHaggleTime(SpecialWineHaggleObject);
                    UpdateUserCharacterAction(GetUserCharacterObject("special_wine_dealer"), "leave");
                    var userWineTable = GetUserStructureObject("special_wine_table");
                    var userStructureModel = GetUserStructure(userWineTable.UserStructureId);
                    // Cooldown is written to both the in-memory structure object and the stored
                    // model, with total and remaining time both equal to CooldownPeriod (e.g. 600
                    // and 600); only the model is saved.
                    userWineTable.ActionType = "cooldown";
                    userWineTable.TotalActionTime = userWineTable.CooldownPeriod;
                    userWineTable.RemainActionTime = userWineTable.TotalActionTime;
                    userStructureModel.ActionType = "cooldown";
                    userStructureModel.TotalActionTime = userWineTable.CooldownPeriod;
                    userStructureModel.RemainActionTime = userWineTable.TotalActionTime;
                    userStructureModel.Save();
                    break;
                case "presentable":
                    // Uses the "haggle_success" text pool for the next count, e.g. HaggleTime 1
                    // selects entries whose Haggle is 2.
                    SpecialWineHaggleObject.BubbleText = GetSpecialWineDealerBubbleText("haggle_success", SpecialWineHaggleObject.Dealer.CharacterId, SpecialWineHaggleObject.HaggleTime + 1);
                    break;
                default:
                    // Any other action, such as "idle", uses the text pool named by the action at
                    // haggle count 0.
                    SpecialWineHaggleObject.BubbleText = GetSpecialWineDealerBubbleText(haggleActionType, SpecialWineHaggleObject.Dealer.CharacterId);
                    break;
            }
            SpecialWineHaggleObject.ActionType = haggleActionType;
            return SpecialWineHaggleObject;
        }

        public bool IsSpecialWineHaggleSuccess()
        {
            var randomGenerated = Random.NextDouble();
            // Success when the NextDouble draw is above LeaveChance, e.g. LeaveChance 0.3 succeeds
            // for draws above 0.3, so a higher LeaveChance means fewer successes.
            if (randomGenerated > SpecialWineHaggleObject.LeaveChance)
            {
                return true;
            }
            return false;
        }
        public string GetSpecialWineDealerBubbleText(string haggleActionType, int characterId, int haggleTime = 0)
        {
            // Only "presentable" and "haggle_success" texts vary by haggle count; all other pools
            // are looked up at count 0.
            if (haggleActionType != "presentable" && haggleActionType != "haggle_success")
            {
                haggleTime = 0;
            }
            var bubbleList = SpecialWineDealerBubbleList.Where(x => x.ActionType == haggleActionType && x.Haggle == haggleTime).ToList();
            // Next excludes its upper bound, so the index lies within the filtered list; at least
            // one entry must exist for each action and count requested.
            var randomIndex = Random.Next(0, bubbleList.Count());
            return bubbleList[randomIndex].Text;
        }

        public void GetSpecialWineHaggleReward()
        {

            var rewardAmount = 0;
            // Exactly one currency or item is paid, chosen by RewardType; an unrecognised type
            // pays nothing and leaves rewardAmount at 0.
            switch (SpecialWineHaggleObject.RewardType)
            {
                case "coin":
                    EarnCoin(SpecialWineHaggleObject.RewardCoin);
                    rewardAmount = SpecialWineHaggleObject.RewardCoin;
                    break;
                case "gem":
                    EarnGem(SpecialWineHaggleObject.RewardGem);
                    rewardAmount = SpecialWineHaggleObject.RewardGem;
                    break;
                case "item":
                    EarnItem(SpecialWineHaggleObject.RewardItem.ItemId, SpecialWineHaggleObject.RewardItemQuantity);
                    rewardAmount = SpecialWineHaggleObject.RewardItemQuantity;
                    break;
            }
            // The payout is logged with the flag false under the special_wine_haggle source, with
            // the amount taken from whichever branch ran.
            StatisticsService.LogUserSpendCurrency(SpecialWineHaggleObject.RewardType, false, "special_wine_haggle", "special_wine", "special_wine_haggle", rewardAmount);
            // The count is reset and saved before the wine item is removed, because the update
            // looks the item up by its UserWineItemId.
            SpecialWineHaggleObject.HaggleTime = 0;
            UpdateUserWineItemHaggleTime(SpecialWineHaggleObject);
            RemoveUserWineItem(SpecialWineHaggleObject.UserWineItem);
        }
        #endregion
    }
}
