/*
 * Checks the game clock. The tick counts timers down in game seconds, and a level-up panel waits
 * for the HUD's countdown. Pausing saves the timers and resuming keeps them running. Time spent
 * between sessions is taken off the timers at the next start.
 */
using SQLite;
using UnityEngine;
using Xunit;
using static BrineTor.Tests.GameRunner;
using static BrineTor.Tests.StructureJobTests;

namespace BrineTor.Tests
{
	public class TimeJobTests
	{
		[Fact]
		public void TheTickCountsTimersDownOnceAGameSecond()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var bush = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Resource, "Berry Bush");

				game.Tick(4 * 30, FrameTime);

				// Four seconds come off the bush's 10; the range allows a second either way for
				// frame timing.
				Assert.InRange(bush.UserStructureObject.RemainActionTime, 5, 7);
			}
		}

		[Fact]
		public void LevelUpPopsUpAfterTheHudCountdown()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();

				hud.UserDataService.EarnXp(30);
				Assert.Equal(2, hud.UserDataObject.UserLevel);
				// Level 2 is reached at once, but the panel waits for a one second tick.
				Assert.NotSame(hud.LevelUpPanelViewModel, hud.SelectedItem);

				game.Tick(1 * 30, FrameTime);
				Assert.Same(hud.LevelUpPanelViewModel, hud.SelectedItem);
			}
		}

		[Fact]
		public void PauseSavesTheGameAndResumeKeepsTheClockGoing()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();
				var bush = PlaceAndBuild(game, hud, BuildPanelViewModel.BuildSelectType.Resource, "Berry Bush");
				game.Tick(3 * 30, FrameTime);
				var remain = bush.UserStructureObject.RemainActionTime;

				Engine.Pause(true);
				// Pausing alone writes the current remaining time to the save.
				Assert.Equal(remain, game.Saved<int>("SELECT remain_action_time FROM user_structure WHERE user_structure_id = " + bush.UserStructureObject.UserStructureId));
				Engine.Pause(false);
				game.Tick(3 * 30, FrameTime);

				Assert.InRange(bush.UserStructureObject.RemainActionTime, remain - 4, remain - 2);
			}
		}

		[Fact]
		public void TimeAwayBetweenTwoSessionsCountsOnTheTimers()
		{
			var first = new GameRunner();
			int cafe;
			using (first)
			{
				var hud = first.EnterGame();
				cafe = PlaceAndBuild(first, hud, BuildPanelViewModel.BuildSelectType.Structure, "Cafe").UserStructureObject.UserStructureId;
				first.Structure<StorageViewModel>().RepairCommand.Execute(null);
				Arrive(first, Donna(first), first.Structure<StorageViewModel>());
			}
			using (var save = new SQLiteConnection(first.SavePath))
			{
				// Moves the saved sign-out time back 30 seconds with SQLite's date modifier, so
				// the next start counts 30 seconds away. The storage's 10 second repair fits in
				// that span and finishes offline, while the cafe's timer is left with 27 to 30
				// seconds.
				save.Execute("UPDATE user_data SET sign_out_time = strftime('%Y-%m-%dT%H:%M:%f', sign_out_time, '-30 seconds')");
			}

			using (var game = new GameRunner(first.Folder))
			{
				var hud = game.EnterGame();

				Assert.Equal("idle", game.Structure<StorageViewModel>().UserStructureObject.ActionType);
				Assert.Equal(5, hud.UserDataObject.UserXp);
				Assert.Equal("idle", Donna(game).UserCharacterObject.ActionType);
				Assert.InRange(hud.UserDataService.GetUserStructureObject(cafe).RemainActionTime, 27, 30);
			}
		}
	}
}
