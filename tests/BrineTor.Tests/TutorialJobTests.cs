using System;
using System.IO;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using EvdaFen.IO;
using EvdaFen.Services.ScheduledNotification;
using EvdaFen.Simulation;
using UnityEngine;
using Xunit;

namespace BrineTor.Tests
{
	public class TutorialJobTests
	{
		private static readonly string[] Opening = { "SpawnInitBus1", "Greeting1", "RepairHouse1", "FinishRepairHouse1", "RepairStorage1" };

		private static string State(GameRunner game, string tutorial)
		{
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
				Assert.Equal(35.85f, CameraController.Instance.IdealPosition.x, 2);
				game.BusArrives();
				var dialogs = game.Loaded<DialogCharacterListViewModel>().List;
				Assert.Equal("Greeting1", hud.TutorialDialogObject.TutorialName);
				Assert.Equal("Grandpa", dialogs.Single(x => x.IsActive).DialogCharacterObject.CharacterName);

				// Continue turns the camera to the house; a tap while it turns is ignored.
				hud.TutorialContinueCommand.Execute(null);
				Assert.True(hud.TutorialDialogObject.DuringTransition);
				hud.TutorialContinueCommand.Execute(null);
				Assert.True(hud.UserDataService.IsTutorialStarted("RepairHouse1"));
				game.Frames(2);
				Assert.False(hud.TutorialDialogObject.DuringTransition);
				var house = game.Loaded<UserStructureListViewModel>().List.OfType<HouseViewModel>().Single();
				Assert.True(house.Highlighted);

				house.RepairCommand.Execute(null);
				Assert.True(hud.TutorialDialogObject.DuringTransition);
				game.Enter(house.UserStructureObject);
				game.Tick(house.UserStructureObject.RemainActionTime + 1);
				Assert.Equal("FinishRepairHouse1", hud.TutorialDialogObject.TutorialName);
				Assert.Equal("Donna", dialogs.Single(x => x.IsActive).DialogCharacterObject.CharacterName);
				Assert.Equal(2, dialogs.Count);

				hud.TutorialContinueCommand.Execute(null);
				Assert.Equal("RepairStorage1", hud.TutorialDialogObject.TutorialName);
				Assert.Equal(new[] { "finish", "finish", "finish", "finish", "start" }, Opening.Select(x => State(game, x)));
			}
		}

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
			hud.EnableCheat = FeatureSwitch.CurrentSettings.AllowCheat && !hud.EnableCheat;
		}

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
				var days = Preferences.Instance.GetString(ScheduledNotificationService.PreferencesKey).Split('\n')
					.Select(x => (int)Math.Round((DateTime.Parse(x.Split('\t')[0]) - DateTime.Now).TotalDays));
				Assert.Equal(new[] { 1, 2, 4, 6, 7, 14 }, days);
				Engine.Pause(false);
			}

			using (var game = new GameRunner(first.Folder))
			{
				game.EnterGame();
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
