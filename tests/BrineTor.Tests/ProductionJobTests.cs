/*
 * Holds the JobTests base and the ProductionJobTests class. JobTests builds one game and its HUD
 * per test and gives helpers for item stock, land, worker visits, storage repair, searching and
 * buying missing items. ProductionJobTests runs production jobs through view model commands:
 * searching the bush, crafting at the cafe, the order board, selling, land and rocks, and the
 * train. Tests assert on view models inside a using block and on saved rows after it. One order
 * board test replaces the service's Random so that every draw is 0.99.
 */
using System.Linq;
using BrineTor.Models;
using BrineTor.ViewModels;
using UnityEngine;
using Xunit;

namespace BrineTor.Tests
{
	// The game for one test, and the parts of views and AI that its jobs wait for.
	public abstract class JobTests
	{
		/// <summary>
		/// Item ids as the game's data numbers them, used with Quantity and in saved-row queries.
		/// </summary>
		internal const int Berries = 1, Coconut = 2, Parfait = 3, Shovel = 5;

		// Frames a little over a second long advance the game a second each.
		internal const float LongFrame = 1.05f;

		/// <summary>
		/// Set anew by Start for each test; the helpers read these fields, so Start must run first.
		/// </summary>
		protected GameRunner game;
		protected HUDViewModel hud;

		protected GameRunner Start()
		{
			// A fresh runner for every call, so no state carries over between tests. EnterGame
			// returns the HUD used for commands and currencies, and the runner is returned so the
			// test can dispose of it with using.
			game = new GameRunner();
			hud = game.EnterGame();
			return game;
		}

		protected int Quantity(int itemId)
		{
			// Reads the service's cached stock, not the saved table.
			return hud.UserDataService.GetUserItemObject(itemId).Quantity;
		}

		protected TileGroupViewModel Land(int tileGroupId)
		{
			// Single fails the test unless exactly one tile group has the id.
			return game.Loaded<UserTileGroupListViewModel>().List.Single(x => x.UserTileGroupObject.TileGroupId == tileGroupId);
		}

		// The worker's AI: it enters the structure it was sent to, works, and leaves.
		protected void Work(UserStructureObject structure)
		{
			var worker = game.Enter(structure);
			// RemainActionTime is read once, before ticking, so the tick covers the whole job.
			game.Tick(structure.RemainActionTime, LongFrame);
			worker.LeaveStructureCommand.Execute(null);
		}

		protected void RepairStorage()
		{
			// The repair only starts the job; a worker must still come and work on it before the
			// storage counts as repaired.
			game.Structure<StorageViewModel>().RepairCommand.Execute(null);
			Work(game.Structure<StorageViewModel>().UserStructureObject);
		}

		protected void Search()
		{
			// Taps the bush and lets a worker carry out the search.
			game.Structure<ResourceViewModel>().PerformActionCommand.Execute(null);
			Work(game.Structure<ResourceViewModel>().UserStructureObject);
		}

		// The not-enough-item panel's view: each buy button, then the tick animation's end; the close callback runs next frame.
		protected void BuyMissingItems()
		{
			// Fails unless this panel is what is visible, so each call must follow an action that
			// ran short of items.
			var panel = Assert.IsType<NotEnoughItemPanelViewModel>(game.Visible);
			foreach (var item in panel.NotEnoughItemList)
			{
				item.ClickCommand.Execute(null);
				item.OnTickAnimationCompleted();
			}
			// The step lets the close callback run, after which the panel must be gone.
			Engine.Step(0.1f);
			Assert.IsNotType<NotEnoughItemPanelViewModel>(game.Visible);
		}
	}

	/// <summary>
	/// Production jobs, each driven from a fresh game with the JobTests helpers.
	/// </summary>
	public class ProductionJobTests : JobTests
	{
		[Fact]
		public void SearchingTheBushStoresItsBerriesAndCoolsItDownAndTwoSearchesDropTheFirstToolInTheSequence()
		{
			using (Start())
			{
				RepairStorage();
				// The shovel count is taken first, so the drop can be checked as one more than
				// before.
				var tools = Quantity(Shovel);
				var bush = game.Structure<ResourceViewModel>();
				bush.PerformActionCommand.Execute(null);
				Assert.True(bush.UserStructureObject.IsWaitingWorker);
				// One search stores 2 berries and puts the bush on a 60-second cooldown.
				Work(bush.UserStructureObject);

				Assert.Equal(2, Quantity(Berries));
				Assert.Equal("cooldown", bush.UserStructureObject.ActionType);
				game.Tick(60, LongFrame);
				Assert.Equal("idle", bush.UserStructureObject.ActionType);
				// After the cooldown, a second search brings the berries to 4 and adds one shovel,
				// while items 6 and 7 stay at 0.
				Search();
				Assert.Equal(4, Quantity(Berries));
				Assert.Equal(tools + 1, Quantity(Shovel));
				Assert.Equal(0, Quantity(6) + Quantity(7));
			}
			// After disposal, the berries and the cooldown of the structure row the query selects
			// are found saved.
			Assert.Equal(4, game.Saved<int>("SELECT quantity FROM user_item WHERE item_id = " + Berries));
			Assert.Equal("cooldown", game.Saved<string>("SELECT action_type FROM user_structure WHERE structure_id = 7"));
		}

