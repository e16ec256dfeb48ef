/*
 * Drives the level editor with command scripts built as strings. Make lays out a board with every
 * tool, Grid and Row read the last printed board back as cell codes, and Move searches such a
 * board for a playable swap. Tests compare rows, editor labels and the objectives line after
 * editing. They save and load by number and check the files written under the data folder's levels
 * directory. They also play an edited level and return to the editor on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Game.Tests
{
	/// <summary>The level editor (LevelEditor on), opened from the main menu: make a board with the
	/// tool palette, save and load it, play it.</summary>
	public class EditorTests
	{
		const string Open = GameRun.NewPlayer + "press btLevelEditor\nwait 6\n";

		// A tool is picked on the palette; the next frame's click on the board is not yet its.
		static string Tool(string name) => "press bt" + name + "\nwait 0.1\n";

		/// <summary>A board of 8 x 5 cells (the rest taken away with the right button) with every
		/// kind of cell; a rock put down and taken back; two objectives and the level's settings.</summary>
		static string Make()
		{
			// Turning off token2 and token6 in the available-tokens dialog leaves 4, which the
			// label checks. The Tab tool is then used with the right button held.
			var s = new StringBuilder(Open + "press btAvailableTokens\nset token2 off\nset token6 off\npress btSetAvailableTokens\npress btAvailableTokens\n" + Tool("Tab") + "hold Mouse1\n");
			// Pointing at every cell past column 8 or row 5 in a 13 by 10 area, with the right
			// button held, leaves 8 x 5 = 40 cells, which the Size label checks.
			for (int c = 1; c <= 13; c++)
				for (int r = 1; r <= 10; r++)
					if (c > 8 || r > 5) s.Append($"point {c} {r}\n");
			// One BigRock click at 6 3 covers columns 5 to 7 of rows 2 to 4, the B cells in the
			// expected rows.
			s.Append("release Mouse1\n" + Tool("BigRock") + "click 6 3\n" + Tool("Token") + "hold Mouse0\n");
			foreach (string cell in "1 3,2 3,3 3,4 3,1 4,4 4,1 5,2 5,3 5,4 5,5 5,6 5,7 5".Split(',')) s.Append($"point {cell}\n");
			s.Append("release Mouse0\n");
			foreach (string cell in ("Web 2 4,Ice 3 4,Rock 1 1,Gate 2 1,Imp 3 1,Key 4 1,Lock 5 1,LevelItem 6 1,PowerUpHammer 7 1,PowerUpWhirlwind 8 1," +
				"PowerUp1 1 2,PowerUp2 2 2,PowerUp3a 3 2,PowerUp3b 4 2,PowerUpLighning 8 2,PowerUpStake 8 3,PowerUpTorch 8 4,PowerUpWand 8 5," +
				"Gold 1 5,Gold 2 5,Metal 3 5,NoSpawn 4 1,Empty 2 3,Rock 1 4").Split(','))
				s.Append(Tool(cell.Split(' ')[0]) + "click " + cell.Substring(cell.IndexOf(' ') + 1) + "\n");
			// The right button on 1 4 takes back the rock placed there, and a token is then put
			// back, so row 4 starts with t.
			s.Append("point 1 4\nhold Mouse1\nwait 0.1\nrelease Mouse1\n" + Tool("Token") + "click 1 4\n");
			s.Append("point 7 5\nhold 1\nwait 0.1\nrelease 1\n");
			// Five Token1Plus presses give "token1 5". The two RockPlus presses are expected to
			// end as "Rock 1".
			s.Append("press btObjectives\nwait 0.1\n" + string.Concat(Enumerable.Repeat("press btToken1Plus\n", 5)) + "press btRockPlus\npress btRockPlus\nwait 0.1\npress btClose\n");
			// Alt with LessMoves and shift with MoreMoves twice are expected to end with a limit
			// of 20 and star moves of 20 and 14.
			s.Append("hold alt\npress btLessMoves\nrelease alt\nhold shift\npress btMoreMoves\npress btMoreMoves\nrelease shift\n");
			return s.Append("press btMoreSpiders\npress btLessSpidersMoves\npress btNextBackground\nwait 0.5\nshow\n").ToString();
		}

		static string[] Shows(string screen) => screen.Split("scene: ").Skip(1).ToArray();

		// The cells of a row of the last grid shown, from column 1, a plain token's colour as t.
		static string Row(string screen, int r, int columns = 8) => string.Join(" ", Grid(screen)[r].Skip(1).Take(columns).Select(c => char.IsDigit(c[0]) ? "t" + c.Substring(1) : c));

		/// <summary>
		/// Skips the "board:" line and the line after it, stops at the objectives or goals line,
		/// and drops each line's first field. This keeps index 0 in front, so array indexes match
		/// the row and column numbers that click and Row use.
		/// </summary>
		static string[][] Grid(string screen) => screen.Substring(screen.LastIndexOf("board:")).Split('\n').Skip(2).TakeWhile(l => !l.StartsWith("objectives") && !l.StartsWith("goals"))
			.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray()).ToArray();

		/// <summary>A swap of two free plain tokens that makes a line of three, read off the last grid shown.</summary>
		static string Move(string screen)
		{
			string[][] g = Grid(screen);
			// Yields a token's colour digit, or a space for an off-board or non-token cell, so
			// comparisons never index out of range.
			char At(string[][] t, int c, int r) => r >= 0 && r < t.Length && c >= 0 && c < t[r].Length && char.IsDigit(t[r][c][0]) ? t[r][c][0] : ' ';
			// Cells marked w or i (webbed, iced) are left out of swaps.
			bool Free(int c, int r) => At(g, c, r) != ' ' && !g[r][c].Contains('w') && !g[r][c].Contains('i');
			// Checks windows of three that start two before, one before or at the cell, both
			// across and down. Any window of one colour is a line.
			bool Line(string[][] t, int c, int r) => Enumerable.Range(-2, 3).Any(k => new[] { (1, 0), (0, 1) }.Any(d =>
				Enumerable.Range(k, 3).All(i => At(t, c + i * d.Item1, r + i * d.Item2) == At(t, c, r))));
			for (int r = 0; r < g.Length; r++)
				for (int c = 0; c < g[r].Length; c++)
					foreach (var (c2, r2) in new[] { (c + 1, r), (c, r + 1) })
					{
						// Only pairs of free tokens to the right or below are tried, so each pair
						// is tried once.
						if (!Free(c, r) || At(g, c2, r2) == ' ' || !Free(c2, r2)) continue;
						// The swap is tried on a copy, so g stays as shown for later pairs.
						string[][] t = g.Select(x => (string[])x.Clone()).ToArray();
						(t[r][c], t[r2][c2]) = (t[r2][c2], t[r][c]);
						if (Line(t, c, r) || Line(t, c2, r2)) return $"click {c} {r}\nclick {c2} {r2}\n";
					}
			// Fails the test when no swap makes a line.
			throw new Exception("no move on the board");
		}

		[Fact]
		public void MakingABoardAppliesEachToolWhereClickedOrDraggedTheRightButtonTakesItBackAndTheTotalsAndObjectivesFollow()
		{
			var game = new GameRun();
			string screen = game.Play(Make(), "LevelEditor=true");
			Assert.Equal("R G I K1n L1 * Ha Wh", Row(screen, 1));
			Assert.Equal("P1 P2 PA PB B B B Li", Row(screen, 2));
			Assert.Equal("t te t t B B B St", Row(screen, 3));
			Assert.Equal("t tw ti t B B B To", Row(screen, 4));
			Assert.Equal("t$ t$ tm t t t t#1 Wa", Row(screen, 5));
			// Row 6 is all "." across 13 columns, because every cell there was taken away.
			Assert.Equal(string.Join(" ", Enumerable.Repeat(".", 13)), Row(screen, 6, 13));
			Assert.Contains("objectives: token1 5, Rock 1\n", screen);
			foreach (string label in new[] { "LevelName: New", "Size: 40 Tiles", "LevelRock: 1", "LevelGold: 2", "LevelWeb: 1", "LevelItems: Crystals (1)", "MovimentsLimitValue: 20",
				"1Star: 20", "3Star: 14", "Spiders: 1", "SpidersMovements: Moves: 4", "Background: 2", "AvailableTokens: Available Tokens (4)" })
				Assert.Contains("BoardEditor/label" + label + "\n", screen);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void EveryKindOfCellObjectiveAndSettingLoadsBackAsSavedAndAFreshEditorOpensOnTheSavedLevel()
		{
			var game = new GameRun();
			// Save as 5, start a new board, then load 5. The shows after the save and after the
			// load are compared.
			string screen = game.Play(Make() + "press btSaveAs\npress 5\nwait 0.5\nshow\npress btNew\nwait 0.5\npress btLoad\npress 5\nwait 0.5\nshow\n", "LevelEditor=true");
			// A new Play on the same GameRun opens the editor again, and it is expected to show
			// level 5.
			string fresh = game.Play(GameRun.ToMainMenu + "press btLevelEditor\nwait 6\nshow\n", "LevelEditor=true");
			string[] shows = Shows(screen);
			// Webbed and iced tokens take a new colour when a level loads.
			string Saved(string show) => System.Text.RegularExpressions.Regex.Replace(string.Join("\n", show.Split('\n').Where(l => l.StartsWith("board:") || l.StartsWith("   ") ||
				l.StartsWith("objectives") || l.Contains("BoardEditor/label") && !l.Contains("LevelName") && !l.Contains("LevelSaved"))), @"\d(?=[wi])", "t");
			Assert.Contains("board: moves 0/20, score 0, status bsEditor, level 5 casual", shows[1]);
			Assert.Contains("BoardEditor/labelLevelName: 5", shows[2]);
			// Both comparisons use Saved, so only the board, objectives and labels must match.
			Assert.Equal(Saved(shows[1]), Saved(shows[2]));
			Assert.Equal(Saved(shows[1]), Saved(Shows(fresh)[0]));
			Assert.True(File.Exists(Path.Combine(game.Data, "levels", "005.txt")));
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void SaveAsksForTheNumberTheFirstTimeLoadOpensByNumberAndNextAndPriorStepThroughTheSavedLevelsOnly()
		{
			var game = new GameRun();
			// The first btSaveAs shows formSave and is saved as 4. The gate is added after that,
			// and the next save picks 5. Only levels 4 and 5 exist when left and right step
			// through them.
			string screen = game.Play(Open + Tool("Rock") + "click 1 1\nkey right\nkey left\nwait 0.5\npress btSaveAs\nshow\npress 4\n" + Tool("Gate") + "click 2 1\npress btSaveAs\npress 5\nwait 0.5\n" +
				"key left\nwait 0.5\nshow\nkey left\nwait 0.5\nshow\nkey right\nwait 0.5\nshow\nkey right\nwait 0.5\nshow\n" +
				"press btLoad\npress 4\nwait 0.5\nshow\npress btSaveAs\npress btExpert\npress 4\nwait 0.5\nshow\n", "LevelEditor=true");
			string[] shows = Shows(screen);
			Assert.Contains("dialogs: formSave", shows[0]);
			Assert.Contains("labelLevelSaved: Level 5 Saved!", shows[1]);
			// Each tuple gives a show, its level, and the cell at column 2 of row 1: t for level
			// 4, saved before the gate, and G for level 5. Stepping left twice stays on 4, and
			// stepping right twice stays on 5.
			foreach (var (show, level, cell) in new[] { (1, "4 casual", "t"), (2, "4 casual", "t"), (3, "5 casual", "G"), (4, "5 casual", "G"), (5, "4 casual", "t"), (6, "4 expert", "t") })
			{
				Assert.Contains("status bsEditor, level " + level + "\n", shows[show]);
				Assert.StartsWith("R " + cell + " ", Row(shows[show], 1));
			}
			// Choosing btExpert before 4 adds 004e.txt next to 004.txt instead of overwriting it.
			Assert.Equal(new[] { "004.txt", "004e.txt", "005.txt" }, Directory.GetFiles(Path.Combine(game.Data, "levels")).Select(Path.GetFileName).OrderBy(f => f));
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void PlayAsksForANumberOpensTheLevelInItsDifficultyAndTheBackButtonReturnsToTheEditorOnIt()
		{
			// A first run shows the board; a second one, the same to there, makes a move on it.
			string start = Open + Tool("Rock") + "click 1 1\npress btObjectives\nwait 0.1\nhold alt\npress btToken1Plus\nrelease alt\npress btClose\npress btPlay\nshow\npress btExpert\npress 5\npress btPlay\nwait 10\nformHelp.DisableTutorial\nwait 1\nshow\n";
			// This first run only provides a board, from which Move reads the swap.
			string screen = new GameRun().Play(start, "LevelEditor=true");
			var game = new GameRun();
			// The swap is appended to the same start in a new GameRun. After btBackToEditor the
			// editor should show level 5 expert again.
			screen = game.Play(start + Move(screen) + "wait 3\nshow\npress btBackToEditor\nwait 3\nshow\n", "LevelEditor=true");
			string[] shows = Shows(screen);
			Assert.Contains("dialogs: formSave", shows[0]);
			Assert.Contains("board: moves 0/100, score 0, status bsPlaying, level 5 expert", shows[1]);
			Assert.Contains("board: moves 1/100", shows[2]);
			Assert.Contains("board: moves 0/100, score 0, status bsEditor, level 5 expert", shows[3]);
			Assert.StartsWith("R t ", Row(shows[3], 1));
			Assert.Empty(game.Exceptions);
		}
	}
}
