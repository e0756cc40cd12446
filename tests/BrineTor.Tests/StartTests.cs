/*
 * Checks how a session starts. The HUD shows the level and currencies stored in the save database.
 * A second runner on the same folder resumes that save instead of creating a new one. If the
 * content database is missing, the start stops at a network alert and goes on once the file
 * returns.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BrineTor.Tests
{
	public class StartTests
	{
		/// <summary>
		/// Save tables whose row counts must match between the first session and the resumed one.
		/// </summary>
		private static readonly string[] SaveTables = { "user_data", "user_currency", "user_tile_group", "user_structure", "user_character",
			"user_factory_slot", "user_tutorial_dialog", "user_achievement", "user_key_value" };

		[Fact]
		public void StartShowsTheHudWithTheSavedLevelCoinsAndGems()
		{
			using (var game = new GameRunner())
			{
				var hud = game.EnterGame();

				Assert.Equal(game.Saved<int>("SELECT user_level FROM user_data"), hud.UserDataObject.UserLevel);
				Assert.Equal(game.Saved<int>("SELECT amount FROM user_currency WHERE currency_type = 'coin'"), hud.UserDataObject.UserCoin);
				Assert.Equal(game.Saved<int>("SELECT amount FROM user_currency WHERE currency_type = 'gem'"), hud.UserDataObject.UserGem);
				Assert.True(hud.UserDataObject.UserCoin > 0);
			}
		}

		[Fact]
		public void SecondStartResumesTheSave()
		{
			var first = new GameRunner();
			using (first)
			{
				var uds = first.EnterGame().UserDataService;
				uds.UnlockUserTileGroup(uds.GetUserTileGroupObject(2));
			}
			// The counts are read after the first runner is disposed, so they reflect what that
			// session left in its save.
			var rows = SaveTables.Select(x => first.Saved<int>("SELECT count(*) FROM " + x)).ToArray();

			using (var game = new GameRunner(first.Folder))
			{
				var hud = game.EnterGame();

				Assert.Equal(500, hud.UserDataObject.UserCoin);
				Assert.Equal(rows, SaveTables.Select(x => game.Saved<int>("SELECT count(*) FROM " + x)));
			}
		}

		[Fact]
		public void WithoutContentTheStartWaitsForItAndRetries()
		{
			var content = Path.Combine(AppContext.BaseDirectory, "data", "app.sql");
			// The content file is renamed away for this test; the finally block puts it back if
			// the test stops early, since every other start needs it.
			File.Move(content, content + ".away");
			try
			{
				using (var game = new GameRunner())
				{
					// StepUntil succeeds only once the start view shows its alert, so the start
					// waits instead of failing, and it writes no save file meanwhile.
					Assert.True(game.StepUntil(() => game.Visible is StartViewModel && ((StartViewModel)game.Visible).ShowAlertPanel));
					Assert.Equal(StartViewModel.AlertType.Network, ((StartViewModel)game.Visible).CurrentAlertType);
					Assert.False(File.Exists(game.SavePath));

					File.Move(content + ".away", content);
					game.EnterGame();
				}
			}
			finally
			{
				if (File.Exists(content + ".away"))
				{
					File.Move(content + ".away", content);
				}
			}
		}
	}
}
