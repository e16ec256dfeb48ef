/// <summary>
/// The player's difficulty; the number indexes the difficulty toggles of formGameMode.
/// </summary>
public enum Difficulty
{
    Casual,
    Expert
}