		[Fact]
		public void SearchWaitsForAStorageAFreeWorkerAndRoomInTheStorage()
		{
			using (Start())
			{
				var bush = game.Structure<ResourceViewModel>();
				bush.PerformActionCommand.Execute(null);
				// Without a repaired storage, the bush only shows a popup.
				Assert.Equal("Repair storage first", bush.EffectPopUpText);

				game.Structure<StorageViewModel>().RepairCommand.Execute(null);
				// A repair in progress holds the only worker, so the tap opens the no-worker panel
				// and nothing waits for a worker.
				bush.PerformActionCommand.Execute(null);
				Assert.IsType<NotEnoughWorkerPanelViewModel>(game.Visible);
				Assert.False(bush.UserStructureObject.IsWaitingWorker);

				Work(game.Structure<StorageViewModel>().UserStructureObject);
				// Once the storage is done, filling it with the item cheat makes the next tap open
				// the storage panel with its full message.
				hud.AddItemCommand.Execute(null);
				bush.PerformActionCommand.Execute(null);
				Assert.Same(hud.StoragePanelViewModel, hud.SelectedItem);
				Assert.Equal("Storage is Full!", hud.StoragePanelViewModel.EffectPopUpText);
				Assert.False(bush.UserStructureObject.IsWaitingWorker);
			}
		}

		[Fact]
		public void WhileTheOnlyWorkerRepairsATappedResourceOpensTheNoFreeWorkerPanelAndARushFreesTheWorker()
		{
			using (Start())
			{
				RepairStorage();
				// Unlocking land 2 gives a house, and repairing it keeps the only worker inside.
				Land(2).PerformActionCommand.Execute(null);
				hud.UnlockTileGroupPanelViewModel.UnlockClickCommand.Execute(null);
				var house = game.Structure<HouseViewModel>();
				house.RepairCommand.Execute(null);
				var worker = game.Enter(house.UserStructureObject);

				// The tree's next copy has no build count open at level 1.
				var tree = game.Loaded<UserStructureListViewModel>().List.OfType<ResourceViewModel>().Single(x => x.UserStructureObject.StructureId == 8);
				tree.PerformActionCommand.Execute(null);
				var panel = Assert.IsType<NotEnoughWorkerPanelViewModel>(game.Visible);
				Assert.False(tree.UserStructureObject.IsWaitingWorker);

				// The panel's speed-up takes the player to the busy worker's structure, where a rush with gems frees the worker.
				var gems = hud.UserDataObject.UserGem - panel.GetSpeedCost();
				panel.SpeedupCommand.Execute(null);
				house.RushCommand.Execute(null);
				Assert.Equal(gems, hud.UserDataObject.UserGem);
				// One second lets the rushed job finish; the worker then leaves, and the tree can
				// get it.
				game.Tick(1, LongFrame);
				worker.LeaveStructureCommand.Execute(null);
				tree.PerformActionCommand.Execute(null);
				Assert.True(tree.UserStructureObject.IsWaitingWorker);
				Work(tree.UserStructureObject);
				// One tree job yields 2 coconuts.
				Assert.Equal(2, Quantity(Coconut));
			}
		}

