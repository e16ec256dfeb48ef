/*
 * Builds and tracks the objective entries on the level HUD. UpdateObjectives walks the board's
 * token, tile and obstacle objectives and its level items. For each one with a positive quantity
 * it instantiates the LevelObjective prefab under ObjectivesPanel and adds it to Objectives. The
 * static instance is set in Awake and cleared in OnDisable. GetSpecialObjective finds the entry
 * bound to a given BoardObjective, and CrystalFound counts a found item against matching entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UniRx;

public class LevelObjectives : MonoBehaviour
{

    public static LevelObjectives instance;

    /// <summary>
    /// The single shared entry used on an already completed level, where all level items are merged
    /// into one closed chest.
    /// </summary>
    public LevelObjective ChestObjective;

    public GameObject ObjectivesPanel;

    public List<LevelObjective> Objectives = new List<LevelObjective>();

    void Awake()
    {
        instance = this;
    }

    public void OnDisable()
    {
        instance = null;
    }

    void Update()
    {
    }

    public void UpdateObjectives()
    {
        if (Board.board.Objectives.Token1.Qtde > 0)
        {
            AddObjective(Board.board.Objectives.Token1.spriteId, Board.board.Objectives.Token1);
        }

        if (Board.board.Objectives.Token2.Qtde > 0)
        {
            AddObjective(Board.board.Objectives.Token2.spriteId, Board.board.Objectives.Token2);
        }

        if (Board.board.Objectives.Token3.Qtde > 0)
        {
            AddObjective(Board.board.Objectives.Token3.spriteId, Board.board.Objectives.Token3);
        }

        if (Board.board.Objectives.Token4.Qtde > 0)
        {
            AddObjective(Board.board.Objectives.Token4.spriteId, Board.board.Objectives.Token4);
        }

        if (Board.board.Objectives.Token5.Qtde > 0)
        {
            AddObjective(Board.board.Objectives.Token5.spriteId, Board.board.Objectives.Token5);
        }

        // Each item's Qtde grows once per board token whose item sprite name equals the item key,
        // so three matching tokens add 3.
        foreach (BoardLevelItem Item in Board.board.LevelItems.Items)
        {
            foreach (Token itemToken in Board.board.LevelItemsList)
            {
                if (itemToken.ItemSprite.sprite.name == Item.Item)
                {
                    Item.Qtde++;
                    // On an already completed level, matching board tokens show a closed chest
                    // instead of the item.
                    if (Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).Completed == true)
                    {
                        itemToken.ItemSprite.sprite = Board.board.getTokenSprite("chest_closed");
                    }
                }
            }
            if (Item.Qtde > 0)
            {
                AddObjective(Board.board.LevelItemSprite(Item.Item), Item);
            }

        }

        if (Board.board.Objectives.GoldTile.Qtde > 0)
        {
            AddObjective("golden_tile", Board.board.Objectives.GoldTile);
        }

        if (Board.board.Objectives.Gate.Qtde > 0)
        {
            AddObjective("gate", Board.board.Objectives.Gate);
        }

        if (Board.board.Objectives.Rock.Qtde > 0)
        {
            AddObjective("rock_01", Board.board.Objectives.Rock);
        }

        if (Board.board.Objectives.Web.Qtde > 0)
        {
            AddObjective("web", Board.board.Objectives.Web);
        }

        if (Board.board.Objectives.Imp.Qtde > 0)
        {
            AddObjective("imp", Board.board.Objectives.Imp);
        }

        if (Board.board.Objectives.Metal.Qtde > 0)
        {
            AddObjective("metal", Board.board.Objectives.Metal);
        }
    }

    void AddObjective(Sprite sprite, BoardLevelItem boardLevelItem)
    {
        LevelObjective obj;
        // A completed level merges every level item into one chest entry, while a first
        // playthrough gets one entry per item.
        if (Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).Completed == true)
        {
            if (this.ChestObjective == null)
            {
                obj = ((GameObject)Instantiate(Resources.Load("Prefabs/LevelObjective"))).GetComponent<LevelObjective>();
                obj.transform.SetParent(this.ObjectivesPanel.transform);
                // Set stores this first item as the chest's ObjectiveItem, so the chest's counter
                // is that item's own Qtde.
                obj.GetComponent<LevelObjective>().Set(Board.board.getTokenSprite("chest_closed"), boardLevelItem);
                ChestObjective = obj;
                Objectives.Add(obj.GetComponent<LevelObjective>());
                // Coloca a quantidade de Crystals
                obj.ObjectiveItem.Qtde = boardLevelItem.Qtde;
            }
            else
            {
                obj = ChestObjective;
                // Later items add their Qtde to the chest's item and are cleared; for example,
                // items with 2 and 3 give a chest counter of 5.
                obj.ObjectiveItem.Qtde += boardLevelItem.Qtde;
                boardLevelItem.Qtde = 0;

            }
            // Renames the merged item's key, so CrystalFound calls with chest_closed count against
            // the chest.
            obj.ObjectiveItem.Item = "chest_closed";
        }
        else
        {
            obj = ((GameObject)Instantiate(Resources.Load("Prefabs/LevelObjective"))).GetComponent<LevelObjective>();
            obj.transform.SetParent(this.ObjectivesPanel.transform);
            Objectives.Add(obj.GetComponent<LevelObjective>());
            obj.GetComponent<LevelObjective>().Set(sprite, boardLevelItem);
        }



    }

    void AddObjective(string spriteId, BoardObjective _objective)
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/LevelObjective"));
        // Parented under this object while Set runs, then moved under ObjectivesPanel.
        obj.transform.SetParent(this.transform);
        obj.GetComponent<LevelObjective>().Set(spriteId, _objective);
        obj.transform.SetParent(this.ObjectivesPanel.transform);
        Objectives.Add(obj.GetComponent<LevelObjective>());
    }

    public LevelObjective GetSpecialObjective(BoardObjective _qual)
    {
        // Returns the first entry bound to that exact instance, or null when none matches, as for
        // objectives skipped because their Qtde was 0.
        for (int i = 0; i < Objectives.Count; i++)
        {
            LevelObjective obj = Objectives[i];
            if (obj.Objective == _qual)
            {
                return obj;
            }
        }
        return null;
    }

    public void CrystalFound(string Item)
    {
        for (int i = 0; i < Objectives.Count; i++)
        {
            LevelObjective obj = Objectives[i];
            // Increments QtdeCompleted on every level item entry with a matching key, and each
            // entry's FixedUpdate then rolls its counter down.
            if (obj.ObjectiveType == ObjectiveType.LevelItem)
            {
                if (obj.ObjectiveItem.Item == Item)
                {
                    obj.ObjectiveItem.QtdeCompleted++;
                }
            }
        }
    }
}
