/*
 * Drives the world side of jobs: the worker AI actions that enter a structure, save the worker's
 * position and free a harness slot, the routing of taps on structures and land, the tile map's
 * order and unlock panel, the camera's fly and zoom, and the storage panel's item lists. Each fact
 * builds a GameRunner, enters the game and works real components. The AI fact builds a RAIN AI by
 * hand. It waits for the worker view to make its art and uses that art as the body, then places
 * the target harness in working memory under target_harness, where EnterStructure looks for it.
 */
using System.Linq;
using BrineTor.AI.Actions;
using EvdaFen.Simulation;
using UnityEngine;
using Xunit;
using ActionResult = RAIN.Action.RAINAction.ActionResult;

namespace BrineTor.Tests
{
	public class WorldJobTests
	{
		[Fact]
		public void WorkerAiEntersItsStructureWhenASpotIsFreeAndKeepsItsPosition()
		{
			// Created outside the using block so that the character row it saved can be read after
			// Dispose.
			var game = new GameRunner();
			using (game)
			{
				game.EnterGame();
				// The worker's view makes its art (a capsule without prefabs), the body of its AI.
				var worker = game.Loaded<UserCharacterListViewModel>().List.OfType<WorkerViewModel>().Single();
				var view = new GameObject("Donna").AddComponent<WorkerView>();
				view.ViewModel = worker;
				// StepUntil returns true once the art exists; the AI needs it as its body.
				Assert.True(game.StepUntil(() => view.CharacterArt != null));
				var ai = new RAIN.Core.AI { Body = view.CharacterArt.gameObject };

				var storage = game.Loaded<UserStructureListViewModel>().List.OfType<StorageViewModel>().Single();
				storage.RepairCommand.Execute(null);
				var enter = new EnterStructure();
				enter.Start(ai);
				// With no target harness in working memory, EnterStructure fails, even though the
				// repair has been ordered.
				Assert.Equal(ActionResult.FAILURE, enter.Execute(ai));

				// WorkerView hands the AI the harness of the structure the worker was sent to; its one spot is taken.
				var harness = new GameObject("Harness").AddComponent<RingHarness>();
				harness.UserStructureObject = storage.UserStructureObject;
				harness.MaxPositions = 1;
				ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
				var guest = new GameObject("Guest");
				harness.OccupySlot(guest, 0);
				// While the harness's only slot is held by another object, entering keeps running
				// and the structure stays broken; once the slot is vacated, entering succeeds and
				// starts the repair for both the structure and the worker.
				Assert.Equal(ActionResult.RUNNING, enter.Execute(ai));
				Assert.Equal("broken", storage.UserStructureObject.ActionType);

				harness.Vacate(guest);
				Assert.Equal(ActionResult.SUCCESS, enter.Execute(ai));
				Assert.Equal("repair", storage.UserStructureObject.ActionType);
				Assert.Equal("repair", worker.UserCharacterObject.ActionType);

				// UpdatePosition stores the art's x of 30 for the character, which is read back
				// after Dispose, and ReleaseSpot then leaves no slot held.
				view.CharacterArt.position = new Vector3(30f, 0f, 20f);
				var update = new UpdatePosition();
				update.Start(ai);
				Assert.Equal(ActionResult.SUCCESS, update.Execute(ai));
				Assert.Equal(ActionResult.SUCCESS, new ReleaseSpot().Execute(ai));
				Assert.False(harness.HasOccupiedSlot());
			}
			Assert.Equal(30f, game.Saved<float>("SELECT position_x FROM user_character"));
		}

		[Fact]
		public void TappingAStructureOpensWhatItsTypeOffers()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var structures = game.Loaded<UserStructureListViewModel>().List;

				// Each structure type routes a tap to its own HUD panel, and the factory panel is
				// given the tapped Cafe's object.
				structures.OfType<OrderBoardViewModel>().Single().PerformActionCommand.Execute(null);
				Assert.Same(hud.OrderBoardPanelViewModel, hud.SelectedItem);

				var cafe = structures.OfType<FactoryViewModel>().Single(x => x.UserStructureObject.StructureName == "Cafe");
				cafe.PerformActionCommand.Execute(null);
				Assert.Same(hud.FactoryPanelViewModel, hud.SelectedItem);
				Assert.Same(cafe.UserStructureObject, hud.FactoryPanelViewModel.UserStructureObject);