		[Fact]
		public void TheCafeCraftsAParfaitFromBerriesAndATapCollectsIt()
		{
			using (Start())
			{
				RepairStorage();
				// One search gives the berries that the parfait needs.
				Search();
				var cafe = game.Structure<FactoryViewModel>();
				cafe.PerformActionCommand.Execute(null);
				var panel = hud.FactoryPanelViewModel;
				Assert.Same(panel, hud.SelectedItem);

				// Dropping the parfait recipe spends the berries and starts a 60-second slot.
				panel.DropCommand.Execute(panel.RecipeList.First(x => x.UserItemObject.ItemId == Parfait));
				Assert.Equal(0, Quantity(Berries));
				Assert.Equal("started", panel.CurrentUserFactorySlotObject.State);
				Assert.Equal(60, panel.CurrentUserFactorySlotObject.RemainCraftTime);
				game.Tick(60, LongFrame);
				// When the craft is done, the slot is empty again and the cafe holds one finished
				// item.
				Assert.Equal("empty", panel.CurrentUserFactorySlotObject.State);
				Assert.Equal(1, cafe.UserFactoryItemCount);

				var xp = hud.UserDataObject.UserXp;
				// A tap collects the parfait along with 3 xp.
				cafe.PerformActionCommand.Execute(null);
				Assert.Equal(1, Quantity(Parfait));
				Assert.Equal(0, cafe.UserFactoryItemCount);
				Assert.Equal(xp + 3, hud.UserDataObject.UserXp);
			}
			// After disposal, the parfait is saved in stock and no factory item row is left.
			Assert.Equal(1, game.Saved<int>("SELECT quantity FROM user_item WHERE item_id = " + Parfait));
			Assert.Equal(0, game.Saved<int>("SELECT count(*) FROM user_factory_item"));
		}

		[Fact]
		public void CraftingBuysMissingBerriesUntilNoSlotIsFreeThenSlotsAreBoughtAndCraftsRushedWithGems()
		{
			using (Start())
			{
				var cafe = game.Structure<FactoryViewModel>();
				cafe.PerformActionCommand.Execute(null);
				var panel = hud.FactoryPanelViewModel;
				var parfait = panel.RecipeList.First(x => x.UserItemObject.ItemId == Parfait);
				// With no berries, each drop first opens the not-enough-item panel. Two drops fill
				// the two open slots, and the third slot stays locked.
				panel.DropCommand.Execute(parfait);
				BuyMissingItems();
				panel.DropCommand.Execute(parfait);
				BuyMissingItems();
				Assert.Equal(new[] { "started", "started", "lock" }, panel.UserFactorySlotObjectList.Select(x => x.State));

				panel.DropCommand.Execute(parfait);
				Assert.Equal("No Free Slot", hud.EffectPopUpText);
				// Tapping the locked slot buys it and leaves it empty.
				panel.SlotList.Last().ClickCommand.Execute(null);
				Assert.Equal("empty", panel.UserFactorySlotObjectList.Last().State);

				// Rushing the current craft with gems leaves 10 gems and one finished item.
				panel.FactorySlotRushCommand.Execute(null);
				Assert.Equal(10, hud.UserDataObject.UserGem);
				Assert.Equal(1, cafe.UserFactoryItemCount);
				// The other craft goes on, and the cafe shows that it is still at work.
				Assert.True(cafe.UserStructureObject.IsCrafting);

				panel.DropCommand.Execute(parfait);
				BuyMissingItems();
				// With currency reset, the rush cannot be paid and opens the buy center.
				hud.ResetCurrencyCommand.Execute(null);
				panel.FactorySlotRushCommand.Execute(null);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
			}
		}

		// Tapping the order board; its panel view on appearing runs InitCommand and selects the selected order's spot.
		private OrderBoardPanelViewModel OpenOrderBoard()
		{
			game.Structure<OrderBoardViewModel>().PerformActionCommand.Execute(null);
			var panel = hud.OrderBoardPanelViewModel;
			Assert.Same(panel, hud.SelectedItem);
			panel.InitCommand.Execute(null);
			panel.UpdateSelectedRequirmentCommand.Execute(panel.SelectedOrderBoardSpot);
			return panel;
		}

