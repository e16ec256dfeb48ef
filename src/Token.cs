/*
 * Drives one pooled piece on a match-three grid: it keeps the piece linked to a BoardTab, slides
 * it toward that tab each frame, fades it in and out through Alpha, and handles swaps, shuffles,
 * match detection, scoring and power-up explosions. It also handles obstacles (web, ice, big
 * rock), and picks up keys and level items that reach the bottom. Anexasdoem is the shared link
 * with the board, and its setter keeps tab.Token pointing back at the piece, so every move goes
 * through it. A player swap runs TrocaPosicoes, then AcabouSwap, then CheckCombinandoCom and
 * FazCombinacao. Matched pieces then pass through KillMatch or BeforeDespawn, then Mata, the fade
 * in Update, and Extermina or Despawn. The pool calls OnSpawned and OnDespawned, which add and
 * remove the piece in Board.board's lists, counters and key/lock references; Init sets the type,
 * tab and sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using Stores;
using Thinksquirrel.CShake;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// One instance per occupied tab. The flags below (Blocked, Morrendo, Aparecendo, AnimandoTween,
/// EmMovimento) are combined by PodeFocar, PodeCombinar and PodeCair to decide whether the piece
/// may be touched, matched or moved.
/// </summary>
public class Token : MonoBehaviour {
	/// <summary>
	/// Info.TipoToken selects behaviour throughout this class, Info.TokenSprite names the sprite
	/// passed to TrocaTipo, and Info.PodeCair gates falling and focusing.
	/// </summary>
	[HeaderAttribute ( "Config" )]
	public TokenInfo Info;
	/// <summary>
	/// Its colour alpha is rewritten every Update from the tab's alpha times Alpha, and Obstacle
	/// and ItemSprite copy that colour.
	/// </summary>
	public SpriteRenderer tokenSprite;
	/// <summary>
	/// Used only by the PowerUp01 explosion, as an overlay that fades in over the base sprite.
	/// </summary>
	public SpriteRenderer tokenSpriteUpLayer;
	/// <summary>
	/// Shows a level item; its sprite.name is compared with objective items and power-up names when
	/// the item is collected.
	/// </summary>
	public SpriteRenderer ItemSprite;
	public ParticleSystem LevelItemParticle;
	/// <summary>
	/// FocoPoder and FocoPoderTop are toggled in FixedUpdate from LevelPowerUpBar's active
	/// power-up.
	/// </summary>
	public GameObject FocoPoder;
	public GameObject FocoPoderTop;
	/// <summary>
	/// Shown when the mouse is over this piece but the active power-up would not affect it.
	/// </summary>
	public GameObject NotValid;
	/// <summary>
	/// In editor mode this shows the number of a key or lock, red when its partner is missing and
	/// yellow when present.
	/// </summary>
	public TextMeshPro EditorLabel;
	public TextMeshPro LabelDebug;

	/// <summary>
	/// LockMask fades out when a key arrives at this lock, Rock draws big-rock parts, LockGlow
	/// marks locks, and Key is the swaying key sprite.
	/// </summary>
	public SpriteRenderer LockMask;
	public SpriteRenderer Rock;
	public SpriteRenderer LockGlow;
	public SpriteRenderer Key;

	/// <summary>
	/// Shows the web or ice sprite when PresoPattern is Web or Ice.
	/// </summary>
	[HeaderAttribute("Obstacles")]
	public SpriteRenderer Obstacle;

	/// <summary>
	/// True during the spawn grow tween of power-ups and imps; while set, PodeFocar and PodeCair
	/// are false and Update skips the hover scaling.
	/// </summary>
	public bool AnimandoTween = false;
	/// <summary>
	/// Set by Derruba and cleared on landing; landing while it is set arms the bounce check.
	/// </summary>
	public bool Caindo = false;
	/// <summary>
	/// Once true, Update lowers Alpha until it reaches zero and then calls Extermina; it also stops
	/// ExplodePowerUp from running twice.
	/// </summary>
	public bool Morrendo = false;
	/// <summary>
	/// While true, Update does not slide the piece toward its tab, and PodeFocar and PodeCair
	/// return false.
	/// </summary>
	public bool Blocked = false;
	/// <summary>
	/// Explosion id copied from ExplodePowerUp and passed to QuebraSeTiverAlgo on the neighbours;
	/// OnSpawned resets it to zero.
	/// </summary>
	[HideInInspector]
	public int BlockedID = 0;
	/// <summary>
	/// Frame countdown: set to 5 when a tab is assigned, 2 on spawn and 1 while sliding, and
	/// lowered by one each Update; PodeFocar requires zero.
	/// </summary>
	public int EmMovimento = 0;
	/// <summary>
	/// Seconds, counted down in FixedUpdate; while above zero, PodeCombinar, PodeCair and
	/// RandomTokenPreso leave the piece out.
	/// </summary>
	float BlockedMatchTickCount = 0;
	/// <summary>
	/// Accumulates seconds spent without a tab; past 3 seconds, FixedUpdate calls Extermina.
	/// </summary>
	float DesanexadoTickCount = 0;

	/// <summary>
	/// Backing field of Anexasdoem; writing it directly skips the two-way link kept by the setter.
	/// </summary>
	[SerializeField] BoardTab _anexasdoem;
	/// <summary>
	/// Previous tab, recorded by the setter; OnDespawned spawns the replacement piece here, because
	/// Despawn nulls Anexasdoem first.
	/// </summary>
	[SerializeField] BoardTab _lastanexasdoem;
	/// <summary>
	/// The reason string is only stored; nothing in this class reads it.
	/// </summary>
	public void SetBlocked(string Reason){
		Blocked = true;
		BlockedReason = Reason;
	}
	public string BlockedReason = string.Empty;

	/// <summary>
	/// Setting a tab keeps the link both ways: the old tab loses its Token only when a different
	/// tab replaces it, and the new tab points back. EmMovimento becomes 5, so PodeFocar stays
	/// false for five Update frames, and the board's LastMovementTickCount restarts. Setting null
	/// unlinks the old tab but leaves EmMovimento alone.
	/// </summary>
	public BoardTab Anexasdoem
	{
		get { return _anexasdoem;}
		set { 
			// Recorded even when the same tab is assigned again, in which case both fields end up
			// holding the same tab.
			_lastanexasdoem = _anexasdoem;

			// The inequality keeps the tab's link when the same tab is reassigned; without it the
			// tab would be cleared and then set again.
			if ( _anexasdoem != null && _anexasdoem != value) {
				_anexasdoem.Token = null;
			}

			_anexasdoem = value;
			if ( _anexasdoem != null ) {
				_anexasdoem.Token = this;
				_anexasdoem.OldColor = Color.black;
				// Keeps PodeFocar false for five frames, so a piece that has just been placed
				// cannot be selected at once.
				EmMovimento = 5;
				Board.board.LastMovementTickCount = 0;
			}

		}
	}

	/// <summary>
	/// True while fading in: Update raises Alpha by AparecendoSpeed until it passes 1, then clears
	/// this flag and calls the board's VerificaQuedas.
	/// </summary>
	[HeaderAttribute("Runtime")]
	public bool Aparecendo = true;
	/// <summary>
	/// Multiplier on the tab sprite's alpha; it goes to 0 at spawn when fading in and falls to 0
	/// while dying.
	/// </summary>
	public float Alpha = 1.0f;
	/// <summary>
	/// Scales the fade-out speed in Update; Mata sets it.
	/// </summary>
	public float FadeOutMultiplier = 1.0f;
	/// <summary>
	/// CheckCombinandoCom fills this list with the two runs below, each kept only when it holds at
	/// least two neighbours, so that with this piece it makes a line of three.
	/// </summary>
	[SerializeField]
	[HeaderAttribute("RuntimeConfig")]
	List<Token> CombinandoCom;
	/// <summary>
	/// CombinandoComColuna holds same-row neighbours found by scanning columns; CombinandoComLinha
	/// holds same-column neighbours found by scanning rows.
	/// </summary>
	List<Token> CombinandoComColuna;
	List<Token> CombinandoComLinha;
	/// <summary>
	/// Partner pointers, set on both pieces; FixedUpdate drops the shuffle partner when it is
	/// inactive or no longer points back.
	/// </summary>
	public Token FazendoShuffleCom;
	public Token FazendoSwapCom;
	/// <summary>
	/// Counts neighbours only, not this piece, so a value of 2 means a line of three.
	/// </summary>
	public int CombinandoComTotal
	{
		get { return CombinandoCom.Count;}
	}

	/// <summary>
	/// Frames left until the bounce check. Landing after a Derruba fall sets it to 4, and when it
	/// reaches zero Update bounces the piece if MovimentoTime is above 0.05.
	/// </summary>
	int NeedCheckPrecisaQuicar = 0;
	/// <summary>
	/// For plain tokens it is the number after "token" in the sprite name ("token3" gives 3), and
	/// -1 for anything else; matching and neighbour selection compare it.
	/// </summary>
	public int TokenID = 0;

	/// <summary>
	/// Its Active flag is recomputed every FixedUpdate from the board's selection references.
	/// </summary>
	TokenSelecionadoEffect _TokenSelecionadoEffect;
	
	/// <summary>
	/// BigRock shows Rock and spawns the eight parts Bigrock_01 to Bigrock_08 on whichever
	/// surrounding tabs exist, from top-left to bottom-right, so it needs Anexasdoem to be set. Any
	/// other value hides Rock and shows Obstacle unless the value is None. That branch does not
	/// read Anexasdoem, so OnSpawned can use it before a tab is assigned.
	/// </summary>
	public TabObstacle PresoPattern { get { return _presoPattern; } 
		set { 
			_presoPattern = value;
			
			// The eight neighbours get parts in reading order; a missing neighbour tab at the edge
			// of the grid is simply skipped.
			if ( _presoPattern == TabObstacle.BigRock ) {
				Rock.gameObject.SetActive(true);
				if ( Anexasdoem.TopLeft) { Anexasdoem.TopLeft.SpawnToken(false, TipoToken.Bigrock_01); }
				if ( Anexasdoem.Top) { Anexasdoem.Top.SpawnToken(false, TipoToken.Bigrock_02); }
				if ( Anexasdoem.TopRight) { Anexasdoem.TopRight.SpawnToken(false, TipoToken.Bigrock_03); }
				if ( Anexasdoem.Left) { Anexasdoem.Left.SpawnToken(false, TipoToken.Bigrock_04); }
				if ( Anexasdoem.Right) { Anexasdoem.Right.SpawnToken(false, TipoToken.Bigrock_05); }
				if ( Anexasdoem.DownLeft) { Anexasdoem.DownLeft.SpawnToken(false, TipoToken.Bigrock_06); }
				if ( Anexasdoem.Down) { Anexasdoem.Down.SpawnToken(false, TipoToken.Bigrock_07); }
				if ( Anexasdoem.DownRight) { Anexasdoem.DownRight.SpawnToken(false, TipoToken.Bigrock_08); }
			} else {
				Rock.gameObject.SetActive(false);
				Obstacle.gameObject.SetActive(_presoPattern != TabObstacle.None);
				if ( _presoPattern == TabObstacle.Web) { Obstacle.sprite = Board.board.getTokenSprite("web"); }
				if ( _presoPattern == TabObstacle.Ice) { Obstacle.sprite = Board.board.getTokenSprite("ice_01"); }
			}
		} 
	}
	public string  tokenname;
	[SerializeField]
	TabObstacle _presoPattern;
	
	bool JaQuebrouCoisasEmbaixo = false;
	/// <summary>
	/// Grows while EmMovimento is above zero and shrinks back to zero afterwards; a bounce plays
	/// only when it is above 0.05, so tiny moves do not bounce.
	/// </summary>
	float MovimentoTime = 0;
	/// <summary>
	/// Seconds since the piece last moved; swaps set it to -1 and sliding resets it to 0.
	/// FazCombinacao spawns power-ups at the member with the lowest value, which is the one that
	/// moved most recently.
	/// </summary>
	public float TempoParado = 0;
	/// <summary>
	/// Set by QuebraAnexadoLaterais so that BeforeDespawn does not break the neighbours a second
	/// time.
	/// </summary>
	bool JaChecouLaterais = false;
	/// <summary>
	/// Set by FazCombinacao on matched pieces and cleared at each FixedUpdate; while set, sliding
	/// does not reset TempoParado.
	/// </summary>
	bool Combinando = false;
	/// <summary>
	/// True during the bounce tween, so that Update's shrink back to scale 1 does not fight the
	/// stretch.
	/// </summary>
	bool Quicando = false;

	private Transform _transform;

	// Use this for initialization
	void Awake () {
		// The lists are created once per instance because pooled pieces are reused, and are only
		// cleared afterwards.
		_TokenSelecionadoEffect = gameObject.GetComponent<TokenSelecionadoEffect>();

		CombinandoCom = new List<Token>();
		CombinandoComLinha = new List<Token>();
		CombinandoComColuna = new List<Token>();
		_transform = transform;
	}

	void Start () {
		
	}
	/// <summary>
	/// Sets off this power-up. PowerUp03A fires rockets up and down, PowerUp03B fires them left and
	/// right, and both return at once. PowerUp01 hits the four diagonal tabs, plus four more at
	/// distance two on Casual. PowerUp02 hits up to three tabs each way along the row and the
	/// column, and each hit piece is blocked and gets a staggered particle.
	/// </summary>
	void ExplodePowerUp()
	{
		// Guards re-entry: touch, swap completion and Mata can all call this, and only the first
		// call does anything.
		if ( Morrendo == true) { return; }
		Morrendo = true;

		if ( Info.TipoToken == TipoToken.PowerUp03A)
		{
			PowerUp3.Spawn(RockectDirection.Up, Anexasdoem);
			PowerUp3.Spawn(RockectDirection.Down, Anexasdoem);
			Morrendo = true;
			MasterAudio.PlaySound("sfx_rocket", 1.0f, null, 0);
			return;
		}
		if ( Info.TipoToken == TipoToken.PowerUp03B)
		{
			PowerUp3.Spawn(RockectDirection.Left, Anexasdoem);
			PowerUp3.Spawn(RockectDirection.Right, Anexasdoem);
			Morrendo = true;
			MasterAudio.PlaySound("sfx_rocket", 1.0f, null, 0);
			return;
		}
		
		// Lookups may point off the grid; the loop below skips any entry whose tab test fails.
		List<BoardTab> TabsEmVolta = new List<BoardTab>();
		switch(Info.TipoToken)
		{
			case TipoToken.PowerUp01:
				// At column 4, row 4 these are (3,3), (5,3), (3,5) and (5,5); on Casual (2,2),
				// (6,2), (2,6) and (6,6) are added.
				TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna -1,Anexasdoem.Linha -1));
				TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna +1,Anexasdoem.Linha -1));
				TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna -1,Anexasdoem.Linha +1));
				TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna +1,Anexasdoem.Linha +1));
				
				
				if (Main.main.player.SaveData.Difficulty == Difficulty.Casual){
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna -2,Anexasdoem.Linha -2));
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna +2,Anexasdoem.Linha -2));
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna -2,Anexasdoem.Linha +2));
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna +2,Anexasdoem.Linha +2));
				}

				break;
			case TipoToken.PowerUp02:
				// Order is right, left, down (Linha+1) and up, up to 12 tabs; at column 4 the left
				// arm covers columns 3, 2 and 1.
				for(int coluna = (Anexasdoem.Coluna + 1); coluna <= (Anexasdoem.Coluna + 3); coluna++)
				{
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(coluna,Anexasdoem.Linha));
				}
				for(int coluna = (Anexasdoem.Coluna - 1); coluna >= (Anexasdoem.Coluna - 3); coluna--)
				{
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(coluna,Anexasdoem.Linha));
				}
				for(int linha = (Anexasdoem.Linha + 1); linha <= (Anexasdoem.Linha + 3); linha++)
				{
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna,linha));
				}				
				for(int linha = (Anexasdoem.Linha - 1); linha >= (Anexasdoem.Linha - 3); linha--)
				{
					TabsEmVolta.Add(Board.board.BoardTabinColunaLinha(Anexasdoem.Coluna,linha));
				}
				// The achievement counts only while the board is playing.
				if ( Board.board.Status == BoardStatus.bsPlaying){
					Achievements.GetAchievementSave("achiev_24").PlusOne();
				}			
				
				break;

		}
				
		float TempoDelayCima = 0;
		float TempoDelayEsquerda = 0;
		float TempoDelayDireita = 0;
		float TempoDelayBaixo = 0;
		float TempoDelayAtual = 0;
		
		// Integer Range excludes the maximum, so the id lies between 1 and 1999; it is written
		// into BlockedID of every piece hit by PowerUp02.
		int ExplosaoID = UnityEngine.Random.Range(1,2000);
		for(var i = 0; i < TabsEmVolta.Count; i++)
		{
			BoardTab _Tab = TabsEmVolta[i];
			// Targets must be on a visible, unlocked tab, not already blocked, and killable, so
			// level items, keys and locks are never hit.
			if ( _Tab && _Tab.IsInvisibleOrLocked() == false && _Tab.Token != null)
			{
				if ( _Tab.Token.Blocked == false)
				{
					if ( _Tab.Token.PodeSerMorto())
					{
						// With PowerUp01, trapped pieces are left unblocked, so Mata can still run
						// CheckPreso on them and break their obstacle.
						if ( _Tab.Token.PresoPattern == TabObstacle.None)
						{
							_Tab.Token.SetBlocked("ExploderPowerUp");
						}
						
						if ( Info.TipoToken == TipoToken.PowerUp01 )
						{
							ExplodePowerUp01Trail.Spawn(this, _Tab.Token);
							if ( _Tab.Token.Info.TipoToken == TipoToken.Token && _Tab.Token.PresoPattern == TabObstacle.None) {
								_Tab.Token.Treme(5f);
							}
						}
						
						if ( Info.TipoToken == TipoToken.PowerUp02)
						{
							// Each target lies on this piece's row or column, so exactly one
							// branch applies. Right-side delays go 0, 0.02, 0.04, while left, up
							// and down go 0, 0.01, 0.02, so the right arm spreads out more slowly.
							if ( Anexasdoem.Coluna < _Tab.Coluna) {
								TempoDelayAtual = TempoDelayDireita;
								TempoDelayDireita = TempoDelayDireita + 0.02f;
							}
							else if ( Anexasdoem.Coluna > _Tab.Coluna) {
								TempoDelayAtual = TempoDelayEsquerda;
								TempoDelayEsquerda = TempoDelayEsquerda + 0.01f;
							}
							else if ( Anexasdoem.Linha > _Tab.Linha) {
								TempoDelayAtual = TempoDelayCima;
								TempoDelayCima = TempoDelayCima + 0.01f;
							}
							else if ( Anexasdoem.Linha < _Tab.Linha) {
								TempoDelayAtual = TempoDelayBaixo;
								TempoDelayBaixo = TempoDelayBaixo + 0.01f;
							}
							// The particle starts at this piece and is given the target and its
							// stagger delay.
							BombParticle particula = PoolManager.Pools["BoardItems"].Spawn("BombParticle", transform.position, Quaternion.identity).GetComponent<BombParticle>();
							particula.Play( _Tab.Token, TempoDelayAtual);
							
							_Tab.Token.SetBlocked("ExplodePowerUp - PowerUp");
							_Tab.Token.BlockedID = ExplosaoID;
							TempoDelayAtual = TempoDelayAtual + 0.01f;
						}
					}
				}
			}
		}

		// PowerUp01 visuals: the base shows the use sprite, the empty overlay fades in over 0.5 s,
		// then the base takes the empty sprite and Alpha tweens to 0. Because Morrendo is already
		// true, Update's fade also runs and ends in Extermina.
		if ( Info.TipoToken == TipoToken.PowerUp01){
			tokenSprite.sprite = Board.board.getTokenSprite("onboard_powerup_01_use");
			MasterAudio.PlaySound("sfx-openbottle", 1.0f, null, 0);	
			MasterAudio.PlaySound("sfx_powerup1", 1.0f, null, 0.2f);
			tokenSpriteUpLayer.gameObject.SetActive(true);
			tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("onboard_powerup_01_empty");

			tokenSpriteUpLayer.color = new Color(1,1,1,0);
			PoolManager.Pools["BoardItems"].Spawn("ExplodePowerUp1", transform.position, Quaternion.identity);
			DOTween.ToAlpha(()=> tokenSpriteUpLayer.color , x=> tokenSpriteUpLayer.color = x, 1, 0.5f)
			.OnComplete(delegate () {
				tokenSprite.sprite = Board.board.getTokenSprite("onboard_powerup_01_empty");
				tokenSpriteUpLayer.gameObject.SetActive(false);
				DOTween.To(()=> Alpha , x=> Alpha = x, 0, 0.5f);
				
			});

			// The 1 s shrink calls Mata only if Morrendo has been cleared in the meantime.
			transform.DOScale(new Vector3(0, 0, 1), 1.0f).OnComplete(delegate () {
				if ( Morrendo == false)
				{
					Morrendo = true;
					Mata(1.0f);
				}
			}).SetEase(Ease.InBounce);
			MasterAudio.PlaySound("sfx_powerup1", 1.0f, null, 0);
			return;
			
		} else if ( Info.TipoToken == TipoToken.PowerUp02)
		{
			// PowerUp02 shrinks over 1.4 s and then unblocks and calls Mata, while the camera
			// shakes.
			Morrendo = true;
			PoolManager.Pools["BoardItems"].Spawn("ExplodePowerUp2", transform.position, Quaternion.identity);
			transform.DOScale(new Vector3(0, 0, 1), 1.4f).OnComplete(delegate () {
				Blocked = false;
				Mata(1.0f);
			});
			MasterAudio.PlaySound("sfx_powerup2", 1.0f, null, 0);
			CameraShake.ShakeAll();
			
		}
	
		Morrendo = true;	
		
	}
	/// <summary>
	/// Level items and every type from Key1 to Lock4 cannot be killed by explosions; the range test
	/// relies on keys and locks sitting next to each other in the TipoToken enum.
	/// </summary>
	public bool PodeSerMorto()
	{
		if ((Info.TipoToken == TipoToken.LevelItem) ||
		    (Info.TipoToken >= TipoToken.Key1 && Info.TipoToken <= TipoToken.Lock4)
		)
		{
			return false;
		}

		return true;
	}

	public void OnDisable(){
		// OnDespawned removes the piece from this list too; List.Remove on a missing item just
		// returns false, so removing twice does no harm.
		Board.board.TokenList.Remove(this);
	}
	/// <summary>
	/// Coroutine: after the delay, when the tab has nothing to break, it calls Mata and shrinks the
	/// piece only if Mata actually started dying. Blocked is cleared in every case.
	/// </summary>
	public IEnumerator KillToken(float _Delay, float Speed = 1.0f)
	{
		yield return new WaitForSeconds(_Delay);
		if ( !Anexasdoem.QuebraSeTiverAlgo() ) {
			if (Mata(1.0f)) {
				transform.DOScale(new Vector3(0, 0, 1), 0.5f * Speed);
			}
		}
		Blocked = false;
	}
	
	/// <summary>
	/// Resets the runtime state left over by the previous use of this pooled instance, and adds the
	/// piece back to the board's TokenList.
	/// </summary>
	public void OnSpawned()
	{
		tokenSprite.enabled = true;
		tokenSprite.transform.localScale = Vector3.one;
		Quicando = false;
		Obstacle.transform.localScale = Vector3.one;

		LockGlow.gameObject.SetActive(false);
		Rock.sprite = Board.board.getTokenSprite("bigrock_09");
		Key.gameObject.SetActive(false);
		JaChecouLaterais = false;
		Rock.gameObject.SetActive(false);
		// Runs before any tab is assigned; the None branch of the setter does not touch the
		// neighbours.
		PresoPattern = TabObstacle.None;
		tokenSprite.color = Color.white;
		BlockedID = 0;
		ItemSprite.transform.localEulerAngles = Vector3.zero;
		ItemSprite.transform.localScale = Vector3.one;
		ItemSprite.gameObject.SetActive(false);
		Info.PodeCair = true;
		transform.eulerAngles = Vector3.zero;
		FadeOutMultiplier = 1.0f;
		transform.localScale = Vector3.one;
		tokenSprite.transform.localScale = Vector3.one;
		Board.board.ParadoTickCount = 0;
		// Two frames of EmMovimento keep a freshly spawned piece from being focused at once.
		EmMovimento = 2;
		TempoParado = 0;
		tokenSprite.sortingOrder = 5;
		Aparecendo = true;
		AnimandoTween = false;
		Morrendo = false;
		Blocked = false;
		tokenSprite.transform.localScale = Vector3.one;
		JaQuebrouCoisasEmbaixo = false;
		SpawnAoMorrer = string.Empty;
		Rotation = 0;
		PresoPattern = TabObstacle.None;
		tokenSprite.enabled = true;
		Board.board.TokenList.Add(this);
	}
	public string SpawnAoMorrer = string.Empty;
	/// <summary>
	/// Spawns whatever SpawnAoMorrer names at the tab the piece left, unlinks it, clears match
	/// lists and registrations, and updates statistics, objectives and the board's key/lock
	/// references.
	/// </summary>
	public void OnDespawned()
	{
		// Despawn nulls Anexasdoem before despawning, which moves the tab into _lastanexasdoem, so
		// that field is tried first.
		BoardTab SpawnInTab = _lastanexasdoem;
		if ( !SpawnInTab) { SpawnInTab = Anexasdoem;}
		// Power-up and imp names map to their types; any other non-empty value is treated as a
		// sprite name for a plain token, which FazCombinacao's fallback branch sets.
		if ( SpawnAoMorrer == "PowerUp01"){Board.board.Tabs[SpawnInTab.Coluna,SpawnInTab.Linha].SpawnToken(true,TipoToken.PowerUp01);}
		else if ( SpawnAoMorrer == "PowerUp03A"){Board.board.Tabs[SpawnInTab.Coluna,SpawnInTab.Linha].SpawnToken(true,TipoToken.PowerUp03A);}
		else if ( SpawnAoMorrer == "PowerUp03B"){Board.board.Tabs[SpawnInTab.Coluna,SpawnInTab.Linha].SpawnToken(true,TipoToken.PowerUp03B);}
		else if ( SpawnAoMorrer == "PowerUp02"){Board.board.Tabs[SpawnInTab.Coluna,SpawnInTab.Linha].SpawnToken(true,TipoToken.PowerUp02);}
		else if ( SpawnAoMorrer == "Imp"){Board.board.Tabs[SpawnInTab.Coluna,SpawnInTab.Linha].SpawnToken(true,TipoToken.Imp);}
		else if (SpawnAoMorrer != String.Empty) {
			// The replacement gets the named sprite through TrocaTipo and starts at zero scale.
			Token token = Board.board.Tabs[SpawnInTab.Coluna,SpawnInTab.Linha].SpawnToken(true,TipoToken.Token);
			tokenSprite.sprite = Board.board.getTokenSprite(SpawnAoMorrer);
			token.TrocaTipo(SpawnAoMorrer);
			token.transform.localScale = new Vector3(0,0,1);
			transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutBounce);
		}

		// The setter is used only while the tab still points at this piece; if the tab already
		// holds another piece, only the field is dropped so that link stays.
		if ( Anexasdoem) {
			if ( Anexasdoem.Token == this) {
				Anexasdoem = null;
			} else {
				_anexasdoem = null;
			}			
		}
		
		// Cleared so that a reused instance starts with empty match lists.
		CombinandoCom.Clear();
		CombinandoComColuna.Clear();
		CombinandoComLinha.Clear();
		Board.board.TokenList.Remove(this);
		Board.board.ImpList.Remove(this);
		Board.board.LevelItemsList.Remove(this);

		// A plain token adds to the statistics and to the Tokens charge of each unlocked power-up.
		if ( Info.TipoToken == TipoToken.Token) {
			Board.board.Statistics.Tokens++;
			foreach(PowerUpSave powerup in Main.main.player.SaveData.PowerUp)
			{
				if ( powerup.Unlocked == true) {
					powerup.Tokens++;
				}
			}
		}

		// Level items report the crystal only outside editor mode.
		if ( Board.board.EditorMode == false && Info.TipoToken == TipoToken.LevelItem  ) {
			LevelObjectives.instance.CrystalFound(ItemSprite.sprite.name);
		}
		// Init adds one for plain tokens and CheckPreso adds one when an obstacle is cleared.
		if ( Info.TipoToken == TipoToken.Token || Info.TipoToken == TipoToken.LevelItem ) {
			Board.board.TotalTokensLivres--;
		}


		// Rock and gate objectives count only while playing.
		if ( Board.board.isPlaying() ) {
			if ( Info.TipoToken == TipoToken.Rock) {
				Board.board.Objectives.Rock.QtdeCompleted++;
			}
			if ( Info.TipoToken == TipoToken.Gate) {
				Board.board.Objectives.Gate.QtdeCompleted++;
			}
		}
		
		    // Clearing the board's reference makes the partner's editor label turn red.
		    switch(Info.TipoToken){
                case TipoToken.Key1:
                    Board .board.Key1 = null;
                    break;
                case TipoToken.Key2:
                    Board .board.Key2 = null;
                    break;
                case TipoToken.Key3:
                    Board .board.Key3 = null;
                    break;
                case TipoToken.Key4:
                    Board .board.Key4 = null;
                    break;
                case TipoToken.Lock1:
                    Board .board.Lock1 = null;
                    break;
                case TipoToken.Lock2:
                    Board .board.Lock2 = null;
                    break;
                case TipoToken.Lock3:
                    Board .board.Lock3 = null;
                    break;
                case TipoToken.Lock4:
                    Board .board.Lock4 = null;
                    break;
            }
		
	}

	
	/// <summary>
	/// The key sways between -8 and 8 degrees over 3 s and pulses to 0.85 scale over 4 s, in
	/// endless yoyo loops; the base sprite is hidden.
	/// </summary>
	void ShowAndAnimateKey()
	{
		Key.gameObject.SetActive(true);

		Key.transform.localEulerAngles = new Vector3(0,0,-8);
		Key.transform.DOLocalRotate(new Vector3(0,0,8), 3, RotateMode.Fast).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		Key.transform.DOScale(new Vector3(0.85f, 0.85f, 0.85f), 4).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		
		tokenSprite.enabled = false;
	}
	
	
	/// <summary>
	/// Picks uniformly among plain tokens for which PodeCair is true; returns null when there are
	/// none.
	/// </summary>
	public static Token RandomToken()
	{
		List<Token> TokensDisponiveis = new List<Token>();
		foreach(Token _token in Board.board.TokenList)
		{
			if (_token != null )
			{
				if (_token.PodeCair() == true && _token.Info.TipoToken == TipoToken.Token)
				{
					TokensDisponiveis.Add(_token);
				}
			}
		}
		
		if ( TokensDisponiveis.Count > 0)
		{
			return TokensDisponiveis[UnityEngine.Random.Range(0,TokensDisponiveis.Count)];
		}else{
			return null;
		}  
	}
	
	
	/// <summary>
	/// Two pools: settled non-plain pieces, and plain tokens that are trapped or sit on a gold
	/// tile. The first pool wins when it is not empty, then the second, else null.
	/// </summary>
	public static Token RandomTokenPreso()
	{
		List<Token> TokensDisponiveis = new List<Token>();
		List<Token> TokensDisponiveisCrystal = new List<Token>();
		foreach(Token _token in Board.board.TokenList)
		{
			if (_token != null )
			{
				if (_token.Info.TipoToken != TipoToken.Token && _token.Aparecendo == false && _token.AnimandoTween == false && _token.Morrendo == false && _token.Blocked == false && _token.BlockedMatchTickCount <= 0&& DOTween.IsTweening(_token.transform) == false)
				{
					TokensDisponiveis.Add(_token);
				}
				else if ( _token != null  && _token.Info.TipoToken == TipoToken.Token)
				{
					
					if ( _token.PresoPattern != TabObstacle.None || _token.Anexasdoem.GoldTile > 0) {
						TokensDisponiveisCrystal.Add(_token);	
					}
					
				}
			}
		}
		
		if ( TokensDisponiveis.Count > 0)
		{
			return TokensDisponiveis[UnityEngine.Random.Range(0,TokensDisponiveis.Count)];
		} else if ( TokensDisponiveisCrystal.Count > 0)
		{
			return TokensDisponiveisCrystal[UnityEngine.Random.Range(0,TokensDisponiveisCrystal.Count)];
		} else
		{
			return null;
		}
	}
	
	public void OnTokenTouch(ref Token _LastTokenTouched)
	{
        // Touches are ignored outside play, while the UI block timer runs, when the board has no
        // moves, or when the pointer is over a UI element.
        if (Board.board.Status != BoardStatus.bsPlaying || Main.main.BlockedUITickCount > 0) {
	        return;
        }
        if (Board.board.HaveMovementsAvailable() == false) {
	        return;
        }
        
		if (EventSystem.current.IsPointerOverGameObject()){
			return;
		}
		// Tapping an already selected power-up again sets it off.
		if ((this.Info.TipoToken == TipoToken.PowerUp01 ||
            this.Info.TipoToken == TipoToken.PowerUp02 ||
            this.Info.TipoToken == TipoToken.PowerUp03A ||
            this.Info.TipoToken == TipoToken.PowerUp03B) &&
            _LastTokenTouched == this) {
			ExplodePowerUp();
		}
		// Example: tap A selects A, tapping A again clears the selection, and tapping an
		// orthogonal neighbour B of A swaps them and clears the selection.
		if (this.PodeFocar()) {
			MasterAudio.PlaySound("sfx-token-click", 1.0f, null, 0);
			
			if (this.EstaDoLadinho(_LastTokenTouched)) {
                this.TrocaPosicoes(_LastTokenTouched);
                _LastTokenTouched = null;
            }else{
	            _LastTokenTouched = _LastTokenTouched == this ? null : this;
            }
		}
		
	}
	/// <summary>
	/// Drag variant: entering a neighbour of the selected piece swaps the two; a piece that is not
	/// a neighbour leaves the selection unchanged and plays no sound.
	/// </summary>
	public void OnTokenTouchEnter(ref Token _LastTokenTouched)
	{
		if (PodeFocar() == true) {
		    if (_LastTokenTouched != null) {
		        if (EstaDoLadinho(_LastTokenTouched))
		        {
		            TrocaPosicoes(_LastTokenTouched);
		            _LastTokenTouched = null;				            
		        } else {
		            return;
		        }
		    }	
		}
	}
	/// <summary>
	/// Flood fill: adds this piece, then recurses into orthogonal neighbours with the same TokenID.
	/// The Contains check stops revisits, so recursion ends after each piece of the group has been
	/// visited.
	/// </summary>
	public void SelecionaVizinhos()
	{
		if (Board.board.TokensSelecionados.Contains(this) == false) {
			Board.board.TokensSelecionados.Add(this);

			Token currentToken = Board.board.BoardTokenInColunaLinha(Anexasdoem.Coluna -1, Anexasdoem.Linha);
			if (currentToken && currentToken.TokenID == TokenID) {
				currentToken.SelecionaVizinhos();
			}
			currentToken = Board.board.BoardTokenInColunaLinha(Anexasdoem.Coluna +1, Anexasdoem.Linha);
			if (currentToken && currentToken.TokenID == TokenID) {
				currentToken.SelecionaVizinhos();
			}
			
			currentToken = Board.board.BoardTokenInColunaLinha(Anexasdoem.Coluna, Anexasdoem.Linha-1 );
			if (currentToken && currentToken.TokenID == TokenID) {
				currentToken.SelecionaVizinhos();
			}
			currentToken = Board.board.BoardTokenInColunaLinha(Anexasdoem.Coluna, Anexasdoem.Linha+1 );
			if (currentToken && currentToken.TokenID == TokenID) {
				currentToken.SelecionaVizinhos();
			}
		}
		
	}
	
	/// <summary>
	/// Exchanges the tabs of two pieces and tweens each piece to the other's place over 0.2 s.
	/// </summary>
	private void TrocaPosicoes(Token trocaCom, bool Voltando = false)
	{
        if (Board.board.HaveMovementsAvailable() == false) {
	        return;
        }
		// -1 marks both as the most recently moved, so a power-up from this swap spawns on one of
		// them.
		trocaCom.TempoParado = -1;
		TempoParado = -1;
		Board.board.ParadoTickCount = 0;
		FazendoSwapCom = trocaCom;
		trocaCom.FazendoSwapCom = this;
		BoardTab tabContraria = trocaCom.Anexasdoem;
		BoardTab tabPropria = Anexasdoem;
		// Both are nulled first. Assigning directly would let trocaCom's setter clear its old tab,
		// tabContraria, right after this piece had linked to it; with both unlinked, the two
		// assignments leave each tab pointing at its new piece.
		trocaCom.Anexasdoem = null;
		Anexasdoem = null;
		Anexasdoem = tabContraria;
		trocaCom.Anexasdoem = tabPropria;
		// Only the forward swap calls AcabouSwap; a swap back ends silently, so a failed move
		// cannot loop.
		if ( Voltando == false) {
			transform.DOMove(trocaCom.transform.position, 0.2f).SetEase(Ease.OutSine).OnComplete(AcabouSwap);
		} else {
			transform.DOMove(trocaCom.transform.position, 0.2f).SetEase(Ease.OutSine);
		}
		
		trocaCom.transform.DOMove(transform.position, 0.2f).SetEase(Ease.OutSine);
		
		MasterAudio.PlaySound("sfx-token-swap", 1.0f, null, 0);
		MasterAudio.PlaySound("sfx-token-move", 1.0f, null, 0);
	}

	/// <summary>
	/// Runs when the forward swap tween completes. It recomputes matches for both pieces; with no
	/// match, power-ups explode, otherwise the swap is reversed.
	/// </summary>
	private void AcabouSwap()
	{
		Board.board.ParadoTickCount = 0;
		Board.board.CheckNoMoreMoves = 0;
		
		TempoParado = 0;
		FazendoSwapCom.TempoParado = 0;
		
		CheckCombinandoCom();
		FazendoSwapCom.CheckCombinandoCom();
		
		// Example: moving a plain token next to one matching neighbour gives totals of 1 and 0;
		// CombinandoComTotal keeps only runs of two or more, so both are 0 and the pieces swap
		// back.
		if (CombinandoComTotal == 0 && FazendoSwapCom.CombinandoComTotal == 0) {
			if ( Info.TipoToken == TipoToken.PowerUp01
			     ||Info.TipoToken == TipoToken.PowerUp02
			     ||Info.TipoToken == TipoToken.PowerUp03A
			     ||Info.TipoToken == TipoToken.PowerUp03B ) {
				ExplodePowerUp();
				if ( FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp01
				||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp02
				||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp03A
				||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp03B )
				{
					FazendoSwapCom.ExplodePowerUp();
				}
			} else if ( FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp01
			            ||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp02
			            ||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp03A
			            ||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp03B )
			{
				FazendoSwapCom.ExplodePowerUp();
			} else {
				TrocaPosicoes(FazendoSwapCom, true);
				MasterAudio.PlaySound("sfx-wrong-move", 1.0f, null, 0);
			}
			
			FazendoSwapCom.FazendoSwapCom = null;
			FazendoSwapCom = null;

		} else {
			
			if ( Info.TipoToken == TipoToken.PowerUp01
			     ||Info.TipoToken == TipoToken.PowerUp02
			     ||Info.TipoToken == TipoToken.PowerUp03A
			     ||Info.TipoToken == TipoToken.PowerUp03B )
			{
				ExplodePowerUp();
			}
			if ( FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp01
			     ||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp02
			     ||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp03A
			     ||FazendoSwapCom.Info.TipoToken == TipoToken.PowerUp03B )
			{
				FazendoSwapCom.ExplodePowerUp();
			}

			// Each partner recomputes its own runs first so that FazCombinacao can merge
			// perpendicular runs, such as L or T shapes.
			if (CombinandoComTotal > 1)
			{
				foreach(Token _token in CombinandoCom)
				{
					_token.CheckCombinandoCom();
				}
				FazCombinacao();
			}
			if (FazendoSwapCom.CombinandoComTotal > 1)
			{
				foreach(Token _token in FazendoSwapCom.CombinandoCom)
				{
					_token.CheckCombinandoCom();
				}
				FazendoSwapCom.FazCombinacao();
			}
			
			FazendoSwapCom.CombinandoCom.Clear();
			CombinandoCom.Clear();
			FazendoSwapCom.FazendoSwapCom = null;
			FazendoSwapCom = null;
			
			// Notifies the board once per valid swap, after both sides have been resolved.
			Board.board.FezMovimentoValido();
		}
	}
	
	/// <summary>
	/// True only for the four orthogonal neighbours; diagonals, the same tab, a null selection or a
	/// detached selection give false.
	/// </summary>
	bool EstaDoLadinho(Token tokenSelecionado)
	{
		if (tokenSelecionado == null || tokenSelecionado.Anexasdoem == null)
			return false;
		
		if (tokenSelecionado.Anexasdoem.Coluna == Anexasdoem.Coluna && tokenSelecionado.Anexasdoem.Linha == (Anexasdoem.Linha - 1))
		{
			return true;
		}
		if (tokenSelecionado.Anexasdoem.Coluna == (Anexasdoem.Coluna -1) && tokenSelecionado.Anexasdoem.Linha == (Anexasdoem.Linha))
		{
			return true;
		}
		if (tokenSelecionado.Anexasdoem.Coluna == Anexasdoem.Coluna && tokenSelecionado.Anexasdoem.Linha == (Anexasdoem.Linha + 1))
		{
			return true;
		}
		if (tokenSelecionado.Anexasdoem.Coluna == (Anexasdoem.Coluna + 1) && tokenSelecionado.Anexasdoem.Linha == (Anexasdoem.Linha))
		{
			return true;
		}
		return false;
		
	}
	
	/// <summary>
	/// PodeFocar(false) skips the obstacle and PodeCair checks, so trapped pieces can still take
	/// part in a match, where KillMatch breaks the obstacle instead of killing them.
	/// </summary>
	public bool PodeCombinar()
	{
		return this.PodeFocar(false) && this.BlockedMatchTickCount <= 0 && this.Info.TipoToken == TipoToken.Token;
	}
	
	/// <summary>
	/// The basic check needs a settled, attached, unblocked piece with no running tween; the full
	/// check also needs no obstacle and Info.PodeCair.
	/// </summary>
	public bool PodeFocar(bool _ChecagemCompleta = true) 
	{
	 	bool Status = EmMovimento == 0 && !this.Morrendo && this.Anexasdoem != null && this.Blocked == false  && this.Aparecendo == false && AnimandoTween == false && !DOTween.IsTweening(this.transform);
        
		if (_ChecagemCompleta) {
			Status = Status && this.PresoPattern == TabObstacle.None && this.Info.PodeCair;
		}

        return Status;
	}
    
    public bool NoFocoDoPoder()
    {
       return false; 
    }
	
	public void FixedUpdate()
	{
		Combinando = false;
		
		// A detached piece is removed once it has gone without a tab for a total of more than 3
		// seconds.
		if (!this.Anexasdoem) {
			DesanexadoTickCount += Time.deltaTime;
			if( DesanexadoTickCount > 3 ) {
				Extermina();
			}
		}
		
		if (FazendoShuffleCom != null) {
			
			if ( FazendoShuffleCom.gameObject.activeSelf == false || FazendoShuffleCom.FazendoShuffleCom != this ) {
				FazendoShuffleCom = null;
			}			
		}
		
		// In the editor, colliders are off and a piece whose tab now holds another piece is
		// despawned and deactivated.
		if (Board.board.EditorMode) {
			this.GetComponent<BoxCollider2D>().enabled = false;
			if (this.Anexasdoem != null && this.Anexasdoem.Token != this)
			{
				if ( PoolManager.Pools["BoardItems"].IsSpawned(this.transform) )
				{
					PoolManager.Pools["BoardItems"].Despawn(this.transform);
				}
				this.gameObject.SetActive(false);
			}
			EditorLabel.gameObject.SetActive(false);
			switch (this.Info.TipoToken)
			{
			    case TipoToken.Key1:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "1";
				    EditorLabel.color = Board.board.Lock1 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Key2:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "2";
				    EditorLabel.color = Board.board.Lock2 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Key3:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "3";
				    EditorLabel.color = Board.board.Lock3 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Key4:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "4";
				    EditorLabel.color = Board.board.Lock4 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Lock1:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "1";
				    EditorLabel.color = Board.board.Key1 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Lock2:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "2";
				    EditorLabel.color = Board.board.Key2 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Lock3:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "3";
				    EditorLabel.color = Board.board.Key3 == null ? Color.red : Color.yellow;
				    break;
			    case TipoToken.Lock4:
				    EditorLabel.gameObject.SetActive(true);
				    EditorLabel.text = "4";
				    EditorLabel.color = Board.board.Key4 == null ? Color.red : Color.yellow;
				    break;
			}
		}
		
		
		// Counted with fixedDeltaTime, matching the FixedUpdate step.
		if ( BlockedMatchTickCount > 0  ) { BlockedMatchTickCount -=  Time.fixedDeltaTime;}
		
		//Compatibilidade
		if ( Info.TipoToken == TipoToken.Token && Info.PodeCair == false && TempoParado >= 1.0f ) { Info.PodeCair = true; }
		
		if ( LevelPowerUpBar.instance){
			if ( LevelPowerUpBar.instance.ActivePowerUp == null)
			{
				FocoPoder.gameObject.SetActive(false);
				FocoPoderTop.gameObject.SetActive(false);
				NotValid.gameObject.SetActive(false);
			}
			else
			{
				// FocoPoder is used for no specific power-up or Lightning, and FocoPoderTop for
				// any other kind; both need the piece to be in TokensAfetados.
				FocoPoder.gameObject.SetActive(( LevelPowerUpBar.instance.ActivePowerUp.PowerUp == LevelPowerUps.None || LevelPowerUpBar.instance.ActivePowerUp.PowerUp == LevelPowerUps.Lightning ) && LevelPowerUpBar.instance.TokensAfetados.Contains(this));
				FocoPoderTop.gameObject.SetActive(LevelPowerUpBar.instance.ActivePowerUp.PowerUp != LevelPowerUps.None && LevelPowerUpBar.instance.ActivePowerUp.PowerUp != LevelPowerUps.Lightning && LevelPowerUpBar.instance.TokensAfetados.Contains(this));
				NotValid.gameObject.SetActive(Board.board.TokenMouseOver == this && !LevelPowerUpBar.instance.TokensAfetados.Contains(this));
			}
		}
		
		// The selection highlight shows only for an attached piece referenced by any of the
		// board's selection fields or sets.
		_TokenSelecionadoEffect.Active = this.Anexasdoem != null && ( Board.board.TokenSelecionado == this || Board.board.TokenTouch1 == this || Board.board.TokenTouch2 == this || Board.board.TokensSelecionados.Contains(this) );
		
		// The piece counter-rotates against the board's rotation plus its own Rotation, which
		// TweenRotation sets, so sprites stay upright while the board turns.
		_transform.localEulerAngles = - new Vector3(Board.board.cachedTrasnform.localEulerAngles.x, Board.board.cachedTrasnform.localEulerAngles.y, Board.board.cachedTrasnform.localEulerAngles.z + Rotation);

		VerificaCoisasChegaramNoFinalDaTela();		
	}

	/// <summary>
	/// Collects a key or level item once it has reached the bottom of its column, is settled and is
	/// not in a swap.
	/// </summary>
	void VerificaCoisasChegaramNoFinalDaTela() {
		if ( ( Info.TipoToken >= TipoToken.Key1 && Info.TipoToken <= TipoToken.Key4 ) && ChegouNoFinalDaTela() && EmMovimento == 0 && !FazendoSwapCom) {
			Desanexa();
			MasterAudio.PlaySound("levelitem_found", 1.0f, null, 0);
			
			Transform keyFound = PoolManager.Pools["BoardItems"].Spawn("KeyFound", transform.position, Quaternion.identity);
			keyFound.GetComponent<SpriteRenderer>().sprite = Board.board.getTokenSprite("key");
			keyFound.GetComponent<SpriteRenderer>().color = Color.white;

			// Key1 to Key3 map to their locks; anything else falls through to Lock4.
			Token Destino = Info.TipoToken == TipoToken.Key1 ? Board.board.Lock1 : Info.TipoToken == TipoToken.Key2 ? Board.board.Lock2 : Info.TipoToken == TipoToken.Key3 ? Board.board.Lock3 : Board.board.Lock4;

			// Timeline: scale up for 1 s, fly near the lock from 1 s to 3 s while spinning, at 3.1
			// s move onto the lock as LockMask shows, then fade for 0.5 s and fade the mask, after
			// which UnlockLock runs.
			keyFound.transform.DOScale(Vector3.one * 1.2f, 1.0f).SetEase(Ease.InOutBack);
			keyFound.transform.DOMove(Destino.transform.position.Translate(90, 0, -100), 2.0f).SetDelay(1.0f).SetEase(Ease.InOutSine);
			keyFound.transform.DOScale(Vector3.one, 2.0f).SetEase(Ease.InOutBack).SetDelay(1.0f).SetEase(Ease.InBack);
			keyFound.transform.DOLocalRotate(new Vector3(0, 0, - 765), 2.0f, RotateMode.FastBeyond360).SetDelay(1.0f).SetEase(Ease.InOutCirc);
			keyFound.transform.DOMove(Destino.transform.position.Translate(21, 3, -1), 1.0f).SetDelay(3.1f).SetEase(Ease.InOutSine).OnStart(delegate () {
				Destino.LockMask.gameObject.SetActive(true);
			}).OnComplete(delegate() {
				MasterAudio.PlaySound("sfx_unlock", 1.0f, null, 0);
				keyFound.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.5f);
				Destino.LockMask.DOFade(0.0f, 0.5f).SetDelay(0.5f).OnComplete(delegate () {
					Destino.Anexasdoem.UnlockLock();
				});
			});
			
			// The flying key is a separate pooled object, so its animation continues after this
			// piece is despawned.
			this.Despawn();
		}
		if (this.Info.TipoToken == TipoToken.LevelItem && this.ChegouNoFinalDaTela() && this.EmMovimento == 0 && !this.FazendoSwapCom)
		{
			this.Desanexa();
			// Every objective whose item matches starts its own animation; the second Despawn is
			// ignored because Despawn checks IsSpawned.
			for(int i = 0; i < LevelObjectives.instance.Objectives.Count; i++)
			{
				LevelObjective objetive = LevelObjectives.instance.Objectives[i];
				if ( objetive.ObjectiveType == ObjectiveType.LevelItem && objetive.ObjectiveItem.Item == ItemSprite.sprite.name ) {
					MasterAudio.PlaySound("levelitem_found", 1.0f, null, 0);
                            
					Transform LevelItemFound = PoolManager.Pools["BoardItems"].Spawn("CrystalFound", transform.position, Quaternion.identity);
					transform.localScale = new Vector3(0, 0, 1);
					LevelItemFound.GetComponent<SpriteRenderer>().sprite = ItemSprite.sprite;
					if ( ItemSprite.sprite.name == "chest_closed") {
						LevelItemFound.GetComponent<SpriteRenderer>().sprite = Board.board.getTokenSprite("chest_opened");
						MasterAudio.PlaySound("sfx_chest_open", 1.0f, null, 0);
					}
                  
					LevelPowerUp PowerUp = null;
					// Only these six sprite names unlock a power-up; any other item leaves PowerUp
					// null.
					switch ( ItemSprite.sprite.name ) {
						case "powerup_hammer":
							PowerUp = LevelPowerUpBar.instance.GetPowerUp(LevelPowerUps.Hammer);
							break;
						case "powerup_lighning":
							PowerUp = LevelPowerUpBar.instance.GetPowerUp(LevelPowerUps.Lightning);
							break;
						case "powerup_stake":
							PowerUp = LevelPowerUpBar.instance.GetPowerUp(LevelPowerUps.Stake);
							break;
						case "powerup_torch":
							PowerUp = LevelPowerUpBar.instance.GetPowerUp(LevelPowerUps.Torch);
							break;
						case "powerup_wand":
							PowerUp = LevelPowerUpBar.instance.GetPowerUp(LevelPowerUps.Wand);
							break;
						case "powerup_whirlwind":
							PowerUp = LevelPowerUpBar.instance.GetPowerUp(LevelPowerUps.Whirlwind);
							break;
					}
                  
					// A random factor between 1 and 1.5 stretches each stage. With 1.2: pop for
					// 1.2 s, drift for 1.08 s, fly to the objective from 1.2 s for 1.2 s, shrink
					// from 1.8 s for 0.6 s.
					float time = Random.Range(1, 1.5f);
					LevelItemFound.transform.localScale = Vector3.one;
					LevelItemFound.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1.0f * time).SetEase(Ease.OutBounce);
					LevelItemFound.transform.position = new Vector3(LevelItemFound.transform.position.x,LevelItemFound.transform.position.y,objetive.transform.position.z);
					LevelItemFound.transform.DOLocalMove(new Vector3(Random.Range(-150,150),Random.Range(0,150), 0), 0.9f * time).SetRelative().SetEase(Ease.InOutSine);
					LevelItemFound.transform.DOMove(objetive.transform.position, 1.0f * time).SetDelay(1 * time).SetEase(Ease.InOutSine);
					// At the end: 5000 points, the effect returns to the pool, a found power-up is
					// unlocked with a full charge, and this piece despawns.
					LevelItemFound.transform.DOScale(new Vector3(0,0,1), 0.5f * time).SetDelay(1.5f * time).SetEase(Ease.InBack).OnComplete(delegate() {
						ScoreEffect.Spawn(5000, objetive.transform.position.Translate(0, -150, 0));
						PoolManager.Pools["BoardItems"].Despawn(LevelItemFound);
						if (PowerUp != null) {
							PowerUp.PowerUpSave.Unlocked = true;
							PowerUp.PowerUpSave.Tokens = PowerUp.TokensToUnlock;
							PowerUp.gameObject.SetActive(true);
							PowerUp.ControlLevelUnlock();
						}
						this.Despawn();
					});
                  
					if ( ItemSprite.sprite.name == "chest_closed") {
						CoinBonus.Spawn(200, this.transform.position);
					}
                           
                            
				}
			}
		         
		}
	}

	/// <summary>
	/// Level items and keys only.
	/// </summary>
	internal bool PodePularLinhasEmBranco() {
		return Info.TipoToken == TipoToken.LevelItem || Info.TipoToken == TipoToken.Key1 || Info.TipoToken == TipoToken.Key2 || Info.TipoToken == TipoToken.Key3 || Info.TipoToken == TipoToken.Key4;
	}

	/// <summary>
	/// True when every visible, unlocked tab below this one holds a lock. An empty visible tab
	/// below gives false, a piece in the bottom row gives true, and a detached piece gives false.
	/// </summary>
	private bool ChegouNoFinalDaTela() {
		if ( !Anexasdoem) { return false; }
		bool Chegou = true;
		for ( int _linha = ( Anexasdoem.Linha +1); _linha <= Board.board.Info.TotalLinhas -1; _linha++)
		{
			if ( !Board.board.Tabs[Anexasdoem.Coluna, _linha].IsInvisibleOrLocked() ) { 
				if ( Board.board.Tabs[Anexasdoem.Coluna, _linha].Token && Board.board.Tabs[Anexasdoem.Coluna, _linha].Token.Info.TipoToken >= TipoToken.Lock1 && Board.board.Tabs[Anexasdoem.Coluna, _linha].Token.Info.TipoToken <= TipoToken.Lock4 ) {
					continue;
				} else {
					Chegou = false;
				}
			}
		}
		
		return Chegou;
	}
	
	/// <summary>
	/// Per frame: alpha, hover scale, timers, bounce, fade out or in, and sliding toward the
	/// attached tab.
	/// </summary>
	private void Update()
	{
		if ( Anexasdoem != null ) {
			// The tab's alpha is multiplied in, so pieces fade together with their tab.
			tokenSprite.color = new Color(tokenSprite.color.r, tokenSprite.color.g, tokenSprite.color.b, Anexasdoem.TabSprite.color.a * Alpha);
			Obstacle.color = tokenSprite.color;
			ItemSprite.color = tokenSprite.color;
			
	        if (!Morrendo && !Blocked && !Aparecendo && !AnimandoTween)
	        {
		        if (Board.board.TokenMouseOver == this && PodeFocar()) { 
			        // Hovering grows the scale by 0.5 per second up to 1.1; otherwise it shrinks
			        // back to 1 at the same rate unless a bounce is running.
			        transform.localScale = new Vector3(transform.localScale.x + (Time.deltaTime / 2), transform.localScale.y + (Time.deltaTime / 2), transform.localScale.z);
					if(transform.localScale.x > 1.1f) {
						transform.localScale = Vector3.one * 1.1f;
					}
				}
				else if (Quicando == false)
				{
					transform.localScale = new Vector3(transform.localScale.x - (Time.deltaTime / 2), transform.localScale.y -(Time.deltaTime / 2),transform.localScale.z);
					if(transform.localScale.x < 1f) {
						transform.localScale = Vector3.one;
					}
				}
	        }
		}

		// Grows every frame, whether or not the board is playing.
		TempoParado = TempoParado + Time.deltaTime;

		
		if ( EmMovimento > 0 ) {
			MovimentoTime += Time.deltaTime;
		} else if ( MovimentoTime > 0) {
			MovimentoTime -= Time.deltaTime;
		} else {
			MovimentoTime = 0;
		}
		
		// Everything below, including the fades and falling, runs only while the board is playing.
		if ( Board.board.isPlaying() == false ) { 
			return;
		}
		
		if ( NeedCheckPrecisaQuicar > 0 ) {
			NeedCheckPrecisaQuicar--;
			if ( NeedCheckPrecisaQuicar == 0 ) {
				if ( MovimentoTime > 0.05f) {
					// The bounce stretches y to 1.15 over 0.1 s and back, two yoyo loops.
					transform.DOScale(new Vector3(1.0f, 1.15f, 1.0f), 0.1f).OnStart(delegate () {
						Quicando = true;
					}).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear).OnComplete(delegate () {
						Quicando = false;
					});
				}
			}
		}
		
		//Efeitos de Movimento
		if ( EmMovimento > 0 ) {
			EmMovimento--;
		}
		//Give Me That Fade Out
		if ( Morrendo ) {
			// With FadeOutMultiplier 1 the piece vanishes in 1/FadeOutSpeed seconds; Extermina
			// then breaks neighbours and despawns.
			Alpha = Alpha - Time.deltaTime * Board.board.Configuration.FadeOutSpeed * (FadeOutMultiplier);
			if ( Alpha <= 0 ) {
				Extermina();
			}
		}
		//Give Me That Fade In
		if ( Aparecendo ) {
			// With FadeIn false, Init already set Alpha to 1, so the first playing frame pushes it
			// past 1 and ends the fade at once.
			Alpha = Alpha + Time.deltaTime * Board.board.AparecendoSpeed;
			if ( Alpha > 1.0f ) {
				Alpha = 1.0f;
				Aparecendo = false;
				Board.board.VerificaQuedas();
			}
		}
		
		//Controla Quada
		if ( _anexasdoem != null && Blocked == false && FazendoShuffleCom == null) {
			// Sliding runs only when attached, unblocked, not shuffling and with no tween on the
			// transform.
			if ( _transform.position.y != Anexasdoem.cachedTrasnform.position.y || _transform.position.x != Anexasdoem.cachedTrasnform.position.x) {
				
				if ( DOTween.IsTweening(transform) == false) {
					
					if ( _transform.position.y != Anexasdoem.cachedTrasnform.position.y) {
						
						// Moving down at QuedaSpeed, clamped to the tab's y; the bounce is armed
						// only if the move came from Derruba.
						if ( _transform.position.y > Anexasdoem.cachedTrasnform.position.y ) {
							_transform.Translate(0, -Time.deltaTime * Board.board.Configuration.QuedaSpeed, 0);
							Board.board.ParadoTickCount = 0;
							
							if ( _transform.position.y < Anexasdoem.cachedTrasnform.position.y ) {
								_transform.position = new Vector3(_transform.position.x, Anexasdoem.cachedTrasnform.position.y, _transform.position.z);
								if ( Caindo ) { 
									NeedCheckPrecisaQuicar = 4;
								}
                                Caindo = false;
								MasterAudio.PlaySound("sfx-token-move", 1.0f, null, 0);
							}
						
						}
						else 
						{
							// A piece below its tab rises at 300 units per second, is capped 30
							// above the tab, and the falling branch then settles it.
							_transform.Translate(0, Time.deltaTime * 300, 0);
							Board.board.ParadoTickCount = 0;
				
							
							if ( _transform.position.y > (Anexasdoem.cachedTrasnform.position.y + 30) ) {
								_transform.position = new Vector3(_transform.position.x, Anexasdoem.cachedTrasnform.position.y + 30, _transform.position.z );
							}
						}
						
						// While a piece moves, TempoParado stays zero unless it is blocked or
						// matching.
						if ( Blocked == false && Combinando == false ) { TempoParado = 0; }
						EmMovimento = 1;
					}
				
				
					// Horizontal moves use QuedaSpeed in either direction and are clamped to the
					// tab's x.
					if ( _transform.position.x != Anexasdoem.cachedTrasnform.position.x) {
						
						if ( _transform.position.x < Anexasdoem.cachedTrasnform.position.x ) {
							_transform.Translate(Time.deltaTime * Board.board.Configuration.QuedaSpeed , 0, 0);
							Board.board.ParadoTickCount= 0;
							
							if ( _transform.position.x > Anexasdoem.cachedTrasnform.position.x ) {
								_transform.position = new Vector3(Anexasdoem.cachedTrasnform.position.x, _transform.position.y, _transform.position.z);
							}
						}else {
							_transform.Translate(-Time.deltaTime * Board.board.Configuration.QuedaSpeed , 0, 0);
							Board.board.ParadoTickCount = 0;
							
							if ( _transform.position.x < Anexasdoem.cachedTrasnform.position.x ) {
								_transform.position = new Vector3(Anexasdoem.cachedTrasnform.position.x, _transform.position.y, _transform.position.z);
							}						
						}

						EmMovimento = 1;
						Board.board.LastMovementTickCount = 0;
						if ( Blocked == false && Combinando == false) { TempoParado = 0; }
					}
				}
				
				
			}
		}
		
		 	
	}
	
	/// <summary>
	/// Blocks the piece and resets the hint timer. An attached plain token then handles gold and
	/// metal tiles and counts objectives, and breaks its neighbours once unless QuebraLaterais is
	/// false.
	/// </summary>
	public void BeforeDespawn(bool CriaPowerUp = true, bool QuebraLaterais = true)
	{
	    SetBlocked("BeforeDespawn");
	    Board.board.HintTickCount = 0;
        if (Info.TipoToken == TipoToken.Token && Anexasdoem) {
    	    //Fluxo do Gold, Cristal
    	    if (Anexasdoem.GoldTile > 0 || Anexasdoem.MetalTile > 0) {
    		    Anexasdoem.KillSpecialTokenIfPossible(this);
    	    }
    	
    	    //Fluxo do Objetivo Especial:
    	    //Aqui é Checado se pode SPAWNAR PARTICULA DE BOOM.
    	    CheckObjectiveParticle();
    	    
            JaQuebrouCoisasEmbaixo = true;
        }
        if (Info.TipoToken == TipoToken.Token && QuebraLaterais && !JaChecouLaterais ) {
            QuebraAnexadoLaterais();
        }
	}
    private void CheckObjectiveParticle() {
	    // In two-player boards, columns up to 7 count for player one's Token1 and Token2 and
	    // higher columns for player two; Token3 to Token5 are shared.
	    if (!Board.board.Info.TwoPlayer || Anexasdoem.Coluna <= 7) {
		    SpawnParticleIfCan(Board.board.Objectives.Token1);
	    } else {
		    SpawnParticleIfCan(Board.board.Objectives.Token1Player2);
	    }

	    if (!Board.board.Info.TwoPlayer || Anexasdoem.Coluna <= 7) {
		    SpawnParticleIfCan(Board.board.Objectives.Token2);
	    } else {
		    SpawnParticleIfCan(Board.board.Objectives.Token2Player2);
	    }
	    SpawnParticleIfCan(Board.board.Objectives.Token3);
	    SpawnParticleIfCan(Board.board.Objectives.Token4);
	    SpawnParticleIfCan(Board.board.Objectives.Token5);
	}
    /// <summary>
    /// Counts only for an existing, unfinished objective whose spriteId equals this piece's sprite
    /// name.
    /// </summary>
    public void SpawnParticleIfCan(BoardObjective _objective)
    {
        if (_objective.ExistsAndNotCompleted() && Info.TokenSprite == _objective.spriteId)          
        {
            _objective.QtdeCompleted++;             
        }
    }
    /// <summary>
    /// Despawn is ignored when the pool no longer holds the piece, so calling it twice does no
    /// harm.
    /// </summary>
    public void Despawn()
    {
	    // In the editor, removing a big-rock centre also removes its eight parts.
	    if ( Board.board.EditorMode && PresoPattern == TabObstacle.BigRock ) {
		    RemoveBigRock();
	    }
	    if (PoolManager.Pools ["BoardItems"].IsSpawned (this.transform)) {
            // Unlinks the tab and records it in _lastanexasdoem before the pool calls OnDespawned.
            Anexasdoem = null;
            PoolManager.Pools["BoardItems"].Despawn(this.transform);
        }
    }

	public void RemoveBigRock()
	{
	    PresoPattern = TabObstacle.None;
		if (Anexasdoem) {
			if ( Anexasdoem && Anexasdoem.TopLeft && Anexasdoem.TopLeft.Token ) {Anexasdoem.TopLeft.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.Top && Anexasdoem.Top.Token ) {Anexasdoem.Top.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.TopRight && Anexasdoem.TopRight.Token ) {Anexasdoem.TopRight.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.Left && Anexasdoem.Left.Token ) {Anexasdoem.Left.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.Right && Anexasdoem.Right.Token ) {Anexasdoem.Right.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.DownLeft && Anexasdoem.DownLeft.Token ) {Anexasdoem.DownLeft.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.Down && Anexasdoem.Down.Token ) {Anexasdoem.Down.Token.Despawn();}
			if ( Anexasdoem && Anexasdoem.DownRight && Anexasdoem.DownRight.Token ) {Anexasdoem.DownRight.Token.Despawn();}
		}
	}
    
	/// <summary>
	/// Sets the type, registers keys and locks on the board, attaches to the tab, picks the sprite
	/// and starts the fade-in or the grow animation by type.
	/// </summary>
	public void Init(BoardTab _startat, bool FadeIn, TipoToken _tipo, Sprite LevelItemSprite = null)
	{
		Info.Configure(_tipo);
		
		switch (_tipo)
		{
			case TipoToken.Key1:
				Board.board.Key1 = this;
				ShowAndAnimateKey();
				break;
			case TipoToken.Key2:
				Board.board.Key2 = this;
				ShowAndAnimateKey();
				break;
			case TipoToken.Key3:
				Board.board.Key3 = this;
				ShowAndAnimateKey();
				break;
			case TipoToken.Key4:
				Board.board.Key4 = this;
				ShowAndAnimateKey();
				break;
			case TipoToken.Lock1:
				LockGlow.gameObject.SetActive(true);
				Board.board.Lock1 = this;
				break;
			case TipoToken.Lock2:
				LockGlow.gameObject.SetActive(true);
				Board.board.Lock2 = this;
				break;
			case TipoToken.Lock3:
				LockGlow.gameObject.SetActive(true);
				Board.board.Lock3 = this;
				break;
			case TipoToken.Lock4:
				LockGlow.gameObject.SetActive(true);
				Board.board.Lock4 = this;
				break;
		}		
		
		
		
		
		
		gameObject.transform.localScale = Vector3.one;
		this.Anexasdoem = _startat;
		// Placed 10 units in front of the tab in z, exactly on it in x and y, so the slide code in
		// Update has nothing to move.
		transform.position = new Vector3(Anexasdoem.transform.position.x, Anexasdoem.transform.position.y, Anexasdoem.transform.position.z - 10);
		// An empty TokenSprite makes TrocaTipo pick a random available token.
		this.TrocaTipo(Info.TokenSprite);
		// Alpha 0 with Aparecendo true starts the fade-in in Update.
		Alpha = 0;
		gameObject.transform.parent = Board.board.transform;
		Aparecendo = true;
		
		if (!FadeIn)
		{
			Alpha = 1.0f;
		}
		
		// Power-ups pop from zero to full scale over 0.5 s; AnimandoTween blocks focusing and
		// falling until the pop ends.
		if (_tipo >= TipoToken.PowerUp01 && _tipo <= TipoToken.PowerUp03B) {
			AnimandoTween = true;
			tokenSprite.transform.localScale = new Vector3(0,0,1);
			tokenSprite.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate () {
				AnimandoTween = false;
			});
		}
		if (_tipo == TipoToken.Imp)
		{
			AnimandoTween = true;
			MasterAudio.PlaySound("sfx_imp_grow", 1.0f, null, 0);
			transform.localScale = new Vector3(0,0,1);
			transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).OnComplete(delegate () {
                AnimandoTween = false;
			});
			// Imps grow from zero with a bounce and are added to the board's ImpList, which
			// OnDespawned empties again.
			Board.board.ImpList.Add(this);
		}
		// Level items hide the base sprite and show ItemSprite with the same endless sway as keys.
		if (_tipo == TipoToken.LevelItem)
		{
			tokenSprite.enabled = false;
			ItemSprite.sprite = LevelItemSprite;
			ItemSprite.gameObject.SetActive(true);
			Board.board.LevelItemsList.Add(this);
			
			
			ItemSprite.transform.localEulerAngles = new Vector3(0,0,-8);
			ItemSprite.transform.DOLocalRotate(new Vector3(0,0,8), 3.0f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
			ItemSprite.transform.DOScale(new Vector3(0.85f, 0.85f, 0.85f), 4).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            
		}
        if (_tipo == TipoToken.Token) {
	        Board.board.TotalTokensLivres++;
        }


		// Keys and locks draw at sorting order 6, above the default 5.
		if ( Info.TipoToken >= TipoToken.Key1 && Info.TipoToken <= TipoToken.Lock4 ) {
			tokenSprite.sortingOrder = 6;
		}
         
	}

	/// <summary>
	/// True when the piece is blocked, configured not to fall, or trapped.
	/// </summary>
	public bool TemAlgumaTravaParaCair() {
		if ( Blocked == true || Info.PodeCair == false || PresoPattern != TabObstacle.None ) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Needs a settled, unblocked, untrapped piece that is not tweening, not waiting on
	/// BlockedMatchTickCount and not paired in a swap or shuffle.
	/// </summary>
	public bool PodeCair()
	{
		return Aparecendo == false && AnimandoTween == false && !Morrendo && !Blocked && Info.PodeCair && PresoPattern == TabObstacle.None && !DOTween.IsTweening(transform) && BlockedMatchTickCount <= 0 && FazendoShuffleCom == null && FazendoSwapCom == null;
	}
	
	/// <summary>
	/// Needs an attached piece; the tab is cleared explicitly and then through the setter.
	/// </summary>
	public void Desanexa()
	{
		LevelItemParticle.Stop();
		Anexasdoem.Token = null;
		Anexasdoem = null;
	}

	/// <summary>
	/// Merges this piece's neighbours and each neighbour's own neighbours (one level) into tokens,
	/// marks them Combinando, and picks tokenMaisParado as the untrapped member that moved most
	/// recently. Matches of four on Casual, or five or more, create a power-up when none of the
	/// pieces is a power-up or trapped; all other matches are killed through KillMatch.
	/// </summary>
	public void FazCombinacao()
	{
		if (HintArrow.instance != null) {
			HintArrow.instance.Hide();
		}
		List<Token> tokens = new List<Token>();
		tokens.Add(this);
		Token tokenMaisParado = this;
		for(int _loop = 0; _loop < CombinandoCom.Count; _loop++)
		{
			Token _token = CombinandoCom[_loop];
			
			_token.Combinando = true;
			if (_token.TempoParado < tokenMaisParado.TempoParado && _token.PresoPattern == TabObstacle.None) {
				tokenMaisParado = _token;
			}
			
			if ( !tokens.Contains(_token ))
			{
				tokens.Add(_token);
				
			}
			for(int _loop2 = 0; _loop2 < _token.CombinandoCom.Count; _loop2 ++)
			{
				Token _loop2Token = _token.CombinandoCom[_loop2];
				
				_loop2Token.Combinando = true;
				
				if (_loop2Token.TempoParado < tokenMaisParado.TempoParado && _loop2Token.PresoPattern == TabObstacle.None)
				{
					tokenMaisParado = _loop2Token;
				}
				if ( !tokens.Contains(_loop2Token ))
				{
					tokens.Add(_loop2Token);
				}
				
			}         
		}

		Board.board.Statistics.Matchs++;
		
		CombinandoCom.Clear();
		// Example: four in a row on Casual, with no power-up or trapped piece among them, takes
		// the power-up branch.
		if ( ( tokens.Count == 4 && Main.main.player.SaveData.Difficulty == Difficulty.Casual ) || tokens.Count >= 5 ) {
			if ( !TemPowerUp(tokens) && !TemPreso(tokens) ) {
	
				// The touched piece wins over tokenMaisParado when it is part of the match, so the
				// power-up appears where the player acted.
				Token TokenParaNascer = tokenMaisParado;
				for(int i = 0; i < tokens.Count; i++)
				{
					Token _TokenLoop = tokens[i];
					if ( Board.board.TokenTouch1 == _TokenLoop|| Board.board.TouchedToken == _TokenLoop) {
						TokenParaNascer = Board.board.TouchedToken != null ? Board.board.TouchedToken : Board.board.TokenTouch1;
					}
				}
				
				foreach(Token _token in tokens)
				{
					_token.CombinandoCom.Clear();
					_token.CombinandoComLinha.Clear();
					_token.CombinandoComColuna.Clear();
					_token.BeforeDespawn(false, false);
					// Every piece slides to the spawn piece after 0.2 s, pops, shrinks and
					// despawns; the spawn piece's OnDespawned then creates the power-up at its
					// last tab.
					_token.transform.DOMove(TokenParaNascer.transform.position, 0.4f).SetDelay(0.2f).SetEase(Ease.OutSine);
					_token.transform.DOScale(new Vector3(1.2f,1.2f,1.2f), 0.3f).SetEase(Ease.InOutBounce);
					_token.transform.DOScale(new Vector3(0,0,0), 0.3f).SetDelay(0.3f).SetEase(Ease.InBack).OnComplete(_token.Despawn);
					_token.QuebraAnexadoLaterais();
				}
				
				// Any pair differing in both row and column means an L or T shape, which gives
				// PowerUp02. A straight four gives PowerUp01. A straight five gives PowerUp03A
				// when the first two differ in row (a vertical line), else PowerUp03B.
				bool PowerUp_OutOfLine = false;
				for(int i = 0; i < tokens.Count; i++)
				{
					Token _TokenLoop = tokens[i];
					for(int j = 0; j < tokens.Count; j++)
					{
						Token _TokenLoop2 = tokens[j];
						if ( _TokenLoop2.Anexasdoem.Linha != _TokenLoop.Anexasdoem.Linha && _TokenLoop2.Anexasdoem.Coluna != _TokenLoop.Anexasdoem.Coluna) {
							PowerUp_OutOfLine = true;
							break;
						}						
					}
				}				
				
				if ( PowerUp_OutOfLine ) {
					TokenParaNascer.SpawnAoMorrer = "PowerUp02";
				} else if ( tokens.Count == 4 )
					TokenParaNascer.SpawnAoMorrer = "PowerUp01";
				else if ( tokens.Count >= 5 )
				{
					if ( tokens[0].Anexasdoem.Linha != tokens[1].Anexasdoem.Linha )
						TokenParaNascer.SpawnAoMorrer = "PowerUp03A";
					else
						TokenParaNascer.SpawnAoMorrer = "PowerUp03B";
					
				} else
				{
					TokenParaNascer.SpawnAoMorrer = tokenSprite.sprite.name;
				}
				
				
				Board.board.Statistics.Bomb++;
				//PowerUp.
				MasterAudio.PlaySound("sfx-token-match", 1.0f, null, 0);
				MasterAudio.PlaySound("sfx_generate_powerup", 1.0f, null, 0);
				// Score is 30 + 30 × (n − 3): n=4 gives 60 and n=5 gives 90.
				ScoreEffect.Spawn(30 + ( 30 * ( tokens.Count - 3 ) ), tokenMaisParado.Anexasdoem.transform.position, Board.board.Statistics.BonusMultiplier, true);
				Board.board.Statistics.AddBonusMultiplier();
				return;
			}

		}
	
		// An ordinary match of three scores 30.
		ScoreEffect.Spawn(30 + ( 30 * ( tokens.Count -3  )  ), tokenMaisParado.Anexasdoem.transform.position, Board.board.Statistics.BonusMultiplier, true);
		Board.board.Statistics.AddBonusMultiplier();
		for(int i = 0; i < tokens.Count; i++)
		{
			Token _TokenLoop = tokens[i];
			_TokenLoop.KillMatch();
			_TokenLoop.CombinandoCom.Clear();
			_TokenLoop.CombinandoComLinha.Clear();
			_TokenLoop.CombinandoComColuna.Clear();
		}
		MasterAudio.PlaySound("sfx-token-match", 1.0f, null, 0);
	}

	/// <summary>
	/// Calls QuebraSeTiverAlgo with BlockedID on each existing orthogonal neighbour tab, and marks
	/// the piece so BeforeDespawn does not repeat it.
	/// </summary>
	void QuebraAnexadoLaterais() {
		
		JaChecouLaterais = true;
		if ( Anexasdoem.Left ) {
			Anexasdoem.Left.QuebraSeTiverAlgo(BlockedID);
		} 
		if ( Anexasdoem.Right ) {
			Anexasdoem.Right.QuebraSeTiverAlgo(BlockedID);
		} 
		if ( Anexasdoem.Top ) {
			Anexasdoem.Top.QuebraSeTiverAlgo(BlockedID);
		} 
		if ( Anexasdoem.Down ) {
			Anexasdoem.Down.QuebraSeTiverAlgo(BlockedID);
		} 
	}
	
	bool TemPowerUp(List<Token> tokensAMatar)
	{
		foreach(Token _token in tokensAMatar)
		{
			if ( (int)_token.Info.TipoToken >= 14 && (int)_token.Info.TipoToken >= 17 ) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// True if any piece has an obstacle; one trapped piece stops the whole match from creating a
	/// power-up.
	/// </summary>
	bool TemPreso(List<Token> tokensAMatar)
	{
		foreach(Token _token in tokensAMatar)
		{
			if ( _token.PresoPattern != TabObstacle.None ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Extra counter-rotation in degrees, applied in FixedUpdate.
	/// </summary>
	float Rotation = 0;

    public void TweenRotation(float Value)
    {
        Rotation = Value;
    }
    
	/// <summary>
	/// Returns the member with the lowest TempoParado; `&lt;=` gives ties to the later member. An
	/// empty list throws at index 0.
	/// </summary>
	private Token TokenAcabouMover(List<Token> tokensAMatar)
	{
		Token token = tokensAMatar[0];
		foreach(Token _token in tokensAMatar)
		{
			if ( _token.TempoParado <= token.TempoParado) {
				token = _token;
			}
		}
		return token;
	}
	
	private void KillMatch()
	{
		// A trapped piece survives: CheckPreso hits its obstacle instead.
		if ( CheckPreso() == true ) { return; }
		// Already blocked pieces are being removed by another path.
		if ( Blocked == true ) { return; }
		
        	
		SetBlocked("KillMatch");
		
		// The sprite fades and the piece shrinks over 0.4 s, after which Mata runs without sound.
		DOTween.ToAlpha(()=> tokenSprite.color , x=> tokenSprite.color = x, 0.0f, 0.4f);

		QuebraAnexadoLaterais();

		transform.DOScale(new Vector3(0,0,1), 0.4f).SetEase(Ease.InBack).OnComplete(delegate () {
			Mata(1.0f, false);
		});
	
		// The match effect is spawned at the tab with sorting order 100, above the pieces.
		Transform fx = PoolManager.Pools["BoardItems"].Spawn("TokenMatchEffect", Anexasdoem.transform.position, Quaternion.identity);
		fx.GetComponent<Renderer>().sortingOrder = 100;
	}
    
	/// <summary>
	/// Returns true whenever the piece is trapped, even when the obstacle survives this hit. Ice
	/// takes two hits: ice_01 turns into ice_02, and the next hit clears it and counts the
	/// objective.
	/// </summary>
	public bool CheckPreso() {
		if ( !Anexasdoem) { return false; }
		if ( PresoPattern != TabObstacle.None ) {
			if ( PresoPattern == TabObstacle.Web )
			{
				// The web is only removed when this 0.6 s animation completes, and the objective
				// counters are updated at the same time; a second hit before then restarts it, so
				// the web breaks and counts once.
				Obstacle.transform.DOKill();
				Obstacle.transform.DOScale(Vector3.one * 1.1f, 0.6f).SetEase(Ease.InOutBounce).OnComplete(delegate () {
					PoolManager.Pools["BoardItems"].Spawn("web_break", transform.position, Quaternion.identity);
					MasterAudio.PlaySound("sfx_web_break", 1.0f, null, 0);
					PresoPattern = TabObstacle.None;
					ScoreEffect.Spawn(150, transform.position, 1, true);
					Board.board.Objectives.Web.QtdeCompleted++;
					Board.board.TotalCurrentWebs--;
					Board.board.TotalTokensLivres++;
					Achievements.GetAchievementSave("achiev_11").PlusOne();
				});
			}
			else if ( PresoPattern == TabObstacle.Ice )
			{
				PoolManager.Pools["BoardItems"].Spawn("ice_break", transform.position, Quaternion.identity);
			    MasterAudio.PlaySound("sfx_ice", 1.0f, null, 0);
			    if (Obstacle.sprite.name == "ice_01") {
					Obstacle.sprite = Board.board.getTokenSprite("ice_02");
			    } else {
				    PresoPattern = TabObstacle.None;
				    ScoreEffect.Spawn(150, transform.position, 1, true);
				    Board.board.Objectives.Ice.QtdeCompleted++;
				    Board.board.TotalTokensLivres++;
			    }

			}
			JaQuebrouCoisasEmbaixo = true;
			return true;
			
		}
		
		return false;
	}
	/// <summary>
	/// Returns true only when the piece starts dying. A trapped piece loses a layer of its
	/// obstacle, is unblocked and returns false. An appearing piece, or one that is moving while
	/// its grow tween runs, returns false. A power-up explodes instead and returns false.
	/// </summary>
	public bool Mata(float _fadeOutMultiplier = 1 , bool PlaySound = true)
	{
		FadeOutMultiplier = _fadeOutMultiplier;
		if (CheckPreso() == true) {
			Blocked = false;
			return false;
		}
		
		// The 30-point popup appears before the appearing check, so a plain token can show it and
		// still return false.
		if ( PlaySound == true && Morrendo == false && Info.TipoToken == TipoToken.Token) {
			ScoreEffect.Spawn(30, transform.position, 1, true);
		}
		if ( Aparecendo || (EmMovimento > 0 && AnimandoTween)) {
			
			return false;
		}
		if (Info.TipoToken >= TipoToken.PowerUp01 && Info.TipoToken <= TipoToken.PowerUp03B )
		{
			ExplodePowerUp();
			return false;
		}
		// Morrendo starts the fade in Update, which ends in Extermina.
		Morrendo = true;
	    SetBlocked("Mata");
		if ( PlaySound == true) {
			MasterAudio.PlaySound("sfx-token-match", 1.0f, null, 0);
		}
		
		return true;
		
	}
	// Token Tipo ---------
	public void TrocaTipo(string _tokenname = "")
	{
		// An empty name picks a random entry from the board's AvailableTokens.
		this.tokenname = _tokenname == string.Empty ? Board.board.Info.AvailableTokens[UnityEngine.Random.Range(0,Board.board.Info.AvailableTokens.Count)] : _tokenname;
		Info.TokenSprite = tokenname;
		// Big-rock parts draw through Rock with the base sprite hidden; the centre piece sits at z
		// -6 and the parts at -5.
		if ( Info.TipoToken >= TipoToken.Bigrock_01 && (Info.TipoToken <= TipoToken.Bigrock_08 )) {
			this.Rock.gameObject.SetActive(true);
			Rock.GetComponent<SpriteRenderer>().sprite = Board.board.getTokenSprite(tokenname);
			this.tokenSprite.enabled = false;
			Rock.transform.localPosition = PresoPattern == TabObstacle.BigRock ? new Vector3 ( 0, 0, -6 ) : new Vector3 ( 0, 0, -5);

			
		}else
		{
			this.Rock.gameObject.SetActive(false);
			this.tokenSprite.sprite = Board.board.getTokenSprite(tokenname);
			// Keys keep their base sprite hidden because the Key sprite shows them.
			this.tokenSprite.enabled = Info.TipoToken >= TipoToken.Key1 && Info.TipoToken <= TipoToken.Key4 ? false :  true;
		}
		
		if (Info.TipoToken == TipoToken.Token) {
			// Names that are not "token" followed by digits make int.Parse throw a
			// FormatException.
			TokenID = int.Parse(tokenname.Replace("token", string.Empty));
		}  else {
            TokenID = -1;
        }
	}
	/// <summary>
	/// Snaps to the tab at once, at the tab's own z, unlike Init's -10.
	/// </summary>
	public void MovePara(int coluna, int linha)
	{
		this.Anexasdoem = Board.board.Tabs [coluna, linha];
		Board.board.Tabs[coluna,linha].Token = this;
		
		transform.position = new Vector3(Anexasdoem.transform.position.x, Anexasdoem.transform.position.y, Anexasdoem.transform.position.z);
	}	
	
	/// <summary>
	/// Assigns the new tab without moving the piece; Update slides it down and, because Caindo is
	/// set, the landing bounces.
	/// </summary>
	public void Derruba(int Col, int Row)
	{
		this.Anexasdoem = Board.board.Tabs [Col, Row];
		Board.board.Tabs[Col,Row].Token = this;
		NeedCheckPrecisaQuicar = 0;  
		Board.board.CheckNoMoreMoves = 0;
		Caindo = true;
	}
	
	/// <summary>
	/// Pairs two pieces for a shuffle. After the delay both pulse to 1.5 scale and back, and travel
	/// a random Catmull-Rom path at z -500 for 2 s to the other's position; the initiator's tween
	/// then calls EndShuffle.
	/// </summary>
	public void FazShuffleCom(Token token2)
	{
		if ( !Anexasdoem || !token2.Anexasdoem ) { return; }
		
		FazendoShuffleCom = token2;
		token2.FazendoShuffleCom = this;
		// Coluna/25 is integer division, so columns 0 to 24 give a delay of 1 s and columns 25 to
		// 49 give 2 s.
		float delayExtra = 1 + Anexasdoem.Coluna/25;
		
		transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1.0f).SetEase(Ease.InOutSine).SetDelay(delayExtra).SetLoops(2, LoopType.Yoyo);
		if ( token2 != this ) { token2.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1.0f).SetEase(Ease.InOutSine).SetDelay(delayExtra).SetLoops(2, LoopType.Yoyo); }
		
		transform.DOPath(new[] { 
			this.transform.position,
			new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500), 
			new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500), 
			new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500),
			new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500),
			token2.transform.position}, 2, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InSine).SetDelay(delayExtra).OnComplete(EndShuffle);
		// A piece paired with itself only runs its own tweens.
		if ( token2 != this ) { 
			token2.transform.DOPath(new[] { 
				token2.transform.position, 
				new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500), 
				new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500),
				new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500),
				new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), -500),
				this.transform.position}, 2, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InSine).SetDelay(delayExtra);
		}
		
	}
	
	/// <summary>
	/// Runs only from the initiator's path tween; it swaps tabs and clears both partner pointers.
	/// </summary>
	private void EndShuffle()
	{
		TrocaPosicaoCom(FazendoShuffleCom);
		FazendoShuffleCom.FazendoShuffleCom = null;
		FazendoShuffleCom = null;
	}
	
	
	public void TrocaPosicaoCom(Token _token)
	{
		// Both tabs are captured before Desanexa clears them.
		BoardTab t1 = this.Anexasdoem;
		BoardTab t2 = _token.Anexasdoem;
		// A token paired with itself keeps its tab.
		if ( _token == this ) { return; }
		
		Desanexa();
		// Unlinks the partner through FazendoShuffleCom, which is the same piece as _token when
		// called from EndShuffle.
		FazendoShuffleCom.Desanexa();
		// Normally both tabs are empty after the unlinking, so each piece takes the other's tab; a
		// piece finding its target tab taken is exterminated.
		if ( t2.Token == null ) {
			this.Anexasdoem = t2;
		} else {
			Extermina();
		}
		
		if ( _token.Anexasdoem == null) {
			_token.Anexasdoem = t1;
		} else {
			_token.Extermina();
		}
		
		
	}
	
	/// <summary>
	/// True when every given piece exists, is a plain token and shares this TokenID; an empty array
	/// gives true. In help-swap mode it also moves these pieces to the UIGlobal layer and places
	/// the help form above or below them, depending on whether local y is below 500.
	/// </summary>
	public bool CombinaCom(Token[] boardTokens)
	{
		foreach(Token t in boardTokens)
		{
			if (t == null  || t.Info.TipoToken != TipoToken.Token || t.TokenID != TokenID)
				return false;
		}
        if (Board.board.ShowingHelpSwapMode) {
            Board.board.ShowingHelpSwapMode = false;
            foreach(Token t in boardTokens)
            {
                LevelInterface.instance.formHelp.HelpTokens.Add(t);
                t.tokenSprite.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
            }
            LevelInterface.instance.formHelp.HelpTokens.Add(this);
            tokenSprite.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
            
            LevelInterface.instance.formHelp.GetComponent<RectTransform>().anchoredPosition = transform.localPosition.y < 500 ? new Vector2(27, 220) : new Vector2(27, -220);
            LevelInterface.instance.HintArrow.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        }
		return true;
		
	}
	
	public void Treme(float _speed = 1)
	{
		// Duration is 1/_speed seconds with 3 × _speed yoyo loops; a speed of 5 gives 0.2 s and 15
		// loops.
		transform.DOShakeRotation(1.0f / _speed, new Vector3(0,0,15), 10, 90, true).SetLoops((int)(3 * _speed), LoopType.Yoyo);	
	}
	
	/// <summary>
	/// Compares x and y only, ignoring z; needs an attached piece.
	/// </summary>
	public bool NaPosicaoAnexado()
	{
		return _transform.position.x == Anexasdoem.cachedTrasnform.position.x && _transform.position.y == Anexasdoem.cachedTrasnform.position.y;
	}
	
	/// <summary>
	/// Scans outward in each of the four directions, stopping at the first piece that cannot
	/// combine or has another TokenID. Example: same ids at columns 2, 3, 5 and 6 with this piece
	/// at 4 and a different id at 1 give a column list of 3, 2, 5, 6, which is kept.
	/// </summary>
	public void CheckCombinandoCom()
	{
		CombinandoCom.Clear();
		CombinandoComColuna.Clear();
		CombinandoComLinha.Clear();

	    // A detached piece ends with all three lists empty.
	    if (!Anexasdoem) {
		    return;
	    }
		BoardTab bAtual;
		for (var coluna = Anexasdoem.Coluna -1; coluna > 0; coluna--)
		{
			bAtual = Board.board.Tabs[coluna,Anexasdoem.Linha];
			if (bAtual.TemAlgo() && bAtual.Token.PodeCombinar() && bAtual.Token.TokenID == TokenID )
			{
				CombinandoComColuna.Add(bAtual.Token);
			// Matched neighbours stop fading in at once, so their alpha jumps to the value Update
			// gives it.
			if ( bAtual.Token.Aparecendo) { bAtual.Token.Aparecendo = false; }
			}
			else
				break;
		}
		
		for (var coluna = Anexasdoem.Coluna +1; coluna < Board.board.Info.TotalColunas -1; coluna++)
		{
			bAtual = Board.board.Tabs[coluna,Anexasdoem.Linha];
			if (bAtual.TemAlgo()&& bAtual.Token.PodeCombinar() && bAtual.Token.TokenID == TokenID)
			{
				CombinandoComColuna.Add(bAtual.Token);
				if ( bAtual.Token.Aparecendo) { bAtual.Token.Aparecendo = false; }
			}
			else
				break;
		}
		if (CombinandoComColuna.Count < 2)
			CombinandoComColuna.Clear();
		
		for (var linha = Anexasdoem.Linha -1; linha > 0; linha--)
		{
			bAtual = Board.board.Tabs[Anexasdoem.Coluna,linha];
			if (bAtual.TemAlgo()&& bAtual.Token.PodeCombinar() && bAtual.Token.TokenID == TokenID)
			{
				CombinandoComLinha.Add(bAtual.Token);
				if ( bAtual.Token.Aparecendo) { bAtual.Token.Aparecendo = false; }
			}
			else
				break;
		}
		
		for (var linha = Anexasdoem.Linha +1; linha < Board.board.Info.TotalLinhas -1; linha++)
		{
			bAtual = Board.board.Tabs[Anexasdoem.Coluna,linha];
			if (bAtual.TemAlgo()&& bAtual.Token.PodeCombinar() && bAtual.Token.TokenID == TokenID)
			{
				CombinandoComLinha.Add(bAtual.Token);
				if ( bAtual.Token.Aparecendo) { bAtual.Token.Aparecendo = false; }
			}
			else
				break;
		}
		if (CombinandoComLinha.Count < 2)
			CombinandoComLinha.Clear();
		
		// The combined list holds neighbours only; FazCombinacao adds this piece itself.
		CombinandoCom.AddRange(CombinandoComColuna);
		CombinandoCom.AddRange(CombinandoComLinha);
	}
	
	
    public void Extermina(bool GeraScore = false)
    {
		// Unity's overloaded equality makes this true for a destroyed object.
		if (this == null )
			return;

		if ( GeraScore ) {
			ScoreEffect.Spawn(30, transform.position, 1, true);
		}
		// Runs BeforeDespawn so neighbours and tile objectives are handled before the piece
		// returns to the pool.
		BeforeDespawn(true, true);
		Despawn();
    }
    
    
    
	/// <summary>
	/// False while dying or tweening; otherwise true when any of the eight surrounding positions
	/// passes the board's imp-growth lookup.
	/// </summary>
	public bool CheckGrowImp()
	{
		if ( Morrendo == true ) { return false; }
		if ( DOTween.IsTweening(transform) ) { return false; }

		if (Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna,Anexasdoem.Linha-1) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna,Anexasdoem.Linha+1) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna-1,Anexasdoem.Linha) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna+1,Anexasdoem.Linha) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna-1,Anexasdoem.Linha-1) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna-1,Anexasdoem.Linha+1) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna+1,Anexasdoem.Linha-1) 
			|| Board.board.BoardTokenInColunaLinhaGrowImp(Anexasdoem.Coluna+1,Anexasdoem.Linha+1)
		)
		{
			return true;
		}
		return false;
	}
	public bool GrowImp()
	{
		if ( Anexasdoem.IsInvisibleOrLocked() ) { return false; }
		if (this == null) { return false; }
		// A focusable plain token turns into an imp: SpawnAoMorrer makes OnDespawned spawn the imp
		// at the tab it left.
		if ( Info.TipoToken == TipoToken.Token && PodeFocar() == true )
		{
			SpawnAoMorrer = "Imp";
			Despawn();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only marks the piece as dying; the fade in Update then calls Extermina.
	/// </summary>
	public void Burn()
	{
		Morrendo = true;
	}
	
	// Imp logic ---------
	public void KillImp()
	{
		// Shrinks with a bounce over 0.5 s before despawning, while the score, objective and
		// achievement count at once.
		Blocked = true;
	    SetBlocked("KillImp");
		ScoreEffect.Spawn(200, transform.position, 1, true);
		transform.DOScale(new Vector3(0,0,1), 0.5f).SetEase(Ease.InBounce).OnComplete(delegate () {
			Despawn();
		});
		MasterAudio.PlaySound("sfx_imp_kill", 1.0f, null, 0);
		Board.board.Objectives.Imp.QtdeCompleted++;
		Achievements.GetAchievementSave("achiev_09").PlusOne();
	}
}
