using DG.Tweening;
using UnityEngine;

/// <summary>
/// The glow of a selected token (on the Token prefab); Token sets Active every step.
/// </summary>
public class TokenSelecionadoEffect : MonoBehaviour
{
	public SpriteRenderer Glow;

	public bool Active
	{
		get { return Glow.gameObject.activeSelf; }
		set
		{
			if (Glow.gameObject.activeSelf == value) { return; }
			Glow.gameObject.SetActive(value);
			Glow.transform.DOKill();
			Glow.transform.localScale = Vector3.one;
			if (value) {
				Glow.transform.DOScale(Vector3.one * 1.15f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			}
		}
	}
}