		[Fact]
		public void EachOfANewPlayersOrdersHasItsOwnSpotAndSendingItTakesItsItemsPaysItsRewardAndPostsANewOrder()
		{
			using (Start())
			{
				var panel = OpenOrderBoard();
				var orders = panel.OrderBoardSpotList.ToList();
				// A new player's three orders have distinct indexes, one of them 4, matching
				// CreateUserOrderBoardRecord's rule for a new player's first order.
				Assert.Equal(3, orders.Select(x => x.Index).Distinct().Count());
				Assert.Contains(orders, x => x.Index == 4);
				hud.EnableCheat = true;
				// Gems from the cheat pay for every missing item bought in the loop.
				hud.GemButtonCommand.Execute(null);

				foreach (var order in orders)
				{
					panel.UpdateSelectedRequirmentCommand.Execute(order);
					var items = panel.RequirementItemList.Select(x => x.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemId).ToList();
					// The expected totals are taken before sending, from the order's shown
					// rewards.
					int coin = hud.UserDataObject.UserCoin + order.RewardCoin, xp = hud.UserDataObject.UserXp + order.RewardXp;

					panel.SendCommand.Execute(null);
					BuyMissingItems();
					panel.CollectEffectAction();

					// The first order's reward is counted; a later one's xp may bring a level and its coins.
					if (order == orders[0])
					{
						Assert.Equal(coin, hud.UserDataObject.UserCoin);
						Assert.Equal(xp, hud.UserDataObject.UserXp);
					}
					// Every required item is used up, and the sent order leaves the list.
					Assert.True(items.All(x => Quantity(x) == 0));
					Assert.DoesNotContain(order, panel.OrderBoardSpotList);
				}
				// Each sent order is replaced, so three orders remain.
				Assert.Equal(3, panel.OrderBoardSpotList.Count);

				// Each item of a double order is drawn by its own chance: with every draw at the top, each takes the last on its list.
				hud.XpButtonCommand.Execute(null);
				// Single fails unless exactly one order has two items.
				var pair = panel.OrderBoardSpotList.Single(x => hud.UserDataService.GetUserOrderBoardItemObjectList(x).Count() == 2);
				panel.UpdateSelectedRequirmentCommand.Execute(pair);
				// RemoveCommand and then RushCommand give the pair new items, drawn with TopDraws.
				// Each 0.99 draw selects the crafted list and, through the cumulative pick, the
				// last candidate still on it.
				panel.RemoveCommand.Execute(null);
				hud.UserDataService.Random = new TopDraws();
				panel.RushCommand.Execute(null);
				// The crafted list is Parfait, Coconut Dessert, Flour: Flour, then Coconut Dessert of the two left.
				Assert.Equal(new[] { 12, 4 }, hud.UserDataService.GetUserOrderBoardItemObjectList(pair).Select(x => x.ItemRequirementObject.UserItemObject.ItemId));
			}
			// Three record rows remain saved after disposal.
			Assert.Equal(3, game.Saved<int>("SELECT count(*) FROM user_order_board_record"));
		}

		private class TopDraws : System.Random
		{
			/// <summary>
			/// NextDouble returns Sample, so every NextDouble draw on this object is 0.99. That is
			/// the top of the cumulative pick, which then takes the last candidate.
			/// </summary>
			protected override double Sample() { return 0.99; }
		}

		[Fact]
		public void ACancelledOrderWaitsOutItsCooldownOrARushWithGems()
		{
			using (Start())
			{
				var panel = OpenOrderBoard();
				var order = panel.CurrentOrderBoardSpot;
				// Removing the order puts it on a 60-second cooldown, and selecting it again shows
				// that cooldown.
				panel.RemoveCommand.Execute(null);
				panel.UpdateSelectedRequirmentCommand.Execute(order);
				Assert.Equal(60, order.RemainCooldownTime);
				Assert.Equal(0, Quantity(Berries));

				// A rush clears the cooldown and costs gems, leaving 19.
				panel.RushCommand.Execute(null);
				Assert.Equal(0, order.RemainCooldownTime);
				Assert.Equal(19, hud.UserDataObject.UserGem);

				panel.UpdateSelectedRequirmentCommand.Execute(order);
				panel.RemoveCommand.Execute(null);
				panel.UpdateSelectedRequirmentCommand.Execute(order);
				hud.ResetCurrencyCommand.Execute(null);
				// With currency reset, the rush opens the buy center instead.
				panel.RushCommand.Execute(null);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				// Waiting out the 60 seconds gives the order items again.
				game.Tick(60, LongFrame);
				Assert.NotEmpty(hud.UserDataService.GetUserOrderBoardItemObjectList(order));
			}
		}

