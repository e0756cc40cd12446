/*
 * Collects game analytics events and forwards each one, as an event name plus a parameter
 * dictionary, to every IEventLoggable passed to the constructor. Each public Log method builds a
 * fresh dictionary from its arguments and from user data resolved lazily through the MvvmCross
 * container, then calls LogEvent. LogEvent adds a cheat-build flag and, once user data has been
 * resolved, the A/B test group before fanning out. The two action-sequence methods also advance
 * per-currency counters, so calling them changes user data state as well as logging.
 */
using Cirrious.CrossCore;
using EvdaFen;
using EvdaFen.CustomerService;
using EvdaFen.Diagnostics;
using BrineTor.Models;
using BrineTor.Models.DB;
using BrineTor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SystemInfo = EvdaFen.SystemInfo;

namespace BrineTor.Services
{
    public class StatisticsService : IEventLoggable
    {
        /// <summary>
        /// Stays null until the UserDataService property is first read, and LogEvent uses that null
        /// check to decide whether to add the A/B test parameter.
        /// </summary>
        private UserDataService _userDataService;

        public UserDataService UserDataService
        {
            // Resolves the service from the MvvmCross container on first access and caches it, so
            // after a successful resolve later reads reuse the same instance.
            get {
                if (_userDataService == null)
                {
                    _userDataService = Mvx.Resolve<UserDataService>();
                }
                return _userDataService;
            }
        }

        /// <summary>
        /// Own copy of the sinks; LogEvent calls each in list order with the same event name and
        /// the same dictionary instance.
        /// </summary>
        private List<IEventLoggable> EventLoggables { get; set; }
        /// <summary>
        /// Cache for ABTestGroup; null means it has not been fetched yet.
        /// </summary>
        private string _ABTestGroup;
        public StatisticsService(IEnumerable<IEventLoggable> eventLoggables)
        {
            // Copying into a new list means later changes to the passed sequence do not change
            // which sinks receive events; a null argument makes the List constructor throw.
            EventLoggables = new List<IEventLoggable>(eventLoggables);
        }

        /// <summary>
        /// Always reports true as part of the IEventLoggable contract.
        /// </summary>
        public bool IsThreadable
        {
            get {
                return true;
            }
        }

        public string ABTestGroup
        {
            get {
                // Fetches the group on first read and keeps it; if the fetch returns null, the
                // next read asks again. Reading this property also resolves UserDataService as a
                // side effect.
                if(_ABTestGroup == null)
                {
                    _ABTestGroup = UserDataService.GetABTestGroup();
                }
                return _ABTestGroup;
            }
        }

        /// <summary>
        /// Mutates the caller's dictionary before forwarding. Because Dictionary.Add throws on a
        /// duplicate key, callers must not pass a dictionary that already holds "cheat_build" or,
        /// once user data is resolved, "ABTest".
        /// </summary>
        public void LogEvent(string eventName, Dictionary<string,object> parameters)
        {
            parameters.Add("cheat_build", FeatureSwitch.CurrentSettings.AllowCheat);

            // Checks the backing field rather than the property, so logging never forces the user
            // data service to resolve. Events logged before anything reads UserDataService, such
            // as an early LogAppLaunchResume, go out without the ABTest key.
            if(_userDataService != null)
            {
                //add A/B test info if _userDataService exsits
                parameters.Add("ABTest", ABTestGroup);
            }

            // List.ForEach stops at the first sink that throws, so sinks after it miss that event.
            EventLoggables.ForEach(x =>
            {
                x.LogEvent(eventName, parameters);
            });
        }

        public void LogAppLaunchResume()
        {
            // SystemInfo here is the EvdaFen type picked by the using alias, not UnityEngine's.
            LogEvent("app_launchresume", new Dictionary<string, object>
            {
                {"user_id", SystemInfo.DeviceUniqueIdentifier }
            });
        }

        public void LogEnterGame()
        {
            LogEvent("enter_game", new Dictionary<string, object>
            {
                {"user_id", SystemInfo.DeviceUniqueIdentifier }
            });
        }

