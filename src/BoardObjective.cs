/*
 * One board objective: a token sprite id and a target count, with progress, gold value and linked
 * objective excluded from JSON.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Analytics;

[System.Serializable]
public class BoardObjective
{
    public string spriteId = string.Empty;
    public int Qtde;
    [JsonIgnore]
    public int QtdeCompleted;
    [JsonIgnore]
    public int GoldValue;
    [JsonIgnore]
    public LevelObjective LevelObjective;
    
    public BoardObjective(int _gold)
    {
        GoldValue = _gold;
    }

    public Sprite GetSprite()
    {
        return Board.board.getTokenSprite(spriteId);
    }

    public void Clear()
    {
        spriteId = string.Empty;
        Qtde = 0;
        QtdeCompleted = 0;
    }

    public bool ExistsAndNotCompleted()
    {
        return LevelObjective && Qtde > 0 && QtdeCompleted < Qtde;
    }
    
    public bool Completed()
    {
        // An objective with no linked LevelObjective counts as completed.
        return LevelObjective == null || QtdeCompleted >= Qtde;
    }

    /// <summary>
    /// Gold for the whole target, so 12 gold tiles at value 2 give 24.
    /// </summary>
    public int Gold()
    {
        return Qtde * GoldValue;
    }
}
