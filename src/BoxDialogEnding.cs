/*
 * Types the label's text out over two seconds by tweening its visible character count from zero to
 * the text length.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BoxDialogEnding : MonoBehaviour
{

    public TextMeshProUGUI label;
    void Start()
    {
        label.maxVisibleCharacters = 0;
        DOTween.To(() => { return label.maxVisibleCharacters; }, x => label.maxVisibleCharacters = x, label.text.Length, 2).SetEase(Ease.InOutSine);
    }

    void Update()
    {

    }
}