        public void LogLoadComplete(string stage)
        {
            // Writes the stage to the Unity console, then logs a per-stage event name: for stage
            // "map" the event is "load_complete_map", so each stage appears as a distinct event
            // rather than as a parameter.
            Debug.Log(stage);
            LogEvent("load_complete_"+stage, new Dictionary<string, object>
            {
                {"user_id", SystemInfo.DeviceUniqueIdentifier }
            });
        }
        public void LogLoadComplete()
        {
            LogEvent("load_complete", new Dictionary<string, object>
            {
                {"user_id", SystemInfo.DeviceUniqueIdentifier }
            });
        }

        public void LogBuggedStateFound(string text)
        {
            // Carries only the bug text, with no user id or level.
            LogEvent("bugged_state_found", new Dictionary<string, object>
            {
                {"bug" , text }
            });
        }

        public void LogUserLevel()
        {
            // Snapshots level, coin and gem counts from the current user data object, together
            // with whether the customer service reports a payment.
            var userDataObject = UserDataService.UserDataObject;
            int userLevel = userDataObject.UserLevel;
            LogEvent("user_level", new Dictionary<string,object>
            {
                {"user_id", SystemInfo.DeviceUniqueIdentifier },
                {"user_level", userLevel },
                { "coin_count", userDataObject.UserCoin },
                { "gem_count", userDataObject.UserGem },
                { "paid_user", CustomerService.Instance.HasUserPay()}
            });
        }
        
        public void LogStructureBuild(UserStructureObject userStructureObject)
        {
            // The count value is the size of the collection returned for this structure id.
            LogEvent("structure_build", new Dictionary<string, object>
            {
                { "structure", userStructureObject.StructureName },
                { "count", UserDataService.GetStructureBuildCount(userStructureObject.StructureId).Count },
                { "user_level", UserDataService.UserDataObject.UserLevel}
            });
        }

        public void LogStructureUpgrade(string structureName)
        {
            LogEvent("structure_upgrade", new Dictionary<string, object>
            {
                { "structure", structureName }
            });
        }

        public void LogCraftFromOrderPanel(string itemName)
        {
            LogEvent("craft_order", new Dictionary<string, object>
            {
                { "item", itemName }
            });
        }

        public void LogCraftFromFactory(string itemName)
        {
            LogEvent("craft_factory", new Dictionary<string, object>
            {
                { "item", itemName }
            });
        }

        public void LogRemoveObstacle(string obstacleName)
        {
            LogEvent("remove_obstacle", new Dictionary<string, object>
            {
                { "obstacle", obstacleName }
            });
        }

        /// <summary>
        /// Enum values go into the dictionary as enum objects; how they become text is left to each
        /// sink.
        /// </summary>
        public enum OrderAction { init, reject, serve, skip }
        public void LogActionOnRawOrder(OrderAction action)
        {
            LogEvent("order_raw", new Dictionary<string, object>
            {
                { "action", action }
            });
        }

        public void LogActionOnCraftedOrder(OrderAction action)
        {
            LogEvent("order_crafted", new Dictionary<string, object>
            {
                { "action", action }
            });
        }

        public void LogItemServed(UserCharacterObject userCharacterObject, EarnItemObject earnItemObject)
        {
            // Looks up the item the character wanted by DesireItemId. reward_item falls back to an
            // empty string when no earned item is given, while coin and XP come from the
            // character's order values.
            var userItemObject = UserDataService.GetUserItemObject(userCharacterObject.DesireItemId);
            LogEvent("item_served", new Dictionary<string, object>
            {
                { "level", UserDataService.UserDataObject.UserLevel},
                { "item_name", userItemObject.ItemName },
                { "reward_item", (earnItemObject != null)?earnItemObject.UserItemObject.ItemName:string.Empty },
                { "reward_coin", userCharacterObject.ItemOrderCoin },
                { "reward_xp", userCharacterObject.ItemOrderXp }
            });
        }

