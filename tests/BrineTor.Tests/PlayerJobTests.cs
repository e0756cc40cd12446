/*
 * Plays whole game sessions through their view models, doing what the player's taps would do, and
 * then checks the player's data, the HUD and the saved tables. Each test opens a GameRunner in a
 * using block and enters the game to get the HUD. It then runs commands, moves time on with Tick
 * or Frames, and finds the open panel through hud.SelectedItem or game.Visible. Where a view or
 * the worker AI would act, the test acts itself: it enters and leaves structures, runs animation
 * callbacks, or raises a command from a property change. Repair and OpenThirdLand are shared
 * setups, and the store tests change static state that outlives a single game.
 */
using System.Linq;
using BrineTor.Services;
using BrineTor.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using EvdaFen.Net;
using EvdaFen.Services.Iap;
using UnityEngine;
using Xunit;

namespace BrineTor.Tests
{
	public class PlayerJobTests
	{
		// The worker repairs the structure: he arrives, the repair's time goes by, he leaves.
		internal static void Repair(GameRunner game, UserStructureViewModel structure)
		{
			// The command only sets the job going; the rest of this helper plays the worker's
			// part, which the repair waits on.
			structure.RepairCommand.Execute(null);
			var worker = game.Enter(structure.UserStructureObject, position: Vector3.zero);
			// One second past RemainActionTime, so a partial last second cannot leave the action
			// unfinished: a RemainActionTime of 30 is ticked as 31.
			game.Tick(structure.UserStructureObject.RemainActionTime + 1);
			// Leaving is its own step, and it is what frees the worker for another job, as the
			// rush test in ProductionJobTests shows.
			worker.LeaveStructureCommand.Execute(null);
		}

		// A player who has played a while: level 3, a key and coins, the third land open and the storage mended.
		internal static UserDataService OpenThirdLand(GameRunner game)
		{
			var uds = game.Hud.UserDataService;
			// Two awards: 30 xp takes level 1 to 2 and 60 more takes level 2 to 3, the same steps
			// LevellingUpPaysTheRewardsAndShowsThePanelOnceNotEditing relies on.
			uds.EarnXp(30);
			uds.EarnXp(60);
			uds.EarnItem(7);
			uds.EarnCoin(1000);
			// Unlocks through the service rather than the unlock panel, so the panel's level, coin
			// and key checks are not run here.
			uds.UnlockUserTileGroup(uds.GetUserTileGroupObject(3));
			game.Frames(2);
			// The storage goes last because work that stores items is refused until a storage is
			// repaired (see SearchWaitsForAStorageAFreeWorkerAndRoomInTheStorage).
			Repair(game, game.Structure<StorageViewModel>());
			return uds;
		}

		[Fact]
		public void ADiveTakesItsItemsAndBringsBackATreasure()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = OpenThirdLand(game);
				// Two berries (item 1) are exactly what the dive's recipe takes, which is why the
				// later start leaves zero.
				uds.EarnItem(1, 2);
				var dive = game.Structure<AdventureViewModel>();
				dive.PerformActionCommand.Execute(null);
				var panel = Assert.IsType<AdventurePanelViewModel>(hud.SelectedItem);
				var gems = hud.UserDataObject.UserGem;
				// Clicking slot 2 costs 5 gems and leaves it empty, ready for a recipe.
				panel.SlotList[2].ClickCommand.Execute(null);
				Assert.Equal(gems - 5, hud.UserDataObject.UserGem);
				Assert.Equal("empty", panel.SlotList[2].UserAdventureSlotObject.State);

				// This player has no coconuts, so dropping that recipe opens the not-enough-item
				// panel instead of filling the slot.
				panel.DropCommand.Execute(panel.RecipeList.Single(x => x.UserItemObject.ItemName == "Coconut"));
				Assert.IsType<NotEnoughItemPanelViewModel>(game.Visible);
				panel.DropCommand.Execute(panel.RecipeList.Single(x => x.UserItemObject.ItemName == "Berries"));
				panel.StartAdventureCommand.Execute(null);
				Assert.Equal(0, uds.GetUserItemObject(1).Quantity);
				// The worker's arrival puts the structure into the adventure action with 120
				// seconds left.
				game.Enter(dive.UserStructureObject, position: Vector3.zero);
				Assert.Equal("adventure", dive.UserStructureObject.ActionType);
				Assert.Equal(120, dive.UserStructureObject.RemainActionTime);

