/*
 * Dialog for choosing the game mode and difficulty kept in the player's save data. OnEnable
 * records the current values and checks the matching toggles. Ok stores the new choice and saves,
 * and Cancel writes the recorded values back.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class formGameMode : MonoBehaviour
{
    private GameMode oldGameMode;
    private Difficulty oldDifficulty;
    public bool CreatingPlayer;

    public Toggle cbRexaled;
    public Toggle cbCasual;
    public List<Toggle> Group = new List<Toggle>();
    public List<Toggle> DifficultyChecks = new List<Toggle>();
    
    void Start()
    {
    }

    void FixedUpdate()
    {
    }

    public void OnEnable()
    {
        oldGameMode = Main.main.player.SaveData.GameMode;
        Group[0].isOn = false;
        Group[1].isOn = false;

        oldDifficulty = Main.main.player.SaveData.Difficulty;
        DifficultyChecks[0].isOn = false;
        DifficultyChecks[1].isOn = false;

        // The enum's integer value is used as the list index, so each list needs at least two
        // toggles in the same order as the enum. Clearing both toggles first leaves only the
        // matching one on.
        Group[(int) Main.main.player.SaveData.GameMode].isOn = true;
        DifficultyChecks[(int) Main.main.player.SaveData.Difficulty].isOn = true;
    }


    public void Ok()
    {
        // Only cbRexaled and cbCasual are read. Whenever one of them is off, the other option of
        // its pair is stored.
        Main.main.player.SaveData.GameMode = cbRexaled.isOn ? GameMode.gmRelaxed : GameMode.gmChallenge;
        Main.main.player.SaveData.Difficulty = cbCasual.isOn ? Difficulty.Casual : Difficulty.Expert;
        CreatingPlayer = false;
        Main.main.Save();
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }


    public void Cancel()
    {
        Main.main.player.SaveData.GameMode = oldGameMode;
        Main.main.player.SaveData.Difficulty = oldDifficulty;
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
