/*
 * Shows one localized help message, with an optional character portrait, while optionally
 * highlighting parts of the map UI. Show moves one object under the dialog's parent and pops a
 * second object in with a scale tween. CloseHelp relies on the fields set by the latest Show: it
 * returns the first object to its recorded parent, then shrinks the second and deactivates it.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class formHelpMap : MonoBehaviour
{
    [Header("Editor")] public RectTransform Char2;
    public RectTransform Char3;
    public TextMeshProUGUI labelHelp;

    [Header("Runtime")] public Transform OldObjectToBringToFrontParent;
    public RectTransform ObjectToBringToFront;
    public RectTransform ObjectToActivate;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show(int Char, string Tag, RectTransform _ObjectToBringToFront = null,
        RectTransform _ObjectToActivate = null)
    {
        // Both portraits are hidden first. The switch below turns one back on only for Char 2 or
        // 3, so any other value shows no portrait.
        Char2.gameObject.SetActive(false);
        Char3.gameObject.SetActive(false);

        ObjectToBringToFront = _ObjectToBringToFront;
        ObjectToActivate = _ObjectToActivate;
        if (ObjectToBringToFront != null)
        {
            OldObjectToBringToFrontParent = ObjectToBringToFront.transform.parent;
            // The object is lifted out of its usual parent to sit beside the dialog. Its old
            // parent is kept for CloseHelp.
            ObjectToBringToFront.SetParent(transform.parent);
        }

        if (ObjectToActivate != null)
        {
            ObjectToActivate.gameObject.SetActive(true);
            ObjectToActivate.transform.localScale = new Vector3(0f, 0f, 1f);
            ObjectToActivate.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }

        switch (Char)
        {
            case 2:
                Char2.gameObject.SetActive(true);
                break;
            case 3:
                Char3.gameObject.SetActive(true);
                break;
        }

        labelHelp.text = LocalizationManager.GetTranslation(Tag);

        Dialogs.ShowDialog(GetComponent<Dialog>());
    }

    public void CloseHelp()
    {
        if (ObjectToBringToFront != null)
        {
            ObjectToBringToFront.SetParent(OldObjectToBringToFrontParent);
        }

        if (ObjectToActivate != null)
        {
            // Deactivation waits for the 0.3 s shrink to finish. The callback reads the field at
            // that moment.
            ObjectToActivate.transform.DOScale(new Vector3(0f, 0f, 1f), 0.3f).SetEase(Ease.InBack)
                .OnComplete(() => { ObjectToActivate.gameObject.SetActive(false); });
        }

        Dialogs.CloseDialog(gameObject);
    }
}
