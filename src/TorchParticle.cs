using DG.Tweening;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// A flame of the torch power-up (pooled "TorchParticle"): it flies to its webbed token and burns
/// the web; the token stays.
/// </summary>
public class TorchParticle : MonoBehaviour
{
	public float Tempo = 0.5f;

	public void Mata(Token token)
	{
		token.SetBlocked("TorchParticle");
		transform.DOKill();
		transform.DOMove(token.transform.position.Translate(0, 0, -20), Tempo).SetEase(Ease.InOutSine).OnComplete(() => {
			token.Blocked = false;
			if (token.gameObject.activeInHierarchy && token.Anexasdoem) { token.CheckPreso(); }
			PoolManager.Pools["BoardItems"].Despawn(transform, 1);
		});
	}
}
