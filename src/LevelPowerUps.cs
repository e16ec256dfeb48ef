/// <summary>
/// The power-ups of the bar, in the order they unlock. The names are saved as help keys.
/// </summary>
public enum LevelPowerUps
{
    None,
    Wand,
    Torch,
    Stake,
    Whirlwind,
    Hammer,
    Lightning
}
