/*
 * Shows a series of localized help pages with a character portrait at a given position. Show
 * displays the first tag and keeps the rest in Tags. Each CloseHelp call either shows the next tag
 * or, when none are left, stores the show-help toggle, closes the dialog and runs onCompleted.
 * When disabled, the hint arrow and any tokens in HelpTokens go back to the "Board" layer and the
 * list is emptied.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class formHelp : MonoBehaviour
{
    public TextMeshProUGUI labelHelp;
    public System.Action onCompleted;

    public RectTransform Char2;
    public RectTransform Char3;

    public Toggle ShowHelp;

    private int CurrentChar;
    public List<Token> HelpTokens = new List<Token>();
    public RectTransform Backgroud;
    public RectTransform BackgroudFirst;
    public List<string> Tags = new List<string>();
    private Vector3 Position;

    void Start()
    {
    }

    void Update()
    {
        // This runs every frame so the panel stays at the position set by Show.
        transform.GetComponent<RectTransform>().anchoredPosition = Position;
    }

    public void OnDisable()
    {
        if (LevelInterface.instance.HintArrow)
        {
            LevelInterface.instance.HintArrow.gameObject.layer = LayerMask.NameToLayer("Board");
        }

        foreach (Token token in HelpTokens)
        {
            if (token != null)
            {
                token.gameObject.layer = LayerMask.NameToLayer("Board");
            }
        }

        HelpTokens.Clear();
    }


    public void Show(int Char, String[] _Tags, float X, float Y, System.Action _onCompleted)
    {
        if (ShowHelp)
        {
            // Unity's bool conversion skips this when no toggle is assigned.
            ShowHelp.isOn = Main.main.player.SaveData.ShowHelp;
        }

        Char2.gameObject.SetActive(Char == 2);
        Char3.gameObject.SetActive(Char == 3);

        CurrentChar = Char;
        Tags.Clear();
        Tags.AddRange(_Tags);
        Position = new Vector3(X, Y, 0F);
        onCompleted = _onCompleted;
        // The first tag is shown and removed here, so _Tags must hold at least one entry. The
        // remaining tags wait in Tags for CloseHelp.
        labelHelp.text = LocalizationManager.GetTranslation(Tags[0]);
        Tags.RemoveAt(0);

        Dialogs.ShowDialog(gameObject);
    }

    public void CloseHelp()
    {
        if (Tags.Count > 0)
        {
            MasterAudio.PlaySound("sfx-click");
            // The panel's current local position is passed back as X and Y, so the following pages
            // stay where the panel is.
            Show(CurrentChar, Tags.ToArray(), transform.localPosition.x, transform.localPosition.y, onCompleted);
        }
        else
        {
            if (ShowHelp)
            {
                Main.main.player.SaveData.ShowHelp = ShowHelp.isOn;
            }
            Dialogs.CloseDialog(gameObject);
            if (onCompleted != null)
            {
                onCompleted();
            }
        }
    }

    public void DisableTutorial()
    {
        ShowHelp.isOn = false;
        Main.main.player.SaveData.ShowHelp = false;
        // If pages remain, CloseHelp shows the next page instead of closing, and the saved flag is
        // already off.
        CloseHelp();
    }
}