        public void LogExpansionDrop(string itemName)
        {
            LogEvent("expansion_item_drop", new Dictionary<string, object>
            {
                { "item", itemName }
            });
        }


        public enum CoinAction { buildStructure, upgradeStructure, upgradeStorage, removeObstacle, spinSlots }
        /// <summary>
        /// Optional arguments default to empty strings and zero, so the structure and item fields
        /// are always present, even when unused. The launch time is formatted as "yyyy-MM-dd
        /// HH:mm:ss" on a 24-hour clock.
        /// </summary>
        public void LogCoinUse(CoinAction coinAction, int amount, string structureName = "", int structureRating = 0, string itemName = "")
        {
            var userDataObject = UserDataService.UserDataObject;
            LogEvent("coin_use", new Dictionary<string, object>
            {
                { "user_level",  userDataObject.UserLevel},
                { "action" , coinAction},
                { "structure" , structureName},
                { "structure_rating", structureRating},
                { "item" , itemName},
                { "amount" , amount },
                { "version_number",  ApplicationDetails.CurrentDetails.ApplicationVersion},
                { "client_first_launch_date",  UserDataService.GetLaunchTime().ToString("yyyy-MM-dd HH:mm:ss")}
            });
        }

        public enum GemAction { rush, restock, rushSearch, buyFactorySlot, upgradeStorage, rushBoat, buyOne, buyAll, buyFromCell, forceStorage }
        /// <summary>
        /// Same payload layout as LogCoinUse, sent under "gem_use" with the gem enum as the action.
        /// </summary>
        public void LogGemUse(GemAction gemAction, int amount, string structureName = "", int structureRating = 0, string itemName = "")
        {
            var userDataObject = UserDataService.UserDataObject;
            LogEvent("gem_use", new Dictionary<string, object>
            {
                { "user_level",  userDataObject.UserLevel},
                { "action" , gemAction},
                { "structure" , structureName},
                { "structure_rating", structureRating},
                { "item" , itemName},
                { "amount" , amount},
                { "version_number",  ApplicationDetails.CurrentDetails.ApplicationVersion},
                { "client_first_launch_date",  UserDataService.GetLaunchTime().ToString("yyyy-MM-dd HH:mm:ss")}
            });
        }

        public void LogIncorrectGem(string action, int amount)
        {
            LogEvent("incorrect_gem", new Dictionary<string, object>
            {
                { "action" , action},
                { "amount" , amount}
            });
        }

        /// <summary>
        /// Takes the user level as an argument instead of reading user data, so it records whatever
        /// the caller passes.
        /// </summary>
        public void LogQuestComplete(int questId, string questTitle, int coinCount, int gemCount, int userLevel)
        {
            LogEvent("quest_complete", new Dictionary<string, object>
            {
                { "quest_id" , questId},
                { "quest_title" , questTitle},
                { "coin_count" , coinCount},
                { "gem_count" , gemCount},
                { "user_level" , userLevel },
            });
        }

        public void LogItemIconClicked(string itemName)
        {
            LogEvent("item_icon_clicked", new Dictionary<string, object>
            {
                { "item" , itemName }
            });
        }

        public void LogGemBuyAllItem(string structureName, int structureRating)
        {
            LogEvent("gem_buy_all", new Dictionary<string, object>
            {
                { "structure" , structureName },
                { "structure_rating" , structureRating },
            });
        }

        public void LogIapPackage(float usdValue, string orderId, string sku)
        {
            // usd_value is logged as the float given; no currency conversion happens here.
            LogEvent("iap_package", new Dictionary<string, object>
            {
                { "order_id" , orderId},
                { "usd_value" , usdValue},
                { "sku" , sku},
            });
        }

