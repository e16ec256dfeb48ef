/// <summary>
/// The player's mode; the number indexes the mode toggles of formGameMode.
/// </summary>
public enum GameMode
{
    gmChallenge,
    gmRelaxed
}
