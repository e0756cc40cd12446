/*
 * Drives the winery's blending flow end to end through the same view-model commands the game's
 * views call. Winery prepares the open land, the mended winery and three ingredients.
 * CraftAndCollect blends one wine, rushes it and collects it onto the shelf. DealerAtTheTable
 * seats a wine dealer at the tasting table and offers him that wine. The dealer tests depend on
 * this order: DealerAtTheTable can only offer a wine after CraftAndCollect has put one in the
 * user's wine list.
 */
using System.Linq;
using BrineTor.Models;
using BrineTor.ViewModels;
using UnityEngine;
using Xunit;
using static BrineTor.Tests.PlayerJobTests;

namespace BrineTor.Tests
{
	public class SpecialWineJobTests
	{
		/// <summary>
		/// Looks the entry up by item name with First, so it throws if the panel doesn't list that
		/// ingredient at the moment; the first test shows the list holds only Rum before anything
		/// is dropped.
		/// </summary>
		private static SpecialWineCraftRequirementViewModel Ingredient(SpecialWineFactoryPanelViewModel panel, string name)
		{
			return panel.SpecialWineCraftRequirementList.First(x => x.UserItemObject.ItemName == name);
		}

		// The third land open, the winery mended and the pirate's rum, a coconut and ice in the storage.
		private static SpecialWineFactoryViewModel Winery(GameRunner game)
		{
			var uds = OpenThirdLand(game);
			var winery = game.Structure<SpecialWineFactoryViewModel>();
			Repair(game, winery);
			// These are the same three item ids whose quantities the first test expects to fall to
			// zero once the blend is combined.
			uds.EarnItem(8);
			uds.EarnItem(2);
			uds.EarnItem(10);
			return winery;
		}

		// SpecialWineCraftRequirementView's part: it drags each ingredient onto a slot; then the blend is rushed and collected.
		private static UserItemObject CraftAndCollect(GameRunner game, SpecialWineFactoryViewModel winery)
		{
			winery.PerformActionCommand.Execute(null);
			var panel = game.Hud.SpecialWineFactoryPanelViewModel;
			// Every blend in these tests goes into slot index 2; the first test reads that blend's
			// timer through the winery's structure id rather than the slot.
			var slot = panel.SpecialWineFactorySlotList[2];
			slot.DropCommand.Execute(Ingredient(panel, "Rum"));
			slot.DropCommand.Execute(Ingredient(panel, "Coconut"));
			slot.DropCommand.Execute(Ingredient(panel, "Ice"));
			panel.CombineCommand.Execute(null);
			// Tapping the winery with a blend under way brings back the panel whose RushCommand
			// ends it. One tick then lands the wine on the winery, and the third tap collects it
			// into the reward panel.
			winery.PerformActionCommand.Execute(null);
			panel.RushCommand.Execute(null);
			game.Tick(1);
			winery.PerformActionCommand.Execute(null);
			return game.Hud.SpecialWineRewardPanelViewModel.UserWineItemObject;
		}

		private static SpecialWineDealerPanelViewModel DealerAtTheTable(GameRunner game)
		{
			game.Hud.UserDataService.SpawnSpecialWineDealer();
			// Two frames let the spawned dealer join the character list before Single looks him
			// up.
			game.Frames(2);
			var table = game.Structure<SpecialWineTableViewModel>().UserStructureObject;
			// The dealer's AI part: he walks to the tasting table and sits down.
			game.Enter(table, game.Loaded<UserCharacterListViewModel>().List.OfType<SpecialWineDealerViewModel>().Single(), Vector3.zero);
			game.Structure<SpecialWineTableViewModel>().PerformActionCommand.Execute(null);
			var panel = Assert.IsType<SpecialWineDealerPanelViewModel>(game.Hud.SelectedItem);
			panel.InitCommand.Execute(null);
			panel.DropCommand.Execute(panel.SpecialWineStorageList[0]);
			Assert.Equal("thinking", panel.SpecialWineHaggleObject.ActionType);
			// Four ticks after the offer, the dealer moves from "thinking" to an answer; the tests
			// expect "presentable" with an offer.
			game.Tick(4);
			return panel;
		}

		/// <summary>
		/// Before any drop, the requirement list holds only Rum, and a second Coconut is refused
		/// with a popup because only one was earned. Combining uses up all three items and starts a
		/// 120 second timer. After 30 ticks the timer reads 90 and the rush costs 2 gems. With
		/// every gem spent first, the rush opens the buy center and leaves the timer alone; once
		/// the gems are restored, it takes exactly 2.
		/// </summary>
		[Fact]
		public void BlendingTheIngredientsMakesASpecialWineRushedWithGemsThatGoesToTheShelf()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				var winery = Winery(game);
				winery.PerformActionCommand.Execute(null);
				var panel = Assert.IsType<SpecialWineFactoryPanelViewModel>(hud.SelectedItem);
				Assert.Equal(new[] { "Rum" }, panel.SpecialWineCraftRequirementList.Select(x => x.UserItemObject.ItemName));
				var slot = panel.SpecialWineFactorySlotList[2];
				slot.DropCommand.Execute(Ingredient(panel, "Rum"));
				slot.DropCommand.Execute(Ingredient(panel, "Coconut"));
				slot.DropCommand.Execute(Ingredient(panel, "Coconut"));
				Assert.Equal("Not Enough Item", panel.EffectPopUpText);
				slot.DropCommand.Execute(Ingredient(panel, "Ice"));
				Assert.True(panel.CanCombine);