        /// <summary>
        /// For "coin" or "gem", the matching action counter on the user data object rises by one on
        /// every call, and the purchase counter also rises when iapAmount is positive. Any other
        /// iapType leaves the counters unchanged and reports a before amount of zero. Example: a
        /// coin call with iapAmount 5, while CoinActionSequence is 3 and CoinPurchaseSequence is 1,
        /// leaves them at 4 and 2, and the event reports coin_action_sequence 4.
        /// </summary>
        public void LogUserActionSequence(string iapType, int iapAmount, string actionName, int actionAmount, string orderId = "", string itemName = "", string objectName = "")
        {
            var userDataObject = UserDataService.UserDataObject;
            var userCurrency = UserDataService.GetUserCurrency(iapType);

            var eventId = "user_action_sequence";
            int beforeActionAmount = 0;
            int coinActionSequence, coinPurchaseSequence, gemActionSequence;
            int gemPurchaseSequence = 0;

            // A given item name replaces actionName entirely: itemName "Grape" with objectName
            // "Stall" gives "buy_Grape_for_Stall ", including the trailing space.
            if (!string.IsNullOrEmpty(itemName))
            {
                actionName = string.Format("buy_{0}_for_{1} ", itemName, objectName);
            }

            // Removes the view-type suffix wherever it appears in the name. When itemName is
            // empty, actionName must be non-null here, or Contains throws.
            if(actionName.Contains("(UIKit.UITabBarItemView)"))
            {
                actionName = actionName.Replace("(UIKit.UITabBarItemView)", "");
            }

            // Reads the balance before any counter changes, so before_action_amount is the amount
            // held prior to this action.
            if (iapType == "coin")
            {
                beforeActionAmount = userCurrency.Amount;
            }
            else if (iapType == "gem")
            {
                beforeActionAmount = userCurrency.Amount;
            }

            if(iapType == "coin")
            {
                if (iapAmount > 0)
                {
                    userDataObject.CoinPurchaseSequence = userDataObject.CoinPurchaseSequence + 1;
                }
                userDataObject.CoinActionSequence = userDataObject.CoinActionSequence + 1;
            }
            else if(iapType == "gem")
            {
                if (iapAmount > 0)
                {
                    userDataObject.GemPurchaseSequence = userDataObject.GemPurchaseSequence + 1;
                }
                userDataObject.GemActionSequence = userDataObject.GemActionSequence + 1;
            }

            // Counters are read after the increment, so the logged values include the current
            // call.
            coinActionSequence = userDataObject.CoinActionSequence;
            gemActionSequence = userDataObject.GemActionSequence;
            coinPurchaseSequence = userDataObject.CoinPurchaseSequence;
            gemPurchaseSequence = userDataObject.GemPurchaseSequence;
            
            LogEvent(eventId, new Dictionary<string, object>
            {
                { "iap_type" , iapType },
                { "iap_amount" , iapAmount },
                { "action" , actionName },
                { "action_amount" , actionAmount },
                { "user_level" , userDataObject.UserLevel },
                { "before_action_amount" , beforeActionAmount },
                { "coin_action_sequence" , coinActionSequence },
                { "gem_action_sequence" , gemActionSequence },
                { "orderId" , orderId},
                { "pay_user", CustomerService.Instance.HasUserPay() },
                { "version_number",  ApplicationDetails.CurrentDetails.ApplicationVersion},
                { "first_launch_version_number",  userDataObject.LaunchVersion}
            });
        }

