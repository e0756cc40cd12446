/*
 * Keeps the player's order board both in memory and in the database. Record rows and item rows are
 * read lazily from their tables into cached collections, and each item row is wrapped as a
 * UserOrderBoardItemObject that carries its item requirement. CreateUserOrderBoardRecord draws an
 * index, a character and an effort value, then calls CreateUserOrderBoardItem once per item; that
 * call turns the effort into a quantity, writes the row, adds it to the cache and refreshes its
 * wrapper. Whether an order can be completed is checked item by item with CanSpendItem. The same
 * class also caches board configs by level, dialogs with their characters, and session configs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cirrious.CrossCore.Core;
using EvdaFen.Data;
using BrineTor.Models;
using Cirrious.NonimalCodeHelpers;
using BrineTor.Models.DB;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;

namespace BrineTor.Services
{
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        //=================================== OrderBoard ===================================

        //用戶可以完成的單子
        public UserOrderBoardRecordObject GetCanFinishUserOrderBoardRecord()
        {
            // Returns the first record, in UserOrderBoardRecordObjectList order, for which the
            // player can spend every required item in its required quantity. A record with no
            // items counts as finishable, because canFinish starts true. When no record qualifies,
            // it falls back to the last record, and Last throws on an empty list.
            foreach (UserOrderBoardRecordObject userOrderBoardRecordObject in UserOrderBoardRecordObjectList)
            {
                bool canFinish = true;

                // GetUserOrderBoardItemObjectList returns a filtered copy, so this scan reads only
                // this record's own requirements.
                List<UserOrderBoardItemObject> userOrderBoardItemObjectList = GetUserOrderBoardItemObjectList(userOrderBoardRecordObject);

                foreach (UserOrderBoardItemObject userOrderBoardItemObject in userOrderBoardItemObjectList)
                {
                    if (!CanSpendItem(userOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemId, userOrderBoardItemObject.ItemRequirementObject.RequireQuantity))
                    {
                        canFinish = false;
                        // One short item settles the record, so the remaining items are not
                        // checked.
                        break;
                    }
                }

                if (canFinish)
                {
                    return userOrderBoardRecordObject;
                }
            }

            return UserOrderBoardRecordObjectList.Last();
        }

        //=================================== UserOrderBoardItemObject ===================================

        [Preload]
        public List<UserOrderBoardItemObject> UserOrderBoardItemObjectList
        {
            get
            {
                // Built from UserOrderBoardItemList on first read and kept in the backing field.
                // The getter rebuilds it only while that field is null, so later changes must be
                // made by Add and Remove on this list, as GetUserOrderBoardItemObject and
                // RemoveUserOrderBoardItem do.
                return _UserOrderBoardItemObjectList ?? (_UserOrderBoardItemObjectList = UserOrderBoardItemList.Select(x => CreateUserOrderBoardItemObject(x)).ToList());
            }
        }

        //創建 UserOrderBoardItemObject
        public UserOrderBoardItemObject CreateUserOrderBoardItemObject(UserOrderBoardItem userOrderBoardItem)
        {
            // Maps one row to its wrapper. The requirement pairs the player's UserItemObject for
            // the row's ItemId with the row's Quantity. The row id, read from
            // UserBoardOrderItemId, and the record id are copied so the object can be matched back
            // to its row and its record.
            UserOrderBoardItemObject userOrderBoardItemObject = new UserOrderBoardItemObject()
            {
                ItemRequirementObject = new ItemRequirementObject()
                {
                    UserItemObject = GetUserItemObject(userOrderBoardItem.ItemId),
                    RequireQuantity = userOrderBoardItem.Quantity
                },
                UserOrderBoardItemId = userOrderBoardItem.UserBoardOrderItemId,
                UserOrderBoardRecordId = userOrderBoardItem.UserOrderBoardRecordId
            };

            return userOrderBoardItemObject;
        }

        //取得用戶的 UserOrderBoardItemObjectList
        public List<UserOrderBoardItemObject> GetUserOrderBoardItemObjectList(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            // Matches by record id, so a record with no item rows gives an empty list. ToList
            // makes a separate list, which lets callers remove from UserOrderBoardItemObjectList
            // while they loop over the result.
            return UserOrderBoardItemObjectList.Where(x => x.UserOrderBoardRecordId == userOrderBoardRecordObject.UserOrderBoardRecordId).ToList();
        }

        /// <summary>
        /// Collects only the requirement of each of the record's items, in the order they sit in
        /// UserOrderBoardItemObjectList.
        /// </summary>
        public List<ItemRequirementObject> GetUserOrderBoardItemRequirementObjectList(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            List<ItemRequirementObject> itemRequirementObjectList = new List<ItemRequirementObject>();

            foreach (UserOrderBoardItemObject userOrderBoardItemObject in GetUserOrderBoardItemObjectList(userOrderBoardRecordObject))
            {
                itemRequirementObjectList.Add(userOrderBoardItemObject.ItemRequirementObject);
            }

            return itemRequirementObjectList;
        }

        public UserOrderBoardItemObject GetUserOrderBoardItemObject(UserOrderBoardItem userOrderBoardItem)
        {
            // Looks the wrapper up by the row's id. A row that has no wrapper yet gets a new
            // object appended, so repeated calls for the same row return the same object.
            UserOrderBoardItemObject userOrderBoardItemObject = UserOrderBoardItemObjectList.FirstOrDefault(x => x.UserOrderBoardItemId == userOrderBoardItem.UserBoardOrderItemId);

            if (userOrderBoardItemObject == null)
            {
                userOrderBoardItemObject = CreateUserOrderBoardItemObject(userOrderBoardItem);
                UserOrderBoardItemObjectList.Add(userOrderBoardItemObject);
            }

            return userOrderBoardItemObject;
        }

        public UserOrderBoardItemObject UpdateUserOrderBoardItemObject(UserOrderBoardItem userOrderBoardItem)
        {
            // Finds or creates the wrapper first, then replaces its requirement with a fresh one.
            // This makes a changed ItemId or Quantity on the row show up on the existing object.
            UserOrderBoardItemObject userOrderBoardItemObject = GetUserOrderBoardItemObject(userOrderBoardItem);

            userOrderBoardItemObject.ItemRequirementObject = new ItemRequirementObject()
            {
                UserItemObject = GetUserItemObject(userOrderBoardItem.ItemId),
                RequireQuantity = userOrderBoardItem.Quantity
            };

            return userOrderBoardItemObject;
        }


        //=================================== UserOrderBoardRecord ===================================

        [Preload]
        protected ObservableCollection<UserOrderBoardRecord> UserOrderBoardRecordList
        {
            get
            {
                // Loaded once from the UserOrderBoardRecord table on first read. Records created
                // or removed later are added to or taken from this collection by hand, next to
                // their Create and Remove calls.
                return _UserOrderBoardRecordList ?? (_UserOrderBoardRecordList = Connection.Table<UserOrderBoardRecord>().ToList().ToObservableCollection());
            }
        }

        /// <summary>
        /// Builds one order. A random board index and a random character are drawn from _IndexList
        /// and _CharacterIdList and taken out of those lists. An effort value is drawn from the
        /// level config's range for the type. Then one item is created for each unit of the type's
        /// multiple ("single" 1, "double" 2, "triple" 3), and every item gets that same effort.
        /// With a null record object a new record row is made; otherwise the stored record is
        /// reused and only new items are added to it. A type that matches none of the three cases
        /// leaves the effort at 0 and makes one item.
        /// </summary>
        protected UserOrderBoardRecord CreateUserOrderBoardRecord(string orderBoardType, UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            //取得訂單ID
            int index = _IndexList[Random.Next(0, _IndexList.Count)];

            //取得角色ID
            int characterId = _CharacterIdList[Random.Next(0, _CharacterIdList.Count)];
            // The drawn character leaves the list at once, even when an existing record is reused,
            // so a later draw from this list cannot pick it again.
            _CharacterIdList.Remove(characterId);

            //訂單期掃值範圍
            OrderBoardConfig orderBoardConfig = GetOrderBoardConfig(UserDataObject.UserLevel);
            int orderBordEffortValue = 0;

            //為新用戶設定初始的單子ID
            if (!IsTutorialStarted("Greeting1") && !IsTutorialFinished("Greeting1") && UserOrderBoardRecordList.Count == 0)
            {
                // A new player's first order gets index 4. That applies while the Greeting1
                // tutorial is neither started nor finished and no record exists yet. The removal
                // that follows takes out the index actually used, so when 4 is forced, the drawn
                // index stays in _IndexList.
                index = 4;
            }

            //移除
            _IndexList.Remove(index);

            //訂單產生的物品數量
            int createMultiple = 1;

            // This fresh instance is kept only in the new-record branch; the reuse branch replaces
            // it with the cached record that has the wrapper's id.
            UserOrderBoardRecord userOrderBoardRecord = new UserOrderBoardRecord();


            //於指定特定的 UserOrderBoardItemObjectList
            if (userOrderBoardRecordObject == null)
            {
                userOrderBoardRecord.Index = index;
                userOrderBoardRecord.CharacterId = characterId;

                // The record row is written before its items, whose rows take
                // userOrderBoardRecord.UserOrderBoardRecordId further down.
                userOrderBoardRecord.Create();
                UserOrderBoardRecordList.Add(userOrderBoardRecord);
            }
            else
            {
                userOrderBoardRecord = GetUserOrderBoardRecord(userOrderBoardRecordObject.UserOrderBoardRecordId);
            }

            //設定物品數量
            switch (orderBoardType)
            {
                case "single":
                    {
                        // Random.Next excludes its upper bound. For example, a single range of 10
                        // and 20 gives an effort from 10 to 19.
                        orderBordEffortValue = Random.Next(orderBoardConfig.SingleMinEffortValue, orderBoardConfig.SingleMaxEffortValue);
                        break;
                    }
                case "double":
                    {
                        orderBordEffortValue = Random.Next(orderBoardConfig.DoubleMinEffortValue, orderBoardConfig.DoubleMaxEffortValue);
                        // The multiple sets how many items the loop below creates. The effort
                        // drawn here goes to each of them unchanged, and CreateUserOrderBoardItem
                        // then applies the type's session multiplier.
                        createMultiple = 2;
                        break;
                    }
                case "triple":
                    {
                        orderBordEffortValue = Random.Next(orderBoardConfig.TripleMinEffortValue, orderBoardConfig.TripleMaxEffortValue);
                        createMultiple = 3;
                        break;
                    }
            }

            //取得 Session
            UserSession userSession = GetUserSessionByType("order_board");
            // lastItem is replaced only by a weighted draw. The ItemId > 0 check below guards the
            // removal while lastItem is still this placeholder.
            Item lastItem = new Item();

            for (int i = 0; i < createMultiple; i++)
            {
                // One draw per item decides the weighted pick below. GetOrderBoardItemList makes
                // its own raw-or-crafted draw on each pass, so the items of a double or triple
                // order can come from different lists.
                double random = Random.NextDouble();
                int count = 1;

                //-----tutorial-2-item-sequences-----
                Item item = GetNextItemOrderSequenceItem("order_board");
                List<Item> itemList = new List<Item>();
                // The candidate list is fetched afresh on every pass, so removing the earlier pick
                // changes only this pass's draw.
                itemList = GetOrderBoardItemList();

                //移除同樣的物品
                if (lastItem.ItemId > 0 && itemList.Any(x => x.ItemId == lastItem.ItemId) == true)
                {
                    // Takes the previous pick out so that the next item of the same order differs
                    // from it. The Any check matches by ItemId, while List.Remove uses the Item's
                    // own equality. In the order board test, all draws are 0.99 and the candidates
                    // are Parfait, Coconut Dessert and Flour: the first item is Flour, and the
                    // second is Coconut Dessert, the last of the two left.
                    itemList.Remove(lastItem);
                }
                //-----tutorial-2-item-sequences-----

                //依照機率取得物品
                if (item == null)
                {
                    // Uniform pick by cumulative share: the item at position i, counting from 1,
                    // is taken when random ≤ i / n. With n = 3 and random 0.5, 1/3 fails and 2/3
                    // holds, so the second item is picked. With 0.99 only 3/3 holds, so the last
                    // item is picked. This runs only when the item sequence gave no item.
                    foreach (Item x in itemList)
                    {
                        if (random <= ((float)count / (float)itemList.Count))
                        {
                            item = x;
                            lastItem = x;
                            // The break right after the removal stops the foreach before it steps
                            // over the changed list, which would throw.
                            itemList.Remove(item);
                            break;
                        }
                        count++;
                    }
                }

                // Every item of the record shares the drawn effort value and the current
                // order_board session.
                CreateUserOrderBoardItem(userOrderBoardRecord.UserOrderBoardRecordId, orderBoardType, orderBordEffortValue, userSession.Session, item);
            }

            // A new record gets its wrapper built here from the row. A wrapper that was passed in
            // already exists and is only given the type below.
            if (userOrderBoardRecordObject == null)
            {
                userOrderBoardRecordObject = UpdateUserOrderBoardRecordObject(userOrderBoardRecord);
            }

            // The type is stored on the wrapper so that
            // UpdateUserOrderBoardObjectListHasEnoughItem can pass each record's type to
            // UpdateUserOrderBoardRecordReward.
            userOrderBoardRecordObject.OrderBoardType = orderBoardType;

            //update UserSession
            UpdateUserSessionBySessionType("order_board");

            return userOrderBoardRecord;
        }

        //靠 UserOrderBoardId 找到對應的 UserOrderBoardItem
        protected UserOrderBoardRecord GetUserOrderBoardRecord(int userOrderBoardRecordId)
        {
            // Returns null when no cached record has the id.
            return UserOrderBoardRecordList.FirstOrDefault(x => x.UserOrderBoardRecordId == userOrderBoardRecordId);
        }

        //移除單子
        public void RemoveUserOrderBoardRecord(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            // The items go first. Then the record leaves both the cached collection and the
            // database, all inside one TryRunInTransaction call.
            TryRunInTransaction(() =>
            {
                RemoveUserOrderBoardItemList(userOrderBoardRecordObject);
                // The same instance is removed from the cached collection and then deleted through
                // its own Remove.
                UserOrderBoardRecord userOrderBoardRecord = GetUserOrderBoardRecord(userOrderBoardRecordObject.UserOrderBoardRecordId);
                UserOrderBoardRecordList.Remove(userOrderBoardRecord);
                userOrderBoardRecord.Remove();
            });
        }

        //CancelUserOrderBoard
        public void CancelUserOrderBoard(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            // The reject is logged before any state changes, while the wrapper still describes the
            // cancelled order.
            StatisticsService.LogOrderBoardAction(StatisticsService.OrderBoardAction.Reject, userOrderBoardRecordObject);

            OrderBoardConfig orderBoardConfig = GetOrderBoardConfig(UserDataObject.UserLevel);
            int singleCount = 0;
            int doubleCount = 0;
            int tripleCount = 0;
            // The total number of orders the player's level allows, summed from the three per-type
            // counts of its config.
            int orderBoardCount = orderBoardConfig.SingleOrderCount + orderBoardConfig.DoubleOrderCount + orderBoardConfig.TripleOrderCount;

            // Counts records by how many item rows each one has. One, two or three items count as
            // single, double or triple; any other count, such as zero, is left out of the totals.
            foreach (var itemRecord in UserOrderBoardRecordList)
            {
                int num = 0;

                // Every record walks the full item list, so the cost grows with records times
                // items.
                foreach (var item in UserOrderBoardItemList)
                {
                    if (itemRecord.UserOrderBoardRecordId == item.UserOrderBoardRecordId)
                    {
                        num += 1;
                    }
                }

                switch (num)
                {
                    case 1:
                        {
                            singleCount += 1;
                            break;
                        }
                    case 2:
                        {
                            doubleCount += 1;
                            break;
                        }
                    case 3:
                        {
                            tripleCount += 1;
                            break;
                        }
                }
            }

            // With more records than the level allows, the order is refreshed at once through
            // RefreshUserOrderBoard; otherwise it goes on cooldown. Example: counts of 1, 1 and 1
            // allow 3 orders. With three records holding items, 3 < 3 is false, so the order waits
            // RefreshTime, which the cancel test sees as 60.
            if (orderBoardCount < (doubleCount + singleCount + tripleCount))
            {
                RefreshUserOrderBoard(userOrderBoardRecordObject, false);
            }
            else
            {
                UserOrderBoardRecord userOrderBoard = GetUserOrderBoardRecord(userOrderBoardRecordObject.UserOrderBoardRecordId);

                // The cooldown is saved on the record row. UpdateUserOrderBoardRecordObject is
                // then called with the saved row, and the order_board session is reset.
                userOrderBoard.RemainCooldownTime = orderBoardConfig.RefreshTime;
                userOrderBoard.Save();

                UpdateUserOrderBoardRecordObject(userOrderBoard);
                ResetUserSessionByType("order_board");
            }
        }

        /// <summary>
        /// Picks the candidate list for one order item. A draw at or above the level's
        /// RawItemChance selects crafted items, and a draw below it selects raw items. With a
        /// chance of 0.3, draws in [0, 0.3) give raw items, so raw comes up about 30% of the time.
        /// Items listed in SpecialWineItemConfigList are dropped. Without a config for the level,
        /// the result is empty.
        /// </summary>
        private List<Item> GetOrderBoardItemList()
        {
            OrderBoardConfig orderBoardConfig = GetOrderBoardConfig(UserDataObject.UserLevel);

            if (orderBoardConfig != null)
            {
                double itemType = Random.NextDouble();
                float rawItemChance = orderBoardConfig.RawItemChance;
                List<Item> itemList;

                if (itemType >= orderBoardConfig.RawItemChance)
                {
                    itemList = GetItemListByItemType("crafted");
                }
                else
                {
                    itemList = GetItemListByItemType("raw");
                }

                //移除一些不需要的物品
                foreach (Item item in itemList.ToList())
                {
                    // The loop runs over a ToList copy, so removing from itemList here does not
                    // disturb it. Matching is by ItemId.
                    if (SpecialWineItemConfigList.Any(x => x.ItemId == item.ItemId))
                    {
                        itemList.Remove(item);
                    }
                }

                return itemList;
            }

            return new List<Item>();
        }

        //=================================== UserOrderBoardItem ===================================

        [Preload]
        protected ObservableCollection<UserOrderBoardItem> UserOrderBoardItemList
        {
            get
            {
                // Loaded once from the UserOrderBoardItem table. CreateUserOrderBoardItem and
                // RemoveUserOrderBoardItem keep it in step with the rows they write and delete.
                return _UserOrderBoardItemList ?? (_UserOrderBoardItemList = Connection.Table<UserOrderBoardItem>().ToList().ToObservableCollection());
            }
        }

        //創建訂單上的需求物品
        protected UserOrderBoardItem CreateUserOrderBoardItem(int userOrderBoardRecordId, string orderBoardType, float randomEffortValue, int session, Item item)
        {
            // Turns a shared effort value into one stored requirement. The effort is scaled by the
            // session config's multiplier for the order type, divided by the item's EffortValue,
            // rounded up, and given a floor of 1.
            UserOrderBoardItem userOrderBoardItem = new UserOrderBoardItem();

            //取得 sessionConfig
            SessionConfig sessionConfig = GetSessionConfig(session);

            //設定訂單需求物品需求
            int createMultiple = 0;

            switch (orderBoardType)
            {
                case "single":
                    {
                        // Example: an effort of 25 with a single multiplier of 1.2 gives 30. An
                        // item with EffortValue 8 then needs ceil(3.75) = 4.
                        randomEffortValue = (randomEffortValue * sessionConfig.OrderBoardSingleEffortValueMultiplier);
                        createMultiple = 1;
                        break;
                    }
                case "double":
                    {
                        randomEffortValue = (randomEffortValue * sessionConfig.OrderBoardDoubleEffortValueMultiplier);
                        createMultiple = 2;
                        break;
                    }
                case "triple":
                    {
                        randomEffortValue = (randomEffortValue * sessionConfig.OrderBoardTripleEffortValueMultiplier);
                        createMultiple = 3;
                        break;
                    }
            }

            //計算物品需求數量
            int quantity = (int)Math.Ceiling(randomEffortValue / item.EffortValue);
            // An unknown type skips the scaling, and an effort of 0 gives a quantity of 0, which
            // is raised to 1 here; every requirement created asks for at least one item.
            if (quantity < 1)
            {
                quantity = 1;
            }

            userOrderBoardItem.UserOrderBoardRecordId = userOrderBoardRecordId;
            userOrderBoardItem.ItemId = item.ItemId;
            userOrderBoardItem.Quantity = quantity;

            // The row is created and added to UserOrderBoardItemList before its wrapper is made.
            // If UserOrderBoardItemObjectList is first read inside the next call, its lazy build
            // already includes this row, and the lookup finds the row instead of adding it a
            // second time.
            userOrderBoardItem.Create();
            UserOrderBoardItemList.Add(userOrderBoardItem);

            UpdateUserOrderBoardItemObject(userOrderBoardItem);

            return userOrderBoardItem;
        }

        protected UserOrderBoardItem GetUserOrderBoardItem(int userOrderBoardItemId)
        {
            // Returns null when no cached row has the id.
            return UserOrderBoardItemList.FirstOrDefault(x => x.UserBoardOrderItemId == userOrderBoardItemId);
        }

        protected void RemoveUserOrderBoardItem(UserOrderBoardItemObject userOrderBoardItemObject)
        {
            // Takes the row out of the cached rows and the wrapper out of the wrapper list, then
            // deletes the row. Callers loop over a copy of the wrapper list, so these removals do
            // not disturb their loops.
            UserOrderBoardItem userOrderBoardItem = GetUserOrderBoardItem(userOrderBoardItemObject.UserOrderBoardItemId);
            UserOrderBoardItemList.Remove(userOrderBoardItem);
            UserOrderBoardItemObjectList.Remove(userOrderBoardItemObject);
            userOrderBoardItem.Remove();
        }

        //移除訂單
        public void RemoveUserOrderBoardItemList(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            // Removes only this record's items; the record row itself is left for
            // RemoveUserOrderBoardRecord, which calls this first.
            foreach (UserOrderBoardItemObject userOrderBoardItemObject in GetUserOrderBoardItemObjectList(userOrderBoardRecordObject))
            {
                RemoveUserOrderBoardItem(userOrderBoardItemObject);
            }
        }




        //=================================== Other ===================================

        public List<OrderBoardConfig> OrderBoardConfigList
        {
            get
            {
                // Loaded once from the OrderBoardConfig table; nothing here changes it.
                return _OrderBoardConfigList ?? (_OrderBoardConfigList = Connection.Table<OrderBoardConfig>().ToList());
            }
        }

        private OrderBoardConfig GetOrderBoardConfig(int level)
        {
            // The config whose OrderBoardConfigId equals the level is used, so each level needs
            // its own row. A level without one gets null, for which GetOrderBoardItemList returns
            // an empty list.
            return OrderBoardConfigList.FirstOrDefault(x => x.OrderBoardConfigId == level);
        }

        private void UpdateUserOrderBoardObjectListHasEnoughItem()
        {
            // For each record, passes the type that CreateUserOrderBoardRecord stored on it to
            // UpdateUserOrderBoardRecordReward.
            foreach (UserOrderBoardRecordObject userOrderBoardRecordObject in UserOrderBoardRecordObjectList)
            {
                UpdateUserOrderBoardRecordReward(userOrderBoardRecordObject, userOrderBoardRecordObject.OrderBoardType);
            }
        }

        /// <summary>
        /// Sets HasEnoughItem on a record wrapper. It is false while the order is cooling down,
        /// whatever the stock. Otherwise it is true only when CanSpendItem passes for every item,
        /// and true for a record with no items.
        /// </summary>
        public void UpdateUserOrderBoardRecordObjectHasEnoughItem(UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            bool hasEnoughItem = true;

            if (userOrderBoardRecordObject.RemainCooldownTime > 0)
            {
                userOrderBoardRecordObject.HasEnoughItem = false;
                return;
            }

            foreach (UserOrderBoardItemObject userOrderBoardItemObject in GetUserOrderBoardItemObjectList(userOrderBoardRecordObject))
            {
                // Every item is checked with no early exit, though one failure already fixes the
                // result as false.
                if (!CanSpendItem(userOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemId, userOrderBoardItemObject.ItemRequirementObject.RequireQuantity))
                {
                    hasEnoughItem = false;
                }
            }

            userOrderBoardRecordObject.HasEnoughItem = hasEnoughItem;
        }

        public void UpdateUserOrderBoardEnoughItemByUserItemObject(UserItemObject userItemObject)
        {
            // Recomputes only the records that need the changed item, so a stock change does not
            // rescan the whole board. A record that needs the item through two rows is recomputed
            // twice, with the same result.
            foreach (UserOrderBoardItemObject userOrderBoardItemObject in UserOrderBoardItemObjectList.Where(x => x.ItemRequirementObject.UserItemObject.ItemId == userItemObject.ItemId))
            {
                UserOrderBoardRecordObject userOrderBoardRecordObject = UserOrderBoardRecordObjectList.FirstOrDefault(x => x.UserOrderBoardRecordId == userOrderBoardItemObject.UserOrderBoardRecordId);
                UpdateUserOrderBoardRecordObjectHasEnoughItem(userOrderBoardRecordObject);
            }
        }


        /// <summary>
        /// Turns the markers in stored text into bracket tags. "&lt;&lt;" opens the highlight
        /// colour, "&gt;&gt;" closes it with "[-]", and a literal backslash followed by n becomes a
        /// line break. For example, "Get &lt;&lt;3&gt;&gt; berries" becomes "Get [" +
        /// CustomFormat.HighlightColor + "]3[-] berries".
        /// </summary>
        public string GetCustomFormattedText(string text)
        {
            return text.Replace("<<", string.Format("[{0}]", CustomFormat.HighlightColor)).Replace(">>", "[-]").Replace("\\n", "\n");
        }


        [Preload]
        public IEnumerable<DialogGroup> DialogGroupList
        {
            get
            {
                // Loaded once from the DialogGroup table on first read.
                return _DialogGroupList ?? (_DialogGroupList = Connection.Table<DialogGroup>().ToList());
            }
        }

        /// <summary>
        /// First throws when no group has the id, unlike the FirstOrDefault lookups above.
        /// </summary>
        public DialogGroup GetDialogGroup(int dialogGroupId)
        {
            return DialogGroupList.First(x => x.DialogGroupId == dialogGroupId);
        }


        [Preload]
        public IEnumerable<Dialog> DialogList
        {
            get
            {
                // Loaded once from the Dialog table; GetDialog and the group query read this
                // cache.
                return _DialogList ?? (_DialogList = Connection.Table<Dialog>().ToList());
            }
        }

        public Dialog GetDialog(int dialogId)
        {
            return DialogList.First(x => x.DialogId == dialogId);
        }

        /// <summary>
        /// Gives the lines of one group in DialogOrder order, each resolved to its speaker through
        /// a second lookup by id. An unknown group gives an empty list.
        /// </summary>
        public List<DialogCharacterObject> GetDialogCharacterObjectByDialogGroupId(int dialogGroupId)
        {
            return DialogList.Where(x => x.DialogGroupId == dialogGroupId).OrderBy(x => x.DialogOrder).Select(x => GetDialogCharacterObject(x.DialogId)).ToList();
        }

        /// <summary>
        /// Merges a dialog row with its character row; GetDialog throws on an unknown id. The text
        /// is run through GetCustomFormattedText, and a fixed bracket tag is put ahead of it.
        /// </summary>
        public DialogCharacterObject GetDialogCharacterObject(int dialogId)
        {

            Dialog dialog = GetDialog(dialogId);
            Character character = GetCharacter(dialog.CharacterId);

            DialogCharacterObject dialogCharacterObject = new DialogCharacterObject
            {
                CharacterId = character.CharacterId,
                CharacterName = character.CharacterName,
                CharacterType = character.CharacterType,
                Gender = character.Gender,
                BundleName = character.BundleName,
                PrefabPath = character.PrefabPath,

                Animation = dialog.Animation,
                DialogOrder = dialog.DialogOrder,
                DialogGroupId = dialog.DialogGroupId,
                DialogText = "[552200]" + GetCustomFormattedText(dialog.DialogText)
            };

            return dialogCharacterObject;
        }

        /// <summary>
        /// For a character shown without a dialog row: the dialog fields keep their defaults, and
        /// only the given animation is set.
        /// </summary>
        public DialogCharacterObject GetDialogCharacterObject(string characterName, string animation)
        {
            Character character = GetCharacter(characterName);

            DialogCharacterObject dialogCharacterObject = new DialogCharacterObject
            {
                CharacterId = character.CharacterId,
                CharacterName = character.CharacterName,
                CharacterType = character.CharacterType,
                Gender = character.Gender,
                BundleName = character.BundleName,
                PrefabPath = character.PrefabPath,

                Animation = animation
            };

            return dialogCharacterObject;
        }

        [Preload]
        public IEnumerable<SessionConfig> SessionConfigList
        {
            get
            {
                // Loaded once from the SessionConfig table on first read.
                return _sessionConfig ?? (_sessionConfig = Connection.Table<SessionConfig>().ToList());
            }
        }

        protected SessionConfig GetSessionConfig(int session)
        {
            // Null when no config exists for the session. CreateUserOrderBoardItem reads its
            // effort multipliers from this result.
            return SessionConfigList.FirstOrDefault(x => x.Session == session);
        }

        /// <summary>
        /// Gives 0 instead of failing when the session has no config.
        /// </summary>
        public int GetTrainRawItemBaseEffortValue(int session)
        {
            SessionConfig sessionConfig = SessionConfigList.FirstOrDefault(x => x.Session == session);
            return sessionConfig != null ? sessionConfig.TrainRawItemBaseEffortValue : 0;
        }
    }
}