				// A rock on land that is not for sale yet: the land answers.
				structures.OfType<ObstacleViewModel>().Single(x => x.UserStructureObject.TileGroupId == 4).PerformActionCommand.Execute(null);
				// The refusal text goes to the land's view model, and the HUD selection stays on
				// the factory panel opened earlier.
				var land = game.Loaded<UserTileGroupListViewModel>().List.Single(x => x.UserTileGroupObject.TileGroupId == 4);
				Assert.Equal("Land not available yet", land.EffectPopUpText);
				Assert.Same(hud.FactoryPanelViewModel, hud.SelectedItem);
			}
		}

		[Fact]
		public void TileMapListsLockedLandsFirstWithWhatTheyHoldAndWhyTheyStayShut()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var tiles = game.Loaded<UserTileGroupListViewModel>().List;
				// The loaded land comes in the order 2, 3, 4, then 1. Group 2's locked list holds
				// only its own structures, and group 2 is affordable while group 3 is not.
				Assert.Equal(new[] { 2, 3, 4, 1 }, tiles.Select(x => x.UserTileGroupObject.TileGroupId));
				var land = tiles.ToDictionary(x => x.UserTileGroupObject.TileGroupId);
				Assert.Contains("Coconut Tree", land[2].LockedUserStructureObjectList.Select(x => x.StructureName));
				Assert.All(land[2].LockedUserStructureObjectList, x => Assert.Equal(2, x.TileGroupId));
				Assert.True(land[2].UserTileGroupObject.HasEnoughCoin);
				Assert.False(land[3].UserTileGroupObject.HasEnoughCoin);

				// A level refusal shows a popup and selects nothing. Group 2's tap opens the
				// unlock panel, whose click unlocks the land and shows an xp effect of 10.
				land[3].PerformActionCommand.Execute(null);
				Assert.Equal("Unlock at Level 3!", land[3].EffectPopUpText);
				Assert.Null(hud.SelectedItem);

				land[2].PerformActionCommand.Execute(null);
				Assert.Same(hud.UnlockTileGroupPanelViewModel, hud.SelectedItem);
				hud.UnlockTileGroupPanelViewModel.UnlockClickCommand.Execute(null);
				Assert.True(land[2].UserTileGroupObject.IsUnlocked);
				Assert.Equal("xp", land[2].EffectType);
				Assert.Equal(10, land[2].EarnEffectAmount);
			}
		}

		[Fact]
		public void CameraFliesAndZoomsThenHandsControlBack()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				game.Frames(3);
				var camera = CameraController.Instance;
				var panned = false;
				var zoomed = false;
				camera.Panned += (sender, e) => panned = true;
				camera.Zoomed += (sender, e) => zoomed = true;

				// The opening tutorial has switched the move area off; a tile group's view flies to its land like this.
				var target = hud.UserDataService.GetUserStructureObject("house").Position;
				camera.FlyTo(target);
				// A distance 50 past MaxDistance is clamped to MaxDistance, and user input stays
				// off until both the pan and the zoom have raised their events.
				camera.ZoomTo(camera.MaxDistance + 50f);
				Assert.False(camera.AllowUserInput);
				Assert.Equal(camera.MaxDistance, camera.IdealDistance);

				Assert.True(game.StepUntil(() => panned && zoomed));
				Assert.True(camera.AllowUserInput);
				// Once both are done, the camera is centred within 0.1 of the target and sits
				// MaxDistance from it.
				Assert.True((target - camera.TargetPosition).magnitude < 0.1f);
				Assert.Equal(camera.MaxDistance, (Camera.main.transform.position - target).magnitude, 0);

				// A move area turned a quarter round still lets the camera anywhere inside it.
				camera.MoveArea.size = new Vector3(200f, 1f, 200f);
				camera.MoveArea.transform.eulerAngles = new Vector3(0f, 90f, 0f);
				camera.MoveArea.enabled = true;
				// ConstrainToMoveArea leaves a point inside the turned 200 by 200 box where it
				// was, to within 0.1.
				Assert.True((target - camera.ConstrainToMoveArea(target)).magnitude < 0.1f);
			}
		}

		[Fact]
		public void StorageListsEachTabsItemsAndShowsOneItemsInfoAtATime()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var uds = hud.UserDataService;
				var storage = game.Loaded<UserStructureListViewModel>().List.OfType<StorageViewModel>().Single();
				storage.RepairCommand.Execute(null);
				game.Enter(storage.UserStructureObject);
				// Ticks one past the repair's remaining time before any item is earned.
				game.Tick(storage.UserStructureObject.RemainActionTime + 1);
				// What a harvest, a craft, a drop and the pirate bring.
				uds.EarnItem(1, 3);
				uds.EarnItem(3, 1);
				uds.EarnItem(5, 2);
				uds.EarnItem(8, 1);

				storage.PerformActionCommand.Execute(null);
				var panel = hud.StoragePanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				// Of the four items earned, three show on the default tab; Rum shows only when the
				// Special tab is loaded.
				Assert.Equal(new[] { "Berries", "Berry Parfait", "Shovel" }, panel.ItemObjectList.Select(x => x.UserItemObject.ItemName));
				Assert.Equal("Items in Storage", panel.Title);

				var items = panel.ItemObjectList;
				// Opening a second item's info closes the first, so at most one shows, and a tap
				// on the panel area closes them all.
				items[0].ClickCommand.Execute(null);
				items[1].ClickCommand.Execute(null);
				Assert.Equal(new[] { false, true, false }, items.Select(x => x.IsShowInfoPanel));
				panel.ClickAreaCommand.Execute(null);
				Assert.DoesNotContain(items, x => x.IsShowInfoPanel);

				panel.LoadItemListCommand.Execute(StoragePanelViewModel.StorageSelectType.Special);
				Assert.Equal("Rum", panel.ItemObjectList.Single().UserItemObject.ItemName);

				// Earning exactly StorageCount minus UserItemCount of item 2 fills the storage to
				// its limit, which changes the title.
				uds.EarnItem(2, panel.StorageCount - panel.UserItemCount);
				Assert.Equal("Storage is Full", panel.Title);
			}
		}
	}
}