        /// <summary>
        /// Runs LogUserActionSequence first, so every call emits "user_action_sequence" and
        /// advances the user data counters before this method decides whether to emit "iap_trace".
        /// That first event goes out even when this one is skipped.
        /// </summary>
        public void LogIapActionSequence(string iapType, int iapAmount, string actionName, int actionAmount, string orderId = "", string itemName = "", string objectName = "")
        {
            LogUserActionSequence(iapType, iapAmount, actionName, actionAmount, orderId, itemName, objectName);
            var userDataObject = UserDataService.UserDataObject;
            var userCurrency = UserDataService.GetUserCurrency(iapType);

            // ignore logging if the first button user tap is not from IAP
            if (userCurrency.PurchaseSequence == 0 && iapAmount == 0)
            {
                // Returning here also skips the UpdateIap calls below, so this currency's
                // sequences stay unchanged until a purchase call arrives.
                return;
            }

            var eventId = "iap_trace";
            int beforeActionAmount = 0;
            int coinActionSequence, coinPurchaseSequence, gemActionSequence, gemPurchaseSequence;
            gemPurchaseSequence = 0;

            // Same renaming and suffix removal as in LogUserActionSequence, applied again to the
            // raw arguments.
            if (!string.IsNullOrEmpty(itemName))
            {
                actionName = string.Format("buy_{0}_for_{1} ", itemName, objectName);
            }

            if (actionName.Contains("(UIKit.UITabBarItemView)"))
            {
                actionName = actionName.Replace("(UIKit.UITabBarItemView)", "");
            }

            if (iapType == "coin")
            {
                beforeActionAmount = userCurrency.Amount;
            }
            else if (iapType == "gem")
            {
                beforeActionAmount = userCurrency.Amount;
            }


            // A purchase advances this currency's purchase sequence in the user data service; any
            // other call advances its action sequence.
            if (iapAmount > 0)
            {
                UserDataService.UpdateIapPurchaseSequence(iapType);
            }
            else
            {
                UserDataService.UpdateIapActionSequence(iapType);
            }

            // This currency's sequences are read from the object fetched before the update call,
            // while the other currency is looked up afresh. For "coin", the gem values come from a
            // new GetUserCurrency("gem") lookup.
            if (iapType == "coin")
            {
                coinActionSequence = userCurrency.ActionSequence;
                coinPurchaseSequence = userCurrency.PurchaseSequence;
                var gemCurrency = UserDataService.GetUserCurrency("gem");
                gemActionSequence = gemCurrency.ActionSequence;
                gemPurchaseSequence = gemCurrency.PurchaseSequence;
            }
            else if(iapType == "gem")
            {
                gemActionSequence = userCurrency.ActionSequence;
                gemPurchaseSequence = userCurrency.PurchaseSequence;
                var coinCurrency = UserDataService.GetUserCurrency("coin");
                coinActionSequence = coinCurrency.ActionSequence;
                coinPurchaseSequence = coinCurrency.PurchaseSequence;
            }
            else
            {
                // Any iapType other than "coin" or "gem" reaches this branch and logs all four
                // sequences as zero.
                Debug.Log("why iap type is empty!?");
                coinActionSequence = coinPurchaseSequence = gemActionSequence = gemPurchaseSequence = 0;
            }

            // Unlike user_action_sequence, this event carries both purchase sequences and has no
            // pay_user key.
            LogEvent(eventId, new Dictionary<string, object>
            {
                { "iap_type" , iapType },
                { "iap_amount" , iapAmount },
                { "action" , actionName },
                { "action_amount" , actionAmount },
                { "user_level" , userDataObject.UserLevel },
                { "before_action_amount" , beforeActionAmount },
                { "coin_action_sequence" , coinActionSequence },
                { "coin_purchase_sequence" , coinPurchaseSequence },
                { "gem_action_sequence" , gemActionSequence },
                { "gem_purchase_sequence" , gemPurchaseSequence },
                { "orderId" , orderId},
                { "version_number",  ApplicationDetails.CurrentDetails.ApplicationVersion },
                { "first_launch_version_number",  userDataObject.LaunchVersion}
            });

        }

        public enum GuestOutsideFactoryAction { tapGuest, serve, send }

        
        public void LogLevelBundleExitGame(int userLevel)
        {
            // Records only the level passed in, not one read from user data.
            LogEvent("notify_level_bundle_exit_game", new Dictionary<string, object>
            {
                { "user_level" , userLevel }
            });
        }

        public void LogDisableVoiceOver()
        {
            var userDataObject = UserDataService.UserDataObject;
            LogEvent("setting_disable_voice_over", new Dictionary<string, object>
            {
                { "user_level",  userDataObject.UserLevel},
                { "paid_user", CustomerService.Instance.HasUserPay() }
            });
        }

