/*
 * Drives structure jobs through the view models a player would touch: placing and building from
 * the build panel, repairing with a worker, finishing work by ticking time, rushing with gems,
 * upgrading, and moving and turning a structure, plus the grid's occupancy and tile-type checks.
 * Each fact opens a fresh GameRunner, enters the game to get the HUD and acts through commands. It
 * then checks both the objects in memory and the rows that game.Saved reads back from
 * user_structure and related tables. The helpers Donna, Arrive and PlaceAndBuild stand for steps a
 * player or the AI would take, so facts must keep the game's order: a repair is sent before the
 * worker arrives, and a placement is built or removed before the next one.
 */
using System.Linq;
using BrineTor.Models;
using BrineTor.ViewModels;
using EvdaFen.Simulation;
using UnityEngine;
using Xunit;
using static BrineTor.Tests.GameRunner;

namespace BrineTor.Tests
{
	public class StructureJobTests
	{
		/// <summary>
		/// Finds the character named Donna among the loaded characters; First throws if EnterGame
		/// loaded no such character, so every fact that uses it relies on her being there.
		/// </summary>
		internal static UserCharacterViewModel Donna(GameRunner game)
		{
			return game.Loaded<UserCharacterListViewModel>().List.First(x => x.UserCharacterObject.CharacterName == "Donna");
		}

		// The worker's AI on reaching the structure it was sent to, a step in front of it.
		internal static void Arrive(GameRunner game, UserCharacterViewModel worker, UserStructureViewModel structure)
		{
			var place = structure.UserStructureObject;
			// Stands the worker one unit short on z of the structure's saved position, on the
			// ground plane; for example, a structure at (40, 30) puts the worker at (40, 0, 29).
			// game.Enter then runs the arrival that turns a pending repair into one under way.
			game.Enter(place, worker, new Vector3(place.PositionX, 0f, place.PositionZ - 1f));
		}

		// The build panel's drag (PreBuildCommand), then StructureView.EndEdit on the confirm button: the place, then BuildCommand.
		internal static UserStructureViewModel PlaceAndBuild(GameRunner game, HUDViewModel hud, BuildPanelViewModel.BuildSelectType tab, string name)
		{
			// The build panel must be the HUD's selection before its list is loaded; the Assert
			// stops the helper early if the button opened something else.
			hud.BuildButtonCommand.Execute(null);
			Assert.Same(hud.BuildPanelViewModel, hud.SelectedItem);
			hud.BuildPanelViewModel.LoadListCommand.Execute(tab);
			hud.BuildPanelViewModel.List.First(x => x.StructureStatusObject.StructureName == name).PreBuildCommand.Execute(null);
			// Single assumes exactly one placement is pending; a leftover placement that was
			// neither built nor removed would make this throw.
			var placed = game.Loaded<UserStructureListViewModel>().List.Single(x => x.UserStructureObject.ActionType == "prebuild");
			// Every placement lands at (40, 30), which is why the facts can read position_x back
			// as 40.
			placed.UserStructureObject.PositionX = 40f;
			placed.UserStructureObject.PositionZ = 30f;
			// The result is returned whether the build went through or was refused, so each caller
			// checks ActionType or the visible panel itself.
			placed.BuildCommand.Execute(false);
			return placed;
		}

		[Fact]
		public void BuildFromThePanelSpendsCoinsAndSavesTheStructureUnderConstruction()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();

				var bush = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Resource, "Berry Bush");

