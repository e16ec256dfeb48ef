// The level scene: the board with its camera and its pool of pieces and effects, and the level's
// interface (moves, score, goals, power-up bar, tips) with its dialogs; and the goal icon prefab.
using System;
using System.Linq;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterLevel()
		{
			Engine.RegisterScene("level", LevelScene);
			Engine.RegisterPrefab("Prefabs/LevelObjective", Engine.BuildPrefab("LevelObjective", g =>
			{
				// The hover tip holds its text and starts hidden; a plain goal has no item ("" as Unity's serializer leaves it).
				var o = g.AddComponent<LevelObjective>();
				o.HelpText = Add<TextMeshProUGUI>("HelpText", o.Help = Add<CanvasGroup>("Help", g, false));
				o.ObjectiveItem = new BoardLevelItem { Item = "" };
			}));
		}

		// What the board spawns from the "BoardItems" pool, with the components the code asks of each;
		// the other effects are blank.
		static readonly (string name, Type[] parts)[] boardItems = {
			("Tab", new[] { typeof(BoardTab), typeof(BoxCollider2D) }),
			("Token", new[] { typeof(Token), typeof(TokenSelecionadoEffect), typeof(BoxCollider2D) }),
			("ScoreEffect", new[] { typeof(ScoreEffect) }), ("prefab_coinbonus", new[] { typeof(CoinBonus) }), ("prefab_coinuse", new[] { typeof(CoinUse) }),
			("GoldTokenFound", new[] { typeof(GoldTokenFound), typeof(SpriteRenderer) }), ("KeyFound", new[] { typeof(SpriteRenderer) }),
			("CrystalFound", new[] { typeof(SpriteRenderer) }), ("TokenMatchEffect", new[] { typeof(SpriteRenderer) }),
			("PowerUp3", new[] { typeof(PowerUp3) }), ("BombParticle", new[] { typeof(BombParticle), typeof(ParticleSystem) }),
			("ExplodePowerUp1Trail", new[] { typeof(ExplodePowerUp01Trail) }), ("WandParticle", new[] { typeof(WandParticle) }),
			("TorchParticle", new[] { typeof(TorchParticle) }),
		};
		const string blankEffects = "BombParticleExplode ExplodePowerUp1 ExplodePowerUp2 rock_break rock_break_big gate_break web_break ice_break Lightning Smoke Blood Teia";
		static GameObject[] boardItemPrefabs;

		/// <summary>The board with its camera, and the "BoardItems" pool it spawns its pieces and
		/// effects from (the level and the editor scenes both hold them).</summary>
		public static Board BoardAndPool()
		{
			boardItemPrefabs ??= boardItems.Concat(blankEffects.Split(' ').Select(n => (name: n, parts: Type.EmptyTypes)))
				.Select(i => Engine.BuildPrefab(i.name, g => { foreach (Type t in i.parts) g.AddComponent(t); })).ToArray();
			var pool = Add<SpawnPool>("BoardItems");
			foreach (GameObject prefab in boardItemPrefabs) pool.AddPrefab(prefab.transform);
			var board = Add<Board>("Board");
			board.BoardCamera = Add<Camera>("BoardCamera", board);
			board.BoardCamera.gameObject.AddComponent<BoardCamera>();
			return board;
		}

		static void LevelScene()
		{
			var level = Add<Level>("Level");
			level.btBackToEditor = Btn("btBackToEditor", level, level.BackToEditor).gameObject;
			BoardAndPool();
			var li = Add<LevelInterface>("LevelInterface");
			Add<AnimatedValue>("labelScore", li);
			Add<TextMeshProUGUI>("Sign", li.MovementsLeftInfinity = Add<Image>("MovementsLeftInfinity", li)).text = "∞";
			li.HelpMask = (RectTransform)Add<ToJ.Mask>("HelpMask", li, false).transform;
			li.ArrowHelp = Add<ArrowHelp>("ArrowHelp", li, false);
			// The hint arrow starts active (its Awake makes it the board's) but hidden, until the board shows a hint.
			var hint = Add<HintArrow>("HintArrow", li);
			(hint.TickCount, hint.Arrow) = (6, Add<SpriteRenderer>("Arrow", hint));
			hint.Arrow.color = new Color(1, 1, 1, 0);
			Add<LevelObjectives>("LevelObjectives", li);
			Btn("btMenu", li, li.Menu);
			li.labelNoValidMoves = Add<TextMeshProUGUI>("labelNoValidMoves", li, false);
			li.labelNoValidMoves.text = "No more moves: shuffling";
			// The spiders a level wakes (Info.Spiders): each hangs apart above the board, over no cell, and throws
			// webs on it; a torch brought over one (its collider) burns it, with fire and smoke.
			for (int i = 1; i <= 2; i++)
			{
				var spider = Add<Spider>("Spider" + i, li);
				spider.AranhaNumero = i;
				spider.gameObject.AddComponent<SpriteRenderer>();
				spider.gameObject.AddComponent<BoxCollider2D>();
				spider.transform.localPosition = new Vector3(320 * i - 160, 1200);
				(spider.Fire, spider.Smoke) = (Go("Fire", spider, false), Go("Smoke", spider, false));
			}

			var score = Add<LevelScore>("LevelScore", li);
			score.Star1Image = (RectTransform)Go("Star1Image", Add<CanvasGroup>("Star1", score)).transform;
			score.Star2Image = (RectTransform)Go("Star2Image", Add<CanvasGroup>("Star2", score)).transform;
			score.Star3Image = (RectTransform)Go("Star3Image", Add<CanvasGroup>("Star3", score)).transform;

			var bar = Add<LevelPowerUpBar>("LevelPowerUpBar", li);
			bar.HelpDescription = Add<TextMeshProUGUI>("HelpDescription", bar.Help = Add<CanvasGroup>("Help", bar));
			foreach (LevelPowerUps kind in new[] { LevelPowerUps.Hammer, LevelPowerUps.Lightning, LevelPowerUps.Stake, LevelPowerUps.Torch, LevelPowerUps.Wand, LevelPowerUps.Whirlwind })
			{
				var p = Add<LevelPowerUp>("PowerUp_" + kind, bar);
				p.PowerUp = kind;
				p.btUpgrade = Btn("btUpgrade", p, p.Upgrade).gameObject;
				// The level pips are drawn as text, so the screen shows a power-up's level.
				GameObject Pip(string name) { var l = Add<TextMeshProUGUI>(name, p); l.text = "*"; return l.gameObject; }
				(p.Level1, p.Level2, p.Level3) = (Pip("Level1"), Pip("Level2"), Pip("Level3"));
				bar.LevelPowerUpList.Add(p);
			}

			var menu = Form<formMenu>("formMenu", li, out li.formMenu);
			CloseButton(li.formMenu);
			Btn("btOptions", menu, li.Options);
			Btn("btRestart", menu, li.RestartLevel);
			Btn("btMap", menu, li.Map);
			Btn("btMainMenu", menu, li.MainMenu);
			Btn("btQuit", menu, li.QuitGame);

			var completed = Form<formLevelCompleted>("formLevelCompleted", li, out li.formLevelCompleted);
			completed.btContinue = Btn("btContinue", completed, level.BackToEditor).gameObject;
			// The stars are drawn as text, so the screen shows how many were won.
			RectTransform Star(string name) { var l = Add<TextMeshProUGUI>(name, completed); l.text = "*"; return (RectTransform)l.transform; }
			(completed.Star1, completed.Star2, completed.Star3) = (Star("Star1"), Star("Star2"), Star("Star3"));
			completed.lbRemainingMovements = Add<TextMeshProUGUI>("lbRemainingMovements", Go("RemainingMovements", completed));
			completed.Objectives = new ObjectiveCompleted[4];
			for (int i = 0; i < 4; i++) completed.Objectives[i] = Add<ObjectiveCompleted>("Objective" + (i + 1), completed);

			var outOfMoves = Form<formOutOfMoves>("formOutOfMoves", li, out li.formNoMovesLeft);
			outOfMoves.btBuy = (RectTransform)Btn("btBuy", outOfMoves, outOfMoves.Buy).transform;
			Btn("btRestart", outOfMoves, li.RestartLevel);
			Btn("btMap", outOfMoves, li.BackToMap);
			var needCoins = Add<TextMeshProUGUI>("NeedMoreCoins", outOfMoves, false);
			needCoins.text = "Not enough coins";
			outOfMoves.NeedMoreCoins = (RectTransform)needCoins.transform;

			var help = Form<formHelp>("formHelp", li, out Dialog helpDialog);
			help.gameObject.AddComponent<Button>().onClick.AddPersistentListener(help.CloseHelp);
			Btn("btOk", help, helpDialog, help.CloseHelp);
			Btn("btDisableTutorial", help, help.DisableTutorial);

			var unlocked = Form<PowerUpUnlocked>("formPowerUpUnlocked", li, out Dialog unlockedDialog);
			unlocked.Arrow = Add<ArrowHelp>("Arrow", unlocked);
			unlocked.Arrow.gameObject.AddComponent<Image>();
			Btn("btClose", unlocked, unlockedDialog, unlocked.Close);

			var upgrade = Form<PowerUpUpgrade>("formUpgradePowerUp", li, out Dialog upgradeDialog);
			upgrade.btBuy = (RectTransform)Btn("btBuy", upgrade, upgrade.Buy).transform;
			Btn("btCancel", upgrade, upgradeDialog, () => Dialogs.CloseDialog(upgradeDialog));
			var upgradeCoins = Add<TextMeshProUGUI>("NeedMoreCoins", upgrade, false);
			upgradeCoins.text = "Need more coins";
			upgrade.NeedMoreCoins = (RectTransform)upgradeCoins.transform;
			Btn("btOk", Form<HelpBonusPowerUp>("formHelpBonusPowerUpCasual", li, out li.formHelpBonusPowerUpCasual), li.formHelpBonusPowerUpCasual, () => Dialogs.CloseDialog(li.formHelpBonusPowerUpCasual));
			Btn("btOk", Form<HelpBonusPowerUp>("formHelpBonusPowerUpExpert", li, out li.formHelpBonusPowerUpExpert), li.formHelpBonusPowerUpExpert, () => Dialogs.CloseDialog(li.formHelpBonusPowerUpExpert));
		}
	}
}
