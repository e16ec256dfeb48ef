/*
 * Plays boards through GameRun: either the first built-in level, or a level the test writes with
 * Level and loads with LevelEditor=true. Each test swaps two cells with two clicks, waits, and
 * reads the board text after "board:" for moves, score, status, goals and cells. It also reads the
 * dialog and label lines. The cases cover scoring and refill, undone swaps, stars by moves, buying
 * moves, power-ups from long lines, and the relaxed mode.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	public class BoardTests
	{
		/// <summary>
		/// Loads level 1, waits for it, and turns the tutorial off so no help dialog is open when
		/// the clicks start.
		/// </summary>
		const string Play = "LoadingScreen.LoadLevel level\nwait 10\nformHelp.DisableTutorial\n";

		/// <summary>
		/// The choices, such as "set cbExpert on\n" or "set cbRexaled on\n", are inserted before
		/// formGameMode.Ok so they are set before the mode dialog closes.
		/// </summary>
		static string Player(string choices = "") => GameRun.NewPlayer.Replace("formGameMode.Ok", choices + "formGameMode.Ok");

		/// <summary>A level of the test's own, read from the data folder (LevelEditor on): rows of
		/// token colours inside the reserved ring. New tokens are colours 2-5 only, so every token1
		/// counted by the goal "token1 N/50" was placed by the test.</summary>
		static GameRun Level(string rows, int limit = 20, int goal = 50, string stars = "20,16,14", bool expert = false, bool refill = true)
		{
			var game = new GameRun();
			string[] r = rows.Split(',');
			// "20,16,14" becomes Star1Moves 20, Star2Moves 16 and Star3Moves 14.
			int[] s = stars.Split(',').Select(int.Parse).ToArray();
			// Row index l and character index c become Linha l+1 and Coluna c+1. For example, the
			// '1' at index 1 of row "11243" is token1 at Linha 3, Coluna 2. Width is the first
			// row's length and height is the row count. Every cell gets NoSpawn when refill is
			// false. An expert level is written under "001e".
			game.WriteLevel(expert ? "001e" : "001", r.SelectMany((row, l) => row.Select((colour, c) => new { Linha = l + 1, Coluna = c + 1, Token = "token" + colour, NoSpawn = !refill })),
				r[0].Length, r.Length, new { AvailableTokens = new[] { "token2", "token3", "token4", "token5" }, MovementsLimit = limit, Star1Moves = s[0], Star2Moves = s[1], Star3Moves = s[2] },
				new { Objetives = new { Token1 = new { spriteId = "token1", Qtde = goal } } });
			return game;
		}

		/// <summary>
		/// Returns the text from the last "board:" to the end, so earlier shows do not satisfy the
		/// checks.
		/// </summary>
		static string LastGrid(string screen) => screen.Substring(screen.LastIndexOf("board:"));

		[Fact]
		public void PlayingTheFirstLevelASwapThatMakesALineScoresAndRefillsAndOneThatMakesNoneIsUndone()
		{
			var game = new GameRun();
			// The first swap, 2 1 with 3 1, leaves the board and the move count as they were in
			// boards[1]. The second swap, 3 7 with 4 7, uses a move and removes three token1.
			string screen = game.Play(Player() + Play + "show\nclick 2 1\nclick 3 1\nwait 1\nshow\nclick 3 7\nclick 4 7\nwait 3\nshow\n");
			// Skip(1) drops the text before the first board, so boards[0] to boards[2] match the
			// three shows.
			string[] boards = screen.Split("board: ").Skip(1).ToArray();
			Assert.StartsWith("moves 0/20, score 0, status bsPlaying", boards[0]);
			Assert.Contains("    1   .   .   2   4   5   3   2   4   .\n", boards[0]);
			Assert.Contains("goals: token1 0/10, gate 0/2", boards[0]);
			Assert.StartsWith("moves 0/20, score 0", boards[1]);
			Assert.Contains("    1   .   .   2   4   5   3   2   4   .\n", boards[1]);
			Assert.StartsWith("moves 1/20, score ", boards[2]);
			Assert.DoesNotContain("score 0,", boards[2]);
			Assert.Contains("token1 3/10", boards[2]);
			// After the wait, no "_" may be left in the last board.
			Assert.DoesNotContain("_", boards[2]);
			Assert.Contains("MovementsLeftLabel: 19", screen);
			Assert.Empty(game.Exceptions);
		}

		[Theory]
		[InlineData("20,16,14", 3)]
		[InlineData("20,16,0", 2)]
		[InlineData("20,0,0", 1)]
		[InlineData("1,0,0", 0)]
		public void CompletingALevelShowsItsStarsByMovesAndContinueSavesThemUnlocksTheNextAndGoesToTheMap(string stars, int won)
		{
			// With click taking column then row, 3 2 is the '1' in "34134" and 3 3 is the '2' in
			// "11243". Swapping them makes row 3 start 1 1 1. That meets the goal of 3 in one
			// move.
			var game = Level("23423,34134,11243,42342,23423", goal: 3, stars: stars);
			string screen = game.Play(Player() + Play + "click 3 2\nclick 3 3\nwait 12\nshow\npress btContinue\nwait 8\nshow\n", "LevelEditor=true");
			Assert.Contains("dialogs: formLevelCompleted", screen);
			Assert.Contains("labelTitle: Level 1 completed!", screen);
			Assert.Contains("lbMoviments: 1\n", screen);
			Assert.Contains("lbRemainingMovements: 19\n", screen);
			// Counts the star lines in formLevelCompleted. For example, setting Star3Moves to 0
			// lowers the count from 3 to 2.
			Assert.Equal(won, screen.Split('\n').Count(l => l.StartsWith("  formLevelCompleted/Star")));
			Assert.Contains("scene: map", screen);
			JToken ann = game.ReadSave()["playerList"][0]["SaveData"];
			// After Continue, level 2 is both unlocked and current, and level 1's Casual entry
			// holds the stars shown.
			Assert.Equal(2, (int)ann["UnlockedLevel"]);
			Assert.Equal(2, (int)ann["Level"]);
			JToken first = ann["Levels"].First(l => (int)l["Level"] == 1)["Casual"];
			Assert.True((bool)first["Completed"]);
			Assert.Equal(won, (int)first["Stars"]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void OutOfMovesBuysTenMoreWithFiveHundredCoinsAsksForMoreWithFewerAndRestarts()
		{
			// With limit 1, the only move is spent by the one swap, which opens formOutOfMoves.
			var game = Level("23423,34134,11243,42342,23423", limit: 1);
			string swap = "click 3 2\nclick 3 3\nwait 3\n";
			// The first btBuy comes with no coins. After the restart the swap is repeated, and the
			// second btBuy follows key g under CheatMode=true.
			string screen = game.Play(Player() + Play + swap + "show\npress btBuy\nshow\nwait 2\npress btRestart\nwait 10\nshow\n" +
				swap + "key g\npress btBuy\nwait 2\nshow\n", "LevelEditor=true", "CheatMode=true");
			// shows[0] is out of moves, shows[1] is the refused buy, shows[2] is after the
			// restart, and shows[3] is after the paid buy.
			string[] shows = screen.Split("scene: ").Skip(1).ToArray();
			Assert.Contains("dialogs: formOutOfMoves", shows[0]);
			Assert.Contains("board: moves 1/1, ", shows[0]);
			Assert.Contains("status bsOutOfMoves", shows[0]);
			Assert.Contains("NeedMoreCoins: Not enough coins", shows[1]);
			Assert.Contains("labelCoin: 0", shows[1]);
			Assert.Contains("board: moves 1/1,", shows[1]);
			Assert.Contains("board: moves 0/1, score 0, status bsPlaying", shows[2]);
			Assert.Contains("dialogs: \n", shows[3]);
			Assert.Contains("labelCoin: 500", shows[3]);
			// The bought moves raise the limit from 1 to 11, and the board is playing again with
			// no dialog.
			Assert.Contains("board: moves 1/11, ", shows[3]);
			Assert.Contains("status bsPlaying", shows[3]);
			Assert.Empty(game.Exceptions);
		}

		[Theory]
		[InlineData("23423,34134,11243,42342,23423", "3 2 3 3", false, "moves 1/20", "token1 3/50", null)]
		[InlineData("23423,34134,11213,42342,23423", "3 2 3 3", false, "moves 1/20", "token1 4/50", "P1")]
		[InlineData("23423,34134,11213,42342,23423", "3 2 3 3", true, "moves 1/20", "token1 4/50", null)]
		[InlineData("23423,34134,11211,42342,23423", "3 2 3 3", false, "moves 1/20", "token1 5/50", "PB")]
		[InlineData("23423,34134,11243,42142,23123", "3 2 3 3", false, "moves 1/20", "token1 5/50", "P2")]
		[InlineData("34245,21134,55213,43524,32432", "3 3 3 4", false, "moves 1/20", "token1 3/50", null)]
		public void ASwapRemovesItsLinesAndTheirCascadesAndALineOfFourOrMoreLeavesAPowerUp(string rows, string swap, bool expert, string moves, string goal, string powerUp)
		{
			// Nothing drops in, so what falls and matches is the test's own board.
			var game = Level(rows, expert: expert, refill: false);
			string[] cells = swap.Split(' ');
			// In the "11213" rows the swap makes row 3 read 1 1 1 1 3, four token1 that leave P1.
			// "11211" gives five and PB. In "11243,42142,23123" the swap lines up row 3 and column
			// 3 together, five tokens, and gives P2. The expert case removes the four but leaves
			// no power-up.
			string screen = game.Play(Player(expert ? "set cbExpert on\n" : "") + Play + $"click {cells[0]} {cells[1]}\nclick {cells[2]} {cells[3]}\nwait 4\nshow\n", "LevelEditor=true");
			string grid = LastGrid(screen);
			Assert.StartsWith("board: " + moves, grid);
			Assert.Contains("goals: " + goal, grid);
			// A power-up shows as a cell starting with P, so " P" must appear exactly when one is
			// expected.
			Assert.Equal(powerUp != null, grid.Contains(" P"));
			if (powerUp != null) Assert.Contains(" " + powerUp + " ", grid);
			Assert.Empty(game.Exceptions);
		}

		[Theory]
		[InlineData("", "dialogs: formOutOfMoves", "board: moves 1/1,", "token1 3/50")]
		[InlineData("set cbRexaled on\n", "dialogs: \n", "board: moves 2/1,", "token1 6/50")]
		public void TheMovesLimitEndsPlayInChallengeButNotInRelaxedMode(string mode, string dialogs, string moves, string goal)
		{
			// In the second swap, 7 4 holds '1' and 7 5 holds '5'. Swapping them makes row 5 end 1
			// 1 1.
			var game = Level("2342342,3413423,1124234,4232341,2343115", limit: 1);
			string screen = game.Play(Player(mode) + Play + "click 3 2\nclick 3 3\nwait 3\nclick 7 4\nclick 7 5\nwait 3\nshow\n", "LevelEditor=true");
			// In challenge mode the second swap does not count, leaving moves 1/1 and token1 3. In
			// relaxed mode it counts, giving moves 2/1 and token1 6.
			Assert.Contains(dialogs, screen);
			Assert.Contains(moves, screen);
			Assert.Contains("goals: " + goal, screen);
			Assert.Empty(game.Exceptions);
		}
	}
}
