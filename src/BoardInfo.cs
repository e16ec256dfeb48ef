/*
 * Serializable description of one board: its size, offsets, available tokens, counts of each
 * obstacle kind, move limit and star move thresholds.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoardInfo
{
    public List<string> AvailableTokens;

    public int   Offsetx;
    public int   Offsety;
    public int   Background            = 1;
    public int   Level                 = -1;
    public int   TabHeight;
    public int   TabWidth;
    public int   TotalColunas;
    public int   TotalLinhas;
    public int   MovementsLimit        = 100;
    public int   TotalMovimentos;
    public int   LevelGold             = 250;
    public bool  Expert;
    public int   Spiders;
    public int   SpidersMovements        = 5;
    public int   TotalGold;
    public int   TotalMetal;
    public int   TotalWeb;
    public int   TotalIce;
    public int   TotalGate;
    public int   TotalImp;
    public int   TotalRock;   
    public int   MaxLevelItems           = 4;
    public bool AutoCalculateScore = true;
    public int   Star1Moves;
    public int   Star2Moves;
    public int   Star3Moves;
    public int   TotalLevelItems;
    public int   TotalObjectivesNoLevelItem;
    public bool  TwoPlayer;

    public BoardInfo()
    {
    }

    /// <summary>
    /// Reads MovementsLimit from Board.board.Info rather than from this instance and truncates each
    /// product, so a limit of 45 gives 45, 36 and 31 for one, two and three stars.
    /// </summary>
    public void CalculateScore()
    {
        Star1Moves = Board.board.Info.MovementsLimit;
        Star2Moves = (int) (Board.board.Info.MovementsLimit * 0.8f);
        Star3Moves = (int) (Board.board.Info.MovementsLimit * 0.7f);
    }
}
