/// <summary>
/// The way a rocket power-up flies.
/// </summary>
public enum RockectDirection
{
    Up,
    Down,
    Left,
    Right
}
