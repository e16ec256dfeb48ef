/*
 * Groups the board objectives for player one and player two. Gold tiles are worth 2 gold and the
 * other objectives 1, values assigned in the constructor and again in Start. Completed and
 * CompletedPlayer2 each report whether all of one player's objectives are done, with unlinked
 * objectives counting as done.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class BoardObjectives
{
    public BoardObjective GoldTile;
    public BoardObjective GoldTilePlayer2;
    public BoardObjective Token1;
    public BoardObjective Token1Player2;
    public BoardObjective Token2;
    public BoardObjective Token2Player2;
    public BoardObjective Token3;
    public BoardObjective Token4;
    public BoardObjective Token5;
    public BoardObjective Gate;
    public BoardObjective GatePlayer2;
    public BoardObjective Web;
    public BoardObjective Ice;
    public BoardObjective Rock;
    public BoardObjective Imp;
    public BoardObjective Metal;
    public BoardObjective MetalPlayer2;
    
    public BoardObjectives()
    {
        Token1 = new BoardObjective(1);
        Token1Player2 = new BoardObjective(1);
        Token2 = new BoardObjective(1);
        Token2Player2 = new BoardObjective(1);
        Token3 = new BoardObjective(1);
        Token4 = new BoardObjective(1);
        Token5 = new BoardObjective(1);
        GoldTile = new BoardObjective(2);
        GoldTilePlayer2 = new BoardObjective(2);
        Gate = new BoardObjective(1);
        GatePlayer2 = new BoardObjective(1);
        Web = new BoardObjective(1);
        Ice = new BoardObjective(1);
        Rock = new BoardObjective(1);
        Imp = new BoardObjective(1);
        Metal = new BoardObjective(1);
        MetalPlayer2 = new BoardObjective(1);
    }

    /// <summary>
    /// GoldValue carries JsonIgnore, so it is not restored from saved data; this assigns it again.
    /// </summary>
    public void Start()
    {
        Token1.GoldValue = 1;
        Token1Player2.GoldValue = 1;
        Token2.GoldValue = 1;
        Token3.GoldValue = 1;
        Token4.GoldValue = 1;
        Token5.GoldValue = 1;
        GoldTile.GoldValue = 2;
        GoldTilePlayer2.GoldValue = 2;
        Gate.GoldValue = 1;
        GatePlayer2.GoldValue = 1;
        Web.GoldValue = 1;
        Ice.GoldValue = 1;
        Rock.GoldValue = 1;
        Imp.GoldValue = 1;
        Metal.GoldValue = 1;
    }

    public void Clear()
    {
    }
    
    /// <summary>
    /// Checks the twelve player-one objectives; any without a LevelObjective passes, so a level
    /// only has to meet the objectives it links.
    /// </summary>
    public bool Completed()
    {
        return GoldTile.Completed() && 
               Token1.Completed() && 
               Token2.Completed() && 
               Token3.Completed() && 
               Token4.Completed() && 
               Token5.Completed() && 
               Gate.Completed() && 
               Web.Completed() && 
               Rock.Completed() && 
               Imp.Completed() &&       
               Metal.Completed() &&       
               Ice.Completed();
    }

    public bool CompletedPlayer2()
    {
        // Checks only the five player-two objectives.
        return Token1Player2.Completed() && Token2Player2.Completed() && MetalPlayer2.Completed() && GoldTilePlayer2.Completed() && GatePlayer2.Completed();
    }
}
