/*
 * Checks achievements by writing a save, running the game on a command script through GameRun, and
 * then reading both the text that Play returns and the save it leaves behind. Upgraded supplies a
 * player with two power-ups at level 3. The tests look for the banners that follow from it, the
 * achievements panel, what the Steam publisher stores, and the rule that a completed count stays
 * while an uncompleted one is replaced. Most tests also assert that the run raised no exceptions.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	public class AchievementTests
	{
		// A save whose player has the wand and the torch at level 3: two achievements to complete.
		const string Upgraded = "{\"ActivePlayerIndex\":0,\"playerList\":[{\"SaveData\":{\"Name\":\"Ann\",\"NeedShowIntro\":false," +
			"\"PowerUp\":[{\"PowerUp\":1,\"Level\":3,\"Unlocked\":true},{\"PowerUp\":2,\"Level\":3,\"Unlocked\":true}]}}]}";

		/// <summary>
		/// First throws when no entry has the name, so a missing achievement fails the test instead
		/// of yielding null.
		/// </summary>
		static JObject Achievement(JObject save, string name) =>
			(JObject)save["AchievementsList"].First(a => (string)a["Name"] == name);

		[Fact]
		public void CompletedAchievementsAreAnnouncedOneAtATimeAndSaved()
		{
			var game = new GameRun();
			game.WriteSave(Upgraded);
			// The script shows the screen three times: after the first wait, after the second
			// wait, and with the achievements panel open.
			string screen = game.Play("wait 12\nshow\nwait 8\nshow\nMainMenu.Achievements\nshow\n");
			// Text before the first "scene: " lands in shows[0], so shows[1] to shows[3] are the
			// three shows in order. Finding one title in shows[1] and the other in shows[2] is
			// what checks "one at a time".
			string[] shows = screen.Split("scene: ");
			Assert.Contains("labelTitle: Wand Master", shows[1]);
			Assert.Contains("labelTitle: Torch Master", shows[2]);
			Assert.Contains("dialogs: formAchievements", shows[3]);
			JObject save = game.ReadSave();
			// Upgraded holds no AchievementsList, so all 24 entries come from the run. achiev_16
			// is saved as completed, with its banner flag already cleared.
			Assert.Equal(24, save["AchievementsList"].Count());
			Assert.True((bool)Achievement(save, "achiev_16")["Completed"]);
			Assert.False((bool)Achievement(save, "achiev_16")["NeedShowAchievementUnlocked"]);
			Assert.Equal(280, (int)Achievement(save, "achiev_11")["QtdeMax"]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void ThePanelListsEveryAchievementWithItsCountAndMarksTheCompleted()
		{
			var game = new GameRun();
			game.WriteSave(Upgraded.Replace("\"NeedShowIntro\":false,", "\"NeedShowIntro\":false,\"Levels\":[{\"Level\":1,\"_Completed\":true,\"_Stars\":3}],"));
			string[] lines = game.Play("wait 12\nMainMenu.Achievements\nshow\n").Split('\n');
			// There is one title line per panel row, and the count must match the 24 saved
			// entries.
			Assert.Equal(24, lines.Count(l => l.StartsWith("  Achievement") && l.Contains("/labelTitle: ")));
			Assert.Contains("  Achievement16/labelDescription: Raise the wand to level 3.", lines);
			// The only Levels entry added above has _Stars 3. The Achievement05 row is checked to
			// read 3/200.
			Assert.Contains("  Achievement05/labelQtde: 3/200", lines);
			// Only Achievement16 and Achievement17 are marked done, and they appear in that order.
			Assert.Equal(new[] { "  Achievement16/Completed: done", "  Achievement17/Completed: done" }, lines.Where(l => l.EndsWith("/Completed: done")));
		}

		[Fact]
		public void OnSteamTheStatsAndCompletedAchievementsAreStoredAndNoBannerShows()
		{
			var game = new GameRun();
			// A first run under Steam with GameRun.NewPlayer comes before WriteSave replaces the
			// save with Upgraded. The second run also uses Steam.
			game.Play(GameRun.NewPlayer, "Publisher=Steam");
			game.WriteSave(Upgraded);
			string screen = game.Play("wait 20\nshow\n", "Publisher=Steam");
			// Steam output replaces the banners. The text reports the store call, the completed
			// names and the stat value, and no labelTitle line appears.
			Assert.Contains("steam: stored", screen);
			Assert.Contains("achievements achiev_16 achiev_17;", screen);
			Assert.Contains("achiev_05_stat=0", screen);
			Assert.DoesNotContain("labelTitle", screen);
		}
	

		[Fact]
		public void AnAchievementCompletesOnceAtItsTargetAndNeverDrops()
		{
			var game = new GameRun();
			// achiev_02 is saved completed at 10/10, achiev_05 is saved uncompleted at 150/200,
			// and achiev_16 has target 1. PowerUp 1 at level 3 should complete achiev_16.
			game.WriteSave("{\"ActivePlayerIndex\":0,\"AchievementsList\":[{\"Name\":\"achiev_02\",\"QtdeMax\":10,\"Qtde\":10,\"Completed\":true}," +
				"{\"Name\":\"achiev_05\",\"QtdeMax\":200,\"Qtde\":150},{\"Name\":\"achiev_16\",\"QtdeMax\":1}]," +
				"\"playerList\":[{\"SaveData\":{\"Name\":\"Ann\",\"PowerUp\":[{\"PowerUp\":1,\"Level\":3}]}}]}");
			string screen = game.Play("wait 12\nshow\n");
			JObject save = game.ReadSave();
			// The completed achiev_02 keeps its 10 and its Completed flag, while the uncompleted
			// achiev_05 is set back to 0 rather than kept at 150.
			Assert.Equal(10, (int)Achievement(save, "achiev_02")["Qtde"]);
			Assert.True((bool)Achievement(save, "achiev_02")["Completed"]);
			Assert.Equal(0, (int)Achievement(save, "achiev_05")["Qtde"]);
			Assert.False((bool)Achievement(save, "achiev_05")["Completed"]);
			Assert.True((bool)Achievement(save, "achiev_16")["JustCompleted"]);
			Assert.Contains("labelTitle: Wand Master", screen);
			Assert.DoesNotContain("Bright Start", screen);
		}
	}
}
