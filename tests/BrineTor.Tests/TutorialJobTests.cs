/*
 * Follows the tutorial steps, whose states are saved by name in user_tutorial_dialog, from the
 * first bus through the level 2 steps. It also checks options, cheats, reminders and analytics
 * around them. The walkthroughs call the same view-model commands the views call, and where a view
 * would end a step itself, the test calls FinishTutorial for it. At waits two frames and checks
 * which step is current, so each stage is confirmed before the test acts. Several tests close a
 * first runner and start a second on its folder to see what was saved.
 */
using System;
using System.IO;
using System.Linq;
using BrineTor.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using EvdaFen.IO;
using EvdaFen.Services.ScheduledNotification;
using EvdaFen.Simulation;
using UnityEngine;
using Xunit;

namespace BrineTor.Tests
{
	public class TutorialJobTests : JobTests
	{
		/// <summary>
		/// The opening steps in the order they run; the first test expects the first four "finish"
		/// and the last "start".
		/// </summary>
		private static readonly string[] Opening = { "SpawnInitBus1", "Greeting1", "RepairHouse1", "FinishRepairHouse1", "RepairStorage1" };

		private static string State(GameRunner game, string tutorial)
		{
			// Returns the saved state of one step, such as "none", "start" or "finish".
			return game.Saved<string>("SELECT state FROM user_tutorial_dialog WHERE tutorial_name = '" + tutorial + "'");
		}

		[Fact]
		public void OpeningTutorialRunsFromTheFirstBusToTheMendedHouse()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				Assert.Equal("SpawnInitBus1", hud.TutorialDialogObject.TutorialName);

				// The camera pans to the bus; the bus's view lets the passengers off on arrival.
				game.Frames(3);
				// The camera's ideal x is compared to two decimal places.
				Assert.Equal(35.85f, CameraController.Instance.IdealPosition.x, 2);
				game.BusArrives();
				var dialogs = game.Loaded<DialogCharacterListViewModel>().List;
				Assert.Equal("Greeting1", hud.TutorialDialogObject.TutorialName);
				Assert.Equal("Grandpa", dialogs.Single(x => x.IsActive).DialogCharacterObject.CharacterName);

				// Continue turns the camera to the house; a tap while it turns is ignored.
				hud.TutorialContinueCommand.Execute(null);
				Assert.True(hud.TutorialDialogObject.DuringTransition);
				hud.TutorialContinueCommand.Execute(null);
				// The first continue has already started RepairHouse1 even though the camera is
				// still turning.
				Assert.True(hud.UserDataService.IsTutorialStarted("RepairHouse1"));
				game.Frames(2);
				Assert.False(hud.TutorialDialogObject.DuringTransition);
				var house = game.Loaded<UserStructureListViewModel>().List.OfType<HouseViewModel>().Single();
				Assert.True(house.Highlighted);

				house.RepairCommand.Execute(null);
				Assert.True(hud.TutorialDialogObject.DuringTransition);
				game.Enter(house.UserStructureObject);
				// One tick past the repair's remaining time finishes it.
				game.Tick(house.UserStructureObject.RemainActionTime + 1);
				Assert.Equal("FinishRepairHouse1", hud.TutorialDialogObject.TutorialName);
				Assert.Equal("Donna", dialogs.Single(x => x.IsActive).DialogCharacterObject.CharacterName);
				// Donna joins as the second dialog character.
				Assert.Equal(2, dialogs.Count);

