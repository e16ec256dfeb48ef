using DG.Tweening;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// A spark of the wand power-up (pooled "WandParticle"): it flies to its token and kills it.
/// </summary>
public class WandParticle : MonoBehaviour
{
	public float Tempo = 0.5f;

	public void Mata(Token token)
	{
		// Blocked while the spark flies, so nothing else takes the token.
		token.SetBlocked("WandParticle");
		transform.DOKill();
		transform.DOMove(token.transform.position.Translate(0, 0, -20), Tempo).SetEase(Ease.InOutSine).OnComplete(() => {
			token.Blocked = false;
			if (token.gameObject.activeInHierarchy && token.Anexasdoem) { token.Mata(1, true); }
			PoolManager.Pools["BoardItems"].Despawn(transform, 1);
		});
	}
}
