using SQLite;
using UnityEngine;
using Xunit;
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

				Play(game, hud, 4);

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
				Assert.NotSame(hud.LevelUpPanelViewModel, hud.SelectedItem);

				Play(game, hud, 1);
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
				Play(game, hud, 3);
				var remain = bush.UserStructureObject.RemainActionTime;

				Engine.Pause(true);
				Assert.Equal(remain, game.Saved<int>("SELECT remain_action_time FROM user_structure WHERE user_structure_id = " + bush.UserStructureObject.UserStructureId));
				Engine.Pause(false);
				Play(game, hud, 3);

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
				Structure(first, "Storage").RepairCommand.Execute(null);
				Arrive(Donna(first), Structure(first, "Storage"));
			}
			using (var save = new SQLiteConnection(first.SavePath))
			{
				save.Execute("UPDATE user_data SET sign_out_time = strftime('%Y-%m-%dT%H:%M:%f', sign_out_time, '-30 seconds')");
			}

			using (var game = new GameRunner(first.Folder))
			{
				var hud = game.EnterGame();

				Assert.Equal("idle", Structure(game, "Storage").UserStructureObject.ActionType);
				Assert.Equal(5, hud.UserDataObject.UserXp);
				Assert.Equal("idle", Donna(game).UserCharacterObject.ActionType);
				Assert.InRange(hud.UserDataService.GetUserStructureObject(cafe).RemainActionTime, 27, 30);
			}
		}
	}
}
