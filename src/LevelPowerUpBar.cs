/*
 * Keeps the level's power-up bar: it holds the power-up buttons, looks them up by kind, and each
 * frame works out which board tokens the active power-up would hit if used on the tile under the
 * mouse. The static instance is set in Awake so other scripts, such as the unlock popup, can reach
 * the bar. Update rebuilds the TokensAfetados preview only when Board.board.TokenMouseOver differs
 * from the cached TokenEmFoco, using the power-up's saved level (1 to 3) to widen the pattern.
 * With cheat mode on, the U key unlocks every power-up and steps each one's level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelPowerUpBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last bar to wake is the one every other script reaches.
    /// </summary>
    public static LevelPowerUpBar instance;
    /// <summary>
    /// Chosen power-up; while null, Update empties the preview every frame and builds no targets.
    /// </summary>
    public LevelPowerUp ActivePowerUp;
    /// <summary>
    /// Hovered token the current preview was built for; Update compares it with
    /// Board.board.TokenMouseOver so the preview is rebuilt only when the hover changes.
    /// </summary>
    public Token TokenEmFoco;
    public CanvasGroup Help;
    public TMPro.TextMeshProUGUI HelpDescription;
    /// <summary>
    /// Preview targets in order: the Linha-1 neighbour, if any, is inserted at the front, then the
    /// hovered token, the Coluna-1 and Coluna+1 neighbours, and the Linha+1 neighbour last.
    /// </summary>
    public List<Token> TokensAfetados= new List<Token>();
    /// <summary>
    /// Searched in order by both lookups; if two entries share a PowerUp kind, the first one wins.
    /// </summary>
    public List<LevelPowerUp> LevelPowerUpList = new List<LevelPowerUp>();
    
    /// <summary>
    /// Same linear search as GetPowerUp: the first entry whose PowerUp matches, or null when none
    /// does.
    /// </summary>
    public LevelPowerUp getLevelPowerUp(LevelPowerUps _PowerUp)
    {
        foreach (var n in LevelPowerUpList) if (n.PowerUp == _PowerUp) return n;
        return null;
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // With no power-up chosen the preview list and the hovered tile are cleared every frame,
	    // so no stale targets stay marked.
	    if (ActivePowerUp==null) 
	    {
            TokensAfetados.Clear();
            TokenEmFoco = null;
	    }

	    // Cheat key: every power-up is unlocked, activated and stepped one level, then
	    // ControlLevelUnlock is called so each one refreshes for its new level.
	    if (Main.main.MainConfig.CheatMode)
	    {
	        if (Input.GetKeyDown(KeyCode.U))
	        {
	            foreach (var n in LevelPowerUpList)
	            {
	                n.PowerUpSave.Unlocked = true;
	                // Levels cycle 1→2→3→1; a saved level of 0 becomes 1, since 0+1 is not above
	                // 3.
	                n.PowerUpSave.Level = (n.PowerUpSave.Level + 1) > 3 ? 1 : (n.PowerUpSave.Level + 1);
	                n.gameObject.SetActive(true);
	                n.ControlLevelUnlock();
	            }
	        }
	    }

	    // Runs only when the hover changes, so holding the mouse on one tile keeps the same
	    // preview, including the random Lightning pick.
	    if (Board.board.TokenMouseOver != TokenEmFoco)
	    {
	        if (ActivePowerUp != null)
	        {
	            // Cleared before the rebuild, so moving onto an empty spot or an unsuitable token
	            // leaves no targets.
	            TokensAfetados.Clear();
	            TokenEmFoco = Board.board.TokenMouseOver;
	            // Unity's object test: false when the hovered token is null or destroyed.
	            if (TokenEmFoco)
	            {
	                switch (ActivePowerUp.PowerUp)
	                {

	                    case LevelPowerUps.Wand:

	                        // Wand aims only at plain tokens with no obstacle holding them;
	                        // neighbours must pass the same test or are skipped, as are null
	                        // lookups.
	                        if (TokenEmFoco.Info.TipoToken == TipoToken.Token && TokenEmFoco.PresoPattern == TabObstacle.None)
	                        {
	                            TokensAfetados.Add(TokenEmFoco);
	                            Token token = null;
	                            // Level 2 adds the tokens at Coluna-1 and Coluna+1 on the same
	                            // Linha.
	                            if (ActivePowerUp.PowerUpSave.Level >= 2)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna-1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.None)
	                                {
	                                    TokensAfetados.Add(token);
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna+1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.None)
	                                {
	                                    TokensAfetados.Add(token);
	                                }
	                            }

	                            // Level 3 adds the Linha-1 and Linha+1 tokens; with all four
	                            // neighbours valid the list becomes five entries, with the Linha-1
	                            // token first.
	                            if (ActivePowerUp.PowerUpSave.Level >= 3)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha - 1);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.None)
	                                {
	                                    TokensAfetados.Insert(0,token);
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha+1);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.None)
	                                {
	                                    TokensAfetados.Add(token);
	                                }
	                            }
	                        }


	                        break;
	                    case LevelPowerUps.Torch:

	                        // Torch uses the Wand pattern but targets plain tokens held by a web,
	                        // hovered and neighbours alike.
	                        if (TokenEmFoco.Info.TipoToken == TipoToken.Token && TokenEmFoco.PresoPattern == TabObstacle.Web)
	                        {
	                            TokensAfetados.Add(TokenEmFoco);
	                            Token token = null;
	                            if (ActivePowerUp.PowerUpSave.Level >= 2)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna - 1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.Web)
	                                {
	                                    TokensAfetados.Add(token);
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna + 1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.Web)
	                                {
	                                    TokensAfetados.Add(token);
	                                }
	                            }

	                            if (ActivePowerUp.PowerUpSave.Level >= 3)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha - 1);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.Web)
	                                {
	                                    TokensAfetados.Insert(0, token);
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha + 1);

	                                if (token != null && token.Info.TipoToken == TipoToken.Token && token.PresoPattern == TabObstacle.Web)
	                                {
	                                    TokensAfetados.Add(token);
	                                }
	                            }
	                        }


	                        break;

	                    case LevelPowerUps.Stake:

	                        // Stake targets Imp tokens in the same level-based cross pattern, with
	                        // no obstacle check.
	                        if (TokenEmFoco.Info.TipoToken == TipoToken.Imp)
	                        {
	                            TokensAfetados.Add(TokenEmFoco);
	                            Token token = null;
	                            if (ActivePowerUp.PowerUpSave.Level >= 2)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna - 1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null && token.Info.TipoToken == TipoToken.Imp)
	                                {
	                                    TokensAfetados.Add(token);
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna + 1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null && token.Info.TipoToken == TipoToken.Imp)
	                                {
	                                    TokensAfetados.Add(token);
	                                }
	                            }

	                            if (ActivePowerUp.PowerUpSave.Level >= 3)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha - 1);

	                                if (token != null && token.Info.TipoToken == TipoToken.Imp)
	                                {
	                                    TokensAfetados.Insert(0, token);
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha + 1);

	                                if (token != null && token.Info.TipoToken == TipoToken.Imp)
	                                {
	                                    TokensAfetados.Add(token);
	                                }
	                            }
	                        }


	                        break;

                        // Whirlwind builds no preview, so its list stays empty.
                        case LevelPowerUps.Whirlwind:

                            break;

	                    case LevelPowerUps.Hammer:

	                        // Hammer targets rocks, gates and ring tokens; the ring test compares
	                        // enum values, so every TipoToken value declared between Anel1 and
	                        // Anel8 counts as a ring.
	                        if (TokenEmFoco.Info.TipoToken == TipoToken.Rock || TokenEmFoco.Info.TipoToken == TipoToken.Gate || (TokenEmFoco.Info.TipoToken >= TipoToken.Anel1 && TokenEmFoco.Info.TipoToken <= TipoToken.Anel8))
	                        {
	                            TokensAfetados.Add(TokenEmFoco);
	                            Token token = null;
	                            if (ActivePowerUp.PowerUpSave.Level >= 2)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna - 1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null)
	                                {
	                                    if (token.Info.TipoToken == TipoToken.Rock || token.Info.TipoToken == TipoToken.Gate || (token.Info.TipoToken >= TipoToken.Anel1 && token.Info.TipoToken <= TipoToken.Anel8))
	                                    {
	                                        TokensAfetados.Add(token);
	                                    }
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna + 1, TokenEmFoco.Anexasdoem.Linha);

	                                if (token != null)
	                                {
	                                    if (token.Info.TipoToken == TipoToken.Rock || token.Info.TipoToken == TipoToken.Gate || (token.Info.TipoToken >= TipoToken.Anel1 && token.Info.TipoToken <= TipoToken.Anel8))
	                                    {
	                                        TokensAfetados.Add(token);
	                                    }
	                                }
	                            }

	                            if (ActivePowerUp.PowerUpSave.Level >= 3)
	                            {
	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha - 1);

	                                if (token != null)
	                                {
                                        if (token.Info.TipoToken == TipoToken.Rock || token.Info.TipoToken == TipoToken.Gate || (token.Info.TipoToken >= TipoToken.Anel1 && token.Info.TipoToken <= TipoToken.Anel8))
                                        {
	                                        TokensAfetados.Insert(0, token);
	                                    }
	                                }

	                                token = Board.board.BoardTokenInColunaLinha(TokenEmFoco.Anexasdoem.Coluna, TokenEmFoco.Anexasdoem.Linha + 1);

	                                if (token != null)
	                                {
                                        if (token.Info.TipoToken == TipoToken.Rock || token.Info.TipoToken == TipoToken.Gate || (token.Info.TipoToken >= TipoToken.Anel1 && token.Info.TipoToken <= TipoToken.Anel8))
                                        {
	                                        TokensAfetados.Add(token);
	                                    }
	                                }
	                            }
	                        }

	                        break;



	                    case LevelPowerUps.Lightning:

	                        // Lightning targets every plain, untrapped token on the board that
	                        // shares the hovered token's TokenID.
	                        if (TokenEmFoco.Info.TipoToken == TipoToken.Token && TokenEmFoco.PresoPattern == TabObstacle.None)
	                        {
	                            foreach (var t in Board.board.TokenList)
	                            {
	                                if (t != null)
	                                {
	                                    if (t.TokenID == TokenEmFoco.TokenID && t.Info.TipoToken == TipoToken.Token && t.PresoPattern == TabObstacle.None)
	                                    {
	                                        TokensAfetados.Add(t);
	                                    }
	                                }
	                            }

	                            // The trimming below removes from the front, so GameUtils.Shuffle
	                            // decides which matches are dropped.
	                            GameUtils.Shuffle(TokensAfetados);
                                // Level 1 drops Count/2 (9 matches → 4 dropped, 5 kept), level 2
                                // drops (int)(Count*0.3) (9 → 2 dropped, 7 kept), level 3 keeps
                                // every match.
                                if (ActivePowerUp.PowerUpSave.Level == 1)
	                                TokensAfetados.RemoveRange(0, TokensAfetados.Count / 2);
                                else if (ActivePowerUp.PowerUpSave.Level == 2)
                                    TokensAfetados.RemoveRange(0, (int)(TokensAfetados.Count * 0.3f));
	                            // The hovered token is always a target; if the trimming dropped
	                            // it, it is appended, so level 1 with 9 matches can end with 6
	                            // entries.
	                            if (!TokensAfetados.Contains(TokenEmFoco)) TokensAfetados.Add(TokenEmFoco);
	                        }


	                        break;
	                }

	            }
	        }
	    }
	}

    /// <summary>
    /// Used by PowerUpUnlocked to place its popup near a power-up's button; null when the kind is
    /// not in the list.
    /// </summary>
    public LevelPowerUp GetPowerUp(LevelPowerUps powerup)
    {
        foreach (var t in LevelPowerUpList)
            if (t.PowerUp == powerup)
                return t;

        return null;
    }
}
