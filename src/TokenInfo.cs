using System;

/// <summary>
/// What a token is and what it can do; Token.Init and BonusPowerUp set it through Configure.
/// TokenSprite is the sprite name of the kind; empty for a plain token, whose colour
/// Token.TrocaTipo picks from the level's AvailableTokens.
/// </summary>
[Serializable]
public class TokenInfo
{
	public TipoToken TipoToken;
	public bool PodeCair = true;
	public string TokenSprite = string.Empty;

	public void Configure(TipoToken _tipo)
	{
		TipoToken = _tipo;
		// Rocks, gates, imps, locks and the pieces of a big rock stay where they are.
		PodeCair = !(_tipo == TipoToken.Rock || _tipo == TipoToken.Gate || _tipo == TipoToken.Imp ||
		             (_tipo >= TipoToken.Lock1 && _tipo <= TipoToken.Lock4) ||
		             (_tipo >= TipoToken.Bigrock_01 && _tipo <= TipoToken.Bigrock_08));
		TokenSprite = SpriteDoTipo(_tipo);
	}

	static string SpriteDoTipo(TipoToken _tipo)
	{
		// A big-rock piece is "bigrock_0N_1" until its first hit makes it "bigrock_0N_2"
		// (BoardTab.QuebraSeTiverAlgo tests for "_1").
		if (_tipo >= TipoToken.Bigrock_01 && _tipo <= TipoToken.Bigrock_08) {
			return "bigrock_0" + (_tipo - TipoToken.Bigrock_01 + 1) + "_1";
		}
		switch (_tipo) {
			case TipoToken.Token: return string.Empty;
			case TipoToken.Rock: return "rock_01";
			case TipoToken.Gate: return "gate";
			case TipoToken.Imp: return "imp";
			case TipoToken.LevelItem: return "levelitem";
			case TipoToken.Key1: case TipoToken.Key2: case TipoToken.Key3: case TipoToken.Key4: return "key";
			case TipoToken.Lock1: case TipoToken.Lock2: case TipoToken.Lock3: case TipoToken.Lock4: return "lock";
			case TipoToken.PowerUp01: return "onboard_powerup_01";
			case TipoToken.PowerUp02: return "onboard_powerup_02";
			case TipoToken.PowerUp03A: return "onboard_powerup_03a";
			case TipoToken.PowerUp03B: return "onboard_powerup_03b";
			// The item names Token.cs gives the power-up items, spelling included.
			case TipoToken.PowerUpLightning: return "powerup_lighning";
			case TipoToken.PowerUpHammer: case TipoToken.PowerUpStake: case TipoToken.PowerUpTorch: case TipoToken.PowerUpWand: case TipoToken.PowerUpWhirlwind:
				return "powerup_" + _tipo.ToString().Substring("PowerUp".Length).ToLower();
			default: return _tipo.ToString().ToLower();
		}
	}
}
