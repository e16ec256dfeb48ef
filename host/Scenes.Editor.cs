// The level editor scene: the board and its pool, the editor with its tool palette (each button
// sends its own name to SetOperation, as an event trigger would), the buttons of its settings, the
// available tokens, the save and load dialogs (a ButtonSaveLoad named by the level number, casual
// and expert), the objectives dialog and the level-item panel.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Binds the scene name "editor" to EditorScene, which builds the scene's objects when it
		/// loads; Register calls this with the other areas' registrations.
		/// </summary>
		static partial void RegisterEditor() => Engine.RegisterScene("editor", EditorScene);

		static void EditorScene()
		{
			// The same board, camera and pool as the level scene; the board is kept to look up the
			// level items' sprites further down.
			Board board = BoardAndPool();
			var e = Add<BoardEditor>("BoardEditor");
			var palette = Go("Palette", e);
			foreach (string tool in ("btTab btToken btKey btLock btGold btMetal btWeb btRock btGate btImp btIce btNoSpawn btEmpty btPowerUp1 btPowerUp2 " +
				"btPowerUp3a btPowerUp3b btBigRock btPowerUpHammer btPowerUpLighning btPowerUpStake btPowerUpTorch btPowerUpWand btPowerUpWhirlwind").Split(' '))
			{
				var b = Add<Button>(tool, palette);
				// b is declared inside the loop, so each listener holds its own button; a fresh
				// event is built on every click.
				b.onClick.AddPersistentListener(() => e.SetOperation(new PointerEventData(EventSystem.current) { pointerPress = b.gameObject }));
			}
			// Only these four buttons are kept on the editor as objects; the other buttons are
			// reached by their names alone.
			e.btNew = Btn("btNew", e, () => e.EditorNew(false)).gameObject;
			e.btNext = Btn("btNext", e, e.NextLevel).gameObject;
			e.btPrior = Btn("btPrior", e, e.PriorLevel).gameObject;
			e.btSave = Btn("btSave", e, e.Save).gameObject;
			Btn("btSaveAs", e, e.SaveAs);
			Btn("btLoad", e, e.Load);
			Btn("btPlay", e, e.Play);
			// A table of name and method pairs; none of these buttons is stored on the editor.
			foreach (var (name, click) in new (string, UnityEngine.Events.UnityAction)[] {
				("btNextBackground", e.NextBackground), ("btPriorBackground", e.PriorBackground), ("btMoreMoves", e.MoreMovimentsLimit), ("btLessMoves", e.LessMoviments),
				("btMoreGold", e.MoreLevelGold), ("btLessGold", e.LessLevelGold), ("btMoreSpiders", e.MoreSpiders), ("btLessSpiders", e.LessSpiders),
				("btMoreSpidersMoves", e.MoreSpidersMovements), ("btLessSpidersMoves", e.LessSpidersMovements), ("btMoreLevelItems", e.MoreLevelItems),
				("btLessLevelItems", e.LessLevelItems), ("btPlus1Star", e.Plus1Star), ("btPlus2Star", e.Plus2Star), ("btPlus3Star", e.Plus3Star),
				("btMinus1Star", e.Minus1Star), ("btMinus2Star", e.Minus2Star), ("btMinus3Star", e.Minus3Star),
				("btAvailableTokens", e.ShowHideAvailableTokens), ("btShuffleTokens", e.ShuffleTokens) })
				Btn(name, e, click);
			// cbAutoCalculate hands its new value to AutoCalculateScore; the four key toggles drop
			// theirs and each calls SetActiveKeyLock.
			e.cbAutoCalculate = Check("cbAutoCalculate", e, e.AutoCalculateScore);
			(e.Key1, e.Key2, e.Key3, e.Key4) = (Check("Key1", e, _ => e.SetActiveKeyLock()), Check("Key2", e, _ => e.SetActiveKeyLock()),
				Check("Key3", e, _ => e.SetActiveKeyLock()), Check("Key4", e, _ => e.SetActiveKeyLock()));
			e.AvailableTokens = Go("AvailableTokens", e);
			// The toggles are read when the choice is applied (LoadAvailableTokens and ShuffleTokens
			// set them and the list each by itself).
			for (int i = 1; i <= 6; i++) Check("token" + i, e.AvailableTokens);
			Btn("btSetAvailableTokens", e.AvailableTokens, e.SetAvailableTokens);

			// The click action gets the ButtonSaveLoad pressed, so SaveOk or LoadLevel runs on
			// that level's button.
			e.formSave = SaveLoadForm<EditorSaveLevel>("formSave", e, b => b.SaveOk());
			e.formLoad = SaveLoadForm<EditorLoadLevel>("formLoad", e, b => b.LoadLevel());

			// btObjectives opens this inactive dialog through Dialogs.ShowDialog; btClose, named
			// so, also becomes its escape button.
			var objectives = Form<EditorLevelObjectives>("formObjectives", e, out Dialog objectivesDialog);
			Btn("btObjectives", e, () => Dialogs.ShowDialog(objectivesDialog));
			Btn("btClose", objectives, objectivesDialog, objectives.Close);
			// One entry per BoardObjectiveType value, in enum order, named after it; a value X
			// gets buttons btXPlus and btXMinus.
			objectives.Objectives = System.Enum.GetValues(typeof(BoardObjectiveType)).Cast<BoardObjectiveType>().Select(type =>
			{
				var o = Add<EditorBoardObjective>(type.ToString(), objectives);
				o.gameObject.AddComponent<Image>();
				o.ObjectiveType = type;
				Btn("bt" + type + "Plus", o, o.Plus);
				Btn("bt" + type + "Minus", o, o.Minus);
				return o.gameObject;
			}).ToArray();

			var items = Add<EditorLevelItems>("LevelItems", e);
			Btn("btShowLevelItems", e, items.Show);
			Btn("btHideLevelItems", e, items.Hide);
			// Sprites in the order earth, air, water, fire, so an index into Sprites follows that
			// order.
			items.Sprites = "crystal_earth crystal_air crystal_water crystal_fire".Split(' ').Select(n => board.getTokenSprite(n)).ToList();
			// Each copy of this prefab gets an EditorLevelItem, a Toggle, a Button whose click
			// calls the item's Click, and its own plus and minus buttons.
			items.Prefab = Engine.BuildPrefab("btLevelItem", g =>
			{
				var item = g.AddComponent<EditorLevelItem>();
				g.AddComponent<Toggle>();
				g.AddComponent<Button>().onClick.AddPersistentListener(item.Click);
				Btn("btItemPlus", g, item.Plus);
				Btn("btItemMinus", g, item.Minus);
			});
		}

		/// <summary>The save or load dialog: a button a level number, casual ones shown and expert
		/// ones behind the Expert tab.</summary>
		static Dialog SaveLoadForm<T>(string name, Component parent, System.Action<ButtonSaveLoad> click) where T : Component
		{
			var form = Form<T>(name, parent, out Dialog dialog);
			var casual = Go("Buttons", form);
			// Built inactive, so only the casual buttons show until btExpert is pressed.
			var expert = Go("ButtonsExpert", form, false);
			// Both panels get buttons named "1" to "100" (200 in all); since press looks only at
			// active objects, a name reaches the button in whichever panel is shown.
			for (int level = 1; level <= 100; level++)
				foreach (GameObject panel in new[] { casual, expert })
				{
					var b = Add<ButtonSaveLoad>(level.ToString(), panel);
					b.Expert = panel == expert;
					b.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => click(b));
				}
			// The two tabs switch panels by setting which one is active.
			Btn("btCasual", form, () => { casual.SetActive(true); expert.SetActive(false); });
			Btn("btExpert", form, () => { casual.SetActive(false); expert.SetActive(true); });
			Btn("btCancel", form, dialog, () => Dialogs.CloseDialog(dialog));
			((dynamic)form).Buttons = (RectTransform)casual.transform;
			((dynamic)form).ButtonsExpert = (RectTransform)expert.transform;
			// Returns the dialog, not the form component; the editor stores it as formSave or
			// formLoad.
			return dialog;
		}
	}
}
