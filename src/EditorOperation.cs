/// <summary>
/// What a click on a board cell does in the level editor.
/// </summary>
public enum EditorOperation
{
    CreateTab,
    Token,
    Key,
    Lock,
    Gold,
    Metal,
    Rock,
    Bigrock,
    Gate,
    Imp,
    Ice,
    Web,
    NoSpawn,
    EmptyAtStart,
    LevelItem,
    PowerUp1,
    PowerUp2,
    PowerUp3a,
    PowerUp3b,
    PowerUpHammer,
    PowerUpLightning,
    PowerUpStake,
    PowerUpTorch,
    PowerUpWand,
    PowerUpWhirlwind
}
