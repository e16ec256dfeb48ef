/*
 * Runs the play scene. On Start it loads the saved level for the current difficulty, starts the
 * board, game and objectives, builds the objective panel, marks the level as played and fades in
 * from black. In cheat mode, keys skip the level or toggle the editor button. BackToEditor either
 * returns to the editor or records the level as completed, advances the saved progress and loads
 * the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UniRx;

public class Level : MonoBehaviour
{
    public GameObject btBackToEditor;

    // Start is called before the first frame update
    void Start()
    {
        btBackToEditor.gameObject.SetActive(BoardEditor.Running);
        BoardSaveLoad.Load(Main.main.player.SaveData.Level, Main.main.player.SaveData.Difficulty == Difficulty.Expert);
        Board.board.BoardCamera.enabled = false;
        Board.board.StartBoard();
        Board.board.StartGame();
        Board.board.Objectives.Start();
        // UpdateObjectives reads the board's objective counts and level items, so it runs after
        // the board and its objectives have started.
        LevelObjectives.instance.UpdateObjectives();
        Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).SetPlayed(Main.main.player.SaveData.Difficulty);

        Main.main.FadeOutBlack();
    }

    public void OnDisable()
    {
    }

    void Update()
    {
        if (Main.main.MainConfig.CheatMode)
        {
            if (Input.GetKeyDown("n"))
            {
                Board.board.Skip();
            }
            if (Input.GetKeyDown("d"))
            {
                this.btBackToEditor.gameObject.SetActive(!this.btBackToEditor.gameObject.activeSelf);
                // The build version label follows the editor button's new visibility.
                Main.main.MainConfig.BuildVersion.gameObject.SetActive(this.btBackToEditor.activeSelf);
            }
        }
    }

    public void BackToEditor()
    {
        if (BoardEditor.Running == true)
        {
            SceneManager.LoadScene("editor");
        }
        else
        {
            // Crystals are credited only on a first completion: each level item with a positive
            // Qtde goes to CrystalsFound before the level is marked completed.
            if (!Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).Completed)
            {
                foreach (BoardLevelItem Item in Board.board.LevelItems.Items)
                {
                    if (Item.Qtde > 0)
                    {
                        Main.main.player.SaveData.CrystalsFound(Item);
                    }
                }
            }
            Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).SetCompleted(Main.main.player.SaveData.Difficulty);
            // Moves to the next level and raises UnlockedLevel when passed; for example, finishing
            // level 7 with UnlockedLevel 7 sets both to 8.
            Main.main.player.SaveData.Level++;
            if (Main.main.player.SaveData.Level > Main.main.player.SaveData.UnlockedLevel)
            {
                Main.main.player.SaveData.UnlockedLevel = Main.main.player.SaveData.Level;
            }
            Main.main.Save();

            // Past level 100 the ending scene loads once; the Ending flag is saved first, so later
            // completions go to the map.
            if (Main.main.player.SaveData.Level > 100 && !Main.main.player.SaveData.Ending)
            {
                Main.main.player.SaveData.Ending = true;
                Main.main.Save();
                LoadingScreen.LoadLevel("ending");
            }
            else
            {
                Main.main.Save();
                LoadingScreen.LoadLevel("map");
            }

        }

    }

}
