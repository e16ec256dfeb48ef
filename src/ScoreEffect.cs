using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;

/// <summary>
/// Points won: added to the level's score and shown as a number where they were won, from the
/// pooled "ScoreEffect" prefab.
/// </summary>
public class ScoreEffect : MonoBehaviour
{
	public TextMeshPro label;

	/// <summary>
	/// Adds score x multiplier to Statistics.Score. Sobe: the number rises as it fades (tokens,
	/// webs, ice, imps, spiders, goals); without it, it swells in place (broken rocks and gates,
	/// which have their own break effect, and collected items).
	/// </summary>
	public static void Spawn(float score, Vector3 pos, float multiplier = 1, bool Sobe = false)
	{
		int pontos = (int)(score * multiplier);
		Board.board.Statistics.Score += pontos;
		Transform efeito = PoolManager.Pools["BoardItems"].Spawn("ScoreEffect", pos.Translate(0, 0, -50), Quaternion.identity);
		efeito.GetComponent<ScoreEffect>().Mostra(pontos, Sobe);
	}

	void Mostra(int pontos, bool Sobe)
	{
		transform.DOKill();
		label.DOKill();
		label.text = pontos.ToString();
		label.color = new Color(label.color.r, label.color.g, label.color.b, 1);
		transform.localScale = Vector3.one;
		if (Sobe) {
			transform.DOLocalMoveY(60, 1).SetRelative().SetEase(Ease.OutSine);
		} else {
			transform.DOScale(Vector3.one * 1.3f, 1).SetEase(Ease.OutBack);
		}
		label.DOFade(0, 0.5f).SetDelay(0.5f).OnComplete(() => PoolManager.Pools["BoardItems"].Despawn(transform));
	}
}
