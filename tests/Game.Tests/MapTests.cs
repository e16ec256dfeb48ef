/*
 * Drives the game through scripted GameRun sessions to check the map scene: level buttons by
 * progress, the story dialog after a won level, the bag book and its crystal pages, a level past
 * twenty-six, and the credits, demo and ending scenes. Most tests write a save built by Save, play
 * a script whose show steps print screens, and split the output on "scene: ", so each part after
 * the first holds one shown screen in script order. Query lines such as get_sprite print "= value"
 * into the part before the next show. Every test ends by requiring that no exception was recorded.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The map with its level buttons, story dialogs and book, and the scenes around it.</summary>
	public class MapTests
	{
		// An unlocked player past the intro; the rest of PlayerSaveData comes as JSON.
		static string Save(string player) => "{\"ActivePlayerIndex\":0,\"UnlockedGame\":true,\"playerList\":[{\"SaveData\":{\"Name\":\"Ann\"," +
			"\"NeedShowIntro\":false," + player + "}}]}";
		/// <summary>
		/// Used after a save with NeedShowIntro false, so pressing Play is expected to reach the
		/// map without the intro.
		/// </summary>
		const string ToMap = GameRun.ToMainMenu + "MainMenu.Play\nwait 9\n";

		/// <summary>
		/// Reads the save back after the run, so the assertion sees what the game stored. It takes
		/// the player at index 0, the only one Save writes.
		/// </summary>
		static JToken Player(GameRun game) => game.ReadSave()["playerList"][0]["SaveData"];

		[Fact]
		public void FirstPlayGoesThroughTheIntroToTheMapAndAWonLevelComesBackFinishedWithTheStory()
		{
			var game = new GameRun();
			// Each show adds one part: s[1] intro, s[2] map, s[3] level, s[4] and s[5] two dialog
			// lines, s[6] the map again. The win comes from the key n step with CheatMode on, as
			// s[4] shows three stars on level 1.
			string[] s = game.Play(GameRun.NewPlayer + "MainMenu.Play\nwait 6\nshow\npress btContinue\nwait 6\nshow\n" +
				"press MapLevel5\npress MapLevel1\nwait 6\nshow\nkey n\nwait 3\npress btContinue\nwait 8\nshow\n" +
				"press btNext\nwait 1\nshow\npress btSkip\nshow\n", "CheatMode=true").Split("scene: ");
			Assert.StartsWith("intro", s[1]);
			Assert.StartsWith("map", s[2]);
			Assert.Contains("Map/labelLevel: 1", s[2]);
			// Before the first win, no level button shows any star.
			Assert.DoesNotContain("Star1", s[2]);
			// The locked level 5 was refused, so level 1, still the current one, starts on its press.
			Assert.StartsWith("level", s[3]);
			// After the win the current level is 2 and the story dialog is open over the map.
			Assert.StartsWith("map\ndialogs: MapDialog", s[4]);
			Assert.Contains("MapLevel1/Star3: *", s[4]);
			Assert.Contains("Map/labelLevel: 2", s[4]);
			Assert.Contains("TitleLeft/labelTitle: Master Orin", s[4]);
			Assert.Contains("labelDialog: Lina, your parents went into the enchanted forest", s[4]);
			// btNext moves the dialog to the next speaker.
			Assert.Contains("TitleRight/labelTitle: Lina", s[5]);
			Assert.Contains("labelDialog: Then I will go and find them", s[5]);
			// btSkip leaves the map with no dialog open.
			Assert.StartsWith("map\ndialogs: \n", s[6]);
			Assert.DoesNotContain("labelDialog", s[6]);
			// The unlock is stored, not only shown.
			Assert.Equal(2, (int)Player(game)["UnlockedLevel"]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void LevelButtonsLookByProgressAndOnlyUnlockedLevelsAreSelectedThenPlayed()
		{
			var game = new GameRun();
			// Level 4 is the frontier, though completed (a replay): it looks selected, with no stars.
			game.WriteSave(Save("\"Level\":2,\"UnlockedLevel\":4,\"PlayerDialog\":{\"Dialogs\":[\"dialog1\",\"dialog3\"]},\"Levels\":[" +
				"{\"Level\":1,\"_Completed\":true,\"_Stars\":3},{\"Level\":2,\"_Completed\":true,\"_Stars\":1},{\"Level\":4,\"_Completed\":true,\"_Stars\":2}]"));
			// Pointing at MapLevel2 shows its info in s[1]. The get_sprite queries cover a
			// completed level, the frontier and a level past UnlockedLevel. The refused press of
			// MapLevel5 leaves level 2 current in s[2]. The first press of MapLevel1 selects it in
			// s[3], and the second press plays it in s[4].
			string screen = game.Play(ToMap + "point MapLevel2\nwait 1\nshow\nMapLevel1.get_sprite\nMapLevel4.get_sprite\nMapLevel5.get_sprite\n" +
				"press MapLevel5\nwait 0.1\nshow\npress MapLevel1\nwait 0.1\nshow\npress MapLevel1\nwait 6\nshow\n");
			string[] s = screen.Split("scene: ");
			Assert.Contains("labelLevelInfo: Level <color=white>2</color>", s[1]); // hovering shows its info
			// Stars follow _Stars: three on level 1 and exactly one on level 2.
			Assert.Contains("MapLevel1/Star3: *", s[1]);
			Assert.Contains("MapLevel2/Star1: *", s[1]);
			Assert.DoesNotContain("MapLevel2/Star2", s[1]);
			Assert.DoesNotContain("MapLevel4/Star", s[1]);
			// The three sprites print in the order of the three get_sprite queries.
			Assert.Contains("= SpriteFinished (Sprite)\n= SpriteSelected (Sprite)\n= SpriteDisabled (Sprite)\n", screen);
			Assert.Contains("Map/labelLevel: 2", s[2]);
			Assert.Contains("Map/labelLevel: 1", s[3]);
			Assert.StartsWith("map", s[3]);
			Assert.StartsWith("level", s[4]);
			Assert.Contains("LevelInterface/labelLevel: 1", s[4]);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void AtLevelSixTheBagBookAppearsOnceAndTheBookPagesThroughItsCrystals()
		{
			var game = new GameRun();
			game.WriteSave(Save("\"Level\":6,\"UnlockedLevel\":6,\"PlayerDialog\":{\"Dialogs\":[\"dialog1\",\"dialog3\"]}," +
				"\"CrystalFoundList\":[{\"Name\":\"crystal_earth\",\"Qtde\":3},{\"Name\":\"crystal_air\",\"Qtde\":2}]"));
			string screen = game.Play(ToMap + "show\nBookIcon.get_isActiveAndEnabled\npress btPrior\nwait 0.1\nshow\npress btPrior\n" +
				"press btNext\npress btNext\npress btNext\npress btNext\nwait 0.1\nshow\npress btNext\npress btClose\nwait 4\nshow\n" +
				"Map.MainMenu\nwait 6\nMainMenu.Play\nwait 9\nBookIcon.get_isActiveAndEnabled\nbtBookBagBook.get_isActiveAndEnabled\n");
			string[] s = screen.Split("scene: ");
			// New crystals open the book on their page: air (spread 2) was the last to animate.
			Assert.StartsWith("map\ndialogs: formBook", s[1]);
			Assert.Contains("LeftPage/Number: 3", s[1]);
			// Two gems on the air page, one for each of its Qtde 2.
			Assert.Equal(2, Regex.Matches(s[1], "/gem: \\*").Count);
			// This is the BookIcon query printed after the first show: the icon is active while
			// the book is open.
			Assert.EndsWith("= True\n", s[1]);
			Assert.Contains("LeftPage/Number: 1", s[2]);
			Assert.Equal(3, Regex.Matches(s[2], "/gem: \\*").Count);
			// The second btPrior on the first spread finds no active button.
			Assert.Contains("! No active button named btPrior", s[2]);
			Assert.Contains("LeftPage/Number: 9", s[3]);
			Assert.Contains("! No active button named btNext", s[3]);
			Assert.Contains("TitleLeft/labelTitle: Folio", s[4]);
			// After a return to the map, BookIcon is no longer active but btBookBagBook is.
			Assert.Contains("= False\n= True\n", s[4]);
			JToken player = Player(game);
			Assert.False((bool)player["NeedUnlockBagBook"]);
			Assert.Equal(5, (int)player["ActivePageBook"]);
			// QtdeShowedAnimation equal to Qtde (3) marks the earth animation as already shown.
			Assert.Equal(3, (int)player["CrystalFoundList"].First(c => (string)c["Name"] == "crystal_earth")["QtdeShowedAnimation"]);
			Assert.Empty(game.Exceptions);
		}

		/// <summary>
		/// The cases are level, page and spread. Spread is (page + 1) / 2, so page 3 gives 2 and
		/// page 10 gives 5.
		/// </summary>
		[Theory]
		[InlineData(9, 1, 1)]
		[InlineData(12, 3, 2)]
		[InlineData(20, 10, 5)]
		public void TheNewPageOfALevelFliesIntoTheSpreadThatHoldsIt(int level, int page, int spread)
		{
			var game = new GameRun();
			game.WriteSave(Save($"\"Level\":{level},\"UnlockedLevel\":{level},\"NeedUnlockBagBook\":false,\"BookRasgado\":true," +
				"\"PlayerDialog\":{\"Dialogs\":[\"dialog1\",\"dialog3\",\"dialog6\",\"dialog8\",\"dialog8_2\",\"dialog20\"]}"));
			string screen = game.Play(GameRun.ToMainMenu + "MainMenu.Play\nwait 12\nshow\nbtPrior.get_isActiveAndEnabled\n");
			Assert.Contains("dialogs: formBook", screen);
			Assert.Contains("\n= False\n", screen); // the torn book shows only that spread
			// Odd pages sit on the left page of their spread, even ones on the right.
			Assert.Contains((page % 2 == 1 ? "LeftPage" : "RightPage") + "/Number: " + page, screen);
			Assert.DoesNotContain("Number: " + (page + 1), screen);
			JToken player = Player(game);
			Assert.Equal(spread, (int)player["ActivePageBook"]);
			// Unlocked pages are exactly 1 through page, compared in order.
			Assert.Equal(Enumerable.Range(1, page), player["UnlockedBookPages"].Select(p => (int)p).OrderBy(p => p));
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void ABookClosedWhileItsAmuletFliesShowsNoStrayAmuletWhenOpenedAgain()
		{
			var game = new GameRun();
			game.WriteSave(Save("\"Level\":7,\"UnlockedLevel\":7,\"NeedUnlockBagBook\":false,\"PlayerDialog\":{\"Dialogs\":[\"dialog1\",\"dialog3\",\"dialog6\"]}," +
				"\"CrystalFoundList\":[{\"Name\":\"crystal_earth\",\"Qtde\":20,\"QtdeShowedAnimation\":20}]"));
			string screen = game.Play(GameRun.ToMainMenu + "MainMenu.Play\nwait 11\nAmuletAnim.get_isActiveAndEnabled\npress btClose\nwait 3\n" +
				"press btBookBagBook\nwait 1\nAmuletAnim.get_isActiveAndEnabled\n");
			// True while the amulet flies before the close, False after the book is opened again.
			Assert.Contains("= True\n= False\n", screen);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void ALevelPastTwentySixOpensFromTheMapWithItsBoardAndGoals()
		{
			var game = new GameRun();
			game.WriteSave(Save("\"Level\":27,\"UnlockedLevel\":27,\"NeedUnlockBagBook\":false,\"BookRasgado\":true"));
			string screen = game.Play(ToMap + "press MapLevel27\nwait 8\nshow\n");
			Assert.Contains("scene: level", screen);
			Assert.Contains("board: moves 0/25, score 0, status bsPlaying, level 27 casual", screen);
			// The row pattern fixes the cells that are laid out and allows any digit where a token
			// may vary.
			Assert.Matches("\n    3   \\.   \\d   G   \\d   \\d   \\d   G   \\d   \\.\n", screen);
			Assert.Contains("goals: token3 0/10, gate 0/4", screen);
			Assert.Empty(game.Exceptions);
		}

		[Fact]
		public void CreditsDemoAndEndingGoOnByTheirButtonsAndTheEndingRevealsItsText()
		{
			var game = new GameRun();
			game.WriteSave(Save("\"Level\":100,\"UnlockedLevel\":100,\"NeedUnlockBagBook\":false,\"BookRasgado\":true"));
			// Eight half-second steps, each printing maxVisibleCharacters.
			string reveal = string.Concat(Enumerable.Repeat("wait 0.5\nBoxDialogEnding.get_maxVisibleCharacters\n", 8));
			string[] s = game.Play(ToMap + "Map.Credits\nwait 6\nshow\npress btBack\nwait 6\nshow\nMap.MainMenu\nwait 6\n" +
				"MainMenu.BuyNow\nwait 6\nshow\npress btMainMenu\nwait 6\nshow\nLoadingScreen.LoadLevel ending\nwait 3\n" + reveal + "show\n").Split("scene: ");
			Assert.StartsWith("credits", s[1]);
			Assert.StartsWith("map", s[2]);
			Assert.StartsWith("demo", s[3]);
			Assert.StartsWith("mainmenu", s[4]);
			Assert.StartsWith("ending", s[5]);
			string text = "And so the forest was at peace again. The end.";
			Assert.Contains("BoxDialogEnding: " + text, s[5]);
			// The reveal values print before the final show, so they land in s[4], the part before
			// the ending screen.
			int[] shown = Regex.Matches(s[4], "= (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			// The text is partly shown at some step, fully shown at the last, and never shrinks.
			Assert.Contains(shown, n => n > 0 && n < text.Length);
			Assert.Equal(text.Length, shown.Last());
			Assert.Equal(shown.OrderBy(n => n), shown);
			Assert.Empty(game.Exceptions);
		}
	}
}
