/*
 * Checks the options dialog through scripted runs. Volumes and full screen apply while the dialog
 * is open, Ok keeps them into a new start, and Cancel restores them. The tests also cover a saved
 * language choice, Escape and Return acting on open dialogs, and a difficulty change inside a
 * level restarting it. Open brings the dialog up from the main menu. Set commands change its
 * controls, and the printed screen line and control states are compared as strings.
 */
using Xunit;

namespace Game.Tests
{
	public class OptionsTests
	{
		const string Open = "MainMenu.Options\nwait 1\n";

		[Fact]
		public void OptionsApplyAtOnceAndOkKeepsThemAcrossAStart()
		{
			var game = new GameRun();
			string screen = game.Play(GameRun.NewPlayer + Open + "set SFXVolume 0.2\nset MusicVolume 0.3\nset cbFullScreen off\nwait 1\nshow\ninterfaceOptions.Ok\n");
			// Unticking full screen switches to a 1536x864 window, and the SFX value shows as the
			// master volume.
			Assert.Contains("screen: 1536x864 windowed, audio: master 0.2 music 0.3", screen);
			// A second Play on the same GameRun starts again over the same save.
			string again = game.Play("wait 16\n" + Open + "show\n");
			Assert.Contains("SFXVolume: [0.2]", again);
			Assert.Contains("MusicVolume: [0.3]", again);
			Assert.Contains("cbFullScreen: [ ]", again);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void OptionsOpenAndCloseBeforeAnyPlayerIsMade()
		{
			var game = new GameRun();
			string[] s = game.Play(GameRun.ToMainMenu + Open + "set cbShowHelp off\nshow\ninterfaceOptions.Cancel\nwait 1\nshow\n" + Open + "interfaceOptions.Ok\nwait 1\nshow\n").Split("scene: ");
			// The options clone opens over the create-player form, which stays because no player
			// exists yet.
			Assert.StartsWith("mainmenu\ndialogs: formCreatePlayer, formOptions(Clone)\n", s[1]);
			Assert.StartsWith("mainmenu\ndialogs: formCreatePlayer\n", s[2]);
			Assert.StartsWith("mainmenu\ndialogs: formCreatePlayer\n", s[3]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void CancelPutsEveryValueBack()
		{
			var game = new GameRun();
			string screen = game.Play(GameRun.NewPlayer + Open + "set SFXVolume 0.2\nset cbFullScreen off\nset cbShowHelp off\nset cbShowHint off\ninterfaceOptions.Cancel\nwait 1\n" + Open + "show\n");
			// The defaults come back: 0.7 volumes, full screen at 1920x1080, and every box ticked.
			Assert.Contains("screen: 1920x1080 full screen, audio: master 0.7 music 0.7", screen);
			Assert.Contains("SFXVolume: [0.7]", screen);
			Assert.Contains("cbFullScreen: [x]", screen);
			Assert.Contains("cbShowHelp: [x]", screen);
			Assert.Contains("cbShowHint: [x]", screen);
		}

		[Fact]
		public void TheLanguageTogglesSwitchTheTextsAndTheChoiceIsSaved()
		{
			var game = new GameRun();
			string screen = game.Play(GameRun.NewPlayer + Open + "interfaceOptions.Language\nset cbPortuguese on\ninterfaceOptions.Ok\nwait 1\nshow\n");
			Assert.Contains("language: Portuguese (Brazil)", screen);
			Assert.Contains("edWelcome: Bem-vindo, Ann!", screen);
			// Reads the raw save file, so the choice is stored as well as shown.
			Assert.Contains("Portuguese (Brazil)", System.IO.File.ReadAllText(game.SaveFile));
		}

		[Fact]
		public void EscapeAndEnterPressTheOpenDialogsButtonsAndQuitEndsTheProgram()
		{
			var game = new GameRun();
			string screen = game.Play(GameRun.NewPlayer + Open + "set SFXVolume 0.2\nkey Escape\nwait 1\nshow\n" + Open + "set SFXVolume 0.4\nkey Return\nwait 1\nshow\n" +
				"MainMenu.Extras\nwait 1\nshow\nkey Escape\nwait 1\nshow\n" +
				"MainMenu.Quit\nwait 1\nshow\nkey Escape\nshow\nMainMenu.Quit\nwait 1\nkey Return\nshow\n");
			// A dialog made from a prefab closes itself, not the prefab.
			Assert.Contains("dialogs: formExtras(Clone)\n", screen);
			// Searching from just past the first match shows that Escape closed the extras dialog.
			Assert.DoesNotContain("dialogs: formExtras(Clone)\n", screen.Substring(screen.IndexOf("dialogs: formExtras(Clone)\n") + 10));
			// Escape acts as Cancel and puts 0.2 back to 0.7. Return acts as Ok and keeps 0.4.
			Assert.Contains("dialogs: \nscreen: 1920x1080 full screen, audio: master 0.7", screen);
			Assert.Contains("dialogs: \nscreen: 1920x1080 full screen, audio: master 0.4", screen);
			Assert.Contains("dialogs: formQuitGame(Clone)\n", screen);
			// The last Return, on the quit dialog, ends the run.
			Assert.EndsWith("(quit)\n", screen);
		}
	

		[Fact]
		public void ChangingTheDifficultyInsideALevelRestartsItInTheNewOne()
		{
			var game = new GameRun();
			string screen = game.Play(GameRun.NewPlayer + "LoadingScreen.LoadLevel level\nwait 8\nLevelInterface.Options\nwait 1\n" +
				"interfaceOptions.ChangeGameMode\nwait 1\nset cbExpert on\nformGameMode.Ok\nwait 1\ninterfaceOptions.Ok\nwait 9\nshow\n");
			// The level restarts as level 1 in expert with a fresh move count.
			Assert.Contains("level 1 expert\n", screen);
			Assert.Contains("board: moves 0/", screen);
		}
	}
}
