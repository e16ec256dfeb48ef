// What "show" prints: the active scene, the open dialogs, whether the game is unlocked with the
// ads and web pages it asked for, the texts of the visible labels and fields, and on a board the
// grid of cells with their tokens and obstacles, moves, score and goals.
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class ScreenText
	{
		public static string Show()
		{
			var s = new StringBuilder();
			s.AppendLine("scene: " + Engine.ActiveScene);
			s.AppendLine("dialogs: " + string.Join(", ", Dialogs.Modals.Where(d => d).Select(d => d.name)));
			s.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "screen: {0}x{1} {2}, audio: master {3:0.##} music {4:0.##}, language: {5}",
				UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen ? "full screen" : "windowed",
				MasterAudio.MasterVolumeLevel, MasterAudio.PlaylistMasterVolume, I2.Loc.LocalizationManager.CurrentLanguage));
			if (Main.main && Main.main.MainConfig.Publisher == Publisher.Steam)
				s.AppendLine("steam: stored " + Steamworks.SteamUserStats.StoreCount + " times; achievements " +
					string.Join(" ", Steamworks.SteamUserStats.StoredAchievements.OrderBy(a => a)) + "; stats " +
					string.Join(" ", Steamworks.SteamUserStats.StoredStats.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)));
			if (Main.main) s.AppendLine("game: " + (Main.main.SaveData.UnlockedGame ? "unlocked" : "locked") + ", ads asked: " +
				string.Join(" ", HeyzapAdsControl.Calls) + ", urls opened: " + string.Join(" ", Engine.OpenedUrls));
			foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy && o.transform.parent == null).ToList())
				Texts(o.transform, s);
			if (Board.board && Board.board.Tabs != null && Board.board.gameObject.activeInHierarchy) Grid(s);
			return s.ToString();
		}

		static void Texts(Transform t, StringBuilder s)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.GetComponents<Component>())
			{
				string text = c is TMP_Text l ? (l.color.a > 0 ? l.text : null) : c is TMP_InputField i ? "[" + i.text + "]" : c is Toggle g ? (g.isOn ? "[x]" : "[ ]")
					: c is Slider sl ? "[" + sl.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "]" : Mark(c);
				if (c is Selectable sel && !sel.interactable) text += " (disabled)";
				if (!string.IsNullOrEmpty(text)) s.AppendLine("  " + Path(t) + ": " + text.Replace("\n", " / "));
			}
			foreach (Transform child in t) Texts(child, s);
		}

		/// <summary>What a tip points with, and pictures that stand for something: the tip's
		/// character, its mask and arrow, the hint arrow's cell, the score's hover tip, a met goal's picture.</summary>
		static string Mark(Component c) => c switch
		{
			formHelp h => "character " + (h.Char2.gameObject.activeSelf ? 2 : h.Char3.gameObject.activeSelf ? 3 : 0),
			Image i when Loading.instance && i == Loading.instance.FillBar => "filled " + Mathf.RoundToInt(i.fillAmount * 100) + "%",
			ToJ.Mask m when m.isMaskingEnabled => "mask at " + V(((RectTransform)m.transform).anchoredPosition) + " size " + V(((RectTransform)m.transform).sizeDelta),
			ArrowHelp a => "arrow at " + V(a.transform.position) + " turned " + Mathf.RoundToInt(a.transform.localEulerAngles.z),
			HintArrow h when Board.board && Board.board.Tabs != null => "pointing " + h.Direction + " from cell " + HintCell(h),
			LevelScore l when l.MovesHint.alpha > 0 => "moves hint shown",
			ObjectiveCompleted o when o.transform.localScale.x > 0 && o.spriteObjective.sprite => o.spriteObjective.sprite.name,
			_ => null,
		};

		static string V(Vector3 v) => "(" + Mathf.RoundToInt(v.x) + "," + Mathf.RoundToInt(v.y) + ")";

		// The arrow bobs up to 50 units from its token towards the swap: the token nearest the middle of that way.
		static string HintCell(HintArrow h)
		{
			Vector3 d = h.Direction == HintArrowDirection.Right ? Vector3.right : h.Direction == HintArrowDirection.Left ? Vector3.left : h.Direction == HintArrowDirection.Up ? Vector3.up : Vector3.down;
			Vector3 p = h.transform.position - d * 25;
			BoardTab t = Board.board.Tabs.Cast<BoardTab>().Where(b => b && b.Token).OrderBy(b => Vector2.Distance(b.Token.transform.position, p)).FirstOrDefault();
			return t ? t.Coluna + " " + t.Linha : "?";
		}

		static string Path(Transform t) => t.parent == null ? t.name : t.parent.name + "/" + t.name;

		/// <summary>One cell a column: "." hidden, "_" empty, a digit the plain token's colour, or
		/// R rock, B big rock, G gate, I imp, * level item, K/L key/lock n, P1/P2/PA/PB power-up,
		/// Ha/Li/St/To/Wa/Wh power-up item; then w web, i ice, $ gold tile, m metal tile; ">" marks
		/// the token selected for a swap. The editor adds e empty at start, n no spawn, #n door n,
		/// and the board's objectives.</summary>
		static void Grid(StringBuilder s)
		{
			Board b = Board.board;
			s.AppendLine("board: moves " + b.Statistics.Movements + "/" + b.Info.MovementsLimit + ", score " + b.Statistics.Score + ", status " + b.Status + ", level " + b.Info.Level + (b.Info.Expert ? " expert" : " casual"));
			s.Append("     ");
			int w = b.EditorMode ? 6 : 4;
			for (int c = 0; c < b.Info.TotalColunas; c++) s.Append(c.ToString().PadLeft(w));
			s.AppendLine();
			for (int r = 0; r < b.Info.TotalLinhas; r++)
			{
				s.Append(r.ToString().PadLeft(5));
				for (int c = 0; c < b.Info.TotalColunas; c++) s.Append(Cell(b.Tabs[c, r]).PadLeft(w));
				s.AppendLine();
			}
			if (b.EditorMode) s.AppendLine("objectives: " + string.Join(", ", typeof(BoardObjectives).GetFields().Select(f => (f.Name, o: (BoardObjective)f.GetValue(b.Objectives)))
				.Where(p => p.o.Qtde > 0).Select(p => (string.IsNullOrEmpty(p.o.spriteId) ? p.Name : p.o.spriteId) + " " + p.o.Qtde)
				.Concat(b.LevelItems.Items.Where(i => i.Qtde > 0).Select(i => i.Item + " " + i.Qtde))));
			// In the panel's order (the board shuffles the list when it drops an item).
			var goals = LevelObjectives.instance ? LevelObjectives.instance.Objectives.Where(o => o).OrderBy(o => o.transform.GetSiblingIndex()) : Enumerable.Empty<LevelObjective>();
			s.AppendLine("goals: " + string.Join(", ", goals.Select(o => (o.ObjectiveSprite.sprite ? o.ObjectiveSprite.sprite.name : "?") + " " +
				(o.ObjectiveType == ObjectiveType.Objetive ? o.Objective.QtdeCompleted + "/" + o.Objective.Qtde : o.ObjectiveItem.QtdeCompleted + "/" + o.ObjectiveItem.Qtde) + (o.Completed.activeSelf ? " done" : ""))));
		}

		static string Cell(BoardTab t)
		{
			if (!t || t.IsInvisibleOrLocked()) return ".";
			Token k = t.Token;
			string cell = !k ? "_" : Kind(k);
			if (k && k.PresoPattern == TabObstacle.Web) cell += "w";
			if (k && k.PresoPattern == TabObstacle.Ice) cell += "i";
			if (t.GoldTile > 0) cell += "$";
			if (t.MetalTile > 0) cell += "m";
			if (Board.board.EditorMode) cell += (t.Emptyatstart ? "e" : "") + (t.NoSpawn ? "n" : "") + (t.Locked > 0 ? "#" + t.Locked : "");
			return k && k == Board.board.TokenSelecionado ? ">" + cell : cell;
		}

		static string Kind(Token k)
		{
			TipoToken tipo = k.Info.TipoToken;
			switch (tipo)
			{
				case TipoToken.Token: return k.PresoPattern == TabObstacle.BigRock ? "B" : k.TokenID.ToString();
				case TipoToken.Rock: return "R";
				case TipoToken.Gate: return "G";
				case TipoToken.Imp: return "I";
				case TipoToken.LevelItem: return "*";
				case TipoToken.PowerUp01: return "P1";
				case TipoToken.PowerUp02: return "P2";
				case TipoToken.PowerUp03A: return "PA";
				case TipoToken.PowerUp03B: return "PB";
			}
			if (tipo >= TipoToken.Key1 && tipo <= TipoToken.Key4) return "K" + (tipo - TipoToken.Key1 + 1);
			if (tipo >= TipoToken.Lock1 && tipo <= TipoToken.Lock4) return "L" + (tipo - TipoToken.Lock1 + 1);
			if (tipo >= TipoToken.Bigrock_01 && tipo <= TipoToken.Bigrock_08 || k.PresoPattern == TabObstacle.BigRock) return "B";
			return tipo.ToString().Substring(tipo.ToString().StartsWith("PowerUp") ? 7 : 0, 2);
		}
	}
}