				hud.TutorialContinueCommand.Execute(null);
				Assert.Equal("RepairStorage1", hud.TutorialDialogObject.TutorialName);
				Assert.Equal(new[] { "finish", "finish", "finish", "finish", "start" }, Opening.Select(x => State(game, x)));
			}
		}

		private void At(string tutorial)
		{
			game.Frames(2);
			Assert.Equal(tutorial, hud.TutorialDialogObject.TutorialName);
		}

		// The build panel element's drag: it ends the panel's tutorial step, prebuilds, closes; then the edit is confirmed.
		private UserStructureViewModel DragAndBuild(string tutorial, BuildElementViewModel element)
		{
			hud.UserDataService.FinishTutorial(tutorial);
			element.PreBuildCommand.Execute(null);
			element.CloseCommand.Execute(null);
			// The placement is found by its "prebuild" action type, so only one may be pending.
			var built = game.Loaded<UserStructureListViewModel>().List.Single(x => x.UserStructureObject.ActionType == "prebuild");
			built.BuildCommand.Execute(false);
			return built;
		}

		[Fact]
		public void TheTutorialGoesOnFromTheFirstGuestsThroughSellingBuildingCraftingAndAChickenToASecondDiningSpot()
		{
			var first = Start();
			using (first)
			{
				var uds = hud.UserDataService;
				game.Frames(3);
				game.BusArrives();
				hud.TutorialContinueCommand.Execute(null);
				game.Frames(2);
				PlayerJobTests.Repair(game, game.Structure<HouseViewModel>());
				hud.TutorialContinueCommand.Execute(null);
				game.Frames(2);
				PlayerJobTests.Repair(game, game.Structure<StorageViewModel>());
				// At level 2, closing the level-up panel (LevelUpPanelView) looks for the next step: the bus stop, then the guests' bus.
				uds.CheatLevelUp(2);
				// A three second tick lets the HUD countdown show the level-up panel, which must
				// then be the selected item.
				game.Tick(3);
				Assert.IsType<LevelUpPanelViewModel>(hud.SelectedItem).OkayClickCommand.Execute(null);
				uds.CheckStartTutorial();
				At("RepairBusStop1");
				PlayerJobTests.Repair(game, game.Structure<VehicleStopViewModel>());
				game.BusArrives();
				// 120 frames let the guests' bus arrive and unload before the serving-spot step.
				game.Frames(120);
				At("PanToServingSpot1");

				// The first guest is served through the order panel (its view ends OpenServingSpot1 on appearing).
				var guest = game.Loaded<UserCharacterListViewModel>().List.OfType<GuestViewModel>().First();
				game.Enter(game.Structure<ServingSpotViewModel>().UserStructureObject, guest, Vector3.one);
				At("OpenServingSpot1");
				hud.TutorialContinueCommand.Execute(null);
				Assert.Same(hud.GuestItemOrderPanelViewModel, hud.SelectedItem);
				uds.FinishTutorial("OpenServingSpot1");
				At("Serve1");
				hud.GuestItemOrderPanelViewModel.ServeCommand.Execute(null);
				BuyMissingItems();
				guest.ServeCommand.Execute(null);
				At("GuestServed1");
				hud.TutorialContinueCommand.Execute(null);

				// Barley is harvested and sold at the order board (its view runs InitCommand on appearing).
				At("SearchResource1");
				var barley = game.Loaded<UserStructureListViewModel>().List.OfType<ResourceViewModel>().Single(x => x.UserStructureObject.StructureName == "Barley Plot");
				barley.PerformActionCommand.Execute(null);
				Work(barley.UserStructureObject);
				At("OpenSellResource1");
				hud.TutorialContinueCommand.Execute(null);
				var board = hud.OrderBoardPanelViewModel;
				Assert.Same(board, hud.SelectedItem);
				board.InitCommand.Execute(null);
				At("SellResource1");
				board.UpdateSelectedRequirmentCommand.Execute(board.SelectedOrderBoardSpot);
				board.SendCommand.Execute(null);
				BuyMissingItems();
				board.CollectEffectAction();

				// The build button shows the factories, then the panel; the second windmill goes up and is finished with a tap.
				At("BuildButton1");
				hud.BuildButtonCommand.Execute(null);
				hud.TutorialAnimationPanelViewModel.CloseCommand.Execute(null);
				var panel = hud.BuildPanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				At("BuildPanel1");
				panel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.Structure);
				var windmill = DragAndBuild("BuildPanel1", panel.List.Single(x => x.StructureStatusObject.StructureName == "Windmill"));
				At("ConfirmBuild1");
				// Ticking the windmill's whole remaining time with LongFrame ends the build and
				// moves on to FinishBuild1.
				game.Tick(windmill.UserStructureObject.RemainActionTime, LongFrame);
				At("FinishBuild1");
				windmill.PerformActionCommand.Execute(null);

				// The windmill grinds flour (the factory panel's view ends OpenFactory1), rushed for free, collected and sold.
				At("OpenFactory1");
				hud.TutorialContinueCommand.Execute(null);
				var factory = hud.FactoryPanelViewModel;
				Assert.Equal("Windmill", factory.UserStructureObject.StructureName);
				uds.FinishTutorial("OpenFactory1");
				At("Craft1");
				factory.DropCommand.Execute(factory.RecipeList.Single());
				At("RushCraft1");
				var gems = hud.UserDataObject.UserGem;
				factory.FactorySlotRushCommand.Execute(null);
				// The rush during the RushCraft1 step costs no gems.
				Assert.Equal(gems, hud.UserDataObject.UserGem);
				At("CollectCrafted1");
				game.Loaded<UserStructureListViewModel>().List.Single(x => x.UserStructureObject == factory.UserStructureObject).PerformActionCommand.Execute(null);
				// Collecting leaves exactly one unit of item 12.
				Assert.Equal(1, Quantity(12));
				At("OpenSellCrafted1");
				hud.TutorialContinueCommand.Execute(null);
				board.InitCommand.Execute(null);
				// Opening the board for the crafted goods ends the initial tutorial.
				Assert.True(uds.IsInitTutorialFinished());

				// A chicken (HUDView ends the button step once the panel is shown), then a look at the feed maker.
				At("BuildChickenButton1");
				hud.BuildButtonCommand.Execute(null);
				Assert.Same(panel, hud.SelectedItem);
				uds.FinishTutorial("BuildChickenButton1");
				At("BuildChickenPanel1");
				DragAndBuild("BuildChickenPanel1", panel.List.Single(x => x.StructureStatusObject.StructureName == "Chicken"));
				At("OpenFeedMaker1");
				hud.TutorialContinueCommand.Execute(null);
				// The feed maker opens in the same factory panel the windmill used.
				Assert.Equal("Feed Maker", factory.UserStructureObject.StructureName);
				uds.FinishTutorial("OpenFeedMaker1");
				factory.CloseCommand.Execute(null);

				// A second dining spot: BuildPanelView ends the tab step when the dining list is already shown.
				At("BuildServingSpotButton1");
				hud.BuildButtonCommand.Execute(null);
				Assert.Equal(BuildPanelViewModel.BuildSelectType.ServingSpot, panel.SelectedType);
				uds.FinishTutorial("BuildServingSpotButton1");
				At("BuildServingSpotTab1");
				uds.FinishTutorial("BuildServingSpotTab1");
				At("BuildServingSpotPanel1");
				// 600 coins are added so the second dining spot can be paid for.
				uds.EarnCoin(600);
				DragAndBuild("BuildServingSpotPanel1", panel.List.First(x => x.StructureStatusObject.StructureType == "serving_spot"));
				Assert.True(uds.IsServingSpotTutorialFinished());
			}

			// The next start, with two dining spots, finds the serving-spot steps finished and logs no error.
			var log = new StringWriter();
			// The second start's console output is captured to check that no exception is logged;
			// the original writer is restored in finally so later output isn't swallowed.
			var console = Console.Out;
			Console.SetOut(log);
			using (var game = new GameRunner(first.Folder))
			{
				try
				{
					Assert.Null(game.EnterGame().TutorialDialogObject);
				}
				finally
				{
					Console.SetOut(console);
				}
				Assert.Equal("finish", State(game, "BuildServingSpotPanel1"));
			}
			Assert.DoesNotContain("Exception", log.ToString());
		}

		/// <summary>
		/// Finishing every broken structure's repair directly and then restarting shows no dialog.
		/// The opening steps and RepairBusStop1 are saved as finished.
		/// </summary>
		[Fact]
		public void RestartAfterTheRepairsSkipsTheTutorialsThatTeachThem()
		{
			var first = new GameRunner();
			using (first)
			{
				var uds = first.EnterGame().UserDataService;
				// What the tick does when a repair's time is up.
				foreach (var structure in uds.UserStructureObjectList.Where(x => x.ActionType == "broken").ToList())
				{
					uds.FinishRepairAction(structure);
				}
			}

			using (var game = new GameRunner(first.Folder))
			{
				var hud = game.EnterGame();
				Assert.Null(hud.TutorialDialogObject);
				Assert.All(Opening.Concat(new[] { "RepairBusStop1" }), x => Assert.Equal("finish", State(game, x)));
				// The guests' bus follows the bus stop from level 2 only.
				Assert.Equal("none", State(game, "SpawnGuestBus1"));
			}
		}

		[Fact]
		public void SkipFinishesTheFirstLevelsTutorialsAndHandsTheCameraBack()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				// Skip clears the dialog and gives camera input back. It also finishes the first
				// levels' steps, including OpenSellCrafted1 and BuildServingSpotPanel1.
				hud.SkipTutorialCommand.Execute(null);
				Assert.Null(hud.TutorialDialogObject);
				Assert.True(CameraController.Instance.AllowUserInput);
				Assert.All(Opening.Concat(new[] { "OpenSellCrafted1", "BuildServingSpotPanel1" }), x => Assert.True(hud.UserDataService.IsTutorialFinished(x), x));
			}
		}

		/// <summary>
		/// Switching music and sound effects off persists to the next start, while voice stays on.
		/// Turning music off also disables the AudioSource on the object named "AudioController".
		/// Email without an account raises an alert and writes no ref_data file next to the save.
		/// </summary>
		[Fact]
		public void OptionsKeepTheChosenVolumesAndMailNeedsAnAccount()
		{
			var first = new GameRunner();
			using (first)
			{
				var hud = first.EnterGame();
				var music = new GameObject("AudioController").AddComponent<AudioSource>();
				hud.OptionCommand.Execute(null);
				Assert.True(hud.IsOptionEnabled);
				hud.IsMusicEnabled = false;
				hud.IsSFXEnabled = false;
				Assert.False(music.enabled);

				hud.EmailCommand.Execute(null);
				Assert.True(Mvx.Resolve<IMvxUserInteraction>().IsAlertExist);
				Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(first.SavePath), "ref_data")));
			}

			using (var game = new GameRunner(first.Folder))
			{
				var hud = game.EnterGame();
				Assert.False(hud.IsMusicEnabled);
				Assert.False(hud.IsSFXEnabled);
				Assert.True(hud.IsVoiceEnabled);
			}
		}

		// HUDView.InitCheat: without AllowCheat cheats are off and their buttons hidden; with it, a toggle turns them on.
		private static void ViewTogglesCheat(HUDViewModel hud)
		{
			// With AllowCheat false this always sets false; with it true, each call flips the
			// flag.
			hud.EnableCheat = FeatureSwitch.CurrentSettings.AllowCheat && !hud.EnableCheat;
		}

		/// <summary>
		/// Without AllowCheat the buttons grant no XP or coins, and the coin button opens the buy
		/// center instead.
		/// </summary>
		[Fact]
		public void CheatButtonsDoNothingInThisBuild()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				ViewTogglesCheat(hud);
				var coin = hud.UserDataObject.UserCoin;

				hud.XpButtonCommand.Execute(null);
				hud.MidXpButtonCommand.Execute(null);
				hud.CoinButtonCommand.Execute(null);

				Assert.False(hud.EnableCheat);
				Assert.Equal(0, hud.UserDataObject.UserXp);
				Assert.Equal(coin, hud.UserDataObject.UserCoin);
				Assert.IsType<BuyCenterPanelViewModel>(game.Visible);
			}
		}

		[Fact]
		public void CheatsSwitchedOnGiveCoinsAndItems()
		{
			// AllowCheat lives in shared static settings; the finally block sets it back so other
			// tests run without cheats.
			FeatureSwitch.CurrentSettings.AllowCheat = true;
			try
			{
				var game = new GameRunner();
				using (game)
				{
					var hud = game.EnterGame();
					ViewTogglesCheat(hud);
					hud.CoinButtonCommand.Execute(null);
					hud.AddItemCommand.Execute(null);
				}
				// Read after disposal: the coin button has left 11000 coins and every item row
				// holds exactly 5.
				Assert.Equal(11000, game.Saved<int>("SELECT amount FROM user_currency WHERE currency_type = 'coin'"));
				Assert.Equal(0, game.Saved<int>("SELECT count(*) FROM user_item WHERE quantity <> 5"));
			}
			finally
			{
				FeatureSwitch.CurrentSettings.AllowCheat = false;
			}
		}

		[Fact]
		public void LeavingTheGameSchedulesRemindersThatTheNextStartCancels()
		{
			var first = new GameRunner();
			using (first)
			{
				first.EnterGame();
				Engine.Pause(true);
				// Each saved reminder is a line whose first tab-separated field is a date. Its
				// distance from now, rounded to whole days, must give 1, 2, 4, 6, 7 and 14.
				var days = Preferences.Instance.GetString(ScheduledNotificationService.PreferencesKey).Split('\n')
					.Select(x => (int)Math.Round((DateTime.Parse(x.Split('\t')[0]) - DateTime.Now).TotalDays));
				Assert.Equal(new[] { 1, 2, 4, 6, 7, 14 }, days);
				Engine.Pause(false);
			}

			using (var game = new GameRunner(first.Folder))
			{
				game.EnterGame();
				// The next start cancels the reminders by removing their preference key.
				Assert.False(Preferences.Instance.HasKey(ScheduledNotificationService.PreferencesKey));
			}
		}

		[Fact]
		public void FinishedTutorialStepsGoToTheAnalyticsLog()
		{
			using (var game = new GameRunner())
			{
				game.EnterGame();
				var log = new StringWriter();
				var console = Console.Out;
				Console.SetOut(log);
				try
				{
					// The bus arrival finishes SpawnInitBus1, which writes a tutorial_complete
					// event with a numeric id and cheat_build False to the console.
					game.BusArrives();
				}
				finally
				{
					Console.SetOut(console);
				}
				Assert.Matches("tutorial_complete {tutorial_id=\\d+, tutorial_title=SpawnInitBus1, cheat_build=False", log.ToString());
			}
		}
	}
}
