using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the editor's board within the level's colours: a plain token whose colour is switched off
/// in the available tokens gets one of the available ones. BoardEditor calls Update every frame; a
/// plain class, so the engine does not call it a second time.
/// </summary>
[Serializable]
public class BoardEditorLevelTokens
{
	public void Update()
	{
		List<string> cores = Board.board.Info.AvailableTokens;
		if (Board.board.Tabs == null || cores == null || cores.Count == 0) {
			return;
		}
		foreach (BoardTab tab in Board.board.Tabs) {
			if (tab && tab.Token && tab.Token.Info.TipoToken == TipoToken.Token && !cores.Contains(tab.Token.tokenname)) {
				tab.Token.TrocaTipo();
			}
		}
	}
}
