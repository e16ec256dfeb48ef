/*
 * Checks the locked build's purchase flow, map offers and ads, paywall and demo limit, starting
 * each run from a save written by Save unless a new player is made. Screens are the host's output
 * split on "scene: ", with s[0] holding what was printed before the first show, such as query
 * answers and "!" messages. One test goes on in-process: it sets the data folder, the settings and
 * a paid store answer itself, then turns on MainConfig.FullGame on the running Main to try the
 * full build's branch.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>The locked (free) build as shipped: the unlock dialog and the store's answers, the
	/// map's offers and ads, the paywall from level 15 and the demo limit.</summary>
	public class LockedTests
	{
		// A player past the intro and the early story, at a level; the game locked or unlocked.
		static string Save(bool unlocked, int level, int unlockedLevel) => "{\"ActivePlayerIndex\":0,\"UnlockedGame\":" + (unlocked ? "true" : "false") +
			",\"playerList\":[{\"SaveData\":{\"Name\":\"Ann\",\"NeedShowIntro\":false,\"Level\":" + level + ",\"UnlockedLevel\":" + unlockedLevel +
			",\"UnlockedBookPages\":[1,2,3,4,5,6],\"PlayerDialog\":{\"Dialogs\":[\"dialog1\",\"dialog3\",\"dialog6\",\"dialog8\"]}}}]}";
		/// <summary>
		/// Waits at the main menu, presses Play and waits for the map.
		/// </summary>
		const string ToMap = GameRun.ToMainMenu + "MainMenu.Play\nwait 9\n";
		/// <summary>
		/// Opens the unlock offer, presses its remove-ads button and shows twice a second apart,
		/// once while waiting on the store and once with its answer.
		/// </summary>
		const string Buy = "press btUnlockNow\nwait 1\npress btRemoveAds\nshow\nwait 1\nshow\n";

		[Fact]
		public void UnlockNowBuyIsRefusedAndMaybeLaterClosesItThenOnlyAPaidAnswerUnlocksTheGame()
		{
			var game = new GameRun();
			// After the refusal, wait 8 gives the offer time to come back before its alpha is
			// read; Cancel then returns to the main menu.
			string[] s = game.Play(GameRun.NewPlayer + Buy + "wait 8\nRemoveAdsCanvasGroup.get_alpha\npress btCancel\nshow\n").Split("scene: ");
			Assert.StartsWith("mainmenu\ndialogs: formRemoveAds(Clone)", s[1]);
			Assert.Contains("labelPleaseWait: Please wait...", s[1]);
			Assert.Contains("labelPleaseWait: The purchase failed.", s[2]);
			Assert.Contains("game: locked", s[2]);
			Assert.EndsWith("= 1\n", s[2]); // the offer came back
			Assert.StartsWith("mainmenu\ndialogs: \n", s[3]);
			Assert.Contains("game: locked, ads asked: StartAds ShowInventivizedAds,", s[3]);
			Assert.False((bool)game.ReadSave()["UnlockedGame"]);
			Assert.Equal(5, (int)game.ReadSave()["ShowRemoveAdsCount"]);
			Assert.Empty(game.Exceptions);

			// The paid answer is the test's own call, so this part runs the start in this process.
			// It is the ONLY in-process run of the whole suite: the engine and the game keep static
			// state, so every other test runs the start as a separate process (GameRun).
			Engine.DataPath = game.Data;
			// Engine.DataPath points at the folder the process run just used, so its player and
			// save are loaded; the settings are read with no overrides.
			Settings.Load(Path.Combine(AppContext.BaseDirectory, "settings.json"), Array.Empty<string>());
			StandardPurchasingModule.AnswerPaidForTest(true);
			var output = new StringWriter();
			// Program.Run reads the commands from a reader and writes the screens to the writer.
			Program.Run(new StringReader(GameRun.ToMainMenu + Buy), output);
			s = output.ToString().Split("scene: ");
			Assert.Contains("labelPleaseWait: Please wait...", s[1]);
			Assert.StartsWith("mainmenu\ndialogs: \n", s[2]);
			Assert.Contains("game: unlocked", s[2]);
			Assert.True((bool)game.ReadSave()["UnlockedGame"]);

			// The full build is no setting of the start either: its branch is tried by the test's own
			// call here. A new save of it starts unlocked and asks for no ads.
			File.Delete(game.SaveFile);
			// UnlockedGame is cleared first, so the true seen after Load is set by Load itself.
			Main.main.SaveData.UnlockedGame = false;
			Main.main.MainConfig.FullGame = true;
			// The ad calls so far are counted, so an equal count after Load means Load asked for
			// none.
			int asked = HeyzapAdsControl.Calls.Count;
			Main.main.MainConfig.Load();
			Assert.True(Main.main.SaveData.UnlockedGame);
			Assert.Equal(asked, HeyzapAdsControl.Calls.Count);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void NoCommandOrSettingUnlocksTheGame()
		{
			var game = new GameRun();
			// Each route the in-process test used is tried as input: a store-module command, a set
			// and a Load on MainConfig, and a FullGame setting.
			string[] s = game.Play(GameRun.ToMainMenu + "StandardPurchasingModule.AnswerPaidForTest true\nset MainConfig.FullGame true\nMainConfig.Load\n" +
				GameRun.NewPlayer + Buy, "FullGame=true").Split("scene: ");
			// The setting is refused before any command runs, so its message is printed first.
			Assert.StartsWith("! MainConfig has no setting FullGame: the start builds the free product\n! No object or game class named StandardPurchasingModule\n", s[0]);
			Assert.Contains("! MainConfig.FullGame is no input field, toggle or slider\n", s[0]);
			Assert.Contains("labelPleaseWait: The purchase failed.", s[2]);
			Assert.Contains("game: locked", s[2]);
			Assert.False((bool)game.ReadSave()["UnlockedGame"]);
		}

		[Fact]
		public void AlreadyBoughtOnAnAppleStoreFromTheMapsFrameRestoresNothing()
		{
			var game = new GameRun();
			game.WriteSave(Save(false, 14, 14));
			// Under this publisher the map's frame opens the offer, whose btAlreadyBought asks the
			// store for a restore.
			string[] s = game.Play(GameRun.ToMainMenu + "press btUnlockNow\nMainMenu.Play\nwait 9\nframeRemoveAds.get_isActiveAndEnabled\npress btRemoveAds\nwait 1\npress btAlreadyBought\nshow\nwait 1\nshow\n" +
				"press btCancel\npress btCloseFrame\nwait 3\nframeRemoveAds.get_isActiveAndEnabled\n", "Publisher=MacAppStore").Split("scene: ");
			Assert.Contains("! No active button named btUnlockNow", s[0]); // Apple publishers show Quit instead
			Assert.Contains("= True", s[0]);
			Assert.StartsWith("map\ndialogs: formRemoveAds(Clone)", s[1]);
			Assert.Contains("labelPleaseWait: Please wait...", s[1]);
			Assert.Contains("labelPleaseWait: No purchases to restore.", s[2]);
			Assert.Contains("game: locked", s[2]);
			// The frame stays hidden after btCloseFrame.
			Assert.EndsWith("= False\n(end of input)\n", s[2]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void TheLockedMapShowsAnAdEveryThirdVisitAndTheOfferOnTheFifthButAnUnlockedGameNone()
		{
			var game = new GameRun();
			game.WriteSave(Save(false, 14, 14));
			string visit = "MainMenu.Play\nwait 9\nshow\nframeRemoveAds.get_isActiveAndEnabled\n";
			// Five map visits with a return to the main menu between them, so s[n] is visit n.
			string[] s = game.Play(GameRun.ToMainMenu + string.Join("Map.MainMenu\nwait 6\n", visit, visit, visit, visit, visit)).Split("scene: ");
			// The ads list adds up over the run: one ad by visit 1, still one at visit 3, and two
			// at visit 4.
			Assert.Contains("ads asked: StartAds ShowAds,", s[1]);
			Assert.Contains("= True", s[1]);
			Assert.Contains("ads asked: StartAds ShowAds,", s[3]);
			Assert.Contains("= False", s[3]);
			Assert.Contains("ads asked: StartAds ShowAds ShowAds,", s[4]);
			Assert.Contains("= True", s[4]);
			// On the fifth visit the offer dialog opens instead of the frame.
			Assert.StartsWith("map\ndialogs: formRemoveAds(Clone)", s[5]);
			Assert.Contains("= False", s[5]);
			Assert.Empty(game.Exceptions);

			var full = new GameRun();
			full.WriteSave(Save(true, 15, 15));
			// An unlocked save at level 15 asks for no ads, shows no frame and goes from Play
			// straight to the level.
			s = full.Play(GameRun.ToMainMenu + "press btUnlockNow\n" + visit + "press btPlay\nwait 6\nshow\n").Split("scene: ");
			Assert.Contains("! No active button named btUnlockNow", s[0]);
			Assert.Contains("game: unlocked, ads asked: , urls opened: \n", s[1]);
			Assert.Contains("= False", s[1]);
			Assert.StartsWith("level", s[2]);
			Assert.Empty(full.Exceptions);
		}

		[Fact]
		public void ALockedPlayerAtLevelFifteenMeetsThePaywallButPlaysLevelFourteen()
		{
			var at15 = new GameRun();
			at15.WriteSave(Save(false, 15, 15));
			// btBuy on the paywall opens the store page, which is listed under urls opened, and
			// btMainMenu leaves.
			string[] s = at15.Play(ToMap + "press btPlay\nwait 6\nshow\npress btBuy\npress btMainMenu\nwait 6\nshow\n").Split("scene: ");
			Assert.StartsWith("paywall", s[1]);
			Assert.Contains("BuyNow/labelTitle: Demo version", s[1]);
			Assert.StartsWith("mainmenu", s[2]);
			Assert.Contains("game: locked, ads asked: StartAds ShowAds, urls opened: http://store.example/full-game\n", s[2]);
			Assert.Empty(at15.Exceptions);

			var at14 = new GameRun();
			at14.WriteSave(Save(false, 14, 14));
			s = at14.Play(ToMap + "press btPlay\nwait 6\nshow\n").Split("scene: ");
			Assert.StartsWith("level", s[1]);
			Assert.Contains("LevelInterface/labelLevel: 14", s[1]);
			Assert.Empty(at14.Exceptions);
		}

		[Fact]
		public void TheDemoHidesPlayOnceLevelSixteenIsUnlockedAndRefusesItsButton()
		{
			var game = new GameRun();
			game.WriteSave(Save(false, 15, 16));
			// With Demo on and level 16 unlocked, Play is hidden and the demo-ended dialog is up
			// on arrival. After it is closed, MapLevel16 brings it back and the map stays on 15.
			string[] s = game.Play(ToMap + "btPlay.get_isActiveAndEnabled\nformDemoEnded.get_isActiveAndEnabled\npress btClose\n" +
				"press MapLevel16\nwait 1\nshow\n", "Demo=true").Split("scene: ");
			Assert.Contains("= False\n= True\n", s[0]);
			Assert.StartsWith("map\ndialogs: formDemoEnded", s[1]);
			Assert.Contains("Map/labelLevel: 15", s[1]);
			Assert.Empty(game.Exceptions);
		}
	}
}
