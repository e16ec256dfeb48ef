/// <summary>
/// What holds a token in place (Token.PresoPattern); None is a free token.
/// </summary>
public enum TabObstacle
{
    None = 0,
    Web,
    Ice,
    BigRock
}