		[Fact]
		public void SellingStoredBerriesTurnsThemIntoCoins()
		{
			using (Start())
			{
				RepairStorage();
				Search();
				game.Structure<StorageViewModel>().PerformActionCommand.Execute(null);
				var panel = hud.StoragePanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				var berries = panel.ItemObjectList.Single(x => x.UserItemObject.ItemId == Berries);

				berries.ClickCommand.Execute(null);
				// Setting the sell quantity to 1 and raising it twice gives a sell amount of 10.
				berries.UpdateSellQuantityCommand.Execute(1);
				berries.IncreaseCommand.Execute(null);
				berries.IncreaseCommand.Execute(null);
				Assert.Equal(10, berries.SellAmount);
				var coin = hud.UserDataObject.UserCoin;
				berries.SellCommand.Execute(null);

				// The coins arrive, the berries are gone, and their entry leaves the storage list.
				Assert.Equal(coin + 10, hud.UserDataObject.UserCoin);
				Assert.Equal(0, Quantity(Berries));
				Assert.DoesNotContain(panel.ItemObjectList, x => x.UserItemObject.ItemId == Berries);
			}
			Assert.Equal(0, game.Saved<int>("SELECT quantity FROM user_item WHERE item_id = " + Berries));
		}

		[Fact]
		public void UnlockingTheNextLandCostsCoinsEarnsXpAndShowsItsStructures()
		{
			using (Start())
			{
				var land = Land(2);
				land.PerformActionCommand.Execute(null);
				Assert.Same(hud.UnlockTileGroupPanelViewModel, hud.SelectedItem);
				// Unlocking land 2 leaves 500 coins and 10 xp and shows the Coconut Tree.
				hud.UnlockTileGroupPanelViewModel.UnlockClickCommand.Execute(null);

				Assert.True(land.UserTileGroupObject.IsUnlocked);
				Assert.Equal(500, hud.UserDataObject.UserCoin);
				Assert.Equal(10, hud.UserDataObject.UserXp);
				Assert.Contains(game.Loaded<UserStructureListViewModel>().List, x => x.UserStructureObject.StructureName == "Coconut Tree");
			}
			// After disposal, the unlocked tile group has a saved row.
			Assert.Equal(1, game.Saved<int>("SELECT count(*) FROM user_tile_group WHERE tile_group_id = 2"));
		}

		[Fact]
		public void LandNotAvailableAboveTheLevelOrTooDearStaysLockedItsRocksOfferItAndItsMissingKeyIsOffered()
		{
			using (Start())
			{
				Land(4).PerformActionCommand.Execute(null);
				// Land 4 is not offered, land 3 needs level 3, and a locked rock opens the unlock
				// panel for its own tile group.
				Assert.Equal("Land not available yet", Land(4).EffectPopUpText);
				Land(3).PerformActionCommand.Execute(null);
				Assert.Equal("Unlock at Level 3!", Land(3).EffectPopUpText);
				var rock = Rock("locked");
				rock.PerformActionCommand.Execute(null);
				Assert.Equal(rock.UserStructureObject.TileGroupId, hud.UnlockTileGroupPanelViewModel.UserTileGroupObject.TileGroupId);

				hud.ResetCurrencyCommand.Execute(null);
				Land(2).PerformActionCommand.Execute(null);
				hud.UnlockTileGroupPanelViewModel.UnlockClickCommand.Execute(null);
				// With currency reset, the unlock opens the buy center, and land 2 stays locked.
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				Assert.False(Land(2).UserTileGroupObject.IsUnlocked);

				// At its level, with its coins but not its key: the key is offered, and once bought the land unlocks.
				hud.UserDataService.CheatLevelUp(3);
				// Level, coins and gems are raised through service calls, so only the key is
				// missing; it is bought through the not-enough-item panel.
				hud.UserDataService.EarnCoin(2000);
				hud.UserDataService.EarnGem(20);
				Land(3).PerformActionCommand.Execute(null);
				hud.UnlockTileGroupPanelViewModel.UnlockClickCommand.Execute(null);
				Assert.False(Land(3).UserTileGroupObject.IsUnlocked);
				BuyMissingItems();
				Assert.True(Land(3).UserTileGroupObject.IsUnlocked);
			}
		}

		private ObstacleViewModel Rock(string actionType)
		{
			// The first rock found in the given action state.
			return game.Loaded<UserStructureListViewModel>().List.OfType<ObstacleViewModel>().First(x => x.UserStructureObject.ActionType == actionType);
		}

		[Fact]
		public void ClearingARockTakesAShovelAndAWorkerThenTheRockIsGoneAndItsXpEarned()
		{
			ObstacleViewModel rock;
			using (Start())
			{
				rock = Rock("idle");
				// Removing a rock needs a shovel, bought with gems so that 15 are left, and then a
				// worker.
				rock.RemoveCommand.Execute(null);
				BuyMissingItems();
				Assert.Equal(15, hud.UserDataObject.UserGem);
				Assert.Equal(0, Quantity(Shovel));
				Assert.True(rock.UserStructureObject.IsWaitingWorker);

				Work(rock.UserStructureObject);
				// The step lets the cleared rock leave the list; 5 xp are earned.
				Engine.Step(0.1f);
				Assert.Equal(5, hud.UserDataObject.UserXp);
				Assert.DoesNotContain(rock, game.Loaded<UserStructureListViewModel>().List);
			}
			// rock is declared outside the using block so that its id can be used in the query
			// after disposal.
			Assert.Equal(0, game.Saved<int>("SELECT count(*) FROM user_structure WHERE user_structure_id = " + rock.UserStructureObject.UserStructureId));
		}

