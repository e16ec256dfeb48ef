/// <summary>
/// What a token is. Stored as a number in level files (BoardTabSave.TipoToken), and Token.cs checks
/// ranges of values: 6-9 keys, 10-13 locks, 14-17 power-ups that explode, 18-25 the big-rock parts.
/// BoardTab.cs and LevelPowerUpBar.cs check Heli_Dn..Heli_Up, Ambulance1..Cop and Anel1..Anel8.
/// </summary>
public enum TipoToken
{
    Token = 0,
    Rock,
    Gate,
    Imp,
    LevelItem,
    Key1 = 6,
    Key2,
    Key3,
    Key4,
    Lock1,
    Lock2,
    Lock3,
    Lock4,
    PowerUp01,
    PowerUp02,
    PowerUp03A,
    PowerUp03B,
    Bigrock_01,
    Bigrock_02,
    Bigrock_03,
    Bigrock_04,
    Bigrock_05,
    Bigrock_06,
    Bigrock_07,
    Bigrock_08,
    Heli_Dn,
    Heli_Up,
    // BoardTab.Init spawns every kind from Ambulance1 to Cop as itself, so the power-up tokens the
    // editor places sit inside that range and load back.
    Ambulance1,
    PowerUpHammer,
    PowerUpLightning,
    PowerUpStake,
    PowerUpTorch,
    PowerUpWand,
    PowerUpWhirlwind,
    Cop,
    Anel1,
    Anel2,
    Anel3,
    Anel4,
    Anel5,
    Anel6,
    Anel7,
    Anel8
}