				// Tapping the running dive gives the rush option; RushAmount is its price in gems.
				dive.PerformActionCommand.Execute(null);
				Assert.Equal(2, panel.RushAmount);
				panel.RushCommand.Execute(null);
				// The total drop of 7 is the 5 paid for the slot plus the 2 of the rush, and the
				// rushed dive is idle at once.
				Assert.Equal(gems - 7, hud.UserDataObject.UserGem);
				Assert.Equal("idle", dive.UserStructureObject.ActionType);

				// Once the dive is done, tapping it switches the panel to its reward state with a
				// single reward.
				dive.PerformActionCommand.Execute(null);
				Assert.Equal(AdventurePanelViewModel.AdventureState.Reward, panel.CurrentState);
				var reward = panel.RewardList.Single().UserAdventureSlotObject;
				var treasure = reward.RewardItemObject;
				var before = treasure.Quantity;
				panel.RewardList.Single().CollectCommand.Execute(null);
				Assert.Equal(before + reward.RewardItemQuantity, treasure.Quantity);
				// Collecting clears the reward from every slot of this dive, so none is left to
				// collect twice.
				Assert.All(uds.GetUserAdventureSlotObjectList(dive.UserStructureObject), x => Assert.Null(x.RewardItemObject));

				// One berry of the two a slot takes: the drop offers the missing berries instead of filling the slot.
				uds.EarnItem(1, 1);
				dive.PerformActionCommand.Execute(null);
				panel = Assert.IsType<AdventurePanelViewModel>(hud.SelectedItem);
				panel.DropCommand.Execute(panel.RecipeList.Single(x => x.UserItemObject.ItemName == "Berries"));
				Assert.IsType<NotEnoughItemPanelViewModel>(game.Visible);
				Assert.False(panel.HasSelectedItem);
			}
		}

		[Fact]
		public void BuyingAWorkerNeedsHisLevelAndCoinsAndAddsHimToTheResort()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				hud.WorkerButtonCommand.Execute(null);
				var sam = hud.BuildPanelViewModel.List.Single(x => x.CharacterStatusObject.CharacterName == "Sam");
				// At the starting level the buy is refused with a level message.
				sam.BuyCommand.Execute(null);
				Assert.Equal("Need Level 2 To Unlock", hud.EffectPopUpText);

				// 30 xp is one level, from 1 to 2.
				hud.UserDataService.EarnXp(30);
				// All but 600 coins are spent. Sam costs 1000, as the later buy with exactly 1000
				// ends at 0, so 400 are missing: the buy center asks for them and the worker count
				// stays 1.
				hud.UserDataService.SpendCoin(hud.UserDataObject.UserCoin - 600);
				sam.BuyCommand.Execute(null);
				Assert.Equal(400, Assert.IsType<BuyCenterPanelViewModel>(game.Visible).RequireAmount);
				Assert.Equal(1, hud.UserDataObject.TotalWorkerCount);

				hud.UserDataService.EarnCoin(400);
				sam.BuyCommand.Execute(null);

				Assert.Equal(0, hud.UserDataObject.UserCoin);
				Assert.Equal(2, hud.UserDataObject.TotalWorkerCount);
				Assert.True(sam.CharacterStatusObject.Purchased);
				Assert.Contains(game.Loaded<UserCharacterListViewModel>().List, x => x is WorkerViewModel && x.UserCharacterObject.CharacterName == "Sam");
				// One saved row for that character shows the purchase was written once.
				Assert.Equal(1, game.Saved<int>("SELECT count(*) FROM user_character WHERE character_id = 2"));
			}
		}

		[Fact]
		public void MissingItemsAreBoughtWithGemsAndThePurchaseGoesOn()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				uds.EarnXp(30);
				hud.WorkerButtonCommand.Execute(null);
				hud.BuildPanelViewModel.NextSubTabCommand.Execute(null);
				// Single fails unless exactly one entry on the next sub-tab has a
				// CharacterStatusObject; its buy finds berries missing.
				hud.BuildPanelViewModel.List.Single(x => x.CharacterStatusObject != null).BuyCommand.Execute(null);
				var panel = Assert.IsType<NotEnoughItemPanelViewModel>(game.Visible);
				var berries = panel.NotEnoughItemList.Single();
				Assert.Equal(5, berries.Quantity);

				var gems = hud.UserDataObject.UserGem;
				// Leaves 4 gems, one short of the 5 the missing berries cost, so the click opens
				// the buy center and buys nothing.
				uds.SpendGem(gems - 4);
				berries.ClickCommand.Execute(null);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				Assert.False(berries.IsItemBought);

				uds.EarnGem(gems - 4);
				berries.ClickCommand.Execute(null);
				Assert.Equal(gems - 5, hud.UserDataObject.UserGem);
				// The panel's view would call this at the end of its tick animation; the waiting
				// purchase then goes on during the following frames.
				berries.OnTickAnimationCompleted();
				game.Frames(2);

				// Gems fall by 15 in all, 5 for the berries and 10 more as the purchase goes on,
				// and the bought berries are used up by it.
				Assert.Equal(gems - 15, hud.UserDataObject.UserGem);
				Assert.Equal(0, uds.GetUserItemObject(1).Quantity);
				Assert.Contains(game.Loaded<UserCharacterListViewModel>().List, x => x is PetViewModel);
			}
		}

		[Fact]
		public void WithNoFreeWorkerTheBuildIsRushedWithGems()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				game.Structure<StorageViewModel>().RepairCommand.Execute(null);
				// Loads the resource entries of the build panel so the bush can be pre-built.
				hud.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.Resource);
				hud.BuildPanelViewModel.List.First(x => x.StructureStatusObject.StructureName == "Berry Bush").PreBuildCommand.Execute(null);
				game.Frames(2);
				// The newly placed bush is the only structure still in prebuild, which is how it
				// is found.
				var bush = game.Loaded<UserStructureListViewModel>().List.Single(x => x.UserStructureObject.ActionType == "prebuild");
				// StructureEditView's part: when the panel asks to build and rush, it ends the edit with a rushed build.
				bush.PropertyChanged += (sender, e) => { if (e.PropertyName == "BuildAndRush") bush.BuildCommand.Execute(true); };
				// The storage repair started above holds the worker, so building without a rush
				// opens the not-enough-worker panel.
				bush.BuildCommand.Execute(false);
				var panel = Assert.IsType<NotEnoughWorkerPanelViewModel>(game.Visible);
				Assert.Equal(1, panel.UserStructureObject.RushGem);

				var gems = hud.UserDataObject.UserGem;
				// With zero gems the panel's build cannot pay its 1-gem rush: the buy center opens
				// and the bush stays in prebuild.
				hud.UserDataService.SpendGem(gems);
				panel.BuildCommand.Execute(null);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				Assert.Equal("prebuild", bush.UserStructureObject.ActionType);

				hud.UserDataService.EarnGem(gems);
				var coins = hud.UserDataObject.UserCoin;
				// With gems back, the rushed build costs the 1-gem rush plus 100 coins and leaves
				// no time to wait; one more tap brings the bush to idle.
				panel.BuildCommand.Execute(null);
				Assert.Equal(gems - 1, hud.UserDataObject.UserGem);
				Assert.Equal(coins - 100, hud.UserDataObject.UserCoin);
				Assert.Equal(0, bush.UserStructureObject.RemainActionTime);
				bush.PerformActionCommand.Execute(null);
				Assert.Equal("idle", bush.UserStructureObject.ActionType);
			}
		}

		// A player's phone is online; this machine has no network, so the test says so itself (the next start tests again).
		private static void Online()
		{
			// SetValue with a null target sets a static property; GetProperty returns null if no
			// such public property exists, and the call then throws.
			typeof(HttpRequest).GetProperty("IsInternetConnectionAvailable").SetValue(null, true);
		}

		[Fact]
		public void TheStoreAnswersUnpaidAndNothingIsCreditedOrThanked()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var gems = hud.UserDataObject.UserGem;
				hud.GemButtonCommand.Execute(null);
				var panel = Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				// The store offers two gem packs, of 50 and 300.
				Assert.Equal(new[] { 50, 300 }, panel.IAPProductList.Select(x => x.IapProductObject.Amount));

				// While offline, the click only raises an alert.
				panel.IAPProductList[0].ClickCommand.Execute(null);
				Assert.True(Mvx.Resolve<IMvxUserInteraction>().IsAlertExist);

				// Online, the store itself is asked: it refuses to charge, and the panel plays no purchase.
				Online();
				panel.IAPProductList[0].ClickCommand.Execute(null);
				Assert.Null(panel.PurchaseAnimationCallBack);
				Assert.Same(panel, game.Visible);
				Assert.Equal(gems, hud.UserDataObject.UserGem);
				// user_iap_record stays empty when the store refuses.
				Assert.Equal(0, game.Saved<int>("SELECT count(*) FROM user_iap_record"));
			}
		}

		[Fact]
		public void APaidPurchaseCreditsTheGemsAndThanksThePlayer()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var gems = hud.UserDataObject.UserGem;
				hud.GemButtonCommand.Execute(null);
				var panel = (BuyCenterPanelViewModel)game.Visible;
				Online();
				// PurchaseWillSuccess is static and would make the mock store pay in later tests
				// too, so finally sets it back even if the click throws.
				IapMockService.PurchaseWillSuccess = true;
				try
				{
					panel.IAPProductList[1].ClickCommand.Execute(null);
				}
				finally
				{
					IapMockService.PurchaseWillSuccess = false;
				}
				// The panel's view plays the purchase animation, then runs its callback.
				panel.PurchaseAnimationCallBack();
				Assert.True(Mvx.Resolve<IMvxUserInteraction>().IsAlertExist);
				// Pack 1 is the 300-gem pack, so the saved gem balance rises by exactly 300 and
				// one purchase record is kept.
				Assert.Equal(gems + 300, game.Saved<int>("SELECT amount FROM user_currency WHERE currency_type = 'gem'"));
				Assert.Equal(1, game.Saved<int>("SELECT count(*) FROM user_iap_record"));
			}
		}

		[Fact]
		public void LevellingUpPaysTheRewardsAndShowsThePanelOnceNotEditing()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				var coins = hud.UserDataObject.UserCoin;
				// Editing holds back the level-up panel but not the rewards, which are paid as
				// soon as the xp arrives.
				hud.IsEditing = true;
				uds.EarnXp(30);

				Assert.Equal(2, hud.UserDataObject.UserLevel);
				Assert.Equal(coins + 1000, hud.UserDataObject.UserCoin);
				Assert.Equal(2, uds.GetUserItemObject(5).Quantity);
				// Four seconds pass while editing and the panel stays hidden.
				game.Tick(4);
				Assert.IsNotType<LevelUpPanelViewModel>(hud.SelectedItem);

				hud.IsEditing = false;
				// Three more seconds after editing stops bring the panel up, showing the rewards
				// that were already paid.
				game.Tick(3);
				var panel = Assert.IsType<LevelUpPanelViewModel>(hud.SelectedItem);
				Assert.Equal(1000, panel.RewardCoin);
				Assert.Equal(2, panel.MidLevelItemList.Single(x => x.IconName == "Shovel").Quantity);
				// Okay closes the panel, leaving nothing selected, and the new level is saved.
				panel.OkayClickCommand.Execute(null);
				Assert.Null(hud.SelectedItem);
				Assert.Equal(2, game.Saved<int>("SELECT user_level FROM user_data"));

				// Xp for two levels at once: each level takes its own (60 to leave level 2, then 120 to leave level 3).
				uds.EarnXp(190);
				Assert.Equal(4, hud.UserDataObject.UserLevel);
				// 190 less 60 and less 120 leaves 10, so xp goes on from zero at level 2 after the
				// first 30 exactly filled level 1.
				Assert.Equal(10, hud.UserDataObject.UserXp);
			}
		}

		[Fact]
		public void AFinishedAchievementPaysItsGemsOnceAndOpensTheNextTier()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var house = game.Structure<HouseViewModel>();
				// The house may start broken and is repaired first; tapping a working house opens
				// the achievements.
				if (house.UserStructureObject.ActionType == "broken")
				{
					Repair(game, house);
				}
				house.PerformActionCommand.Execute(null);
				var panel = Assert.IsType<AchievementPanelViewModel>(hud.SelectedItem);
				var builder = panel.AchievementList.Single(x => x.UserAchievementObject.Name == "Builder");
				Assert.Equal("finished", builder.UserAchievementObject.State);
				var gems = hud.UserDataObject.UserGem;

				builder.CollectCommand.Execute(null);

				// Collecting pays 2 gems, moves Builder to star level 2 with CurrentProgress 3,
				// and the saved state becomes rewarded.
				Assert.Equal(gems + 2, hud.UserDataObject.UserGem);
				Assert.Equal(2, builder.UserAchievementObject.StarLevel);
				Assert.Equal(3, builder.UserAchievementObject.CurrentProgress);
				Assert.Equal("rewarded", game.Saved<string>("SELECT state FROM user_achievement WHERE achievement_id = 1"));
			}
		}

		[Fact]
		public void BoostingTheCafeNeedsItsItemsAndShortensItsCrafts()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				// Tapping the cafe opens the factory panel, whose BoostCommand opens the boost
				// panel with one structure to upgrade.
				game.Structure<FactoryViewModel>().PerformActionCommand.Execute(null);
				hud.FactoryPanelViewModel.BoostCommand.Execute(null);
				var panel = Assert.IsType<BoostPanelViewModel>(hud.SelectedItem);
				var cafe = panel.UpgradeItemRequirementList.Single();
				Assert.Equal("Hammer", cafe.ItemRequirementObjectList.Single().UserItemObject.ItemName);

				// BoostElementView's part: it tells whether the items are there.
				cafe.CanUpgradeCommand.Execute(false);
				cafe.UpgradeCommand.Execute(null);
				Assert.IsType<NotEnoughItemPanelViewModel>(game.Visible);
				// The refused upgrade keeps the panel on its structure tab.
				Assert.Equal(BoostPanelViewModel.BoostSelectType.Structure, panel.CurrentSelectType);

				// Item 6 is the Hammer the upgrade requires.
				uds.EarnItem(6);
				cafe.CanUpgradeCommand.Execute(true);
				cafe.UpgradeCommand.Execute(null);
				// Picking the only boost applies it, and the hammer is used up.
				panel.BoostItemClickCommand.Execute(panel.UserStructureBoostObjectList.Single());

				Assert.Equal(1, cafe.TotalBoostRating);
				Assert.Equal(0, uds.GetUserItemObject(6).Quantity);
				// The boosted parfait (item 3) craft period is 54, where the unboosted cafe craft
				// in TheCafeCraftsAParfaitFromBerriesAndATapCollectsIt takes 60.
				Assert.Equal(54, uds.GetItemCraftRecipeForStructure(cafe.UserStructureObject.StructureId).First(x => x.UserItemObject.ItemId == 3).CraftPeriod);
				// The boost also finishes the Booster achievement, whose popup takes the HUD's
				// selection.
				Assert.IsType<AchievementPopupPanelViewModel>(hud.SelectedItem);
				Assert.Equal("Booster", hud.AchievementPopupPanelViewModel.UserAchievementObject.Name);
			}
		}
	}
}
