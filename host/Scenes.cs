// The scenes and prefabs, built in code from the game's own components (there are no scene
// files). The engine wires the serialized fields a builder leaves null (see Engine.Wire); a
// builder sets by hand only what that cannot give: which object a field means when several could,
// lists, the parent a label sits under, and the buttons' persistent listeners, as a scene wires them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("publisher", Publisher);
			Engine.RegisterScene("splash", Splash);
			Engine.RegisterScene("loading", LoadingScene);
			Engine.RegisterScene("mainmenu", MainMenuScene);
			Engine.RegisterPrefab("Prefabs/formOptions", Engine.BuildPrefab("formOptions", FormOptions, false));
			Engine.RegisterPrefab("Prefabs/formQuitGame", Engine.BuildPrefab("formQuitGame", FormQuitGame, false));
			Engine.RegisterPrefab("Prefabs/formGameMode", Engine.BuildPrefab("formGameMode", FormGameMode, false));
			Engine.RegisterPrefab("Prefabs/formExtras", Engine.BuildPrefab("formExtras", g => CloseButton(g.AddComponent<Dialog>()), false));
			Engine.RegisterPrefab("Prefabs/formRemoveAds", Engine.BuildPrefab("formRemoveAds", FormRemoveAds, false));
			RegisterLevel();
			RegisterMap();
			RegisterEditor();
			RegisterOthers();
		}

		// Each area's scenes and prefabs are built in its own file (Scenes.Level.cs, ...).
		static partial void RegisterLevel();
		static partial void RegisterMap();
		static partial void RegisterEditor();
		static partial void RegisterOthers();

		// ---- building blocks -----------------------------------------------------------------

		public static GameObject Go(string name, object parent = null, bool active = true)
		{
			var g = new GameObject(name);
			if (parent != null) g.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform, false);
			if (!active) g.SetActive(false);
			return g;
		}

		public static T Add<T>(string name, object parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

		/// <summary>A button wired in the scene to a method (a persistent listener). Given a dialog,
		/// it becomes the dialog's escape or OK button when named so (btCancel/btClose, btOk).</summary>
		public static Button Btn(string name, object parent, Dialog dialog, UnityAction onClick)
		{
			var b = Add<Button>(name, parent);
			b.onClick.AddPersistentListener(onClick);
			if (dialog != null && (name == "btCancel" || name == "btClose")) dialog.EscapeButton = b;
			if (dialog != null && name == "btOk") dialog.OkButton = b;
			return b;
		}
		public static Button Btn(string name, object parent, UnityAction onClick) => Btn(name, parent, null, onClick);

		/// <summary>A dialog's close button, which is also its escape button.</summary>
		public static Button CloseButton(Dialog dialog) => Btn("btClose", dialog, dialog, () => Dialogs.CloseDialog(dialog));

		public static Toggle Check(string name, object parent, UnityAction<bool> onChange = null, ToggleGroup group = null)
		{
			var t = Add<Toggle>(name, parent);
			if (onChange != null) t.onValueChanged.AddPersistentListener(onChange);
			if (group != null) t.SetIsOnWithoutNotify(false);
			t.group = group;
			return t;
		}

		/// <summary>A dialog: an inactive object holding Dialog, a CanvasGroup and the form's own component.</summary>
		public static T Form<T>(string name, object parent, out Dialog dialog) where T : Component
		{
			GameObject g = parent is GameObject root && root.name == name ? root : Go(name, parent, false);
			dialog = g.GetComponent<Dialog>() ?? g.AddComponent<Dialog>();
			if (!g.GetComponent<CanvasGroup>()) g.AddComponent<CanvasGroup>();
			return typeof(T) == typeof(Dialog) ? g.GetComponent<T>() : g.GetComponent<T>() ?? g.AddComponent<T>();
		}

		// ---- the first scenes ------------------------------------------------------------------

		/// <summary>The publisher's splash: shows splash1-3.jpg from StreamingAssets where present,
		/// then loads "splash".</summary>
		static void Publisher()
		{
			var splash = Add<PublisherSplash>("PublisherSplash");
			splash.Black = Add<SpriteFadeInOut>("Black", splash);
			Engine.Wire();
			splash.Splash1 = splash.Splash2 = splash.Splash3 = null;
		}

		/// <summary>The scene with Main (kept across scenes, with MainConfig, the canvases, the black
		/// cover and the banners), and the loading screen that goes on to the main menu.</summary>
		static void Splash()
		{
			var main = Add<Main>("Main");
			main.gameObject.AddComponent<DarkTonic.MasterAudio.MasterAudio>();
			var config = Add<MainConfig>("MainConfig", main);
			config.Canvas = Add<Canvas>("Canvas", main);
			config.CanvasFront = Add<Canvas>("CanvasFront", main);
			config.BuildVersion = Add<TMPro.TextMeshProUGUI>("BuildVersion", Go("BuildPanel", config.CanvasFront));
			config.BuildFPS = Add<TMPro.TextMeshProUGUI>("BuildFPS", config.BuildVersion.transform.parent);
			main.BlackFront = Add<Image>("BlackFront", config.CanvasFront);
			main.BlackFront.gameObject.AddComponent<Animator>();
			main.formAchievementUnlocked = Add<formAchievementUnlocked>("formAchievementUnlocked", config.CanvasFront, false);
			main.GameCursor = Add<GameCursor>("GameCursor", Add<Canvas>("CanvasCursor", main));
			main.formAchievements = Achievements(config.Canvas);
			LoadingObjects();
			Engine.Wire();
			Settings.Apply(config);
			// The achievements' icons, looked up by name (blank placeholders, as all art here).
			for (int i = 1; i <= 24; i++) config.Sprites.Add(new Sprite("achiev_" + i.ToString("00")));
		}

		static void LoadingScene() => LoadingObjects();

		static void LoadingObjects()
		{
			var loading = Add<Loading>("Loading");
			loading.FillBar = Add<Image>("FillBar", loading);
			loading.FillBar.fillAmount = 0;
			Add<LoadingScreen>("LoadingScreen");
		}

		static RectTransform Achievements(Canvas canvas)
		{
			var a = Form<formAchievements>("formAchievements", canvas, out Dialog dialog);
			CloseButton(dialog);
			// One entry an achievement, with its done mark drawn as text.
			for (int i = 1; i <= 24; i++)
			{
				var item = Go("Achievement" + i.ToString("00"), a);
				a.Items.Add(item);
				a.labelTitles.Add(Add<TMPro.TextMeshProUGUI>("labelTitle", item));
				a.labelDescriptions.Add(Add<TMPro.TextMeshProUGUI>("labelDescription", item));
				a.labelQtdes.Add(Add<TMPro.TextMeshProUGUI>("labelQtde", item));
				a.Completed.Add(Glyph("Completed", item, "done", false).gameObject);
			}
			return (RectTransform)dialog.transform;
		}

		// ---- the main menu ---------------------------------------------------------------------

		static void MainMenuScene()
		{
			var menu = Add<MainMenu>("MainMenu");
			Btn("btPlay", menu, menu.Play);
			Btn("btOptions", menu, menu.Options);
			Btn("btPlayers", menu, menu.ChangePlayer);
			menu.btQuit = (RectTransform)Btn("btQuit", menu, menu.Quit).transform;
			menu.btExtras = (RectTransform)Btn("btExtras", menu, menu.Extras).transform;
			menu.btExtras.gameObject.AddComponent<CanvasGroup>();
			menu.btAchievements = Btn("btAchievements", menu, menu.Achievements).gameObject.AddComponent<CanvasGroup>();
			menu.btLevelEditor = Btn("btLevelEditor", menu, menu.LevelEditor).gameObject;
			menu.btUnlockNow = (RectTransform)Btn("btUnlockNow", menu, menu.UnlockNow).transform;
			menu.btMoreGames = (RectTransform)Btn("btMoreGames", menu, menu.MoreGames).transform;

			var create = Form<interfaceCreatePlayer>("formCreatePlayer", menu, out Dialog createDialog);
			menu.formCreatePlayer = createDialog;
			create.btCancel = Btn("btCancel", create, createDialog, create.CloseNewPlayer);
			Btn("btOk", create, createDialog, create.NewPlayerOk);
			var select = create.gameObject.AddComponent<SelectPlayer>();
			Btn("btNext", create, select.Next);
			Btn("btPrior", create, select.Prior);

			var players = Form<Dialog>("formPlayers", menu, out Dialog playersDialog);
			menu.formPlayers = (RectTransform)players.transform;
			Btn("btNewPlayer", players, () => Dialogs.ShowDialog(menu.formCreatePlayer));
			CloseButton(playersDialog);

			var error = Form<formError>("formError", menu, out Dialog errorDialog);
			Btn("btClose", error, errorDialog, error.Close);
		}

		// ---- the shared dialogs (prefabs MainConfig.LoadPrefabs loads) -------------------------

		static void FormOptions(GameObject g)
		{
			var o = Form<interfaceOptions>("formOptions", g, out Dialog dialog);
			o.SFXVolume = Add<Slider>("SFXVolume", g);
			o.SFXVolume.onValueChanged.AddPersistentListener(o.SetSFXVolume);
			o.MusicVolume = Add<Slider>("MusicVolume", g);
			o.MusicVolume.onValueChanged.AddPersistentListener(o.SetMusicVolume);
			o.cbCustomCursor = Check("cbCustomCursor", g, o.CustomCursor);
			o.cbFullScreen = Check("cbFullScreen", g, o.FullScreen);
			o.cbShowHelp = Check("cbShowHelp", g, o.ShowHelp);
			o.cbShowHint = Check("cbShowHint", g, o.ShowHint);
			o.btOk = (RectTransform)Btn("btOk", g, dialog, o.Ok).transform;
			o.btCancel = (RectTransform)Btn("btCancel", g, dialog, o.Cancel).transform;
			Btn("btGameMode", g, o.ChangeGameMode);
			Btn("btLanguage", g, o.Language);
			o.btFlag = Add<Image>("btFlag", Go("FlagPanel", g));
			o.LanguageGameObject = (RectTransform)Go("LanguageGameObject", g, false).transform;
			o.LanguageGameObject.gameObject.AddComponent<Image>();
			Btn("btLanguageClose", o.LanguageGameObject, o.LanguageClose);
			var group = o.LanguageGameObject.gameObject.AddComponent<ToggleGroup>();
			foreach (var (name, pick) in new (string, UnityAction<bool>)[] { ("English", o.English), ("Dutch", o.Dutch), ("Spanish", o.Spanish),
				("German", o.German), ("Japanese", o.Japanese), ("French", o.French), ("Portuguese", o.Portuguese), ("Italian", o.Italian) })
				o.LanguageToggles.Add(Check("cb" + name, o.LanguageGameObject, pick, group));
		}

		static void FormQuitGame(GameObject g)
		{
			var q = Form<formQuitGame>("formQuitGame", g, out Dialog dialog);
			Btn("btOk", g, dialog, q.QuitGame);
			Btn("btCancel", g, dialog, q.CloseQuitGame);
		}

		static void FormGameMode(GameObject g)
		{
			var m = Form<formGameMode>("formGameMode", g, out Dialog dialog);
			var mode = Go("Group", g).AddComponent<ToggleGroup>();
			m.Group.Add(Check("cbChallenge", mode.gameObject, null, mode));
			m.Group.Add(m.cbRexaled = Check("cbRexaled", mode.gameObject, null, mode));
			var difficulty = Go("DifficultyChecks", g).AddComponent<ToggleGroup>();
			m.DifficultyChecks.Add(m.cbCasual = Check("cbCasual", difficulty.gameObject, null, difficulty));
			m.DifficultyChecks.Add(Check("cbExpert", difficulty.gameObject, null, difficulty));
			Btn("btOk", g, dialog, m.Ok);
			Btn("btCancel", g, dialog, m.Cancel);
		}

		static void FormRemoveAds(GameObject g)
		{
			var r = Form<formRemoveAds>("formRemoveAds", g, out Dialog dialog);
			r.RemoveAdsCanvasGroup = Add<CanvasGroup>("RemoveAdsCanvasGroup", g);
			r.PleaseWaitCanvasGroup = Add<CanvasGroup>("PleaseWaitCanvasGroup", g, false);
			r.labelPleaseWait = Add<TMPro.TextMeshProUGUI>("labelPleaseWait", r.PleaseWaitCanvasGroup);
			r.btRemoveAds = Btn("btRemoveAds", r.RemoveAdsCanvasGroup, dialog, r.Buy);
			r.btAlreadyBought = Btn("btAlreadyBought", r.RemoveAdsCanvasGroup, r.AlreadyBought);
			Btn("btCancel", r.RemoveAdsCanvasGroup, dialog, r.MaybeLater);
		}
	}
}
