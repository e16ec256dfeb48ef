/*
 * New-player dialog. On confirm, it rejects an empty or duplicate name, appends the player, and
 * makes them active. It then hides the player list, closes itself, opens the game-mode dialog and
 * saves. On touch devices it rises to PosYMobile while the on-screen keyboard is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using DarkTonic.MasterAudio;

using TMPro;

using I2.Loc;

public class interfaceCreatePlayer : MonoBehaviour
{
    public Button btCancel;
    public TMP_InputField edName;

    public int PosYMobile;
    public bool PosicaoMobile = false;
    // Use this for initialization
    void Start ()
    {
    }

    public void NewPlayerOk()
    {
        if (edName.text == string.Empty)
        {
            MainMenu.instance.formError.Show(LocalizationManager.GetTranslation("playernameblank"));
            return;
        }

        // TemPlayer is checked before Add, so the list never gains a second entry under a name it
        // already reports as taken.
        if (Main.main.SaveData.TemPlayer(edName.text) == true)
        {
            MainMenu.instance.formError.Show(string.Format(LocalizationManager.GetTranslation("alreadyexists"), edName.text));
            return;
        }

        Main.main.SaveData.playerList.Add(new Player(edName.text));

        // The new player is the last entry, so Count - 1 selects it.
        Main.main.SaveData.ActivePlayerIndex = Main.main.SaveData.playerList.Count - 1;
        // The player list is removed from the modal stack and hidden by hand rather than closed as
        // a dialog.
        Dialogs.Modals.Remove(MainMenu.instance.formPlayers.GetComponent<Dialog>());
        MainMenu.instance.formPlayers.gameObject.SetActive(false);

        Dialogs.CloseDialog(GetComponent<Dialog>());
        Dialogs.ShowDialog(Main.main.formGameMode);
        Main.main.Save();
    }

    private void OnEnable()
    {
        // With no players yet, Cancel stays disabled, so the first player must be created.
        btCancel.interactable = Main.main.SaveData.playerList.Count > 0;
        edName.text = string.Empty;
        
        if (!Application.isMobilePlatform)
        {
            // Focuses the field now and again 0.2 s later, so desktop typing can start without a
            // click.
            ShowKeyboard();
            Invoke("ShowKeyboard", 0.2f);
        }        
    }
    public void ShowKeyboard()
    {
        edName.Select();
        edName.ActivateInputField();
    }

    public void CloseNewPlayer()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    public void Update()
    {
        // PosicaoMobile records which position was last requested, so each keyboard show or hide
        // starts one tween rather than one per frame.
        if (TouchScreenKeyboard.visible && !PosicaoMobile)
        {
            PosicaoMobile = true;
            transform.DOLocalMoveY(PosYMobile, 0.5f);
        }
        if (!TouchScreenKeyboard.visible && PosicaoMobile)
        {
            PosicaoMobile = false;
            transform.DOLocalMoveY(0, 0.5f);
        }
    }
}
