/// <summary>
/// A level goal is a board objective (Objetive) or a level item to collect.
/// </summary>
public enum ObjectiveType
{
    Objetive,
    LevelItem
}
