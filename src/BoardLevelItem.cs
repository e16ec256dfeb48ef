/*
 * Holds a level item's name and required count; the objective link and progress stay out of JSON.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class BoardLevelItem
{
    public string Item;
    public int Qtde;

    [JsonIgnore]
    public LevelObjective LevelObjective;
    [JsonIgnore]
    public int QtdeCompleted;
}
