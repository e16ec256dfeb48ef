// The map scene (its level buttons, the book with its pages, the story dialog and the map's forms),
// the ending scene, and the scenes with no scripts of their own (intro, credits, demo): blank, with
// the button that goes on. Art is blank, but for the stars, crystals and page numbers, drawn as text.
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Registers the map and ending scenes by their builders; intro, demo and credits are each
		/// built inline as one blank object with a single button, and the credits' back button
		/// loads whatever LoadingScreen.LasttLevelLoaded names when it is clicked.
		/// </summary>
		static partial void RegisterMap()
		{
			Engine.RegisterScene("map", MapScene);
			Engine.RegisterScene("ending", EndingScene);
			Engine.RegisterScene("intro", () => Btn("btContinue", Go("Intro"), () => LoadingScreen.LoadLevel("map")));
			Engine.RegisterScene("demo", () => Btn("btMainMenu", Go("Demo"), () => LoadingScreen.LoadLevel("mainmenu")));
			Engine.RegisterScene("credits", () => Btn("btBack", Go("Credits"), () => LoadingScreen.LoadLevel(LoadingScreen.LasttLevelLoaded)));
		}

		/// <summary>
		/// Makes a text label carrying the given text, which is how stars, crystals and page
		/// numbers become visible to the show command; passing active false creates it hidden.
		/// </summary>
		static TextMeshProUGUI Glyph(string name, object parent, string text, bool active = true)
		{
			var l = Add<TextMeshProUGUI>(name, parent, active);
			l.text = text;
			return l;
		}

		static void MapScene()
		{
			var map = Add<Map>("Map");
			map.MapCanvas = map.gameObject.AddComponent<Canvas>();
			var scroll = Add<ScrollRect>("ScrollView", map);
			map.ScrollView = (RectTransform)scroll.transform;
			map.Content = (RectTransform)Go("Content", scroll).transform;
			// The anchored y runs 27.575 per level: level 1 sits at 27.575 - 1403.575 = -1376 and
			// level 100 at 2757.5 - 1403.575 = 1353.925.
			for (int i = 1; i <= 100; i++)
			{
				// Level 1 at the foot of the map (offset 2730), level 100 at its top (offset 0).
				var l = Add<MapLevel>("MapLevel" + i, map.Content);
				l.Level = i;
				((RectTransform)l.transform).anchoredPosition = new Vector2(0, 27.575f * i - 1403.575f);
				l.LevelSprite = l.gameObject.AddComponent<Image>();
				// One sprite instance serves as both the level's current sprite and its disabled
				// sprite, so every level starts drawn as disabled.
				l.LevelSprite.sprite = l.SpriteDisabled = new Sprite("SpriteDisabled");
				// The click is a persistent listener on a Button, so "press MapLevel7" reaches
				// MapLevel.Click through the same onClick path as any other button.
				l.gameObject.AddComponent<Button>().onClick.AddPersistentListener(l.Click);
				l.gameObject.AddComponent<ScrollRectNoDrag>().MainScroll = scroll;
				l.Star1 = Glyph("Star1", l, "*", false).gameObject;
				l.Star2 = Glyph("Star2", l, "*", false).gameObject;
				l.Star3 = Glyph("Star3", l, "*", false).gameObject;
			}
			map.btPlay = (RectTransform)Btn("btPlay", map, map.Play).transform;
			Btn("btMenu", map, map.Menu);
			// The field holds a CanvasGroup added to the button's own object, not the button
			// itself; btBook and btBookBagBook likewise hold Images on their button objects.
			map.btAchievements = Btn("btAchievements", map, map.Achievements).gameObject.AddComponent<CanvasGroup>();
			map.btBook = Btn("btBook", map, map.ShowBook).gameObject.AddComponent<Image>();
			map.btBookBagBook = Btn("btBookBagBook", map, map.ShowBook).gameObject.AddComponent<Image>();
			// Both book buttons open the book, but the bag one starts inactive, so only btBook can
			// be pressed at first.
			map.btBookBagBook.gameObject.SetActive(false);
			map.BookIcon = Add<Image>("BookIcon", map, false);
			map.InfoCanvasGroup = Add<CanvasGroup>("InfoCanvasGroup", map, false);
			map.labelLevelInfo = Add<TextMeshProUGUI>("labelLevelInfo", map.InfoCanvasGroup);
			map.labelMovesInfo = Add<TextMeshProUGUI>("labelMovesInfo", map.InfoCanvasGroup);
			var frame = Add<frameRemoveAds>("frameRemoveAds", map, false);
			Btn("btCloseFrame", frame, frame.Close);
			Btn("btRemoveAds", frame, frame.RemoveAds);

			// Form creates an inactive child named formMenu under the map and returns its Dialog
			// through map.formMenu.
			Form<formMenu>("formMenu", map, out map.formMenu);
			CloseButton(map.formMenu);
			Btn("btOptions", map.formMenu, map.Options);
			Btn("btQuit", map.formMenu, map.QuitGame);
			Btn("btMainMenu", map.formMenu, map.MainMenu);
			Btn("btCredits", map.formMenu, map.Credits);
			Form<Dialog>("formDemoEnded", map, out map.formDemoEnded);
			CloseButton(map.formDemoEnded);
			Form<Dialog>("formGameCompleted", map, out map.formGameCompleted);
			CloseButton(map.formGameCompleted);
			var help = Form<formHelpMap>("formHelpMap", map, out Dialog helpDialog);
			Btn("btClose", help, helpDialog, help.CloseHelp);

			var talk = Form<MapDialog>("MapDialog", map, out _);
			// Seven character images, Char1 to Char7, all inactive; index 4 (Char5) also gets the
			// disintegration effect.
			talk.Personagens = Enumerable.Range(1, 7).Select(c => Add<Image>("Char" + c, talk, false)).ToList();
			talk.Personagens[4].gameObject.AddComponent<_2dxFX_DesintegrationFX>();
			// All six bubbles share one name, so a lookup by the name "Bubble" finds only the
			// first active one.
			for (int b = 0; b < 6; b++) talk.BubbleList.Add(Add<Image>("Bubble", talk));
			talk.BoxDialog = (RectTransform)Add<CanvasGroup>("BoxDialog", talk).transform;
			// Both title labels are named labelTitle and are told apart only by their parents,
			// TitleLeft and TitleRight.
			talk.BoxDialogTitleLeftLabel = Add<TextMeshProUGUI>("labelTitle", Go("TitleLeft", talk.BoxDialog));
			talk.BoxDialogTitleRightLabel = Add<TextMeshProUGUI>("labelTitle", Go("TitleRight", talk.BoxDialog));
			talk.labelDialog = Add<TextMeshProUGUI>("labelDialog", talk.BoxDialog);
			Btn("btNext", talk.BoxDialog, talk.NextDialog);
			Btn("btSkip", talk, talk.SkipDialog);

			var book = Form<Book>("formBook", map, out map.formBook);
			CloseButton(map.formBook);
			book.btPrior = (RectTransform)Btn("btPrior", book, book.PriorPage).transform;
			book.btNext = (RectTransform)Btn("btNext", book, book.NextPage).transform;
			book.Witch = Add<Image>("Witch", book);
			book.Witch.gameObject.AddComponent<_2dxFX_DesintegrationFX>();
			// Spreads 1-4 hold the crystals of an element, with its amulet in a slot; the last one
			// holds the four amulets.
			string[] items = { "crystal_earth", "crystal_air", "crystal_water", "crystal_fire", "" };
			// Slots 0-3 are the amulets on spreads 1-4 (earth, air, water, fire in that order);
			// slots 4-7 are the four on the last spread.
			var amulets = new Image[8];
			for (int i = 0; i < 5; i++)
			{
				var p = Add<BookPage>("BookPage" + (i + 1), book);
				p.Item = items[i];
				// Spread i holds pages 2i+1 and 2i+2: the first spread shows 1 and 2, the fifth 9
				// and 10.
				p.LeftPageNumber = 2 * i + 1;
				p.RightPageNumber = 2 * i + 2;
				p.LeftPage = (RectTransform)Add<CanvasGroup>("LeftPage", p).transform;
				p.RightPage = (RectTransform)Add<CanvasGroup>("RightPage", p).transform;
				Glyph("Number", p.LeftPage, p.LeftPageNumber.ToString());
				Glyph("Number", p.RightPage, p.RightPageNumber.ToString());
				if (i < 4)
				{
					// Twenty hidden crystal images per element spread, each with a "*" glyph child
					// so a shown crystal appears as text.
					p.Crystals = Enumerable.Range(1, 20).Select(c => { var gem = Add<Image>("Crystal" + c, p, false); Glyph("gem", gem, "*"); return gem; }).ToList();
					amulets[i] = Add<Image>("Amulet", Add<Image>("AmuletSlot", p));
				}
				else for (int a = 4; a < 8; a++) amulets[a] = Add<Image>("Amulet" + a, p);
				book.BookPages.Add(p);
			}
			(book.AmuletEarth, book.AmuletAir, book.AmuletWater, book.AmuletFire) = (amulets[0], amulets[1], amulets[2], amulets[3]);
			(book.AmuletEarth_LastPage, book.AmuletAir_LastPage, book.AmuletWater_LastPage, book.AmuletFire_LastPage) = (amulets[4], amulets[5], amulets[6], amulets[7]);
			book.ActivePage = book.BookPages[0];
		}

		static void EndingScene()
		{
			var box = Add<BoxDialogEnding>("BoxDialogEnding");
			box.label = box.gameObject.AddComponent<TextMeshProUGUI>();
			// The label text is the "ending" translation looked up once, while the scene is built.
			box.label.text = LocalizationManager.GetTranslation("ending");
			Add<Char04_Animate>("Char04");
			Btn("btContinue", box, () => LoadingScreen.LoadLevel("map"));
		}
	}
}
