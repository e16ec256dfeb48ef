using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The stack of open modal dialogs; the last of Modals is the one on top.
/// </summary>
public static class Dialogs
{
    public static List<Dialog> Modals = new List<Dialog>();

    // A delayed dialog is not open during its delay: Main sends Escape and Return to the top of
    // Modals, and a dialog not yet on screen must not take them. Closing it, or CloseModals,
    // before the delay ends drops it.
    private static readonly List<Dialog> Waiting = new List<Dialog>();

    private const float FadeTime = 0.3f;
    private const float MoveTime = 0.5f;

    public static void ShowDialog(Component dialog, float delay = 0, ShowDialogEffect effect = ShowDialogEffect.None, Action onShown = null)
    {
        ShowDialog(dialog.gameObject, delay, effect, onShown);
    }

    public static void ShowDialog(GameObject dialog, float delay = 0, ShowDialogEffect effect = ShowDialogEffect.None, Action onShown = null)
    {
        Dialog d = dialog.GetComponent<Dialog>();
        if (!d)
            d = dialog.AddComponent<Dialog>();

        if (delay <= 0)
        {
            Open(d, effect, onShown);
            return;
        }
        Waiting.Add(d);
        DOVirtual.DelayedCall(delay, () =>
        {
            if (Waiting.Remove(d) && d)
                Open(d, effect, onShown);
        });
    }

    private static void Open(Dialog d, ShowDialogEffect effect, Action onShown)
    {
        d.gameObject.SetActive(true);
        d.transform.SetAsLastSibling();
        if (!Modals.Contains(d))
            Modals.Add(d);

        Tweener tween = null;
        if (effect == ShowDialogEffect.Fade)
        {
            CanvasGroup group = d.GetComponent<CanvasGroup>();
            if (!group)
                group = d.gameObject.AddComponent<CanvasGroup>();
            group.DOKill();
            group.alpha = 0;
            tween = group.DOFade(1, FadeTime);
        }
        else if (effect == ShowDialogEffect.Move && d.transform is RectTransform rect)
        {
            // An earlier slide is completed first, so its end is the place to slide back to.
            rect.DOKill(true);
            Vector2 home = rect.anchoredPosition;
            rect.anchoredPosition = home + new Vector2(0, -Screen.height);
            tween = rect.DOAnchorPos(home, MoveTime).SetEase(Ease.OutSine);
        }

        if (onShown == null)
            return;
        if (tween == null)
            onShown();
        else
            tween.OnComplete(() => onShown());
    }

    public static void CloseDialog(Dialog dialog)
    {
        Modals.Remove(dialog);
        Waiting.RemoveAll(d => d == dialog);
        if (dialog)
            dialog.gameObject.SetActive(false);
    }

    public static void CloseDialog(GameObject dialog)
    {
        Dialog d = dialog.GetComponent<Dialog>();
        if (d)
            CloseDialog(d);
        else
            dialog.SetActive(false);
    }

    public static void CloseModals()
    {
        Waiting.Clear();
        while (Modals.Count > 0)
            CloseDialog(Modals[Modals.Count - 1]);
    }
}
