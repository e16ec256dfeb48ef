using DG.Tweening;
using UnityEngine;

/// <summary>
/// The level's opening zoom: the camera starts pulled back and closes in on the board.
/// AcabaZoom ends it at once (a help tip needs the board in place).
/// </summary>
public class BoardCamera : MonoBehaviour
{
	public static BoardCamera instance;

	public float Afastamento = 300;
	public float Duracao = 3;

	void Awake()
	{
		instance = this;
	}

	void OnDisable()
	{
		if (instance == this) { instance = null; }
	}

	void Start()
	{
		Vector3 fim = transform.localPosition;
		transform.localPosition = fim.Translate(0, 0, -Afastamento);
		transform.DOLocalMove(fim, Duracao).SetEase(Ease.InOutSine);
	}

	public void AcabaZoom()
	{
		transform.DOKill(true);
	}
}
