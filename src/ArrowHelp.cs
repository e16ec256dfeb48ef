using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The help arrow of the tips: placed, turned and shown, it bobs back and forth along Offset.
/// </summary>
public class ArrowHelp : MonoBehaviour
{
	public Vector2 Offset;

	public void Show(Vector3 _pos, Vector2 _offset, Vector3 _rotation)
	{
		transform.DOKill();
		Offset = _offset;
		transform.position = _pos;
		transform.localEulerAngles = _rotation;
		transform.localScale = Vector3.zero;
		gameObject.SetActive(true);
		// PowerUpUnlocked.Close fades the image out; a new tip shows it again.
		Image image = GetComponent<Image>();
		if (image) { image.color = new Color(image.color.r, image.color.g, image.color.b, 1); }
		transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		transform.DOLocalMove(new Vector3(_offset.x, _offset.y, 0), 0.6f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
	}
}
