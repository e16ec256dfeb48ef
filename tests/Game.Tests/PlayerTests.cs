/*
 * Checks creating players from the main menu. A named player with a chosen mode and difficulty
 * survives quitting into the next start. Empty or already used names are refused, and a second
 * player is saved beside the first. Count tallies how often a name appears in the saved file.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class PlayerTests
	{
		[Fact]
		public void CreatingAPlayerChoosingTheModeAndQuittingKeepsThemForTheNextStart()
		{
			var game = new GameRun();
			string first = game.Play(GameRun.ToMainMenu + "show\ntype interfaceCreatePlayer.edName Ann\ninterfaceCreatePlayer.NewPlayerOk\nwait 1\nshow\n" +
				"set cbRexaled on\nset cbExpert on\nformGameMode.Ok\nwait 1\nshow\nMainMenu.Quit\nwait 1\nformQuitGame.QuitGame\nshow\n");
			// With no player yet, the create-player form cannot be cancelled.
			Assert.Contains("btCancel:  (disabled)", first);
			Assert.Contains("dialogs: formGameMode(Clone)", first);
			Assert.Contains("(quit)", first);
			Assert.True(File.Exists(game.SaveFile));

			// A new start reads the saved player, so no form opens.
			string again = game.Play("wait 16\nshow\nMainMenu.Options\nwait 1\nshow\n");
			Assert.Contains("dialogs: \n", again);
			Assert.Contains("edWelcome: Welcome, Ann!", again);
			Assert.Contains("labelGameMode: Relaxed", again);
			Assert.Contains("labelDifficulty: Expert", again);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void AnEmptyOrUsedNameIsRefusedAndASecondPlayerIsKeptBesideTheFirst()
		{
			var game = new GameRun();
			string screen = game.Play(GameRun.ToMainMenu + "interfaceCreatePlayer.NewPlayerOk\nshow\nformError.Close\n" +
				"type interfaceCreatePlayer.edName Ann\ninterfaceCreatePlayer.NewPlayerOk\nwait 1\nformGameMode.Ok\n" +
				"MainMenu.ChangePlayer\npress btNewPlayer\ntype interfaceCreatePlayer.edName Ann\ninterfaceCreatePlayer.NewPlayerOk\nshow\nformError.Close\n" +
				"type interfaceCreatePlayer.edName Bob\ninterfaceCreatePlayer.NewPlayerOk\nwait 1\nformGameMode.Cancel\nwait 1\nshow\n");
			Assert.Contains("labelMessage: Please type a name for the player.", screen);
			Assert.Contains("labelMessage: A player named Ann already exists.", screen);
			// Cancelling the game mode form still keeps Bob as the active player.
			Assert.EndsWith("edWelcome: Welcome, Bob!\n(end of input)\n", screen);
			byte[] save = File.ReadAllBytes(game.SaveFile);
			// Each name appears once, so the refused second Ann was not written.
			Assert.Equal(1, Count(save, "Ann"));
			Assert.Equal(1, Count(save, "Bob"));
		}

		static int Count(byte[] data, string text)
		{
			string s = System.Text.Encoding.UTF8.GetString(data);
			int n = 0;
			// Searching again from one past each hit counts overlapping matches: "aa" in "aaa"
			// counts 2.
			for (int i = s.IndexOf(text); i >= 0; i = s.IndexOf(text, i + 1)) n++;
			return n;
		}
	}
}
