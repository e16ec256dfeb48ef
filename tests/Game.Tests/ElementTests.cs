/*
 * Checks how board elements behave by writing a tiny level, playing it in a new host process and
 * reading the printed boards. Level turns the compact row notation into the cell dictionaries and
 * goal objects that GameRun.WriteLevel stores as the level file. Run then makes a new player,
 * enters that level with LevelEditor on and returns one chunk per shown board. Cells cuts the grid
 * out of such a chunk and Count counts cells by pattern, so each test builds a level, sends clicks
 * and waits, then compares goal counters and cell counts between successive shows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>The board's elements, each on a small level of the test's own (as BoardTests writes
	/// them): rows split by '/', cells by ' ', a cell being a token colour, R rock, G gate, I imp,
	/// K key, L lock, P1/P2/PA/PB power-up or *item, then w web, i ice, $ gold, m metal, @ behind
	/// door 1, ~ no spawn.</summary>
	public class ElementTests
	{
		/// <summary>
		/// Loads the written level and turns the tutorial tips off before the test's first click.
		/// </summary>
		const string Play = "LoadingScreen.LoadLevel level\nwait 10\nformHelp.DisableTutorial\n";
		/// <summary>
		/// A head's index in this table is the TipoToken written for it: R 1, G 2, I 3, K 6, L 10,
		/// and P1 to PB 14 to 17; the empty entries are numbers the notation has no letter for.
		/// </summary>
		static readonly string[] Kinds = { "", "R", "G", "I", "", "", "K", "", "", "", "L", "", "", "", "P1", "P2", "PA", "PB" };

		/// <summary>goals: "Gate 9,*chest_closed 0" (a * names a level item).</summary>
		static GameRun Level(string rows, string goals, string tokens = "2345", int spiders = 0, bool expert = false)
		{
			var game = new GameRun();
			string[] r = rows.Split('/');
			var cells = r.SelectMany((row, l) => row.Split(' ').Select((code, c) =>
			{
				// "1w" splits into head "1" and flags "w", and "P2" into "P2" and "". Because \w+
				// takes letters, an item name can only be followed by flags that are not word
				// characters, such as $, @ or ~.
				Match m = Regex.Match(code, @"^(\d|\*\w+|P.|[RGIKL])(.*)$");
				string head = m.Groups[1].Value, s = m.Groups[2].Value;
				// Rows and columns are 1-based; w and i share PresoPattern, with w winning if both
				// are given.
				var t = new Dictionary<string, object> { ["Linha"] = l + 1, ["Coluna"] = c + 1, ["NoSpawn"] = s.Contains('~'),
					["PresoPattern"] = s.Contains('w') ? 1 : s.Contains('i') ? 2 : 0, ["TokenSpecial"] = s.Contains('$') ? 1 : 0,
					["TokenSpecial2"] = s.Contains('m') ? 1 : 0, ["Locked"] = s.Contains('@') ? 1 : 0 };
				// A colour cell gets a Token name but no TipoToken, an item gets TipoToken 4 with
				// its name as Token, and any other head gets its index in Kinds.
				if (char.IsDigit(head[0])) t["Token"] = "token" + head;
				else if (head[0] == '*') (t["TipoToken"], t["Token"]) = (4, head.Substring(1));
				else t["TipoToken"] = System.Array.IndexOf(Kinds, head);
				return t;
			}));
			// "Web 9,Gate 9" becomes ["Web","9"] and ["Gate","9"]; starred names go to LevelItems
			// without the star, the rest to Objetives, where a name given twice makes ToDictionary
			// throw.
			var g = goals.Split(',').Select(x => x.Split(' '));
			// The column count comes from the first row, and WriteLevel adds the outer ring to
			// both sizes, so a 5x4 notation gives a 7x6 board.
			game.WriteLevel(expert ? "001e" : "001", cells, r[0].Split(' ').Length, r.Length,
				new { AvailableTokens = tokens.Select(c => "token" + c), MovementsLimit = 20, Spiders = spiders, SpidersMovements = 1 },
				new
				{
					Objetives = g.Where(x => x[0][0] != '*').ToDictionary(x => x[0], x => new { Qtde = int.Parse(x[1]) }),
					LevelItems = new { Items = g.Where(x => x[0][0] == '*').Select(x => new { Item = x[0].Substring(1), Qtde = int.Parse(x[1]) }) },
				});
			return game;
		}

		static string[] Run(GameRun game, string commands, bool expert = false)
		{
			// The new-player script is patched to tick cbExpert just before its game-mode
			// confirmation. Chunks without "board:" (the menus before the level) are dropped, so
			// index 0 is the test's first show.
			string screen = game.Play(GameRun.NewPlayer.Replace("formGameMode.Ok", (expert ? "set cbExpert on\n" : "") + "formGameMode.Ok") + commands, "LevelEditor=true");
			Assert.Empty(game.Exceptions);
			return screen.Split("scene: ").Where(s => s.Contains("board:")).ToArray();
		}

		/// <summary>The grid's cells on a screen, without the row and column numbers.</summary>
		static string Cells(string screen) => string.Join("\n", screen.Substring(screen.IndexOf("board:")).Split('\n').Skip(2).TakeWhile(l => l.StartsWith(" ")).Select(l => l.Substring(5)));

		/// <summary>
		/// Cells keeps the rows after the two lines following "board:" and cuts each row's
		/// five-character row number. The lookbehind matches only right after a space, at a cell's
		/// start, so "\dw" counts webbed tokens such as 1w and "R" counts rocks.
		/// </summary>
		static int Count(string screen, string cell) => Regex.Matches(Cells(screen), @"(?<= )" + cell).Count;

		[Fact]
		public void ALineTearsItsWebsCracksItsIceTwiceHitIceBreaksAndItsNeighbourGatesBreakRocksCrackThenBreakAndMetalGoes()
		{
			// A line of token1 through a web and ice (the only colour, so trapped tokens are token1 too)
			// beside a gate and a rock; then a bomb's cross hits the ice and the rock once more.
			var game = Level("2~ 3~ 4~ G~ 5~/3 1w 1i 4m 1/2 3 P2 1 R", "Web 9,Gate 9,Rock 9,Metal 9", tokens: "1");
			// Clicking 4 2 then 4 3 swaps the metal-marked 4 with the 1 below it, so row 2 reads
			// 1w 1i 1 1; the two clicks on 3 3 tap the P2.
			string[] s = Run(game, Play + "show\nclick 4 2\nclick 4 3\nwait 2\nshow\nclick 3 3\nclick 3 3\nwait 3\nshow\n");
			// The game lists goals in its own order, not the level's, and calls the rock goal
			// rock_01.
			Assert.Contains("goals: gate 0/9, rock_01 0/9, web 0/9, metal 0/9", s[0]);
			Assert.Contains("    2   .   3  1w  1i  4m   1   .\n    3   .   2   3  P2   1   R", s[0]);
			Assert.Contains("goals: gate 1/9, rock_01 0/9, web 1/9, metal 1/9", s[1]);
			// After the line the web is gone, the hit ice still stands, the rock remains and the
			// gate beside the line is broken.
			Assert.Equal((0, 1, 1, 0), (Count(s[1], @"\dw"), Count(s[1], @"\di"), Count(s[1], "R"), Count(s[1], "G")));
			Assert.Contains("goals: gate 1/9, rock_01 1/9, web 1/9, metal 1/9", s[2]);
			Assert.Equal((0, 0), (Count(s[2], @"\di"), Count(s[2], "R")));
		}

		[Fact]
		public void AfterAMoveThatHitsNoImpOneImpTakesANeighbourAndAfterOneThatKillsAnImpNoneGrows()
		{
			var game = Level("I 3 3 5 2/4 5 2 3 2/5 4 5 2 4/I 2 4 3 5", "Imp 9");
			string[] s = Run(game, Play + "show\nclick 4 1\nclick 4 2\nwait 3\nshow\nclick 4 3\nclick 5 3\nwait 3\nshow\n");
			// Swapping 4 1 with 4 2 lines up three 3s beside the top-left imp and kills it,
			// leaving one. The second swap makes a column of 2s far from the imps and hits none,
			// and the count is back to two.
			Assert.Equal((2, 1, 2), (Count(s[0], "I"), Count(s[1], "I"), Count(s[2], "I")));
			Assert.Contains("goals: imp 1/9", s[2]);
			// An L of token1 whose two arms both touch the imp in its corner kills it once.
			s = Run(Level("1 2 3 4/1 I 4 2/2 1 1 3/1 3 2 4", "Imp 9"), Play + "click 1 3\nclick 1 4\nwait 4\nshow\n");
			Assert.Contains("goals: imp 1/9", s[0]);
		}

		[Fact]
		public void TheSpiderOfTheLevelThrowsAWebOnATokenAfterItsMoves()
		{
			var game = Level("4 3 4 5 2/5 4 3 4 2/3 5 5 2 4/4 2 4 3 5", "Web 9", spiders: 1);
			// Run is not used because the two spider queries print their answers before any show.
			// This output keeps every chunk, so s[1] and s[2] are the two shows.
			string screen = game.Play(GameRun.NewPlayer + Play + "Spider1.get_isActiveAndEnabled\nSpider2.get_isActiveAndEnabled\nshow\nclick 4 3\nclick 5 3\nwait 3\nshow\n", "LevelEditor=true");
			string[] s = screen.Split("scene: ");
			Assert.Contains("= True\n= False\n", screen);
			Assert.Empty(game.Exceptions);
			Assert.Equal((0, 1), (Count(s[1], @"\dw"), Count(s[2], @"\dw")));
		}

		[Fact]
		public void ATorchOfLevelThreeDraggedOntoTheSpiderBurnsItAndALowerOneDoesNot()
		{
			foreach (int level in new[] { 3, 2 })
			{
				var game = new GameRun();
				// The game's own level 19 is played (no LevelEditor), with the torch, PowerUp 2,
				// at the loop's level and holding 500 tokens.
				game.WriteSave("{\"ActivePlayerIndex\":0,\"UnlockedGame\":true,\"playerList\":[{\"SaveData\":{\"Name\":\"Ann\",\"NeedShowIntro\":false,\"ShowHelp\":false," +
					"\"Level\":19,\"PowerUp\":[{\"PowerUp\":2,\"Level\":" + level + ",\"Unlocked\":true,\"Tokens\":500}]}}]}");
				string[] s = game.Play(GameRun.ToMainMenu + "LoadingScreen.LoadLevel level\nwait 10\nshow\ndrag PowerUp_Torch Spider1\nwait 5\nshow\nSpider1.get_isActiveAndEnabled\n").Split("scene: ");
				int Score(string screen) => int.Parse(Regex.Match(screen, @"score (\d+)").Groups[1].Value);
				var save = game.ReadSave();
				var torch = save["playerList"][0]["SaveData"]["PowerUp"].First(p => (int)p["PowerUp"] == 2);
				var burner = save["AchievementsList"].First(a => (string)a["Name"] == "achiev_12");
				Assert.Empty(game.Exceptions);
				Assert.Equal(level < 3, s[2].Contains("= True"));
				// A level-2 torch leaves the score unchanged, while a level-3 torch adds at least
				// 500.
				Assert.True(level < 3 ? Score(s[2]) == Score(s[1]) : Score(s[2]) >= Score(s[1]) + 500);
				// achiev_12 reaches 1 of 28, and the torch's 500 tokens drop to 0, only when the
				// spider burns.
				Assert.Equal((level < 3 ? 0 : 1, 28, level < 3 ? 500 : 0), ((int)burner["Qtde"], (int)burner["QtdeMax"], (int)torch["Tokens"]));
			}
		}

		[Fact]
		public void AKeyThatReachesTheBottomFliesToItsLockWhichOpensTheDoorBehindIt()
		{
			var game = Level("2@ 3@ 4 5 2/L 4 5 2 3/2 3 K 4 5/4 2 5 2 2", "Gate 9");
			// Swapping 2 4 with 3 4 lines up three 2s in the bottom row under the key at 3 3, so
			// the key drops to the bottom.
			string[] s = Run(game, Play + "show\nclick 2 4\nclick 3 4\nwait 3\nshow\nwait 6\nshow\n");
			// The two door cells print as dots while door 1 is shut.
			Assert.Contains("    1   .   .   .   4   5   2   .", s[0]);
			Assert.Equal((1, 1), (Count(s[0], "K1"), Count(s[0], "L1")));
			Assert.Equal((0, 1), (Count(s[1], "K1"), Count(s[1], "L1")));
			Assert.Contains("    1   .   .   .", s[1]);
			Assert.Equal(0, Count(s[2], "L1"));
			Assert.DoesNotContain("    1   .   .", s[2]);
		}

		[Fact]
		public void GoldUnderALineGivesFiftyCoinsOnceAndIsGoneWhenTheLevelIsPlayedAgain()
		{
			var game = Level("2$ 3 4 5 2/3 4 5 2 3/2 3 2 4 5/4 2 5$ 2 2", "Gate 9");
			// The swap lines up 2s in columns 3 to 5 of the bottom row, over the gold at 3 4;
			// RestartLevel replays the level in the same run.
			string[] s = Run(game, Play + "show\nclick 2 4\nclick 3 4\nwait 3\nshow\nLevelInterface.RestartLevel\nwait 10\nshow\n");
			// Only the gold under the line goes, and it stays gone after the restart, while the
			// gold at 1 1 is still there.
			Assert.Equal((2, 1, 1), (Count(s[0], @"\d\$"), Count(s[1], @"\d\$"), Count(s[2], @"\d\$")));
			Assert.Contains("    1   .  2$", s[2]);
			Assert.Contains("labelCoin: 50\n", s[2]);
		}

		[Fact]
		public void ItemsThatReachTheBottomCountForTheirGoalAChestGivesCoinsAndAPowerUpItemUnlocksItsPowerUp()
		{
			var game = Level("2 3 4 5 2/3 4 5 2 3/2 *chest_closed 5 *powerup_wand 3/4 5 2 5 4", "*chest_closed 0,*powerup_wand 0");
			// Swapping 3 3 with 3 4 lines up three 5s in the bottom row, right under the chest and
			// the wand, which then fall to the bottom.
			string[] s = Run(game, Play + "show\nclick 3 3\nclick 3 4\nwait 6\nshow\npress btContinue\nwait 8\n");
			// An item goal of 0 in the level file shows as 0/1, with one of each item on the
			// board.
			Assert.Contains("goals: chest_closed 0/1, powerup_wand 0/1", s[0]);
			Assert.Matches("goals: chest_closed 1/1.*, powerup_wand 1/1", s[1]);
			Assert.Contains("dialogs: formLevelCompleted", s[1]);
			Assert.Contains("labelCoin: 200\n", s[1]);
			var player = game.ReadSave()["playerList"][0]["SaveData"];
			Assert.Contains(player["PowerUp"], p => (int)p["PowerUp"] == 1 && (bool)p["Unlocked"]);
			Assert.Equal(1, (int)player["CrystalFoundList"].First(c => (string)c["Name"] == "chest_closed")["Qtde"]);
		}

		[Theory]
		[InlineData("P1", false, 8)]
		[InlineData("P1", true, 4)]
		[InlineData("P2", false, 12)]
		[InlineData("PA", false, 6)]
		[InlineData("PB", false, 6)]
		public void APowerUpTokenTappedTwiceBreaksTheGatesInItsReach(string powerUp, bool expert, int gates)
		{
			// Nothing drops in (~), so no new line breaks a gate beside it.
			string row = "G G G G G G G";
			// A 7x7 board of gates with the power-up at 4 4; only the top row is marked ~, so
			// nothing drops in from above.
			var game = Level("G~ G~ G~ G~ G~ G~ G~/" + string.Join("/", Enumerable.Repeat(row, 2)) + "/G G G " + powerUp + " G G G/" + string.Join("/", Enumerable.Repeat(row, 3)), "Gate 99", expert: expert);
			// expert goes to both Level and Run: the level is written under the e name, and
			// cbExpert is ticked when the player is made.
			string[] s = Run(game, Play + "click 4 4\nclick 4 4\nwait 4\nshow\n", expert);
			Assert.Contains($"goals: gate {gates}/99", s[0]);
		}

		[Fact]
		public void ABoardWithNoMoveShufflesItsTokens()
		{
			// With these alternating rows no swap makes a line.
			var game = Level("2 3 2 3/4 5 4 5/3 2 3 2/5 4 5 4", "Gate 9");
			string[] s = Run(game, "LoadingScreen.LoadLevel level\nwait 7\nshow\nwait 5\nshow\n");
			Assert.Contains("labelNoValidMoves: No more moves: shuffling", s[0]);
			Assert.Contains("  2   3   2   3", Cells(s[0]));
			Assert.NotEqual(Cells(s[0]), Cells(s[1]));
			// The shuffle keeps the same tokens: the sorted digits of both grids match once Cells
			// has cut the row numbers off.
			Assert.Equal(Cells(s[0]).Where(char.IsDigit).OrderBy(c => c), Cells(s[1]).Where(char.IsDigit).OrderBy(c => c));
		}
	}
}
