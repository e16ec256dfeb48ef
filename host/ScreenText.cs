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
					: c is Slider sl ? "[" + sl.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "]" : null;
				if (c is Selectable sel && !sel.interactable) text += " (disabled)";
				if (!string.IsNullOrEmpty(text)) s.AppendLine("  " + Path(t) + ": " + text.Replace("\n", " / "));
			}
			foreach (Transform child in t) Texts(child, s);
		}

		static string Path(Transform t) => t.parent == null ? t.name : t.parent.name + "/" + t.name;

		/// <summary>One cell a column: "." hidden, "_" empty, a digit the plain token's colour, or
		/// R rock, B big rock, G gate, I imp, * level item, K/L key/lock n, P1/P2/PA/PB power-up;
		/// then w web, i ice, $ gold tile, m metal tile; ">" marks the token selected for a swap.</summary>
		static void Grid(StringBuilder s)
		{
			Board b = Board.board;
			s.AppendLine("board: moves " + b.Statistics.Movements + "/" + b.Info.MovementsLimit + ", score " + b.Statistics.Score + ", status " + b.Status + ", level " + b.Info.Level + (b.Info.Expert ? " expert" : " casual"));
			s.Append("     ");
			for (int c = 0; c < b.Info.TotalColunas; c++) s.Append(c.ToString().PadLeft(4));
			s.AppendLine();
			for (int r = 0; r < b.Info.TotalLinhas; r++)
			{
				s.Append(r.ToString().PadLeft(5));
				for (int c = 0; c < b.Info.TotalColunas; c++) s.Append(Cell(b.Tabs[c, r]).PadLeft(4));
				s.AppendLine();
			}
			var goals = LevelObjectives.instance ? LevelObjectives.instance.Objectives.Where(o => o) : Enumerable.Empty<LevelObjective>();
			s.AppendLine("goals: " + string.Join(", ", goals.Select(o => (o.ObjectiveSprite.sprite ? o.ObjectiveSprite.sprite.name : "?") + " " +
				(o.ObjectiveType == ObjectiveType.Objetive ? o.Objective.QtdeCompleted + "/" + o.Objective.Qtde : o.ObjectiveItem.QtdeCompleted + "/" + o.ObjectiveItem.Qtde))));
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
			return k && k == Board.board.TokenSelecionado ? ">" + cell : cell;
		}

		static string Kind(Token k)
		{
			TipoToken tipo = k.Info.TipoToken;
			switch (tipo)
			{
				case TipoToken.Token: return k.TokenID.ToString();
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
			return tipo.ToString().Substring(0, 2);
		}
	}
}
