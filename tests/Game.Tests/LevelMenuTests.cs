/*
 * Checks the in-level interface, namely the pause menu, start banner, goal counters, tips, moves
 * bar and hover tips, on 5x5 levels written by Level and played by a new host process with
 * LevelEditor on. Level turns one string per row into cells, marks gold tiles and a token1 goal,
 * and sets the moves for three and two stars. Shows splits the output on "scene: " and drops the
 * text before the first one, so each index is one shown scene. Most tests start with
 * GameRun.NewPlayer, Start and Swap, then check the printed scene at each show.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class LevelMenuTests
	{
		/// <summary>A level of the test's own (LevelEditor on): rows of token colours, "c" an earth
		/// crystal, gold tiles on row goldRow; the goal is that many token1; star3 and star2 the moves of
		/// three and two stars. The default board has one swap only: cells 3 3 and 4 3, a line of token1.</summary>
		static GameRun Level(string rows = "45433,52132,12414,45153,51241", int goal = 10, int goldRow = 0, string file = "001", int star3 = 14, int star2 = 16)
		{
			var game = new GameRun();
			string[] r = rows.Split(',');
			// A c becomes the crystal_earth item with TipoToken 4, and any other character becomes
			// the token of that digit. goldRow is 1-based, so the default 0 marks no tile, and the
			// board is always written as 5x5. The gold goal counts one tile per cell of the first
			// row when a gold row is given, and a crystal goal is added only when a c appears.
			game.WriteLevel(file, r.SelectMany((row, l) => row.Select((t, c) => t == 'c' ? (object)new { Linha = l + 1, Coluna = c + 1, TipoToken = 4, Token = "crystal_earth" }
					: new { Linha = l + 1, Coluna = c + 1, Token = "token" + t, TokenSpecial = l + 1 == goldRow ? 1 : 0 })), 5, 5,
				new { AvailableTokens = new[] { "token2", "token3", "token4", "token5" }, MovementsLimit = 20, Star1Moves = 20, Star2Moves = star2, Star3Moves = star3 },
				new
				{
					Objetives = new { Token1 = new { spriteId = "token1", Qtde = goal }, GoldTile = new { Qtde = goldRow > 0 ? r[0].Length : 0 } },
					LevelItems = new { Items = rows.Contains('c') ? new[] { new { Item = "crystal_earth", Qtde = 0 } } : new object[0] },
				});
			return game;
		}

		const string Start = "LoadingScreen.LoadLevel level\nwait 10\nformHelp.DisableTutorial\n";
		/// <summary>
		/// The default board's one line-making swap, followed by a wait for the line to clear.
		/// </summary>
		const string Swap = "click 3 3\nclick 4 3\nwait 2\n";

		/// <summary>
		/// Skip(1) drops whatever was printed before the first show.
		/// </summary>
		static string[] Shows(string screen) => screen.Split("scene: ").Skip(1).ToArray();

		[Fact]
		public void TheMenuRestartsTheLevelFromItsStartOpensOptionsAndQuitAndLeavesForTheMapOrTheMainMenu()
		{
			var game = Level();
			// After one swap the menu is opened and shown. Then come Restart, Options and Quit
			// (each cancelled), Map, and finally a fresh load that leaves by Main Menu.
			string[] s = Shows(game.Play(GameRun.NewPlayer + Start + Swap + "press btMenu\nshow\npress btRestart\nwait 10\nshow\n" +
				"press btMenu\npress btOptions\nshow\npress btCancel\npress btQuit\nshow\npress btCancel\npress btMap\nwait 6\nshow\n" +
				"LoadingScreen.LoadLevel level\nwait 10\npress btMenu\npress btMainMenu\nwait 6\nshow\n", "LevelEditor=true"));
			Assert.Contains("dialogs: formMenu\n", s[0]);
			Assert.Contains("board: moves 1/20, score ", s[0]);
			// Before the menu opened, the swap had already scored and counted token1.
			Assert.DoesNotContain("score 0,", s[0]);
			Assert.DoesNotContain("goals: token1 0/10", s[0]);
			Assert.Contains("MovementsLeftLabel: 19", s[0]);
			Assert.StartsWith("level\ndialogs: \n", s[1]);
			Assert.Contains("board: moves 0/20, score 0,", s[1]);
			// Row 3 is back to the level's 12414, so the restart reloads the starting board rather
			// than keeping the played one.
			Assert.Contains("    3   .   1   2   4   1   4   .\n", s[1]);
			Assert.Contains("goals: token1 0/10\n", s[1]);
			Assert.Contains("MovementsLeftLabel: 20", s[1]);
			Assert.Contains("LevelObjective(Clone)/label: 10\n", s[1]);
			Assert.Contains("dialogs: formMenu, formOptions(Clone)\n", s[2]);
			Assert.Contains("dialogs: formMenu, formQuitGame(Clone)\n", s[3]);
			Assert.StartsWith("map\ndialogs: \n", s[4]);
			Assert.StartsWith("mainmenu\ndialogs: \n", s[5]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void TheLevelOpensWithItsBannerMovesCoinsAndAGoalPerObjectiveAndItemWhoseCountsFollowPlayAndMetGoalsShowAtTheEnd()
		{
			var game = Level("23423,34234,42342,c3124,11235", goal: 3);
			// cbRexaled is ticked at game mode. Swapping 3 4 with 3 5 puts three token1 in the
			// bottom row, meeting the goal of 3, and the crystal at 1 4 then falls to the bottom.
			string[] s = Shows(game.Play(GameRun.NewPlayer.Replace("formGameMode.Ok", "set cbRexaled on\nformGameMode.Ok") +
				"LoadingScreen.LoadLevel level\nwait 6\nshow\nwait 4\nformHelp.DisableTutorial\nclick 3 4\nclick 3 5\nwait 1\nshow\nwait 12\nshow\n", "LevelEditor=true"));
			Assert.Contains("LevelStartText: Level 1 / Good luck!", s[0]);
			// With cbRexaled ticked, the infinity sign takes the place of the moves-left label.
			Assert.Contains("MovementsLeftInfinity/Sign: ∞", s[0]);
			Assert.DoesNotContain("MovementsLeftLabel", s[0]);
			Assert.Contains("labelCoin: 0", s[0]);
			Assert.Contains("labelScore/label: 0", s[0]);
			Assert.Contains("goals: token1 0/3, crystal_earth 0/1\n", s[0]);
			// There is one LevelObjective label per goal, in the goals' order: token1's 3, then
			// the crystal's 1.
			Assert.Equal(new[] { "3", "1" }, Regex.Matches(s[0], @"LevelObjective\(Clone\)/label: (\d+)").Select(m => m.Groups[1].Value));
			Assert.DoesNotContain("LevelStartText", s[1]);
			Assert.Contains("goals: token1 3/3 done, crystal_earth 0/1\n", s[1]);
			int score = int.Parse(Regex.Match(s[1], @"score (\d+)").Groups[1].Value), shown = int.Parse(Regex.Match(s[1], @"labelScore/label: (\d+)").Groups[1].Value);
			// One wait after the line, the score label is still counting up, strictly between 0
			// and the board's score.
			Assert.InRange(shown, 1, score - 1);
			Assert.Contains("dialogs: formLevelCompleted\n", s[2]);
			Assert.Contains("goals: token1 3/3 done, crystal_earth 1/1 done\n", s[2]);
			// By the end the label has caught up with the board's score.
			Assert.Contains("labelScore/label: " + Regex.Match(s[2], @"score (\d+)").Groups[1].Value + "\n", s[2]);
			Assert.Contains("formLevelCompleted/Objective1: token1\n  Objective1/labelQtde:  x3\n", s[2]);
			Assert.Contains("formLevelCompleted/Objective2: crystal_earth\n  Objective2/labelQtde:  x1\n", s[2]);
			Assert.DoesNotContain("Objective3", s[2]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void TipsComeOneByOneWithTheirCharacterMaskAndArrowTheSwapTipPointsAtTheSwapAndHelpOffShowsNone()
		{
			var game = Level();
			// The idle hint is off, so the arrow on the swap is the swap tip's own.
			string[] s = Shows(game.Play(GameRun.NewPlayer + "MainMenu.Options\nset cbShowHint off\npress btOk\nLoadingScreen.LoadLevel level\nwait 12\nshow\npress btOk\nwait 3\nshow\n" +
				"press btDisableTutorial\n" + Swap + "show\npress btMenu\npress btOptions\nshow\n", "LevelEditor=true"));
			// With help on, the key tip opens first, with character 2, its mask at a fixed spot
			// and its own help arrow.
			Assert.Contains("dialogs: formHelp\n", s[0]);
			Assert.Contains("formHelp: character 2\n", s[0]);
			Assert.Contains("labelHelp: Bring the key down", s[0]);
			Assert.Contains("HelpMask: mask at (-30,235) size (200,200)\n", s[0]);
			Assert.Contains("ArrowHelp: arrow at", s[0]);
			Assert.Contains("formHelp/ShowHelp: [x]", s[0]);
			Assert.Contains("labelHelp: Swap two neighbouring pieces", s[1]);
			// The swap tip's arrow lies along the one valid swap and may point from either end.
			Assert.Matches("HintArrow: pointing (Right from cell 3 3|Left from cell 4 3)\n", s[1]);
			Assert.DoesNotContain("mask at", s[1]);
			Assert.DoesNotContain("ArrowHelp", s[1]);
			Assert.DoesNotContain("ShowHelp", s[1]);
			Assert.Contains("dialogs: \n", s[2]);
			Assert.Contains("board: moves 1/20,", s[2]);
			// Pressing btDisableTutorial also leaves cbShowHelp unticked in the options.
			Assert.Contains("cbShowHelp: [ ]", s[3]);
			Assert.Empty(game.Exceptions);

			game = Level();
			// With cbShowHelp off before the load, no tip opens and the board waits at move 0.
			string off = game.Play(GameRun.NewPlayer + "MainMenu.Options\nset cbShowHelp off\npress btOk\nLoadingScreen.LoadLevel level\nwait 14\nshow\n", "LevelEditor=true");
			Assert.Contains("dialogs: \n", off);
			Assert.Contains("board: moves 0/20", off);
			Assert.Empty(game.Exceptions);
		}

		[Theory]
		[InlineData(19, "")]
		[InlineData(4, "click 3 2\nclick 3 3\n")]
		public void TheSpiderAndGoldCoinTipsTakeTheirMaskAndArrowAwayWhenClosed(int level, string play)
		{
			// Level 19 is the game's own level, whose spider tip opens on load. Level 4 is the
			// test's own, with gold under row 3, where swapping 3 2 with 3 3 lines up three token1
			// along that row and brings up the gold coin tip.
			var game = level == 4 ? Level("23423,34134,11243,42342,23423", goal: 0, goldRow: 3, file: "004") : new GameRun();
			game.WriteSave("{\"ActivePlayerIndex\":0,\"UnlockedGame\":true,\"playerList\":[{\"SaveData\":{\"Name\":\"Ann\",\"NeedShowIntro\":false,\"Level\":" + level + "}}]}");
			// Concatenating the bool gives "LevelEditor=True" or "LevelEditor=False", so only
			// level 4 reads the written file.
			string[] s = Shows(game.Play(GameRun.ToMainMenu + "LoadingScreen.LoadLevel level\nwait 10\n" + play + "wait 3\nshow\npress btOk\nwait 2\nshow\n", "LevelEditor=" + (level == 4)));
			Assert.Contains("dialogs: formHelp\n", s[0]);
			Assert.Contains("HelpMask: mask at", s[0]);
			Assert.Contains("ArrowHelp: arrow at", s[0]);
			Assert.Contains("dialogs: \n", s[1]);
			Assert.DoesNotContain("mask at", s[1]);
			Assert.DoesNotContain("ArrowHelp", s[1]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void APlayerSeesEachTipOnceAndANewPlayerSeesThemAgain()
		{
			var game = Level();
			// The first btOk dismisses the key tip, so s[0] shows the swap tip. After the restart
			// no tip is left to show, and after a second player is made from the main menu the key
			// tip appears again.
			string[] s = Shows(game.Play(GameRun.NewPlayer + "LoadingScreen.LoadLevel level\nwait 12\npress btOk\nwait 3\nshow\npress btOk\n" +
				"press btMenu\npress btRestart\nwait 14\nshow\npress btMenu\npress btMainMenu\nwait 6\n" +
				"MainMenu.ChangePlayer\npress btNewPlayer\ntype interfaceCreatePlayer.edName Bob\ninterfaceCreatePlayer.NewPlayerOk\nwait 1\nformGameMode.Ok\n" +
				"LoadingScreen.LoadLevel level\nwait 12\nshow\n", "LevelEditor=true"));
			Assert.Contains("labelHelp: Swap two", s[0]);
			Assert.Contains("dialogs: \n", s[1]);
			Assert.Contains("board: moves 0/20", s[1]);
			Assert.Contains("dialogs: formHelp\n", s[2]);
			Assert.Contains("labelHelp: Bring the key down", s[2]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void TheMovesBarDrainsFromFullToTheThreeStarMarkThenOnTowardsTheTwoStarMark()
		{
			// A 1 at the start of row 4: a second swap, cells 1 5 and 2 5, lines up token1 in column 1.
			var game = Level("45433,52132,12414,15153,51241", star3: 1, star2: 3);
			const string Bar = "FillBarRectTransform.get_sizeDelta\n";
			// The bar's size is read at the start, after the first swap and after the second, with
			// three stars at 1 move and two at 3.
			string screen = game.Play(GameRun.NewPlayer + Start + Bar + Swap + Bar + "click 1 5\nclick 2 5\nwait 2\n" + Bar + "show\n", "LevelEditor=true");
			Assert.Contains("board: moves 2/20", screen);
			// The bar stays 54.0 wide; its height is 590.0 full, 118.3 after one move and 118.5
			// after the next.
			Assert.Equal(new[] { "590.0", "118.3", "118.5" }, Regex.Matches(screen, @"= \(54\.0, (.*)\)").Select(m => m.Groups[1].Value));
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void HoveringAnItemGoalOrTheScoreShowsItsTipUntilThePointerLeaves()
		{
			var game = Level("23423,3c134,11243,42342,23423", goal: 0);
			string[] s = Shows(game.Play(GameRun.NewPlayer + Start + "point LevelObjective(Clone)\nwait 1\nshow\npoint none\nwait 1\nshow\n" +
				"point LevelScore\nwait 1\nshow\npoint none\nwait 1.5\nshow\n", "LevelEditor=true"));
			// With goal 0, neither the token1 goal nor the gold goal is listed, so the one
			// LevelObjective pointed at is the crystal's.
			Assert.Contains("goals: crystal_earth 0/1\n", s[0]);
			Assert.Contains("Help/HelpText: Earth crystal: bring it down to the bottom of the board.", s[0]);
			Assert.DoesNotContain("HelpText", s[1]);
			Assert.Contains("LevelScore: moves hint shown", s[2]);
			Assert.DoesNotContain("moves hint", s[3]);
			Assert.Empty(game.Exceptions);
		}
	}
}