				// A successful build takes the coins at once and clears the pending-placement
				// flag. The saved row shows the build state, 10 units of remaining time and the x
				// set in PlaceAndBuild.
				Assert.Equal(900, hud.UserDataObject.UserCoin);
				Assert.False(hud.UserDataObject.HasPreBuildStructure);
				Assert.Equal("build", bush.UserStructureObject.ActionType);
				var id = bush.UserStructureObject.UserStructureId;
				Assert.Equal("build", game.Saved<string>("SELECT action_type FROM user_structure WHERE user_structure_id = " + id));
				Assert.Equal(10, game.Saved<int>("SELECT remain_action_time FROM user_structure WHERE user_structure_id = " + id));
				Assert.Equal(40f, game.Saved<float>("SELECT position_x FROM user_structure WHERE user_structure_id = " + id));
			}
		}

		[Fact]
		public void BuildRefusalsRouteToTheirPanelAndCancelTakesThePlacementBack()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				// The row count is taken before any placement, so the last assert can prove that
				// every refused placement was taken back out of user_structure.
				var rows = game.Saved<int>("SELECT count(*) FROM user_structure");

				// Coconut Tree is refused for player level, with the reason shown in the HUD
				// popup, and RemovePreBuildCommand drops it from the loaded list.
				var tree = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Resource, "Coconut Tree");
				Assert.Equal("Need Level 2 To Unlock", hud.EffectPopUpText);
				tree.RemovePreBuildCommand.Execute(null);
				Assert.DoesNotContain(tree, game.Loaded<UserStructureListViewModel>().List);

				// With the worker sent to repair the storage, the same Berry Bush that builds in
				// the first fact is refused with the not-enough-worker panel.
				game.Structure<StorageViewModel>().RepairCommand.Execute(null);
				var bush = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Resource, "Berry Bush");
				Assert.IsType<NotEnoughWorkerPanelViewModel>(game.Visible);
				bush.RemovePreBuildCommand.Execute(null);

				// After ResetCurrencyCommand there is too little money for the bush, so the buy
				// center opens and the placement stays prebuild until it is removed.
				hud.ResetCurrencyCommand.Execute(null);
				bush = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Resource, "Berry Bush");
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				Assert.Equal("prebuild", bush.UserStructureObject.ActionType);
				bush.RemovePreBuildCommand.Execute(null);

				// After three refusals, each followed by a removal, the flag is clear and the row
				// count matches the start.
				Assert.False(hud.UserDataObject.HasPreBuildStructure);
				Assert.Equal(rows, game.Saved<int>("SELECT count(*) FROM user_structure"));
			}
		}

		[Fact]
		public void FinishedConstructionTappedTurnsIdleEarnsXpAndOpensFactorySlots()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var cafe = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Structure, "Cafe");
				var id = cafe.UserStructureObject.UserStructureId;

				// A tap after 30 * 30 steps finds the Cafe still in build, so the job is not yet
				// due; a tap after a further 31 * 30 steps ends it.
				game.Tick(30 * 30, FrameTime);
				cafe.PerformActionCommand.Execute(null);
				Assert.Equal("build", cafe.UserStructureObject.ActionType);

				game.Tick(31 * 30, FrameTime);
				cafe.PerformActionCommand.Execute(null);

				// Once the Cafe is finished, its row reads idle, the player has 5 xp and three
				// factory slot rows are keyed to this structure.
				Assert.Equal("idle", game.Saved<string>("SELECT action_type FROM user_structure WHERE user_structure_id = " + id));
				Assert.Equal(5, hud.UserDataObject.UserXp);
				Assert.True(cafe.IsFinishRepair);
				Assert.Equal(3, game.Saved<int>("SELECT count(*) FROM user_factory_slot WHERE user_structure_id = " + id));
			}
		}

		[Fact]
		public void RepairSendsTheWorkerWhoseArrivalStartsItAndTheTickFinishesIt()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var storage = game.Structure<StorageViewModel>();
				var donna = Donna(game);

				// RepairCommand charges coins and makes Donna the structure's worker at once, but
				// only marks her pending; the structure stays broken until she arrives.
				storage.RepairCommand.Execute(null);
				Assert.Equal(950, hud.UserDataObject.UserCoin);
				Assert.Equal(donna.UserCharacterObject.UserCharacterId, storage.UserStructureObject.WorkerUserCharacterId);
				Assert.Equal("pending", donna.UserCharacterObject.ActionType);
				Assert.Equal("broken", storage.UserStructureObject.ActionType);

				// The arrival starts the repair with 10 units to run and takes the last free
				// action worker.
				Arrive(game, donna, storage);
				Assert.Equal("repair", storage.UserStructureObject.ActionType);
				Assert.Equal(10, storage.UserStructureObject.RemainActionTime);
				Assert.Equal(0, hud.UserDataObject.AvailableActionWorkerCount);

				// Unlike the build, the repair ends on ticking alone, with no tap, and leaves the
				// worker in finish_job rather than idle.
				game.Tick(11 * 30, FrameTime);
				Assert.Equal("idle", game.Saved<string>("SELECT action_type FROM user_structure WHERE user_structure_id = " + storage.UserStructureObject.UserStructureId));
				Assert.Equal(5, hud.UserDataObject.UserXp);
				Assert.Equal("finish_job", donna.UserCharacterObject.ActionType);

				// Only leaving the structure returns her to idle and counts her as an available
				// worker again.
				donna.LeaveStructureCommand.Execute(null);
				Assert.Equal("idle", donna.UserCharacterObject.ActionType);
				Assert.Equal(1, hud.UserDataObject.AvailableWorkerCount);
			}
		}

		[Fact]
		public void RepairRefusalsLeaveTheStructureBroken()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				uds.UnlockUserTileGroup(uds.GetUserTileGroupObject(3));
				var winery = game.Structure<SpecialWineFactoryViewModel>();

				// The winery refuses both a tap and a repair for level. The tap's popup text goes
				// on the winery and the repair's on the HUD.
				winery.PerformActionCommand.Execute(null);
				Assert.Equal("Unlock at Level 3!", winery.EffectPopUpText);
				winery.RepairCommand.Execute(null);
				Assert.Equal("Need Level 3 To Unlock", hud.EffectPopUpText);

				// With the currency reset, repairing the storage opens the buy center instead of
				// charging.
				hud.ResetCurrencyCommand.Execute(null);
				var storage = game.Structure<StorageViewModel>();
				storage.RepairCommand.Execute(null);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);

				// No refusal changes a structure or sends the worker: both structures stay broken
				// and Donna stays idle.
				Assert.Equal("broken", storage.UserStructureObject.ActionType);
				Assert.Equal("broken", winery.UserStructureObject.ActionType);
				Assert.Equal("idle", Donna(game).UserCharacterObject.ActionType);
			}
		}

		[Fact]
		public void RushWithGemsEndsTheRepairAtOnce()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var storage = game.Structure<StorageViewModel>();
				// The first rush, with no repair running, leaves 20 gems. Once the repair is under
				// way, a rush costs one gem and ends the job at once, with the same 5 xp that a
				// ticked repair gives.
				storage.RushCommand.Execute(null);
				Assert.Equal(20, hud.UserDataObject.UserGem);

				storage.RepairCommand.Execute(null);
				Arrive(game, Donna(game), storage);
				storage.RushCommand.Execute(null);

				Assert.Equal(19, hud.UserDataObject.UserGem);
				Assert.Equal("idle", game.Saved<string>("SELECT action_type FROM user_structure WHERE user_structure_id = " + storage.UserStructureObject.UserStructureId));
				Assert.Equal(5, hud.UserDataObject.UserXp);
			}
		}

		[Fact]
		public void RushWithoutEnoughGemsOpensTheBuyCenter()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var storage = game.Structure<StorageViewModel>();
				storage.RepairCommand.Execute(null);
				Arrive(game, Donna(game), storage);
				// The currency is reset after the repair has started, so the rush cannot be paid.
				// The buy center opens, and the repair keeps all 10 of its units.
				hud.ResetCurrencyCommand.Execute(null);

				storage.RushCommand.Execute(null);

				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
				Assert.Equal("repair", storage.UserStructureObject.ActionType);
				Assert.Equal(10, storage.UserStructureObject.RemainActionTime);
			}
		}

		[Fact]
		public void MovedStructureKeepsItsNewPlaceAndTurn()
		{
			// The runner is created outside the using block so that the rows it saved can still be
			// read after Dispose, which the asserts after the block do.
			var game = new GameRunner();
			int id;
			using (game)
			{
				game.EnterGame().RepairAllCommand.Execute(null);
				var board = game.Structure<OrderBoardViewModel>();
				id = board.UserStructureObject.UserStructureId;
				var view = game.StructureCell<OrderBoardView>(board);

				// Selecting it begins the edit (the list source); a drag moves it, the edit view's rotate button turns it.
				view.GridController.ShowOccupied();
				view.BeginEdit();
				view.GridController.Position = new Vector3(12f, 0f, 8.5f);
				// Each RotateSelf turns the structure a quarter, and EndEdit saves it: one turn
				// saves 90, and the second edit's turn brings it to 180.
				view.RotateSelf();
				view.EndEdit();
				Assert.Equal(90, game.Saved<int>("SELECT rotation FROM user_structure WHERE user_structure_id = " + id));

				// The second edit has no drag, so the position saved by the first edit, (12, 8.5),
				// is kept while the rotation goes on.
				view.BeginEdit();
				view.RotateSelf();
				view.EndEdit();
			}

			Assert.Equal(12f, game.Saved<float>("SELECT position_x FROM user_structure WHERE user_structure_id = " + id));
			Assert.Equal(8.5f, game.Saved<float>("SELECT position_z FROM user_structure WHERE user_structure_id = " + id));
			Assert.Equal(180, game.Saved<int>("SELECT rotation FROM user_structure WHERE user_structure_id = " + id));
		}

		[Fact]
		public void GridTellsAnOverlappingPlaceFromANeighbouringOne()
		{
			using (new GameRunner())
			{
				var holder = new GameObject("Grid");
				// The holder is inactive while components are added and fields are set, so the
				// grid's Awake and OnEnable only run, on reactivation, once Grid and the 64 by 64
				// bounds are in place.
				holder.SetActive(false);
				var grid = holder.AddComponent<SimpleGridSystem>();
				grid.Grid = holder.AddComponent<GFRectGrid>();
				grid.MaxX = grid.MaxZ = 64;
				holder.SetActive(true);
				var bushSize = new Vector3(2f, 1f, 2f);

				// A 2 by 2 footprint at (36, 24) overlaps a copy shifted by (1, 1), but not a copy
				// shifted 2 along x, which only borders it.
				grid.SetOccupied(new Vector3(36f, 0f, 24f), bushSize, true);

				Assert.True(grid.IsOccupied(new Vector3(37f, 0f, 25f), bushSize));
				Assert.False(grid.IsOccupied(new Vector3(38f, 0f, 24f), bushSize));
				// Clearing with false frees the same cells, so the overlapping copy is free again.
				grid.SetOccupied(new Vector3(36f, 0f, 24f), bushSize, false);
				Assert.False(grid.IsOccupied(new Vector3(37f, 0f, 25f), bushSize));

				// An object on a layer of its own takes its place on that layer.
				var placed = new GameObject("Placed").AddComponent<GridController>();
				// On layer 1, the registered controller counts as occupied only when layer 1 is
				// asked; a query on the default layer still finds the place free.
				placed.GridLayer = 1;
				placed.Size = bushSize;
				placed.Position = new Vector3(36f, 0f, 24f);
				placed.Register();
				Assert.True(grid.IsOccupied(placed.Position, bushSize, 1));
				Assert.False(grid.IsOccupied(placed.Position, bushSize));
			}
		}

		[Fact]
		public void TileTypesAllowAPlaceOnlyWhereEachOfItsCellsAllowsThem()
		{
			using (new GameRunner())
			{
				var holder = new GameObject("Grid");
				// As in the grid fact, the holder stays inactive until Grid, the tile type names
				// and the 64 by 64 matrix are set.
				holder.SetActive(false);
				var grid = holder.AddComponent<BasicGridSystem>();
				grid.Grid = holder.AddComponent<GFRectGrid>();
				grid.TileTypeNames = new System.Collections.Generic.List<string> { "sand", "water" };
				grid.TileTypeMatrix = new GameObject("Tile types").AddComponent<Rotorz.Tile.TileSystem>();
				grid.TileTypeMatrix.RowCount = grid.TileTypeMatrix.ColumnCount = 64;
				holder.SetActive(true);
				var bushSize = new Vector3(2f, 1f, 2f);
				// BreakUpObstacle gives the footprint's cells as coordinates. Painting water on
				// the last of them is enough to refuse the whole footprint at (36, 24), while the
				// same size 4 to the left stays allowed.
				var shore = grid.BreakUpObstacle(new Vector3(36f, 0f, 24f), bushSize).Last();
				new Rotorz.Tile.Brush { name = "water" }.Paint(grid.TileTypeMatrix, shore[0], shore[1]);

				Assert.True(grid.CanOccupy(new Vector3(32f, 0f, 24f), bushSize, 1));
				Assert.False(grid.CanOccupy(new Vector3(36f, 0f, 24f), bushSize, 1));
			}
		}

		[Fact]
		public void BusStopUpgradeWaitsForLevelThenRaisesTheRatingAndTheBusComesSooner()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				hud.RepairAllCommand.Execute(null);
				var stop = game.Structure<VehicleStopViewModel>();
				// The tap on the bus stop opens the HUD's upgrade panel for its vehicle, which
				// starts with a spawn period of 120.
				stop.PerformActionCommand.Execute(null);
				var panel = hud.UpgradePanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				Assert.Equal(120, panel.UserVehicleObject.SpawnPeriod);
				var coins = hud.UserDataObject.UserCoin;

				// Below the needed level, UpgradeReason reports NotEnoughLevel and no coins are
				// taken.
				panel.UpgradeCommand.Execute(null);
				Assert.Equal(ActionFailReason.NotEnoughLevel, panel.UpgradeReason);
				Assert.Equal(coins, hud.UserDataObject.UserCoin);

				hud.UserDataService.CheatLevelUp(2);
				hud.AddItemCommand.Execute(null);
				coins = hud.UserDataObject.UserCoin;
				// After CheatLevelUp(2) and AddItemCommand, the upgrade goes through: it costs 300
				// coins and puts the stop in upgrade.
				panel.UpgradeCommand.Execute(null);
				Assert.Equal(coins - 300, hud.UserDataObject.UserCoin);
				Assert.Equal("upgrade", stop.UserStructureObject.ActionType);

				// After 61 * 30 steps, a tap ends the upgrade at rating 2, and after a further tap
				// the vehicle's period reads 90 instead of 120.
				game.Tick(61 * 30, FrameTime);
				stop.PerformActionCommand.Execute(null);
				Assert.Equal(2, game.Saved<int>("SELECT rating FROM user_structure WHERE user_structure_id = " + stop.UserStructureObject.UserStructureId));
				stop.PerformActionCommand.Execute(null);
				Assert.Equal(90, panel.UserVehicleObject.SpawnPeriod);
			}
		}

		[Fact]
		public void StorageUpgradeWaitsForLevelThenBuysTheMissingHammersRetriesAndGrowsTheStorage()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				hud.RepairAllCommand.Execute(null);
				var storage = game.Structure<StorageViewModel>();
				storage.PerformActionCommand.Execute(null);
				var panel = hud.StoragePanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				// Below level 2, the storage upgrade is refused with a popup on the HUD rather
				// than on the panel.
				panel.UpgradeCommand.Execute(null);
				Assert.Equal("Need Level 2 To Unlock", hud.EffectPopUpText);

				hud.UserDataService.CheatLevelUp(2);
				var coins = hud.UserDataObject.UserCoin;
				var gems = hud.UserDataObject.UserGem;

				// At level 2, the upgrade lacks two hammers. Clicking them and ending the tick
				// animation pays for them, and StepUntil steps until the retried upgrade has
				// started.
				panel.UpgradeCommand.Execute(null);
				var missing = Assert.IsType<NotEnoughItemPanelViewModel>(game.Visible);
				var hammers = missing.NotEnoughItemList.Single();
				Assert.Equal(2, hammers.Quantity);
				hammers.ClickCommand.Execute(null);
				hammers.OnTickAnimationCompleted();
				game.StepUntil(() => storage.UserStructureObject.ActionType == "upgrade");

				// The missing hammers cost 10 gems and the upgrade itself 200 coins; item 6 is
				// spent down to zero.
				Assert.Equal(gems - 10, hud.UserDataObject.UserGem);
				Assert.Equal(coins - 200, hud.UserDataObject.UserCoin);
				Assert.Equal(0, hud.UserDataService.GetUserItemObject(6).Quantity);

				game.Tick(61 * 30, FrameTime);
				storage.PerformActionCommand.Execute(null);
				// When the upgrade ends, the storage count grows to 75, and the open panel shows
				// the same 75 as the structure.
				Assert.Equal(2, game.Saved<int>("SELECT rating FROM user_structure WHERE user_structure_id = " + storage.UserStructureObject.UserStructureId));
				Assert.Equal(75, storage.UserStructureObject.StorageCount);
				Assert.Equal(75, panel.StorageCount);
			}
		}

		[Fact]
		public void WineShelfBoughtWithGemsGetsTwoMoreRacks()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				uds.CheatLevelUp(3);
				uds.EarnCoin(1000);
				uds.UnlockUserTileGroup(uds.GetUserTileGroupObject(3));
				var shelf = game.Structure<SpecialWineStorageViewModel>();
				shelf.PerformActionCommand.Execute(null);
				var panel = hud.SpecialWineStoragePanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				Assert.Equal(2, panel.SpecialWineStorageList.Count);
				var gems = hud.UserDataObject.UserGem;

				// Only one shelf shows the spend-gem button. Buying it for 10 gems raises the
				// shelf's rating to 2, which shows two more racks, 4 in all, in the same panel.
				panel.ShelfList.Single(x => x.IsShowSpendGemButton).SpendGemCommand.Execute(null);

				Assert.Equal(gems - 10, hud.UserDataObject.UserGem);
				Assert.Equal(2, shelf.UserStructureObject.Rating);
				Assert.Equal(4, panel.SpecialWineStorageList.Count);
				Assert.Equal(2, game.Saved<int>("SELECT rating FROM user_structure WHERE user_structure_id = " + shelf.UserStructureObject.UserStructureId));
			}
		}
	}
}