				panel.CombineCommand.Execute(null);
				var wineSlot = uds.GetUserSpecialWineSlotObjectByUserStructureId(winery.UserStructureObject.UserStructureId);
				Assert.Equal("started", wineSlot.State);
				Assert.Equal(120, wineSlot.RemainCraftTime);
				Assert.Equal("Coconut Rum", wineSlot.UserItemObject.ItemName);
				Assert.Equal(0, new[] { 2, 8, 10 }.Sum(x => uds.GetUserItemObject(x).Quantity));

				var gems = hud.UserDataObject.UserGem;
				game.Tick(30);
				winery.PerformActionCommand.Execute(null);
				Assert.Equal(2, panel.RushCurrency);
				uds.SpendGem(gems);
				panel.RushCommand.Execute(null);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				Assert.Equal(90, wineSlot.RemainCraftTime);
				uds.EarnGem(gems);
				panel.RushCommand.Execute(null);
				game.Tick(1);
				Assert.Equal(gems - 2, hud.UserDataObject.UserGem);
				Assert.Equal("Coconut Rum", winery.UserWineItemObject.ItemName);

				winery.PerformActionCommand.Execute(null);
				Assert.IsType<SpecialWineRewardPanelViewModel>(hud.SelectedItem);
				Assert.Null(winery.UserWineItemObject);
				Assert.Equal("Coconut Rum", uds.GetUserWineItemList().Single().ItemName);
			}
		}

		/// <summary>
		/// The first collected wine adds one recipe to the book, worth 10 gems. Claiming pays the
		/// gems, and after a reload the reward reads 0, so it can't be claimed twice. One wine
		/// record is saved by the time the book is closed.
		/// </summary>
		[Fact]
		public void TheRecipeBookPaysTheFirstCraftOnce()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var winery = Winery(game);
				CraftAndCollect(game, winery);
				winery.PerformActionCommand.Execute(null);
				hud.SpecialWineFactoryPanelViewModel.RecipeBookCommand.Execute(null);
				var book = Assert.IsType<RecipeBookPanelViewModel>(hud.SelectedItem);
				var recipe = book.RecipeList.Single();
				Assert.Equal(10, recipe.SpecialWineObject.RewardGem);
				recipe.GetItemMaterialCommand.Execute(null);
				Assert.Equal(new[] { "Coconut", "Ice", "Rum" }, recipe.MaterialList.Select(x => x.RequireItemObject.ItemName));
				var gems = hud.UserDataObject.UserGem;

				recipe.ClaimClickedCommand.Execute(null);
				book.LoadListCommand.Execute(null);

				Assert.Equal(gems + 10, hud.UserDataObject.UserGem);
				Assert.Equal(0, book.RecipeList.Single().SpecialWineObject.RewardGem);
				book.CloseCommand.Execute(null);
				Assert.Equal(1, game.Saved<int>("SELECT count(*) FROM user_wine_item_record"));
			}
		}

		/// <summary>
		/// The offer starts at 200 coins. One haggle followed by four ticks raises it to 300, and
		/// dealing pays that amount and empties the wine list.
		/// </summary>
		[Fact]
		public void TheDealerHagglesThenBuysTheWine()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				CraftAndCollect(game, Winery(game));
				var panel = DealerAtTheTable(game);
				Assert.Equal("presentable", panel.SpecialWineHaggleObject.ActionType);
				Assert.Equal(200, panel.SpecialWineHaggleObject.RewardCoin);

				panel.HaggleCommand.Execute(null);
				game.Tick(4);
				Assert.Equal("haggle_success", panel.SpecialWineHaggleObject.ActionType);
				Assert.Equal(300, panel.SpecialWineHaggleObject.RewardCoin);
				var coins = hud.UserDataObject.UserCoin;

				panel.DealCommand.Execute(null);

				Assert.Equal(coins + 300, hud.UserDataObject.UserCoin);
				Assert.Empty(hud.UserDataService.GetUserWineItemList());
			}
		}

		/// <summary>
		/// After three haggling rounds the dealer leaves and the table goes to "cooldown". No coins
		/// change hands, and the wine stays in the list with a HaggleTime of 2.
		/// </summary>
		[Fact]
		public void HagglingTooLongSendsTheDealerAwayAndKeepsTheWine()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				CraftAndCollect(game, Winery(game));
				var panel = DealerAtTheTable(game);
				var coins = hud.UserDataObject.UserCoin;

				for (var round = 0; round < 3; round++)
				{
					panel.HaggleCommand.Execute(null);
					game.Tick(4);
				}

				Assert.Equal("haggle_fail", panel.SpecialWineHaggleObject.ActionType);
				Assert.Equal("leave", game.Loaded<UserCharacterListViewModel>().List.OfType<SpecialWineDealerViewModel>().Single().UserCharacterObject.ActionType);
				Assert.Equal("cooldown", game.Structure<SpecialWineTableViewModel>().UserStructureObject.ActionType);
				Assert.Equal(coins, hud.UserDataObject.UserCoin);
				Assert.Equal(2, hud.UserDataService.GetUserWineItemList().Single().HaggleTime);
			}
		}
	}
}
