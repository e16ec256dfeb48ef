/*
 * Runs one cell of the game grid: it owns the cell's token, its tile and overlay sprites, its gold
 * and metal markers, its lock group and the countdown timers read during play. Each physics tick,
 * FixedUpdate matches sprite and token visibility to IsInvisibleOrLocked, counts the timers down
 * and refills an empty spawn cell with either a level-item objective token or an ordinary token.
 * Init places and resets a pooled cell, and the save overload then applies saved data and spawns
 * the saved token type. QuebraSeTiverAlgo applies hits to imps, rocks, big rocks and gates, and
 * KillSpecialTokenIfPossible removes metal before gold and credits the board objectives. The mouse
 * handlers share a single focused cell through Board.board.TabFocused.
 */
using System;
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BoardTab : MonoBehaviour
{
	[Header("Editor")]
	public SpriteRenderer SpriteTokenGold;

	public SpriteRenderer SpriteTokenGoldCover;

	public SpriteRenderer TabSprite;

	/// <summary>
	/// AddBorder fills border1Sprite to border4Sprite in that order, and the Border2 setter writes
	/// into border1Sprite, not border2Sprite.
	/// </summary>
	public SpriteRenderer border1Sprite;

	public SpriteRenderer border2Sprite;

	public SpriteRenderer border3Sprite;

	public SpriteRenderer border4Sprite;

	public SpriteRenderer spriteFocused;

	public TextMeshPro labelEmptyEditor;

	public TextMeshPro labelNoSpawnEditor;

	public TextMeshPro EditorLabel;

	[Header("Config")]
	public float FallBlockedTickCount;

	/// <summary>
	/// On spawn cells a negative value is re-rolled to a random 0–0.3 s and then decremented, so it
	/// reaches zero or below on only one tick per cycle, the one where it crosses zero. Example: at
	/// 0.01 with a 0.02 step it becomes -0.01, a level item may spawn that tick, and on the next
	/// tick it is re-rolled.
	/// </summary>
	public float SpawnLevelitemTickCount;
	/// <summary>
	/// Hit cooldown in seconds: QuebraSeTiverAlgo ignores hits while it is above zero. A hit sets
	/// it to 1, and at Unity's default 0.02 s fixed step it then blocks about 50 ticks.
	/// </summary>
	public float NaoPodeChecarQuebraAgora;

	[Header("Runtime")]
	public Transform cachedTrasnform;

	/// <summary>
	/// Set by Init. Grid lookups elsewhere in this class go through the static Board.board.
	/// </summary>
	public Board Board;

	[SerializeField]
	private Token _token;

	private string _border1;

	private string _border2;

	private bool _quina1;

	private bool _quina2;

	private bool _quina3;

	private bool _quina4;

	private bool _visible;

	public bool NoSpawn;

	public bool Wood;

	/// <summary>
	/// The TabSprite colour last copied to the overlays; UpdateColors copies again only when
	/// TabSprite.color differs from it.
	/// </summary>
	public Color OldColor;

	public bool Emptyatstart;
	/// <summary>
	/// Counts rather than flags: FixedUpdate shows the marker when above 0, Configure only when
	/// exactly 1. A saved value of 2 becomes one gold plus one metal.
	/// </summary>
	public int GoldTile;
	public int MetalTile;


	/// <summary>
	/// Row 0 is the top: Top uses Linha - 1, and Init places the cell at y = TabHeight * (13 -
	/// Linha).
	/// </summary>
	public int Coluna;
	public int Linha;
	/// <summary>
	/// Lock group 0–4. Values 1–4 hide the cell while the matching Board.board.KeyNLocked flag is
	/// set, and 0 ties it to no key.
	/// </summary>
	public int Locked;

	/// <summary>
	/// Each neighbour is looked up through Board.board.BoardTabinColunaLinha at a column/row
	/// offset. What comes back for cells off the grid depends on that method.
	/// </summary>
	public BoardTab Left => Board.board.BoardTabinColunaLinha(Coluna - 1, Linha);

	public BoardTab TopLeft => Board.board.BoardTabinColunaLinha(Coluna - 1, Linha - 1);

	public BoardTab Right => Board.board.BoardTabinColunaLinha(Coluna + 1, Linha);

	public BoardTab TopRight => Board.board.BoardTabinColunaLinha(Coluna + 1, Linha - 1);

	public BoardTab Top => Board.board.BoardTabinColunaLinha(Coluna, Linha - 1);

	public BoardTab Down => Board.board.BoardTabinColunaLinha(Coluna, Linha + 1);

	public BoardTab DownLeft => Board.board.BoardTabinColunaLinha(Coluna - 1, Linha + 1);

	public BoardTab DownRight => Board.board.BoardTabinColunaLinha(Coluna + 1, Linha + 1);

	/// <summary>
	/// Plain access to the backing field: assigning a new token neither despawns nor detaches the
	/// old one.
	/// </summary>
	public Token Token
	{
		get { return _token; }
		set { _token = value; }
	}

	public bool Spawn { get; set; }

	/// <summary>
	/// The setter forces false on the outer ring (see CanBeEdited). In editor mode the renderer
	/// stays on and the sprite switches between tile1 and tab_grid; in play the renderer is simply
	/// turned on or off.
	/// </summary>
	public bool Visible
	{
		get { return _visible; }
		set
		{
			if (!CanBeEdited()) _visible = false;
			else _visible = value;
			if (Board.board.EditorMode)
			{
				if (_visible) TabSprite.sprite = Board.board.getTokenSprite("tile1");
				else TabSprite.sprite = Board.board.getTokenSprite("tab_grid");

				TabSprite.GetComponent<Renderer>().enabled = true;
			}
			else
			{
				TabSprite.GetComponent<Renderer>().enabled = _visible;
			}
		}
	}

	/// <summary>
	/// Setting true adds the b5 overlay through AddBorder. Setting false only clears the flag and
	/// leaves any overlay shown. Quina2 to Quina4 do the same with b6, b7 and b8.
	/// </summary>
	public bool Quina1
	{
		get { return _quina1; }
		set
		{
			_quina1 = value;
			if (_quina1) AddBorder("b5");
		}
	}

	public bool Quina2
	{
		get { return _quina2; }
		set
		{
			_quina2 = value;
			if (_quina2) AddBorder("b6");
		}
	}

	public bool Quina3
	{
		get { return _quina3; }
		set
		{
			_quina3 = value;
			if (_quina3) AddBorder("b7");
		}
	}

	public bool Quina4
	{
		get { return _quina4; }
		set
		{
			_quina4 = value;
			if (_quina4) AddBorder("b8");
		}
	}

	/// <summary>
	/// A non-empty name replaces the tile sprite itself and turns its renderer on. An empty name
	/// restores tab_grid for hidden cells in the editor, or tile1 otherwise, and leaves the
	/// renderer state as it was.
	/// </summary>
	public string Border1
	{
		get { return _border1; }
		set
		{
			_border1 = value;
			if (_border1 != string.Empty)
			{
				TabSprite.sprite = Board.board.getTokenSprite(_border1);
				TabSprite.GetComponent<Renderer>().enabled = true;
			}
			else if (Board.board.EditorMode && !Visible) TabSprite.sprite = Board.board.getTokenSprite("tab_grid");
			else TabSprite.sprite = Board.board.getTokenSprite("tile1");
		}
	}

	/// <summary>
	/// An empty value hides border1Sprite, which also frees that slot for AddBorder.
	/// </summary>
	public string Border2
	{
		get { return _border2; }
		set
		{
			_border2 = value;
			if (_border2 != string.Empty)
			{
				border1Sprite.sprite = Board.board.getTokenSprite(_border2);
				border1Sprite.gameObject.SetActive(true);
			}
			else
			{
				border1Sprite.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Forwards to the board, so at most one cell across the whole grid is the focused one.
	/// </summary>
	public static BoardTab TabFocused
	{
		get => Board.board.TabFocused;
		set => Board.board.TabFocused = value;
	}

	/// <summary>
	/// Puts the sprite in the first inactive slot of four and stops there; if all four are active,
	/// it is dropped. Example: with slot 1 already shown by Border2, setting Quina1 then Quina2
	/// puts b5 in slot 2 and b6 in slot 3. An empty name changes no slot.
	/// </summary>
	public void AddBorder(string _border)
	{
		if (!border1Sprite.gameObject.activeSelf)
		{
			if (_border != string.Empty)
			{
				border1Sprite.sprite = Board.board.getTokenSprite(_border);
				border1Sprite.gameObject.SetActive(true);
			}

			return;
		}

		if (!border2Sprite.gameObject.activeSelf && _border != string.Empty)
		{
			border2Sprite.sprite = Board.board.getTokenSprite(_border);
			border2Sprite.gameObject.SetActive(true);
			return;
		}

		if (!border3Sprite.gameObject.activeSelf && _border != string.Empty)
		{
			border3Sprite.sprite = Board.board.getTokenSprite(_border);
			border3Sprite.gameObject.SetActive(true);
			return;
		}

		if (!border4Sprite.gameObject.activeSelf && _border != string.Empty)
		{
			border4Sprite.sprite = Board.board.getTokenSprite(_border);
			border4Sprite.gameObject.SetActive(true);
		}
	}

	private void Awake()
	{
		cachedTrasnform = transform;
	}

	private void Start()
	{
	}

	public void OnDisable()
	{
	}

	/// <summary>
	/// Each tick runs in this order: cooldowns, focus, visibility, refill, colours, editor labels.
	/// A successful level-item spawn returns early, so colours and labels wait one tick.
	/// </summary>
	private void FixedUpdate()
	{
		NaoPodeChecarQuebraAgora -= Time.fixedDeltaTime;
		CheckFocoPoder();
		// A hidden or locked cell keeps its tile object active when it has a border, so the
		// outline stays drawn.
		TabSprite.gameObject.SetActive(!IsInvisibleOrLocked() || Border1 != string.Empty || Border2 != string.Empty);
		SpriteTokenGold.gameObject.SetActive(GoldTile > 0 && !IsInvisibleOrLocked());
		SpriteTokenGoldCover.gameObject.SetActive(MetalTile > 0 && !IsInvisibleOrLocked());
		if (Token) Token.gameObject.SetActive(!IsInvisibleOrLocked());
		if (FallBlockedTickCount > 0) FallBlockedTickCount -= Time.fixedDeltaTime;

		// Preenche Tab se ela estiver definida como spawn e não tiver token
		if (Spawn)
		{
			if (SpawnLevelitemTickCount < 0) SpawnLevelitemTickCount = Random.Range(0, 0.3f);
			SpawnLevelitemTickCount -= Time.deltaTime;
		}

		// The refill needs Board.SpawnActive, a spawn cell and no token. A level item is tried
		// only while the board is under MaxLevelItems and LastLevelItemTickCount is above 2. If no
		// objective wants one, an ordinary token is spawned instead.
		if (Board.SpawnActive && Spawn && Token == null)
		{
			if (Board.board.Info.MaxLevelItems > Board.board.LevelItemsList.Count && Board.board.LastLevelItemTickCount > 2)
			{
				// SpawnLevelItemMinSpawn is decremented by every SpawnToken during play, so enough
				// ordinary spawns must happen before any level item is allowed.
				if (SpawnLevelitemTickCount <= 0 && Board.board.SpawnLevelItemMinSpawn <= 0 && SpawnTokenLevelItem())
				{
					// Resetting this restarts the gap that must pass above 2 before the next level
					// item.
					Board.board.LastLevelItemTickCount = 0;
					return;
				}
				else
				{
					SpawnToken(true, TipoToken.Token);
				}
			}
			else
			{
				// When level items are capped or too recent, the refill is followed by a
				// board-wide fall check.
				SpawnToken(true, TipoToken.Token);
				Board.board.VerificaQuedas();
			}
		}

		UpdateColors();

		if (Board.EditorMode)
		{
			labelNoSpawnEditor.gameObject.SetActive(NoSpawn);
			labelEmptyEditor.gameObject.SetActive(Emptyatstart);
			EditorLabel.gameObject.SetActive(Locked > 0);
			EditorLabel.text = Locked.ToString();
		}
	}

	/// <summary>
	/// Tokens whose type falls between Heli_Dn and Heli_Up in enum order always count as shown.
	/// Otherwise the cell is hidden when not Visible or when its lock group's key flag is still
	/// set. Example: with Locked 2 and Key2Locked true it returns true; once UnlockLock clears
	/// Key2Locked, only Visible decides.
	/// </summary>
	public bool IsInvisibleOrLocked()
	{
		// If it's the heli, never render invisible
		if (Token != null && Token.Info.TipoToken >= TipoToken.Heli_Dn && Token.Info.TipoToken <= TipoToken.Heli_Up) return false;
		return Visible == false || (Locked == 1 && Board.board.Key1Locked) || (Locked == 2 && Board.board.Key2Locked) || (Locked == 3 && Board.board.Key3Locked) || (Locked == 4 && Board.board.Key4Locked);
	}

	/// <summary>
	/// Copies the tile tint, including the alpha changed by fades, to the small sprites and to the
	/// token's Rock and Key. Because it compares against OldColor, a token spawned later is not
	/// re-tinted here until the tile colour changes again.
	/// </summary>
	private void UpdateColors()
	{
		if (TabSprite.color != OldColor)
		{
			// Atualiza sprites pequeninos tambem
			SpriteTokenGold.color = TabSprite.color;
			SpriteTokenGoldCover.color = TabSprite.color;
			border1Sprite.color = TabSprite.color;
			border2Sprite.color = TabSprite.color;
			border3Sprite.color = TabSprite.color;
			border4Sprite.color = TabSprite.color;
			spriteFocused.color = TabSprite.color;


			if (Token)
			{
				Token.Rock.color = TabSprite.color;
				Token.Key.color = TabSprite.color;
			}

			OldColor = TabSprite.color;
		}
	}

	/// <summary>
	/// Shuffles the shared objectives list so a random objective is tried first, then spawns for
	/// the first unfinished LevelItem objective that still has room once on-board copies, matched
	/// by sprite name, are counted. Example: Qtde 5, QtdeCompleted 3 and 2 on board gives 5, which
	/// is not below 5, so it is skipped; with 1 on board it spawns.
	/// </summary>
	private bool SpawnTokenLevelItem()
	{
		GameUtils.Shuffle(LevelObjectives.instance.Objectives);
		foreach (var _LevelObjective in LevelObjectives.instance.Objectives)
		{
			if (_LevelObjective.ObjectiveType == ObjectiveType.LevelItem && _LevelObjective.ObjectiveItem.QtdeCompleted < _LevelObjective.ObjectiveItem.Qtde)
			{
				int NaTela = 0;
				for (var i = 0; i < Board.board.LevelItemsList.Count; i++)
				{
					var item = Board.board.LevelItemsList[i];
					if (item.ItemSprite.sprite.name == _LevelObjective.ObjectiveItem.Item) NaTela++;
				}

				if (_LevelObjective.ObjectiveItem.QtdeCompleted + NaTela < _LevelObjective.ObjectiveItem.Qtde)
				{
					SpawnToken(true, TipoToken.LevelItem, Board.board.LevelItemSprite(_LevelObjective.ObjectiveItem.Item));
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Hides the focus highlight once the board no longer has a TokenEmFoco.
	/// </summary>
	private void CheckFocoPoder()
	{
		if (!Board.board.TokenEmFoco && spriteFocused.gameObject.activeSelf)
		{
			spriteFocused.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Despawns the current token first, decrements SpawnLevelItemMinSpawn during play (it can go
	/// below zero), marks the cell Visible (still false on the outer ring) and takes a "Token" from
	/// the BoardItems pool. It returns this cell's Token as it stands after the new token's Init.
	/// </summary>
	public Token SpawnToken(bool FadeIn, TipoToken _tipo, Sprite LevelItemSprite = null)
	{
		if (Token) Token.Despawn();
		if (Board.board.isPlaying()) Board.board.SpawnLevelItemMinSpawn--;
		Visible = true;
		Board.board.LastSpawnTickCount = 0;
		var _novoToken = PoolManager.Pools["BoardItems"].Spawn("Token").gameObject;
		_novoToken.GetComponent<Token>().Init(this, FadeIn, _tipo, LevelItemSprite);
		return Token;
	}

	/// <summary>
	/// Resets every per-cell field, because pooled cells are reused. Outside the editor the tile
	/// starts at alpha 0 so FadeIn can reveal it. Example: Linha 13 puts the cell at y 0, and Linha
	/// 0 puts it at 13 * TabHeight.
	/// </summary>
	public void Init(Board _board, int _coluna, int _linha)
	{
		Board = _board;
		Coluna = _coluna;
		Linha = _linha;
		Border1 = string.Empty;
		Border2 = string.Empty;
		// The Border2 setter touches only border1Sprite, so the second slot is hidden here
		// directly.
		border2Sprite.gameObject.SetActive(false);
		Emptyatstart = false;
		GoldTile = 0;
		MetalTile = 0;
		Visible = false;
		NoSpawn = false;
		transform.localPosition = new Vector3(Board.Info.TabWidth * Coluna, Board.Info.TabHeight * (13 - Linha), 1);
		name = "Tab" + Coluna + "_" + Linha;
		if (!Board.board.EditorMode) TabSprite.color = new Color(1f, 1f, 1f, 0f);

		Configure();
	}

	/// <summary>
	/// Runs the plain Init, then overrides the fields from the save. Configure is called again
	/// after Visible becomes true so the markers reflect the saved values.
	/// </summary>
	public void Init(Board _board, BoardTabSave _save)
	{
		Init(_board, _save.Coluna, _save.Linha);
		Emptyatstart = _save.EmptyAtStart;
		GoldTile = _save.TokenSpecial;
		MetalTile = _save.TokenSpecial2;
		if (GoldTile == 2)
		{
			GoldTile = 1;
			MetalTile = 1;
		} //caso dobrado, anula

		Visible = true;
		NoSpawn = _save.NoSpawn;
		Configure();
		// One spawn per recognised saved type. A type matched by none of these checks leaves the
		// cell empty.
		if (_save.TipoToken == TipoToken.LevelItem) SpawnToken(false, TipoToken.LevelItem, Board.board.LevelItemSprite(_save.Token));
		if (_save.TipoToken == TipoToken.Rock) SpawnToken(false, TipoToken.Rock);
		if (_save.TipoToken == TipoToken.Gate) SpawnToken(false, TipoToken.Gate);
		if (_save.TipoToken == TipoToken.Imp) SpawnToken(false, TipoToken.Imp);
		if (_save.TipoToken == TipoToken.PowerUp01) SpawnToken(false, TipoToken.PowerUp01);
		if (_save.TipoToken == TipoToken.PowerUp02) SpawnToken(false, TipoToken.PowerUp02);
		if (_save.TipoToken == TipoToken.PowerUp03A) SpawnToken(false, TipoToken.PowerUp03A);
		if (_save.TipoToken == TipoToken.PowerUp03B) SpawnToken(false, TipoToken.PowerUp03B);
		if (_save.TipoToken == TipoToken.Key1) SpawnToken(false, TipoToken.Key1);
		if (_save.TipoToken == TipoToken.Key2) SpawnToken(false, TipoToken.Key2);
		if (_save.TipoToken == TipoToken.Key3) SpawnToken(false, TipoToken.Key3);
		if (_save.TipoToken == TipoToken.Key4) SpawnToken(false, TipoToken.Key4);
		if (_save.TipoToken == TipoToken.Lock1) SpawnToken(false, TipoToken.Lock1);
		if (_save.TipoToken == TipoToken.Lock2) SpawnToken(false, TipoToken.Lock2);
		if (_save.TipoToken == TipoToken.Lock3) SpawnToken(false, TipoToken.Lock3);
		if (_save.TipoToken == TipoToken.Lock4) SpawnToken(false, TipoToken.Lock4);
		// An ordinary token is spawned and then changed to the saved kind only when no
		// PresoPattern is saved; the PresoPattern case below creates its own token if needed.
		if (_save.TipoToken == TipoToken.Token && _save.PresoPattern == TabObstacle.None)
		{
			SpawnToken(false, TipoToken.Token);
			Token.TrocaTipo(_save.Token);
		}

		//Ambulances, fire and cops
		if (_save.TipoToken >= TipoToken.Ambulance1 && _save.TipoToken <= TipoToken.Cop) SpawnToken(false, _save.TipoToken);


		if (_save.PresoPattern != TabObstacle.None)
		{
			if (Token == null) SpawnToken(false, TipoToken.Token);
			Token.PresoPattern = _save.PresoPattern;
		}
	}

	/// <summary>
	/// Shows each marker only when its count is exactly 1 and the cell is shown.
	/// </summary>
	public void Configure()
	{
		SpriteTokenGold.gameObject.SetActive(GoldTile == 1 && !IsInvisibleOrLocked());
		SpriteTokenGoldCover.gameObject.SetActive(MetalTile == 1 && !IsInvisibleOrLocked());
	}

	/// <summary>
	/// With 2 Yoyo loops the alpha goes 0 to 0.7 over 2 s and back to 0 over another 2 s.
	/// </summary>
	public void GlowGoldTile()
	{
		if (GoldTile > 0)
		{
			SpriteTokenGold.gameObject.SetActive(true);
			SpriteTokenGold.color = new Color(1f, 1f, 1f, 0f);
			DOTween.ToAlpha(() => SpriteTokenGold.color, x => SpriteTokenGold.color = x, 0.7f, 2f).SetLoops(2, LoopType.Yoyo);
		}
	}

	public bool TemTokenNaoPodeCair()
	{
		return Token != null && !Token.PodeCair();
	}

	/// <summary>
	/// Scans from this row up to row 0, this cell included, and the first cell that matches
	/// decides. A hidden or locked cell, a Gate, Imp or Rock, a token that cannot fall or a held
	/// token all mean true. A Blocked token, a falling token or a spawn cell mean false. Reaching
	/// the top also gives false.
	/// </summary>
	public bool PodeReceberEscorrendoLaterais()
	{
		if (!Visible) return false;
		if (Linha > Board.Info.TotalLinhas - 1) return false;

		//Tratamento lock block, key
		for (var L = Linha; L >= 0; L--)
		{
			if (Board.Tabs[Coluna, L].IsInvisibleOrLocked()) return true;
			if (Board.Tabs[Coluna, L].Token)
			{
				// Se o token for Key, Pilar ou segurador, pode receber escorrendo
				if (Board.Tabs[Coluna, L].Token.Info.TipoToken == TipoToken.Gate ||
				    Board.Tabs[Coluna, L].Token.Info.TipoToken == TipoToken.Imp ||
				    Board.Tabs[Coluna, L].Token.Info.TipoToken == TipoToken.Rock
				)
				{
					return true;
				}
			}
			if (Board.Tabs[Coluna, L].Token && Board.Tabs[Coluna, L].Token.Blocked) return false;
			if (Board.Tabs[Coluna, L].TemAlgo() && !Board.Tabs[Coluna, L].Token.Info.PodeCair) return true;
			if (Board.Tabs[Coluna, L].TemAlgo() && Board.Tabs[Coluna, L].Token.TemAlgumaTravaParaCair()) return true;
			if (Board.Tabs[Coluna, L].TemAlgo() && Board.Tabs[Coluna, L].Token.Info.PodeCair) return false;
			if (Board.Tabs[Coluna, L].Spawn) return false;
		}

		return false;
	}

	/// <summary>
	/// Every condition must hold: shown, empty, no Border1, and the fall-block timer expired.
	/// </summary>
	public bool PodeCairAqui()
	{
		var _retorno = Visible;
		_retorno = _retorno && Token == null;
		_retorno = _retorno && Border1 == string.Empty;
		_retorno = _retorno && !TemTokenNaoPodeCair();
		_retorno = _retorno && FallBlockedTickCount <= 0;


		return _retorno;
	}


	/// <summary>
	/// TemAlgo means any token, while TemToken means only the ordinary Token type.
	/// </summary>
	public bool TemAlgo()
	{
		return Token != null;
	}

	public bool TemToken()
	{
		return Token != null && Token.Info.TipoToken == TipoToken.Token;
	}

	public void CheckCombinadosCom()
	{
		if (Token != null && Token.PodeCombinar()) Token.CheckCombinandoCom();
	}

	/// <summary>
	/// Looks only at Visible and ignores the lock group, unlike IsInvisibleOrLocked.
	/// </summary>
	public bool IsBlocked()
	{
		return Visible == false;
	}

	/// <summary>
	/// The screen point's z is the distance from the board camera, and it is reused as the depth
	/// for the interface camera.
	/// </summary>
	public Vector3 PositionCameraInterface()
	{
		// PEGA POSIÇÃO DO TAB EM RELAÇÃO A INTERFACE
		var _wpos = Board.board.BoardCamera.WorldToScreenPoint(transform.position);
		_wpos = LevelInterface.instance.CameraInterface.GetComponent<Camera>().ScreenToWorldPoint(_wpos);
		return _wpos;
	}

	/// <summary>
	/// Checks only the rows above this one (the loop variable shadows the field): any spawn or
	/// hidden cell above gives false.
	/// </summary>
	public bool PodeCairObjetoVerticalmente()
	{
		// Verifica se pode cair token partindo do tab verticalmente, usado para a condição deslizando de todos os tokens
		for (int Linha = this.Linha - 1; Linha >= 0; Linha--)
		{
			if (Board.Tabs[Coluna, Linha].Spawn) return false;
			if (!Board.Tabs[Coluna, Linha].Visible) return false;
		}

		return true;
	}

	public bool TemObjectoPodePular()
	{
		return TemAlgo() && !Token.Info.PodeCair;
	}

	/// <summary>
	/// Rotates only the tile sprite, by -90 degrees about z, so four calls bring it back to the
	/// start.
	/// </summary>
	public void RotacionaDireita()
	{
		TabSprite.transform.eulerAngles = new Vector3(0, 0, TabSprite.transform.eulerAngles.z - 90);
	}

	/// <summary>
	/// The guards run in this order: no token, cooldown, the same non-zero BlockedID, then hidden
	/// or locked.
	/// </summary>
	public bool QuebraSeTiverAlgo(int _BlockedID = 0)
	{
		if (Token == null) return false;
		// JUST HIT THE FUCKING TILE FAST AS HELL. Else, user might have clicked twice the fast on the same rock
		if (NaoPodeChecarQuebraAgora > 0) return false;
		if ((Token != null && Token.BlockedID > 0 && Token.BlockedID == _BlockedID) || IsInvisibleOrLocked()) return false;
		// An imp counts once: like a rock or gate, its tab takes no other hit for a second.
		if (Token && Token.Info.TipoToken == TipoToken.Imp)
		{
			Token.KillImp();
			NaoPodeChecarQuebraAgora = 1;
		}
		if (Token && Token.Info.TipoToken >= TipoToken.Bigrock_01 && Token.Info.TipoToken <= TipoToken.Bigrock_08)
		{
			// Se é o cara de cima...  
			if (Token.tokenname.Contains("_1"))
			{
				switch (Token.Info.TipoToken)
				{
					case TipoToken.Bigrock_01:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_01_2");
						break;
					case TipoToken.Bigrock_02:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_02_2");
						break;
					case TipoToken.Bigrock_03:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_03_2");
						break;
					case TipoToken.Bigrock_04:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_04_2");
						break;
					case TipoToken.Bigrock_05:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_05_2");
						break;
					case TipoToken.Bigrock_06:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_06_2");
						break;
					case TipoToken.Bigrock_07:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_07_2");
						break;
					case TipoToken.Bigrock_08:
						Token.Rock.sprite = Board.board.getTokenSprite("bigrock_08_2");
						break;
					default: throw new ArgumentOutOfRangeException();
				}

				Token.tokenname = Token.Rock.sprite.name;
				Token.Rock.transform.DOKill(true);
				Token.Rock.transform.DOShakeScale(0.1f, 0.1f, 10, 90).SetLoops(2, LoopType.Yoyo);
				PoolManager.Pools["BoardItems"].Spawn("rock_break_big", transform.position, Quaternion.identity);
				MasterAudio.PlaySound("bigrock");
			}
			else
			{
				// SE É O DE BAIXO 
				ScoreEffect.Spawn(200, transform.position);
				PoolManager.Pools["BoardItems"].Spawn("rock_break_big", transform.position, Quaternion.identity);
				if (Token != null && Token.Rock != null)
				{
					Token.Rock.transform.DOKill(true);
					if (Token != null && Token.Rock != null)
					{
						// The token is cleared only when the shake completes, so until then the
						// cell still reports a token.
						Token.Rock.transform.DOShakeScale(0.1f, 0.1f, 10, 90).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
						{
							Token.Despawn();
							NaoPodeChecarQuebraAgora = 1;
							Board.board.UpdateBigRockBorders();
							MasterAudio.PlaySound("bigrock");
							Token = null;
						});
					}
				}
			}

			return true;
		}


		//NORMAL ROCK
		if (Token && Token.Info.TipoToken == TipoToken.Rock)
		{
			MasterAudio.PlaySound("sfx_rock_break");
			if (Token.tokenSprite.sprite.name == "rock_01")
			{
				PoolManager.Pools["BoardItems"].Spawn("rock_break", transform.position, Quaternion.identity);
				Token.tokenSprite.sprite = Board.board.getTokenSprite("rock_02");
			}
			else
			{
				ScoreEffect.Spawn(200, transform.position);
				PoolManager.Pools["BoardItems"].Spawn("rock_break", transform.position, Quaternion.identity);
				Token.Despawn();
				Achievements.GetAchievementSave("achiev_10", 1).PlusOne();
			}

			NaoPodeChecarQuebraAgora = 1;
			return true;
		}

		//NORMAL GATE
		if (Token && Token.Info.TipoToken == TipoToken.Gate)
		{
			ScoreEffect.Spawn(100, transform.position);
			Token.tokenSprite.sortingOrder = 200;
			MasterAudio.PlaySound("sfx_wood_squeak");
			Token.tokenSprite.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
			{
				MasterAudio.PlaySound("sfx_gate_break");
				PoolManager.Pools["BoardItems"].Spawn("gate_break", transform.position, Quaternion.identity);
				Token.Despawn();
			});
			NaoPodeChecarQuebraAgora = 1;
			Achievements.GetAchievementSave("achiev_08", 1).PlusOne();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Removes one layer per call, metal before gold. Example: MetalTile 1 and GoldTile 1 need two
	/// calls.
	/// </summary>
	public void KillSpecialTokenIfPossible(Token _token)
	{
		if (MetalTile > 0)
		{
			KillMetalTile();
			return;
		}

		if (GoldTile > 0)
		{
			KillGoldTile();
			return;
		}
	}

	public void KillMetalTile()
	{
		MetalTile--;
		PoolManager.Pools["BoardItems"].Spawn("GoldTokenFound", transform.position, Quaternion.identity).GetComponent<GoldTokenFound>().SetDestino(true);
		MasterAudio.PlaySound("sfx_metal");
		// In two-player boards, columns above 7 credit MetalPlayer2.
		if (!Board.board.Info.TwoPlayer || Coluna <= 7)
		{
			Board.board.Objectives.Metal.QtdeCompleted += 1;
		}
		else
		{
			Board.board.Objectives.MetalPlayer2.QtdeCompleted += 1;
		}

		Configure();
	}

	/// <summary>
	/// Always ends with GoldTile at 0. Only single-player boards or columns 7 and below credit
	/// GoldTile. Example: level 12, column 3, row 5 records "12_3_5".
	/// </summary>
	public void KillGoldTile()
	{
		GoldTile--;
		CoinBonus.Spawn(50, Board.board.BoardToInterfacePos(transform.position));
		MasterAudio.PlaySound("sfx_gold");
		SpriteTokenGold.gameObject.SetActive(false);
		GoldTile = 0;
		if (!Board.board.Info.TwoPlayer || Coluna <= 7)
		{
			Board.board.Objectives.GoldTile.QtdeCompleted += 1;
		}

		Main.main.player.SaveData.GoldCollected.Add(Main.main.player.SaveData.Level + "_" + Coluna + "_" + Linha);
	}

	/// <summary>
	/// Sets alpha to 0 first so the tween always runs from invisible. The immediate UpdateColors
	/// hides the overlays too, and FixedUpdate carries the fade to them after that.
	/// </summary>
	public void FadeIn(float _delay, float _time = 0.3f)
	{
		TabSprite.color = new Color(TabSprite.color.r, TabSprite.color.g, TabSprite.color.b, 0);
		TabSprite.DOFade(1, _time).SetDelay(_delay);
		if (Token) Token.LevelItemParticle.Play();
		UpdateColors();
	}

	public void FadeOut(float _delay)
	{
		TabSprite.DOFade(0, 0.3f).SetDelay(_delay);
		spriteFocused.gameObject.SetActive(false);
		if (Token) Token.LevelItemParticle.Stop();
		UpdateColors();
	}

	/// <summary>
	/// Only the outer ring is excluded. Example: with 9 columns, columns 0 and 8 can never be made
	/// visible.
	/// </summary>
	public bool CanBeEdited()
	{
		if (Coluna == 0 || Coluna == Board.board.Info.TotalColunas - 1 || Linha == 0 || Linha == Board.board.Info.TotalLinhas - 1) return false;
		return true;
	}

	/// <summary>
	/// Called when the pool hands out this cell. The collider that Unity's OnMouse callbacks need
	/// is enabled only in editor mode.
	/// </summary>
	public void OnSpawned()
	{
		Locked = 0;
		GetComponent<BoxCollider2D>().enabled = Board.board.EditorMode;
		spriteFocused.gameObject.SetActive(false);
		TabSprite.sprite = Board.board.getTokenSprite(Board.board.EditorMode ? "tab_grid" : "tile1");
		border1Sprite.GetComponent<Renderer>().enabled = true;
		border2Sprite.GetComponent<Renderer>().enabled = true;
		border1Sprite.gameObject.SetActive(false);
		border2Sprite.gameObject.SetActive(false);
		border3Sprite.gameObject.SetActive(false);
		border4Sprite.gameObject.SetActive(false);
	}

	public string TileSprite()
	{
		return "tile1";
	}

	// ReSharper disable once UnusedMember.Global
	public void OnMouseEnter()
	{
		// Ignored while the pointer is over UI.
		if (!EventSystem.current.IsPointerOverGameObject())
		{
			if (Board.board.Status == BoardStatus.bsPlaying || Board.EditorMode)
			{
				TabFocused = this;
				spriteFocused.gameObject.SetActive(true);
			}
		}
	}

	public void OnMouseOver()
	{
		if (Board.EditorMode)
		{
			// Held keys are read every frame while hovering, and Q is checked last, so it wins if
			// held with a number.
			if (Input.GetKey(KeyCode.Alpha1)) Locked = 1;
			if (Input.GetKey(KeyCode.Alpha2)) Locked = 2;
			if (Input.GetKey(KeyCode.Alpha3)) Locked = 3;
			if (Input.GetKey(KeyCode.Alpha4)) Locked = 4;
			if (Input.GetKey(KeyCode.Q)) Locked = 0;
		}

		if (!EventSystem.current.IsPointerOverGameObject())
		{
			if (Board.board.Status == BoardStatus.bsPlaying || Board.EditorMode)
			{
				// Takes focus back if another cell took it while the pointer stayed here.
				if (TabFocused != this)
				{
					TabFocused = this;
					spriteFocused.gameObject.SetActive(true);
				}
			}
		}
	}

	public void OnMouseExit()
	{
		// Only the tab that holds focus gives it up on exit.
		if (TabFocused == this)
		{
			TabFocused = null;
		}

		spriteFocused.gameObject.SetActive(false);
	}

	public void OnDespawned()
	{
		if (Token) Token.Despawn();
	}

	internal void UnlockLock()
	{
		int lockDoor = 0;
		// Clears the key flag for a Lock1–4 token on this cell. For any other token lockDoor stays
		// 0, so every cell with Locked 0 is matched below. Token must be non-null.
		if (Token.Info.TipoToken == TipoToken.Lock1)
		{
			Board.board.Key1Locked = false;
			lockDoor = 1;
		}

		if (Token.Info.TipoToken == TipoToken.Lock2)
		{
			Board.board.Key2Locked = false;
			lockDoor = 2;
		}

		if (Token.Info.TipoToken == TipoToken.Lock3)
		{
			Board.board.Key3Locked = false;
			lockDoor = 3;
		}

		if (Token.Info.TipoToken == TipoToken.Lock4)
		{
			Board.board.Key4Locked = false;
			lockDoor = 4;
		}

		MasterAudio.PlaySound("sfx_reveal");
		Board.board.CreateBorders();
		// Fades in every cell of this lock group, and every cell with a border or corner flag,
		// over 2 s, and resets its Coluna and Linha from the array indices.
		for (int Linha = 0; Linha <= Board.board.Info.TotalLinhas - 1; Linha++)
		{
			for (int Coluna = Board.board.Info.TotalColunas - 1; Coluna >= 0; Coluna--)
			{
				if (Board.board.Tabs[Coluna, Linha].Locked == lockDoor ||
				    Board.board.Tabs[Coluna, Linha].Border1 != string.Empty ||
				    Board.board.Tabs[Coluna, Linha].Border2 != string.Empty ||
				    Board.board.Tabs[Coluna, Linha].Quina1 ||
				    Board.board.Tabs[Coluna, Linha].Quina2 ||
				    Board.board.Tabs[Coluna, Linha].Quina3 ||
				    Board.board.Tabs[Coluna, Linha].Quina4
				)
				{
					Board.board.Tabs[Coluna, Linha].FadeIn(0, 2);
					Board.board.Tabs[Coluna, Linha].Coluna = Coluna;
					Board.board.Tabs[Coluna, Linha].Linha = Linha;
				}
			}
		}

		// The lock token fades over the same 2 s that KillTokenIn waits before removing it.
		DOTween.To(() => Token.Alpha, x => Token.Alpha = x, 0, 2);
		Token.LockGlow.gameObject.SetActive(false);
		StartCoroutine(KillTokenIn(2));
	}

	/// <summary>
	/// Token is checked again after Desanexa before Despawn. With SpawnAnother a fresh ordinary
	/// token fills the cell.
	/// </summary>
	public IEnumerator KillTokenIn(float _time, bool SpawnAnother = false)
	{
		yield return new WaitForSeconds(_time);
		if (Token)
		{
			Token.Desanexa();
			if(Token) Token.Despawn();
		}


		if (SpawnAnother) SpawnToken(true, TipoToken.Token);
	}
}
