/*
 * Level buttons whose GameObject name is the level number. They close the topmost modal, then
 * either load that level or set the board's level and expert flag before the editor saves.
 */
using UnityEngine;

public class ButtonSaveLoad : MonoBehaviour {
    public bool Expert;

    public void LoadLevel()
    {
        if(Dialogs.Modals.Count > 0) Dialogs.CloseDialog(Dialogs.Modals[Dialogs.Modals.Count - 1]);

        BoardSaveLoad.Load(int.Parse(name),Expert);
    }

    public void SaveOk()
    {
        if(Dialogs.Modals.Count > 0) Dialogs.CloseDialog(Dialogs.Modals[Dialogs.Modals.Count - 1]);

        Board.board.Info.Level = int.Parse(name);
        Board.board.Info.Expert = Expert;
        BoardEditor.instance.SaveOk();
    }
}
