using System.IO;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void NewSaveStartsThroughSplashAndLoadingToTheMainMenuAskingForAPlayer()
		{
			var game = new GameRun();
			string screen = game.Play("wait 2\nshow\n" + GameRun.ToMainMenu + "show\n");
			Assert.Contains("scene: publisher", screen);
			Assert.Contains("scene: mainmenu\ndialogs: formCreatePlayer", screen);
			Assert.Contains("edWelcome: Welcome, Player!", screen);
			Assert.False(File.Exists(game.SaveFile));
			Assert.Empty(game.Exceptions);
		}
	}
}
