using System.Collections;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The rocket of a PowerUp03A (up and down) or PowerUp03B (left and right) token: it flies from the
/// token's cell to the edge of the board, hitting each cell it crosses.
/// </summary>
public class PowerUp3 : MonoBehaviour
{
	public float TempoPorCasa = 0.05f;

	public static void Spawn(RockectDirection direcao, BoardTab de)
	{
		PowerUp3 foguete = PoolManager.Pools["BoardItems"].Spawn("PowerUp3", de.transform.position.Translate(0, 0, -20), Quaternion.identity).GetComponent<PowerUp3>();
		foguete.StartCoroutine(foguete.Voa(direcao, de.Coluna, de.Linha));
	}

	IEnumerator Voa(RockectDirection direcao, int coluna, int linha)
	{
		// Rows grow downward, so Up is the row above.
		int dc = direcao == RockectDirection.Left ? -1 : direcao == RockectDirection.Right ? 1 : 0;
		int dl = direcao == RockectDirection.Up ? -1 : direcao == RockectDirection.Down ? 1 : 0;
		transform.localEulerAngles = new Vector3(0, 0, dc > 0 ? 0 : dc < 0 ? 180 : dl < 0 ? 90 : 270);
		BoardTab tab;
		while ((tab = Board.board.BoardTabinColunaLinha(coluna += dc, linha += dl)) != null) {
			transform.DOMove(tab.transform.position.Translate(0, 0, -20), TempoPorCasa).SetEase(Ease.Linear);
			yield return new WaitForSeconds(TempoPorCasa);
			Acerta(tab);
		}
		PoolManager.Pools["BoardItems"].Despawn(transform);
	}

	// Rocks, gates, big rocks and imps break as under any hit; a plain token dies (or loses its
	// web or ice) and a power-up token goes off.
	static void Acerta(BoardTab tab)
	{
		if (tab.IsInvisibleOrLocked() || tab.QuebraSeTiverAlgo()) { return; }
		Token token = tab.Token;
		if (token && !token.Morrendo && !token.Blocked && (token.Info.TipoToken == TipoToken.Token || (token.Info.TipoToken >= TipoToken.PowerUp01 && token.Info.TipoToken <= TipoToken.PowerUp03B))) {
			token.Mata(1, true);
		}
	}
}