		// Tapping the train station; its panel view on appearing runs InitCommand; each cart's load button (buying what is missing).
		private TrainFetcherPanelViewModel LoadTrain()
		{
			game.Structure<FetcherViewModel>().PerformActionCommand.Execute(null);
			var panel = hud.TrainFetcherPanelViewModel;
			Assert.Same(panel, hud.SelectedItem);
			panel.InitCommand.Execute(null);
			// The head is skipped; every other cart is opened and loaded, and any missing items
			// are bought.
			foreach (var cart in panel.Collection.Where(x => !x.IsHead))
			{
				cart.FunctionCommand.Execute(null);
				cart.LoadCommand.Execute(null);
				BuyMissingItems();
			}
			return panel;
		}

		[Fact]
		public void TheLoadedTrainTravelsComesBackWithItsRewardAndIsRenewed()
		{
			using (Start())
			{
				RepairStorage();
				var xp = hud.UserDataObject.UserXp;
				var panel = LoadTrain();
				var train = panel.UserFetcherObject;
				var carts = panel.Collection.Where(x => !x.IsHead).ToList();
				Assert.Equal("sent", train.State);
				// Loading sends the train and pays each cart's reward xp at once.
				Assert.Equal(xp + carts.Sum(x => x.FetcherItemObject.RewardXp), hud.UserDataObject.UserXp);

				// Waiting out the trip brings the train back.
				game.Tick(train.RemainActionTime, LongFrame);
				Assert.Equal("back", train.State);
				panel.OnTrainRewardAction();
				var coin = hud.UserDataObject.UserCoin;
				panel.TrainBackWithRewardEndCommand.Execute(null);
				Assert.Equal("reward", train.State);
				// When the back-with-reward animation ends, the coins grow by at least the train's
				// reward.
				Assert.True(train.RewardCoin > 0 && hud.UserDataObject.UserCoin >= coin + train.RewardCoin);

				foreach (var cart in carts)
				{
					cart.FunctionCommand.Execute(null);
					// Collecting the carts gives one of item 6 and one of item 7.
					cart.OnCollectItemAction();
				}
				Assert.Equal(1, Quantity(6));
				Assert.Equal(1, Quantity(7));
				Assert.Equal("reward_collected", train.State);
				// Renewing returns the train to idle, which is also what gets saved.
				panel.OnTrainRenewAction();
				Assert.Equal("idle", train.State);
			}
			Assert.Equal("idle", game.Saved<string>("SELECT state FROM user_fetcher"));
		}

		[Fact]
		public void ARushedTrainsRewardWaitsForARepairedStorageWithRoom()
		{
			using (Start())
			{
				var panel = LoadTrain();
				// The expected gems are taken before the rush, which costs RushGem.
				var gem = hud.UserDataObject.UserGem - panel.UserFetcherObject.RushGem;
				panel.RushCommand.Execute(null);
				Assert.Equal(gem, hud.UserDataObject.UserGem);
				game.Tick(1, LongFrame);
				Assert.Equal("back", panel.UserFetcherObject.State);
				panel.OnTrainRewardAction();
				panel.TrainBackWithRewardEndCommand.Execute(null);
				var cart = panel.Collection.Last();

				cart.FunctionCommand.Execute(null);
				// Without a repaired storage, a cart's reward cannot be collected.
				Assert.Equal("Repair storage first", panel.EffectPopUpText);
				RepairStorage();
				// A full storage also blocks collecting: the storage panel opens, the collect
				// action stays unset and the slot keeps its reward.
				hud.AddItemCommand.Execute(null);
				cart.FunctionCommand.Execute(null);
				Assert.Same(hud.StoragePanelViewModel, hud.SelectedItem);
				Assert.Equal("Storage is Full!", hud.StoragePanelViewModel.EffectPopUpText);
				Assert.Null(cart.OnCollectItemAction);
				Assert.Equal("reward", cart.FetcherItemObject.SlotState);
			}
		}
	}
}