        public enum OrderBoardAction { Send, Reject }
        /// <summary>
        /// Each requirement on the board record becomes a numbered pair of keys, starting from 1.
        /// With two items the event holds item_name1, item_quantity1, item_name2 and
        /// item_quantity2, so the number of keys varies with the item list.
        /// </summary>
        public void LogOrderBoardAction(OrderBoardAction action, UserOrderBoardRecordObject userOrderBoardRecordObject)
        {
            var userDataObject = UserDataService.UserDataObject;
            var logObj = new Dictionary<string, object>
            {
                { "action",  action},
                { "user_level",  userDataObject.UserLevel},
                { "current_coin",  userDataObject.UserCoin},
                { "earn_coin",  userOrderBoardRecordObject.RewardCoin},
                { "earn_xp",  userOrderBoardRecordObject.RewardXp}
            };

            int itemSeqCounter = 1;
            // Numbering follows the order of the list returned by the user data service.
            foreach(var item in UserDataService.GetUserOrderBoardItemObjectList(userOrderBoardRecordObject))
            {
                logObj.Add("item_name" + itemSeqCounter, item.ItemRequirementObject.UserItemObject.ItemName);
                logObj.Add("item_quantity" + itemSeqCounter, item.ItemRequirementObject.RequireQuantity);
                itemSeqCounter++;
            }
            LogEvent("order_board", logObj);
            
        }

        public void LogOrderBoardButtonTap()
        {
            var userDataObject = UserDataService.UserDataObject;
            
            // Tap and exit share the event name "order_board_button" and differ only in the action
            // value.
            LogEvent("order_board_button", new Dictionary<string, object>
            {
                { "action",  "tap"},
                { "user_level",  userDataObject.UserLevel},
                { "current_coin",  userDataObject.UserCoin}
            });
        }

        public void LogOrderBoardButtonExit()
        {
            var userDataObject = UserDataService.UserDataObject;
            
            LogEvent("order_board_button", new Dictionary<string, object>
            {
                { "action",  "exit"},
                { "user_level",  userDataObject.UserLevel},
                { "current_coin",  userDataObject.UserCoin}
            });
        }

        public void LogTutorialComplete(int tutorialId, string tutorialTitle)
        {
            LogEvent("tutorial_complete", new Dictionary<string, object>
            {
                { "tutorial_id" , tutorialId},
                { "tutorial_title" , tutorialTitle},
            });
        }

        public enum PierAction { tapStructure, tapRushButton, tapUpgradeButton }
        public void LogPierAction(PierAction action)
        {
            LogEvent("pier_action", new Dictionary<string, object>
            {
                { "action" , action}
            });
        }

