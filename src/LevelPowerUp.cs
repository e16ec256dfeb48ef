/*
 * Runs one draggable power-up slot in the level UI. It reads its save record from the player,
 * fills a meter from the record's token count and, once the meter is full, loops glow, spin and
 * pulse tweens. Unity's pointer and drag callbacks drive its use. A drag moves the sprite onto
 * GameCanvas to follow the pointer, and ending the drag starts the coroutine for this power-up
 * kind against LevelPowerUpBar.instance.TokensAfetados, which then sends the sprite home through
 * BackToStartPosition. Whirlwind is used on pointer-down instead: it sets a flag that FixedUpdate
 * clears once the board has settled, and then it shuffles the board. State is shared through
 * LevelPowerUpBar.instance (ActivePowerUp, Help, TokensAfetados) and through PowerUpSave, whose
 * Tokens each use resets to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DigitalRuby.ThunderAndLightning;
using DG.Tweening;
using I2.Loc;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LevelPowerUp : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Base")]
    public       Image              ItemSprite;
    public       RectTransform      ItemSpriteRect;
    public       Image              PowerFill;
    public       Image              PowerGlow;
    public       RectTransform      GameCanvas;
    public       GameObject         Level1;
    public       GameObject         Level2;
    public       GameObject         Level3;
    public       GameObject         PowerUpSprite;
    public       GameObject         btUpgrade;
    public       LightningBoltShapeSphereScript Raio;
    public       RectTransform               GlowHalo;
    public       TextMeshProUGUI             PorcentFillLabel;


    [Header("Config")]
    public LevelPowerUps PowerUp;
    /// <summary>
    /// Token count at which the meter counts as full and the power-up becomes usable. Start lowers
    /// it by 20% for player level 36 and up, so 50 becomes 40.
    /// </summary>
    public int           TokensToUnlock   = 50;
    public int           PriceToUpgrade1  = 1500;
    public int           PriceToUpgrade2  = 1500;
    public Sprite        Sprite;

    [Header("RunTime")]
    public PowerUpSave PowerUpSave;
    /// <summary>
    /// Edge flag: the ready tweens and sound start once when the meter first becomes full, and are
    /// torn down once when it drops below full.
    /// </summary>
    public bool        ReadyForUse          = false;
    /// <summary>
    /// Looping tweens started when the slot becomes ready and killed in Update while tokens are
    /// below the threshold.
    /// </summary>
    public Tweener     ActiveTween;
    public Tweener     ActiveTween2;
    public Tweener     ActiveTween3;
    /// <summary>
    /// Anchored position captured in Start. BackToStartPosition tweens back to it after a drag.
    /// </summary>
    public Vector3    startPosition;
    public Vector3    globalMousePos;
    /// <summary>
    /// Original parent of the sprite. OnBeginDrag moves the sprite onto GameCanvas, and
    /// BackToStartPosition puts it back here.
    /// </summary>
    public RectTransform OldCanvas;
    /// <summary>
    /// Target meter fill. It stays in 0..0.94 below the threshold and is exactly 1 once reached, so
    /// a partial meter never reads as full. Every "fillValue &lt; 1" check uses this to block use.
    /// </summary>
    float fillValue = 0;
    /// <summary>
    /// Allows only one fill tween at a time. The tween's OnComplete clears it.
    /// </summary>
    bool AnimandoFill = false;
    public bool Draging = false;
    /// <summary>
    /// Set by FazFuracao. While it is true, Update keeps the UI blocked and FixedUpdate waits for
    /// the board to settle before shuffling.
    /// </summary>
    public bool FazFuracaoQuandoTiverTudoParado = false;

    /// <summary>
    /// Added to the pointer's world position in OnDrag.
    /// </summary>
    public Vector3 DragOffSet;
    public Vector2 CheckOffSet;
    private void Awake()
    {
        // The percent label starts fully transparent, so OnPointerEnter can fade it in and
        // OnPointerExit can test its alpha.
        GlowHalo.gameObject.SetActive(false);
        PorcentFillLabel.color = new Color(PorcentFillLabel.color.r, PorcentFillLabel.color.g, PorcentFillLabel.color.b, 0);
    }

    void Start ()
	{
	    // Skips all setup outside play mode, matching the edit-mode branch in Update.
	    if (Application.isPlaying == false) return;
        OldCanvas = ItemSprite.transform.parent.GetComponent<RectTransform>();
        startPosition = ItemSpriteRect.anchoredPosition;
        Raio.gameObject.SetActive(false);
		ItemSprite.sprite = Sprite;
		if (Main.main.player.SaveData.Level >= 36)
		{
			// For example, 50 * 0.8 = 40, and 45 * 0.8 = 36.
			TokensToUnlock = Mathf.RoundToInt(TokensToUnlock * 0.8f);
		}
		PowerUpSave = Main.main.player.GetPowerUpSave(PowerUp);
        PowerGlow.color = new Color(PowerGlow.color.r, PowerGlow.color.g, PowerGlow.color.b, 0);
        LevelPowerUpBar.instance.Help.transform.gameObject.SetActive(false);
        ControlLevelUnlock();
	    // Runs Update once so sprite visibility, the upgrade button and the ready state apply
	    // before the first frame. The fill is then set directly rather than tweened.
	    Update();
	    // For example, 20 of 40 tokens gives 0.5 * 0.94 = 0.47.
	    fillValue = ((float)PowerUpSave.Tokens / TokensToUnlock) * 0.94f;
	    if (PowerUpSave.Tokens >= TokensToUnlock) fillValue = 1;
	    PowerFill.fillAmount = fillValue;
	    GlowHalo.gameObject.SetActive(false);
    }

    public void ControlLevelUnlock()
    {
        // Each level marker shows only while the power-up is unlocked and its level has reached
        // that marker's index.
        Level1.gameObject.SetActive(PowerUpSave.Level >= 1 && PowerUpSave.Unlocked);
        Level2.gameObject.SetActive(PowerUpSave.Level >= 2 && PowerUpSave.Unlocked);
        Level3.gameObject.SetActive(PowerUpSave.Level >= 3 && PowerUpSave.Unlocked);
    }

    private void FixedUpdate()
    {
        // Waits until ParadoTickCount passes 0.5 and EstaTudoRealmenteParado agrees. The flag is
        // cleared first, so the shuffle fires only once per FazFuracao.
        if (FazFuracaoQuandoTiverTudoParado && Board.board.ParadoTickCount > 0.5f)
        {
            if (Board.board.EstaTudoRealmenteParado())
            {
                FazFuracaoQuandoTiverTudoParado = false;
                MasterAudio.PlaySound("sfx_power_tornado");
                // The first shuffle argument is 0.5 at level 1, 0.3 at level 2 and 0 for any other
                // level. The shuffle's origin is the sprite's position.
                Board.board.FazShuffle(PowerUpSave.Level == 1 ? 0.5f : (PowerUpSave.Level == 2 ? 0.3f : 0), ItemSprite.transform.position);
            }

        }
        // The Raio effect is hidden at level 1. At higher levels it shows while the meter is full,
        // with radius 2 at level 2 and 5 otherwise.
        if (PowerUpSave.Level == 1)
        {
            Raio.gameObject.SetActive(false);
        }
        else
        {
            if (PowerUpSave.Tokens >= TokensToUnlock)
            {
                // Pops in from zero scale only when it was inactive, so re-activating it every
                // physics step does not restart the pop.
                if (!Raio.gameObject.activeSelf)
                {
                    Raio.transform.localScale = Vector3.zero;
                    Raio.transform.DOScale(Vector3.one * 10, 0.3f).SetEase(Ease.OutBack);
                }
                Raio.gameObject.SetActive(true);
                Raio.Radius = PowerUpSave.Level == 2 ? 2 : 5;
            }
            else
            {
                // Shrinks after a 1 s delay and deactivates on completion. The IsTweening check
                // keeps a new shrink from being queued each step while one is running.
                if (Raio.gameObject.activeSelf && !DOTween.IsTweening(Raio.transform))
                {
                    Raio.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).SetDelay(1).OnComplete(() =>
                    {
                        Raio.gameObject.SetActive(false);
                    });
                }
            }
        }

        
	}

	// Update is called once per frame
	void Update () {

	    // Re-blocks the UI for 0.3 every frame while a whirlwind is pending.
	    if (FazFuracaoQuandoTiverTudoParado)
	    {
		    Main.main.SetBlockedUITickCount( 0.3f );
	    }
        // The halo tracks the top of the fill: 89 units of travel plus a 10 offset, so a fill of
        // 0.47 puts it at y ≈ 51.8. It is hidden once the fill reaches 1.
        GlowHalo.anchoredPosition = new Vector2(0, (89 * PowerFill.fillAmount) + 10);
        GlowHalo.gameObject.SetActive(PowerFill.fillAmount < 1);
        // Edit mode only renames the object after its PowerUp value, for example "PowerUp_Hammer",
        // and then stops.
        if (Application.isPlaying == false)
	    {
		    name = "PowerUp_" + PowerUp.ToString();
		    return;
	    }
        if (fillValue < 1)
        {
            // Ceiling rounding: a fill of 0.471 reads "48%". The label keeps its last text once
            // the meter is full.
            PorcentFillLabel.text = $"{Mathf.CeilToInt(fillValue*100)}%";
        }
        ItemSprite.gameObject.SetActive(PowerUpSave.Unlocked);
	    btUpgrade.gameObject.SetActive(PowerUpSave.Unlocked && PowerUpSave.Level < 3);
					
	    // The slot that is LevelPowerUpBar's ActivePowerUp grows to 1.1 and others return to 1.
	    // The IsTweening checks stop this restarting every frame.
	    if (LevelPowerUpBar.instance.ActivePowerUp == this)
	    {
		    if (ItemSpriteRect.transform.localScale.x <= 1 && !DOTween.IsTweening( ItemSpriteRect ))
		    {
			    ItemSpriteRect.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f).SetEase(Ease.OutBack);
		    }
	    }
        if (LevelPowerUpBar.instance.ActivePowerUp != this)
            if (ItemSpriteRect.transform.localScale.x > 1 && !DOTween.IsTweening(ItemSpriteRect))
            {
                ItemSpriteRect.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InBack);
            }
        if (PowerUpSave.Unlocked == false)
        {
            // Keeps a locked power-up's meter empty.
            PowerUpSave.Tokens = 0;
        }
        fillValue = ((float)PowerUpSave.Tokens / TokensToUnlock) * 0.94f;
        if (PowerUpSave.Tokens >= TokensToUnlock)
        {
            fillValue = 1;
        }

        // A change in target while a fill tween runs is picked up on the first frame after that
        // tween completes.
        if (PowerFill.fillAmount != fillValue && AnimandoFill == false)
        {
            DOTween.To(() => PowerFill.fillAmount, x => PowerFill.fillAmount = x, fillValue, 0.4f).SetEase(Ease.OutSine).OnComplete(() => { AnimandoFill = false;});
            AnimandoFill = true; }
        if (PowerUpSave.Tokens >= TokensToUnlock)
        {
            if (ReadyForUse == false)
            {
                ReadyForUse = true;
                // Glow alpha yoyos to 0.3, the sprite spins a full turn every 16 s, and the item
                // pulses between 1 and 1.1.
                ActiveTween  = DOTween.ToAlpha(() => PowerGlow.color, x => PowerGlow.color = x, 0.3f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                ActiveTween2 = PowerUpSprite.transform.DOLocalRotate(new Vector3(0, 0, -360), 16, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);;
                ActiveTween3 = ItemSpriteRect.DOScale(Vector3.one*1.1f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                // Plays only after half a second of play, so a meter that is already full at level
                // start stays silent.
                if (Board.board.Statistics.TimePlaying >= 0.5f)
                {
                    MasterAudio.PlaySound("sfx-powerupready");
                }
            }

        }
        else
        {
            // Runs every frame below full. The null-conditional calls cover tweens that were never
            // started.
            ActiveTween?.Kill();
            ActiveTween2?.Kill();
            ActiveTween3?.Kill();
            if (ReadyForUse)
            {
                ReadyForUse = false;
                PowerUpSprite.transform.DOLocalRotate( Vector3.zero, 2f, RotateMode.FastBeyond360 ).SetEase(Ease.OutBack);;
                PowerGlow.color = new Color(PowerGlow.color.r, PowerGlow.color.g, PowerGlow.color.b, 0);
                ItemSpriteRect.transform.DOScale( Vector3.one, 0.2f ).SetEase(Ease.InBack);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // With MainConfig.CheatMode set, LeftShift cycles the level 1→2→3→1 and refreshes the
        // markers, and LeftControl sets the tokens to 500.
        if (Main.main.MainConfig.CheatMode)
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                PowerUpSave.Level++;
                if (PowerUpSave.Level > 3) PowerUpSave.Level = 1;
                ControlLevelUnlock();
            }
            if (Input.GetKey(KeyCode.LeftControl))
            {
                
                PowerUpSave.Tokens = 500;
            }
        }
	    // Nothing below this runs unless the meter is full.
	    if (fillValue < 1) return;
		
		// Whirlwind is used on press rather than by dragging. It closes the unlocked form and the
		// help first.
		if (PowerUp == LevelPowerUps.Whirlwind)
		{
            if (LevelInterface.instance.formPowerUpUnlocked.gameObject.activeSelf)
            {
                LevelInterface.instance.formPowerUpUnlocked.Close();
            }
            HideHelp();
            FazFuracao();
            return;
        }
	    // Other kinds only enlarge on press, as feedback before a drag.
	    ItemSpriteRect.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f).SetEase(Ease.OutBack);
	    
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The unlocked form closes on any drag start, even one that the checks below then stop.
        if (LevelInterface.instance.formPowerUpUnlocked.gameObject.activeSelf)
        {
            LevelInterface.instance.formPowerUpUnlocked.Close();
        }
		if (PowerUp == LevelPowerUps.Whirlwind) return;
        if (fillValue < 1)  return;		
        // Becoming ActivePowerUp makes Update enlarge this slot. Reparenting to GameCanvas as the
        // last sibling draws the sprite above the rest of the UI.
        LevelPowerUpBar.instance.ActivePowerUp = this;
        Draging                           = true;
        ItemSpriteRect.SetParent(GameCanvas);
        ItemSpriteRect.SetAsLastSibling();
    }

    public void FazFuracao()
    {
            // Tokens are spent immediately. The shuffle itself is deferred to FixedUpdate.
            PowerUpSave.Tokens = 0;
            FazFuracaoQuandoTiverTudoParado = true;
		    Main.main.SetBlockedUITickCount(0.1f);
    }

    public void OnDrag(PointerEventData eventData)
    {
		if (PowerUp == LevelPowerUps.Whirlwind) return;
	    if (fillValue < 1) return;
	    // Maps the screen point onto GameCanvas's plane. If the mapping fails, the sprite stays
	    // where it was.
	    if (RectTransformUtility.ScreenPointToWorldPointInRectangle(GameCanvas, eventData.position, eventData.pressEventCamera, out globalMousePos))
	    {
		    ItemSpriteRect.position = globalMousePos + DragOffSet;
	    }
	    Draging = true;
	    HideHelp();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
	    // Draging is only true after OnBeginDrag passed its checks, so Whirlwind and drags that
	    // started while not ready end here.
	    if (Draging == false) return;
        LevelPowerUpBar.instance.ActivePowerUp = null;
        Draging                         = false;
	    // When there are affected tokens, the coroutine for each kind returns the sprite itself.
	    // With none, the switch falls through to BackToStartPosition. An unlisted enum value
	    // throws.
	    switch (PowerUp)
	    {
		    case LevelPowerUps.Wand:
			    if (LevelPowerUpBar.instance.TokensAfetados.Count > 0)
			    {
				    StartCoroutine(UseWand());
				    return;
			    }

			    break;
		    case LevelPowerUps.Torch:
			    if (LevelPowerUpBar.instance.TokensAfetados.Count > 0)
			    {
				    StartCoroutine(UseTorch());
				    return;
			    }

			    break;
		    case LevelPowerUps.Stake:
			    if (LevelPowerUpBar.instance.TokensAfetados.Count > 0)
			    {
				    StartCoroutine(UseStake());
				    return;
			    }

			    break;
		    case LevelPowerUps.Whirlwind:
			    break;
		    case LevelPowerUps.Hammer:
			    if (LevelPowerUpBar.instance.TokensAfetados.Count > 0)
			    {
				    StartCoroutine(UseHammer());
				    return;
			    }                

			    break;
		    case LevelPowerUps.Lightning:
			    if (LevelPowerUpBar.instance.TokensAfetados.Count > 0)
			    {
				    StartCoroutine(UseLightning());
				    return;
			    }

			    break;
		    default:
			    throw new ArgumentOutOfRangeException();
	    }
	    
	    

	    BackToStartPosition();
    }

    /// <summary>
    /// True while a use coroutine runs. The hover handlers skip their fades and tooltip while it is
    /// set.
    /// </summary>
    private bool UsingPowerUp = false;
	
    IEnumerator UseLightning()
    {
        UsingPowerUp = true;
        PowerUpSave.Tokens = 0;
	    MasterAudio.PlaySound("sfx_lightning");
        
        List<Token> ToKill = new List<Token>();
        // A snapshot, so later changes to the shared TokensAfetados list do not alter this use.
        ToKill.AddRange(LevelPowerUpBar.instance.TokensAfetados);
        foreach (var Token in ToKill)
        {
            // Every target is blocked with "Lightning" before any animation plays.
            Token.SetBlocked("Lightning");
        }
        transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.2f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.InOutBounce);
        
        Transform Bolt =
            PathologicalGames.PoolManager.Pools["BoardItems"].Spawn("Lightning",
                GameUtils.Translate(ItemSprite.transform.position, 10, -20, 0), Quaternion.identity);

        // The bolt first strikes the last target and returns within 0.1 s. Indexing the last
        // element relies on OnEndDrag having checked that the list is not empty.
        Bolt.transform.DOMove(ToKill[ToKill.Count-1].transform.position, 0.05f).SetEase(Ease.InOutSine);
        Bolt.transform.DOMove(GameUtils.Translate(ItemSprite.transform.position, 10, -20, 0), 0.05f).SetEase(Ease.InOutSine).SetDelay(0.05f);
        yield return new WaitForSeconds(0.1f);
        // Then it visits the targets last to first, 0.06 s apart. On arrival it spawns smoke and
        // shrinks the token to zero over 1.5 s.
        for (var index = ToKill.Count-1; index >= 0; index--)
        {
            var Token = ToKill[index];
            Bolt.transform.DOMove(Token.transform.position, 0.05f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                PathologicalGames.PoolManager.Pools["BoardItems"].Spawn("Smoke", GameUtils.Translate(Token.transform.position, 10, -20, 0), Quaternion.identity);
                Token.transform.DOScale(new Vector3(0, 0, 1), 1.5f);
            });


            yield return new WaitForSeconds(0.06f);
        }
        BackToStartPosition();
        foreach (var Token in ToKill)
        {
            // Mata runs on all targets right after the loop, while their shrink tweens may still
            // be playing. The bolt is despawned 1 s later.
            Token.Mata( 1, true );
        }

        yield return new WaitForSeconds(1);
        PathologicalGames.PoolManager.Pools["BoardItems"].Despawn(Bolt.transform);
        UsingPowerUp = false;
    }


    IEnumerator UseHammer()
    {
        UsingPowerUp = true;
        PowerUpSave.Tokens = 0;
        List<Token> ToKill = new List<Token>();
        ToKill.AddRange(LevelPowerUpBar.instance.TokensAfetados);
        // Shifts the hammer by (200, 70) relative to its current spot before swinging.
        ItemSprite.transform.DOLocalMove(new Vector3(200, 70, 0), 0.3f).SetRelative();
        yield return new WaitForSeconds(0.3f);
        Vector3 Position = ItemSprite.transform.position;
        foreach (var tokenToKill in ToKill)
        {
            bool DeNovo = true;
            // Repeats 0.6 s swings on one token while its Anexasdoem is not null. A token whose
            // TipoToken is Gate gets exactly one swing.
            while (DeNovo)
            {

                ItemSpriteRect.DOLocalRotate(new Vector3(0, 0, 70), 0.3f).SetEase(Ease.OutBounce);
                // The token's position, offset by (20, 30), is converted with BoardToInterfacePos.
                // NaoPodeChecarQuebraAgora is zeroed before QuebraSeTiverAlgo on each hit.
                ItemSpriteRect.transform.DOMove(Board.board.BoardToInterfacePos(GameUtils.Translate(tokenToKill.transform.position, 20, 30, 0)), 0.3f).OnComplete(() =>
                {
                    tokenToKill.Anexasdoem.NaoPodeChecarQuebraAgora = 0;
                    tokenToKill.Anexasdoem.QuebraSeTiverAlgo();
                });
                ItemSpriteRect.DOLocalRotate(Vector3.zero, 0.2f).SetDelay(0.4f).SetEase(Ease.OutSine);
                yield return new WaitForSeconds(0.6f);
                DeNovo = tokenToKill.Anexasdoem != null && tokenToKill.Info.TipoToken != TipoToken.Gate;
            }
        }

        yield return new WaitForSeconds(0.5f);
        BackToStartPosition();
        UsingPowerUp = false;
    }

    IEnumerator UseStake()
    {
        UsingPowerUp = true;
        PowerUpSave.Tokens = 0;
        List<Token> ToKill = new List<Token>();
        ToKill.AddRange(LevelPowerUpBar.instance.TokensAfetados);
        // Hovers 100 above the first target. Indexing [0] relies on the non-empty check in
        // OnEndDrag.
        ItemSprite.transform.DOMove(GameUtils.Translate(ToKill[0].transform.position, 0, 100, 0), 0.3f);
        yield return new WaitForSeconds(0.3f);
        Vector3 Position = ItemSprite.transform.position;
        foreach (var tokenToKill in ToKill)
        {

            ItemSpriteRect.DOLocalRotate(new Vector3(0, 0, -30), 0.1f);
            // Per target: it drops to 50 above the token in 0.25 s, and on arrival spawns Blood,
            // plays a sound and calls KillImp. It then rises again after 0.3 s. Each target takes
            // 0.9 s, with the UI blocked for that time.
            ItemSpriteRect.transform.DOMove(GameUtils.Translate(tokenToKill.transform.position, 0, 50, 0), 0.25f).OnComplete(() =>
            {
	            PoolManager.Pools["BoardItems"].Spawn( "Blood", GameUtils.Translate( tokenToKill.transform.position, 10, 20, 0 ), Quaternion.identity );
				MasterAudio.PlaySound("sfx_kill_imp");
                tokenToKill.KillImp();
                
            });
            ItemSpriteRect.transform.DOMove(GameUtils.Translate(tokenToKill.transform.position, 0, 100, 0), 0.3f).SetDelay(0.3f);
	        Main.main.SetBlockedUITickCount( 0.9f );
            yield return new WaitForSeconds(0.9f);
        }
        
        yield return new WaitForSeconds(0.5f);
        ItemSpriteRect.DOLocalRotate(Vector3.zero, 0.2f).SetEase(Ease.OutSine);
        BackToStartPosition();
        UsingPowerUp = false;
    }


    public IEnumerator UseWand()
    {
	    HideHelp();
	    UsingPowerUp = true;
        PowerUpSave.Tokens = 0;
        List<Token> ToKill = new List<Token>();
        ToKill.AddRange(LevelPowerUpBar.instance.TokensAfetados);
        ItemSprite.transform.DOLocalMove(new Vector3(200, 70, 0), 0.3f).SetRelative();
        ItemSprite.transform.DOLocalRotate(new Vector3(0, 0, -10), 0.2f).SetLoops(2,LoopType.Yoyo).SetDelay(0.3f);
        Main.main.SetBlockedUITickCount( 0.7f );
	    yield return new WaitForSeconds(0.7f);
		MasterAudio.PlaySound("sfx_use_wand");

	    // All particles spawn in the same frame, one per target, each handed its token through
	    // Mata. The spawn point is converted with InterfaceToBoardPos.
	    foreach (var Token in ToKill)
        {
			ItemSpriteRect.DOLocalRotate(new Vector3(0, 0, 30), 0.1f).SetLoops(2, LoopType.Yoyo);
	        PoolManager.Pools["BoardItems"].Spawn( "WandParticle", Board.board.InterfaceToBoardPos( GameUtils.Translate( ItemSprite.transform.position, -24, 25, 0 ) ), Quaternion.identity ).GetComponent<WandParticle>().Mata( Token );
	        
        }
		Main.main.SetBlockedUITickCount( 1f );
		yield return new WaitForSeconds(0.5f);
	    BackToStartPosition();
        UsingPowerUp = false;
    }

    public IEnumerator UseTorch()
    {
        HideHelp();
        UsingPowerUp = true;
        PowerUpSave.Tokens = 0;
        List<Token> ToKill = new List<Token>();
        ToKill.AddRange(LevelPowerUpBar.instance.TokensAfetados);
        ItemSprite.transform.DOLocalMove(new Vector3(200, 70, 0), 0.3f).SetRelative();
        // Unlike the wand, it waits 0.4 s before each particle and plays the torch sound once per
        // target.
        foreach (var tokenToKill in ToKill)
        {
                ItemSpriteRect.DOLocalRotate(new Vector3(0, 0, 30), 0.1f).SetLoops(2, LoopType.Yoyo);
                yield return new WaitForSeconds(0.4f);
                MasterAudio.PlaySound("sfx_use_torch");
                PoolManager.Pools["BoardItems"].Spawn("TorchParticle", Board.board.InterfaceToBoardPos(GameUtils.Translate(ItemSprite.transform.position, 10, 20, 0)), Quaternion.identity).GetComponent<TorchParticle>().Mata( tokenToKill );

        }
        Main.main.SetBlockedUITickCount( 0.5f );
        yield return new WaitForSeconds(0.5f);
        BackToStartPosition();
        UsingPowerUp = false;
    }

    void BackToStartPosition()
    {
        // Reparenting first makes startPosition apply in OldCanvas space. On completion the depth
        // is zeroed and btUpgrade is moved to the front so it draws over the sprite.
        ItemSpriteRect.SetParent( OldCanvas );
        ItemSpriteRect.DOAnchorPos(startPosition, 0.5f).SetEase(Ease.InOutSine).OnComplete(() => { ItemSpriteRect.transform.localPosition = new Vector3(ItemSpriteRect.transform.localPosition.x, ItemSpriteRect .transform.localPosition.y, 0); btUpgrade.GetComponent<RectTransform>().SetAsLastSibling(); });
    }

    public void OnPointerEnter(PointerEventData eventData)
	{
		// No hover effects while a whirlwind is pending or a use is running.
		if( FazFuracaoQuandoTiverTudoParado )
		{
			return;
		}
	    if (UsingPowerUp) return;
	    if (fillValue < 1 && !UsingPowerUp)
	    {
		    // Below full, hovering swaps the item sprite for the percent label.
		    PorcentFillLabel.DOFade(1, 1);
		    ItemSprite.DOFade(0, 1);
        }

	    // The tooltip opens only when ready, not dragging, and not already shown.
	    if (Draging == false && !LevelPowerUpBar.instance.Help.gameObject.activeSelf && ReadyForUse)
	    {
            LevelPowerUpBar.instance.Help.gameObject.SetActive(true);
		    LevelPowerUpBar.instance.Help.alpha = 0;
            // Placed 75 below the item when the item's y is above -300, otherwise 85 above it, at
            // z -1.
            LevelPowerUpBar.instance.Help.transform.position = transform.position.y > -300 ? new Vector3( LevelPowerUpBar.instance.Help.transform.position.x, transform.position.y - 75f, -1 ) : new Vector3( LevelPowerUpBar.instance.Help.transform.position.x, transform.position.y + 85, -1 );
            DOTween.To(() => LevelPowerUpBar.instance.Help.alpha, x => LevelPowerUpBar.instance.Help.alpha = x, 0.95f, 0.3f);
            // Each kind maps to its own localization key for the help text.
            switch (PowerUp)
	        {
	            case LevelPowerUps.Wand:
	                LevelPowerUpBar.instance.HelpDescription.text = LocalizationManager.GetTranslation("help_wand_mouseover");
	                break;
	            case LevelPowerUps.Torch:
	                LevelPowerUpBar.instance.HelpDescription.text = LocalizationManager.GetTranslation("help_torch_mouseover");
	                break;
	            case LevelPowerUps.Stake:
	                LevelPowerUpBar.instance.HelpDescription.text = LocalizationManager.GetTranslation("help_stake_mouseover");
	                break;
	            case LevelPowerUps.Whirlwind:
	                LevelPowerUpBar.instance.HelpDescription.text = LocalizationManager.GetTranslation("help_whirlwind_mouseover");
	                break;
	            case LevelPowerUps.Hammer:
	                LevelPowerUpBar.instance.HelpDescription.text = LocalizationManager.GetTranslation("help_hammer_mouseover");
	                break;
	            case LevelPowerUps.Lightning:
	                LevelPowerUpBar.instance.HelpDescription.text = LocalizationManager.GetTranslation("help_lightning_mouseover");
	                break;
	            default:
	                throw new ArgumentOutOfRangeException();
	        }

		   
            
	    }

    }

    public void OnPointerExit(PointerEventData eventData)
    {
	    if (UsingPowerUp == false)
	    {
		    // Reverses the hover fade only if the label became visible. The help is hidden even
		    // during a use.
		    if (PorcentFillLabel.color.a > 0)
		    {
			    PorcentFillLabel.DOFade(0, 1);
			    ItemSprite.DOFade(1, 1);
            }
        }
	    HideHelp();
        
    }


    private static void HideHelp()
    {
        if (LevelPowerUpBar.instance.Help.gameObject.activeSelf)
        {
            // Completes the running fade before deactivating, so the tween does not keep driving a
            // hidden object.
            LevelPowerUpBar.instance.Help.DOKill( true );
            LevelPowerUpBar.instance.Help.gameObject.SetActive( false );
        }
    }

    public void Upgrade()
    {
        // Closes the unlocked form before opening the upgrade form for this slot.
        if (LevelInterface.instance.formPowerUpUnlocked.gameObject.activeSelf)
        {
            LevelInterface.instance.formPowerUpUnlocked.Close();
        }
        LevelInterface.instance.formUpgradePowerUp.Show(this);
    }
}
