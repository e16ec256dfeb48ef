/// <summary>
/// Which BoardObjectives goal an editor objective field edits.
/// </summary>
public enum BoardObjectiveType
{
    Token1,
    Token2,
    Token3,
    Token4,
    Token5,
    Rock,
    Gate,
    Imp,
    Metal,
    Web,
    GoldenTile
}
