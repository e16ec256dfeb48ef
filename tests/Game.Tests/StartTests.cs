/*
 * Checks a first start with no save: publisher splash, a rising loading bar, then the main menu
 * asking for a player.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void NewSaveStartsThroughSplashAndLoadingToTheMainMenuAskingForAPlayer()
		{
			var game = new GameRun();
			string screen = game.Play("wait 2\nshow\nwait 6.5\nshow\nwait 0.5\nshow\n" + GameRun.ToMainMenu + "show\n");
			Assert.Contains("scene: publisher", screen);
			// Reads the percentage after each "FillBar: filled " label.
			int[] filled = screen.Split("FillBar: filled ").Skip(1).Select(s => int.Parse(s.Substring(0, s.IndexOf('%')))).ToArray();
			Assert.True(filled.Length == 2 && 0 < filled[0] && filled[0] < filled[1], "the loading bar fills: " + string.Join(", ", filled));
			Assert.Contains("scene: mainmenu\ndialogs: formCreatePlayer", screen);
			Assert.Contains("edWelcome: Welcome, Player!", screen);
			Assert.False(File.Exists(game.SaveFile));
			Assert.Empty(game.Exceptions);
		}
	}
}
