using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class Char04_Animate : MonoBehaviour
{
	void Awake () {}

	void Update () {}

	Vector2 EnabledPosition;

	private void OnEnable()
	{
		EnabledPosition = GetComponent<RectTransform>().anchoredPosition;
		// Endless bob of 20 units up and back, 2 s each way, relative to the position at enable.
		GetComponent<RectTransform>().DOAnchorPosY(20f, 2f).SetRelative().SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	private void OnDisable()
	{
		// Kills the bob so the next enable doesn't stack a second loop on top of it, and puts the
		// character back where the bob started so the next one doesn't start from its offset.
		GetComponent<RectTransform>().DOKill();
		GetComponent<RectTransform>().anchoredPosition = EnabledPosition;
	}
}
