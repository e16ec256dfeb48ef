/// <summary>
/// The way the hint arrow points.
/// </summary>
public enum HintArrowDirection
{
    Up,
    Down,
    Left,
    Right
}
