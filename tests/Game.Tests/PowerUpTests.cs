using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The power-up bar in a level: charge and use, unlock, upgrade with coins, and what each
	/// power-up reaches at each level.</summary>
	public class PowerUpTests
	{
		const string Play = GameRun.ToMainMenu + "LoadingScreen.LoadLevel level\nwait 10\n";

		/// <summary>A player (tips off) at a level of the test's own (LevelEditor on), with coins and
		/// unlocked power-ups "KIND:LEVEL:TOKENS" (LevelPowerUps numbers: 1 wand, 4 whirlwind...).
		/// Rows of cells: a digit is a token of that colour (new ones are 4-6), g token1 on a gold tile,
		/// * the wand item, R rock, I imp, W a webbed token, . no cell; noSpawn: nothing new falls in.</summary>
		static GameRun Game(int number, string rows, string powerUps = "", int coins = 0, bool noSpawn = false)
		{
			var game = new GameRun();
			var p = powerUps.Split(',', System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(':').Select(int.Parse).ToArray())
				.Select(a => new JObject { ["PowerUp"] = a[0], ["Level"] = a[1], ["Unlocked"] = true, ["Tokens"] = a[2] });
			game.WriteSave(new JObject { ["ActivePlayerIndex"] = 0, ["UnlockedGame"] = true, ["playerList"] = new JArray(new JObject { ["SaveData"] = new JObject {
				["Name"] = "Ann", ["NeedShowIntro"] = false, ["ShowHelp"] = false, ["Level"] = number, ["UnlockedLevel"] = number, ["Coin"] = coins, ["PowerUp"] = new JArray(p) } }) }.ToString());
			string[] r = rows.Split(',');
			JObject Cell(char ch, int l, int c)
			{
				var t = new JObject { ["Linha"] = l + 1, ["Coluna"] = c + 1, ["NoSpawn"] = noSpawn && l == 0 };
				switch (ch)
				{
					case '*': t["TipoToken"] = 4; t["Token"] = "powerup_wand"; break;
					case 'R': t["TipoToken"] = 1; break;
					case 'I': t["TipoToken"] = 3; break;
					case 'W': t["PresoPattern"] = 1; break;
					case 'g': t["Token"] = "token1"; t["TokenSpecial"] = 1; break;
					default: t["Token"] = "token" + ch; break;
				}
				return t;
			}
			game.WriteLevel(number.ToString("000"), new JArray(r.SelectMany((row, l) => row.Select((ch, c) => (ch, l, c))).Where(x => x.ch != '.').Select(x => Cell(x.ch, x.l, x.c))),
				r[0].Length, r.Length, new { AvailableTokens = new[] { "token4", "token5", "token6" }, MovementsLimit = 20, Star1Moves = 20, Star2Moves = 16, Star3Moves = 14 },
				new
				{
					Objetives = new { Token1 = new { spriteId = "token1", Qtde = 50 }, Token2 = new { spriteId = "token2", Qtde = 50 }, Token3 = new { spriteId = "token3", Qtde = 50 } },
					LevelItems = new { Items = new[] { new { Item = "powerup_wand", Qtde = 0 } } },
				});
			return game;
		}

		static string Grid(string screen) => Regex.Match(screen, @"board: .*?\n(.*?)goals:", RegexOptions.Singleline).Groups[1].Value;
		static string Row(string screen, int row) => Grid(screen).Split('\n')[row + 1];
		static int Goal(string screen, int colour) => int.Parse(Regex.Match(screen, "token" + colour + @" (\d+)/").Groups[1].Value);
		static JToken Wand(GameRun game) => game.ReadSave()["playerList"][0]["SaveData"]["PowerUp"].First(p => (int)p["PowerUp"] == 1);

		[Fact]
		public void MatchesChargeTheWandWhichThenRemovesTheTokenItIsDraggedOntoAndTheWhirlwindShufflesOnATapOnlyWhenCharged()
		{
			var game = Game(1, "23423,34134,11243,42342,23421", "1:1:47,4:1:50");
			string[] s = game.Play(Play + "point PowerUp_Wand\nshow\ndrag PowerUp_Wand 5 5\nwait 2\nshow\n" +
				"click 3 2\nclick 3 3\nwait 4\npoint PowerUp_Wand\nshow\ndrag PowerUp_Wand 5 5\nwait 3\npoint PowerUp_Wand\nshow\n" +
				"tap PowerUp_Whirlwind\nwait 6\nshow\ntap PowerUp_Whirlwind\nwait 3\nshow\n", "LevelEditor=true").Split("scene: ");
			// 47 of 50 tokens: not charged, so the drag does nothing.
			Assert.Contains("PowerUp_Wand/PorcentFillLabel: 89%", s[1]);
			Assert.Equal(Grid(s[1]), Grid(s[2]));
			// The line of three token1 charges it: pointed at, it offers itself instead of a percentage.
			Assert.Equal(3, Goal(s[3], 1));
			Assert.Contains("Help/HelpDescription: Wand: drag onto a piece to remove it.", s[3]);
			Assert.DoesNotContain("PowerUp_Wand/PorcentFillLabel", s[3]);
			// Dragged onto the token1 at 5 5 it removes that one and empties.
			Assert.EndsWith("   1   .", Row(s[3], 5));
			Assert.Equal(4, Goal(s[4], 1));
			Assert.DoesNotContain("   1   .", Row(s[4], 5));
			Assert.Contains("PowerUp_Wand/PorcentFillLabel: ", s[4]);
			Assert.DoesNotContain("HelpDescription", s[4]);
			// The charged whirlwind shuffles; then, emptied, a tap changes nothing.
			Assert.NotEqual(Grid(s[4]), Grid(s[5]));
			Assert.Equal(Grid(s[5]), Grid(s[6]));
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void TheWandItemBroughtDownAtLevelThreeUnlocksAndChargesTheWandAndItIsAnnouncedOnce()
		{
			var game = Game(3, "23452,34523,*1234,12115");
			string[] s = game.Play(Play + "show\nclick 2 4\nclick 2 3\nwait 6\nshow\npress btClose\nwait 1\nshow\n" +
				"LevelInterface.RestartLevel\nwait 12\nshow\n", "LevelEditor=true").Split("scene: ");
			Assert.Contains("goals: token1 0/50, token2 0/50, token3 0/50, powerup_wand 0/1", s[1]);
			Assert.DoesNotContain("PowerUp_Wand/Level1", s[1]);
			Assert.StartsWith("level\ndialogs: formPowerUpUnlocked\n", s[2]);
			Assert.Contains("formPowerUpUnlocked/labelText: You unlocked the Wand! When its bar is full, drag it onto a piece to remove it.", s[2]);
			Assert.Contains("PowerUp_Wand/Level1: *", s[2]);
			Assert.Contains("powerup_wand 1/1", s[2]);
			Assert.StartsWith("level\ndialogs: \n", s[3]);
			// Replayed, the level starts with the wand and without the announcement.
			Assert.StartsWith("level\ndialogs: \n", s[4]);
			Assert.Contains("PowerUp_Wand/Level1: *", s[4]);
			Assert.True((bool)Wand(game)["Unlocked"]);
			Assert.True((int)Wand(game)["Tokens"] >= 50);
			Assert.Contains("Wand", game.ReadSave()["playerList"][0]["SaveData"]["Help"].Values<string>());
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void AnUpgradeWithTooFewCoinsAsksForMoreThenCoinsFromAGoldTileBuyLevelTwoAndAFullCharge()
		{
			var game = Game(1, "23423,34134,g1243,42342,23423", "1:1:10", coins: 1450);
			string[] s = game.Play(Play + "press btUpgrade\nshow\npress btBuy\nshow\nwait 2\npress btCancel\nclick 3 2\nclick 3 3\nwait 3\nshow\n" +
				"press btUpgrade\npress btBuy\nwait 1\npoint PowerUp_Wand\nshow\n", "LevelEditor=true").Split("scene: ");
			Assert.StartsWith("level\ndialogs: formUpgradePowerUp\n", s[1]);
			Assert.Contains("formUpgradePowerUp/labelTitle: Upgrade the Wand", s[1]);
			Assert.Contains("formUpgradePowerUp/labelLevel: Upgrade to level 2", s[1]);
			Assert.Contains("formUpgradePowerUp/labelPrice: 1500", s[1]);
			Assert.Contains("formUpgradePowerUp/NeedMoreCoins: Need more coins", s[2]);
			Assert.Contains("labelCoin: 1450\n", s[2]);
			Assert.DoesNotContain("PowerUp_Wand/Level2", s[2]);
			Assert.Contains("labelCoin: 1500\n", s[3]);
			Assert.StartsWith("level\ndialogs: \n", s[4]);
			Assert.Contains("labelCoin: 0\n", s[4]);
			Assert.Contains("PowerUp_Wand/Level2: *", s[4]);
			Assert.Contains("Help/HelpDescription: Wand", s[4]);
			Assert.Equal(0, (int)game.ReadSave()["playerList"][0]["SaveData"]["Coin"]);
			Assert.Equal(2, (int)Wand(game)["Level"]);
			Assert.Equal(1000, (int)Wand(game)["Tokens"]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void FromLevelTwoTheUpgradeCostsAsMuchAndGoesToThreeWhereNoUpgradeIsOffered()
		{
			var game = Game(1, "23423,34134,11243,42342,23423", "1:2:0", coins: 1600);
			string[] s = game.Play(Play + "press btUpgrade\nshow\npress btBuy\nwait 1\nshow\npress btUpgrade\n", "LevelEditor=true").Split("scene: ");
			Assert.Contains("formUpgradePowerUp/labelLevel: Upgrade to level 3", s[1]);
			Assert.Contains("formUpgradePowerUp/labelPrice: 1500", s[1]);
			Assert.Contains("formUpgradePowerUp/labelDescription: Level 3: the wand also removes the pieces above and below.", s[1]);
			Assert.Contains("labelCoin: 100\n", s[2]);
			Assert.Contains("PowerUp_Wand/Level3: *", s[2]);
			// The wand at 3 and the locked power-ups offer no upgrade.
			Assert.Contains("! No active button named btUpgrade\n", s[2]);
			Assert.Equal(3, (int)Wand(game)["Level"]);
			Assert.Empty(game.Exceptions);
		}

		[Theory]
		[InlineData(1, 4, 4, 4, 1, 0, 4, 5)]
		[InlineData(2, 2, 2, 2, 1, 2, 6, 7)]
		[InlineData(3, 0, 0, 0, 2, 3, 8, 8)]
		public void EachPowerUpReachesTheTokenUnderItAndFromLevelTwoItsSidesAndFromThreeAboveAndBelow(int level, int webs, int rocks, int imps,
			int wandCentre, int wandSides, int lightningMin, int lightningMax)
		{
			// Five webs, rocks and imps in crosses; a wand cross of token2 in the middle and above, token3
			// beside and below; eight token1 for the lightning. Nothing new falls in, so what a power-up
			// removes stays gone.
			var game = Game(1, "425.4R6.5I4,323.RRR.III,536.6R4.4I6,6W4.515.655,WWW.464.514,4W5.656.446,141.151.151",
				string.Join(",", Enumerable.Range(1, 6).Select(k => k + ":" + level + ":1000")), noSpawn: true);
			string[] b = game.Play(Play + "show\ndrag PowerUp_Torch 2 5\nwait 4\nshow\ndrag PowerUp_Hammer 6 2\nwait 6\nshow\n" +
				"drag PowerUp_Stake 10 2\nwait 6\nshow\ndrag PowerUp_Wand 2 2\nwait 3\nshow\ndrag PowerUp_Lightning 11 7\nwait 1.5\nshow\n", "LevelEditor=true").Split("scene: ");
			int Count(string screen, string cell) => Regex.Matches(Grid(screen), cell).Count;
			Assert.Equal((5, 5, 5), (Count(b[1], "w"), Count(b[1], " R"), Count(b[1], " I")));
			Assert.Equal(webs, Count(b[2], "w"));
			Assert.Equal(rocks, Count(b[3], " R"));
			Assert.Equal(imps, Count(b[4], " I"));
			Assert.Equal((wandCentre, wandSides), (Goal(b[5], 2), Goal(b[5], 3)));
			// The lightning hits the token1 under it and a random share of the others: half, 70%, all.
			Assert.InRange(Goal(b[6], 1), lightningMin, lightningMax);
			Assert.Empty(game.Exceptions);
		}
	}
}
