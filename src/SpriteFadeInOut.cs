using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades a sprite (the black cover of the splash screens) in or out, then calls back.
/// </summary>
public class SpriteFadeInOut : MonoBehaviour
{
    public SpriteRenderer _spriteNative;
    public float FadeTime = 1f;

    public void FadeIn(Action onDone = null)
    {
        Fade(1, onDone);
    }

    public void FadeOut(Action onDone = null)
    {
        Fade(0, onDone);
    }

    private void Fade(float alpha, Action onDone)
    {
        _spriteNative.DOKill();
        _spriteNative.DOFade(alpha, FadeTime).OnComplete(() =>
        {
            if (onDone != null)
                onDone();
        });
    }
}
