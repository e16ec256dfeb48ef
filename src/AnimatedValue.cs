/*
 * Shows a number on a text label that eases toward each newly set value over AnimTime seconds with
 * a DOTween tween, while FixedUpdate keeps redrawing the rounded in-between value.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AnimatedValue : MonoBehaviour
{
    public float AnimTime = 1f;
    public Ease Easing = Ease.OutSine;
    public TextMeshProUGUI label;
    [Header("Runtime")] 
    public float Value;
    
    public float CurrentValue;
    public Tweener AnimationTweener;
    public bool Started;

    void Start()
    {
    }

    void FixedUpdate()
    {
        label.text = Mathf.RoundToInt(CurrentValue).ToString();
    }
    
    /// <summary>
    /// The first call snaps CurrentValue to the stored Value before any tween, so the display
    /// starts from that value rather than from zero. Repeated calls with the same target leave a
    /// running tween alone.
    /// </summary>
    public void SetValue(float _Value)
    {
        if (!Started)
        {
            CurrentValue=Value;
            Started = true;
        }
        
        if (Value != _Value)
        {
            Value = _Value;
            AnimationTweener.Kill();
            if (CurrentValue != Value)
            {
                AnimationTweener = DOTween.To(() => CurrentValue, x => CurrentValue = x, Value, AnimTime).SetEase(Easing);
            }
        }
        label.text = Mathf.RoundToInt(CurrentValue).ToString();
    }
}