        public void LogUserActionRecord(UserActionRecordObject userActionRecordObject, bool isCollection2 = false)
        {
            // Sends the same full snapshot of the record under one of two event names chosen by
            // isCollection2. Level comes from live user data, while every other value is read from
            // the record.
            string eventName = "RetentionModelling1";
            if(isCollection2)
            {
                eventName = "RetentionModelling2";
            }
            LogEvent(eventName, new Dictionary<string, object>
            {
                { "level",  UserDataService.UserDataObject.UserLevel},
                { "crafted_item_count", userActionRecordObject.CraftedItemCount},
                { "resource_collected", userActionRecordObject.ResourceCollected},
                { "coin_spend", userActionRecordObject.CoinSpend},
                { "gem_spend", userActionRecordObject.GemSpend},
                { "payer", userActionRecordObject.Payer},
                { "guest_item_served", userActionRecordObject.GuestItemServed},
                { "order_board_complete_count", userActionRecordObject.OrderBoardCompleteCount},
                { "serving_spot_count", userActionRecordObject.ServingSpotCount},
                { "gem_instant_buy_resource", userActionRecordObject.GemInstantBuyResource},
                { "gem_speedup", userActionRecordObject.GemSpeedup},
                { "session_time", userActionRecordObject.SesstionTime},
                { "slot_unlock", userActionRecordObject.SlotUnlock},
                { "storage_upgrade", userActionRecordObject.StorageUpgrade},
                { "resource_built", userActionRecordObject.ResourceBuilt},
                { "decoration_built", userActionRecordObject.DecorationBuilt},
                { "factory_built", userActionRecordObject.FactoryBuilt},
                { "animal_built", userActionRecordObject.AnimalBuilt},
                { "used_storage", userActionRecordObject.UsedStorage},
                { "total_storage", userActionRecordObject.TotalStorage},
                { "land_unlock", userActionRecordObject.LandUnlock},
                { "collectable_crafted_item_count", userActionRecordObject.CollectableCraftedItemCount},
                { "coin", userActionRecordObject.Coin},
                { "gem", userActionRecordObject.Gem},
                { "achivement_complete_count", userActionRecordObject.AchievementCompleteCount},
                { "idle_worker_count", userActionRecordObject.IdleWorkerCount},
                { "worker_count", userActionRecordObject.WorkerCount},
                { "idle_serving_spot_count", userActionRecordObject.IdleServingSpotCount},
                { "collectable_resource", userActionRecordObject.CollectableResource},
                { "building_factory_count", userActionRecordObject.BuildingFactoryCount},
                { "crafting_factory_count", userActionRecordObject.CraftingFactoryCount},
                { "idle_factory_count", userActionRecordObject.IdleFactoryCount},
                { "idle_guest_count", userActionRecordObject.IdleGuestCount},
                { "requesting_guest_count", userActionRecordObject.RequestingGuestCount},
                { "special_wine_crafted_count", userActionRecordObject.SpecialWineCraftedCount},
                { "train_order_complete_count", userActionRecordObject.TrainOrderCompleteCount}
            });
        }

        public void LogStoragePressItemIcon()
        {
        }

        public void LogOpenOrderBoardPanel(bool isHUDView)
        {
            string eventName = "order_board_panel";

            // Open and close share "order_board_panel". Open carries only from_ui and close
            // carries only action, so the two are told apart by which key is present.
            LogEvent(eventName, new Dictionary<string, object>
            {
                { "from_ui" , isHUDView}
            });
        }

        public void LogCloseOrderBoardPanel()
        {
            string eventName = "order_board_panel";

            LogEvent(eventName, new Dictionary<string, object>
            {
                { "action" , "close"}
            });
        }

        public void LogAchievementState(int achievementId, string state)
        {
            string eventName = "achievement";

            // The state string is logged as given, with no check against a fixed set of values.
            LogEvent(eventName, new Dictionary<string, object>
            {
                { "achievementId" , achievementId},
                { "state" , state}
            });
        }

        public void LogUserSpendCurrency(string currencyType, bool isSpend, string currencyAction, string gameSystem, string actionName, int amount, string orderId = "")
        {
            // Zero amounts are dropped before anything is logged; negative amounts still pass.
            if(amount == 0)
            {
                return;
            }

            string eventName = "user_spend_currency";

            // isSpend is mapped to "spend" or "earn" under the currencyAction key, while the
            // currencyAction argument itself is logged under "action".
            LogEvent(eventName, new Dictionary<string, object>
            {
                { "currencyType" , currencyType},
                { "currencyAction" , (isSpend)?"spend":"earn"},
                { "game_system" , gameSystem},
                { "action" , currencyAction},
                { "actionName" , actionName},
                { "amount" , amount},
                { "user_level", UserDataService.UserDataObject.UserLevel},
                { "orderId" , orderId}
            });
        }

        public void LogUserEarnXp(string gameSystem, string action, string actionName, int amount)
        {
            // Skips zero amounts, so an action that grants no XP produces no event.
            if (amount == 0)
            {
                return;
            }

            string eventName = "user_earn_xp";
            LogEvent(eventName, new Dictionary<string, object>
            {
                { "game_system" , gameSystem},
                { "action" , action},
                { "actionName" , actionName},
                { "amount" , amount},
                { "user_level", UserDataService.UserDataObject.UserLevel}
            });
        }
    }
}
