using System;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

/// <summary>
/// The play board: the grid of tabs built by BoardSaveLoad, the player's touches, gravity and refill,
/// cascades, moves, shuffles, hints and the end of the level. Tokens match, fall and die by
/// themselves; the board tells them where to fall and when to look for lines.
/// Status: bsStarting until StartGame, bsPlaying, bsOutOfMoves while the out-of-moves dialog waits
/// (back to bsPlaying when moves are bought), bsLevelCompleted at the end; bsEditor in the editor.
/// </summary>
public class Board : MonoBehaviour {
	public static Board board;

	[Header("Level")]
	public BoardInfo Info = new BoardInfo { AvailableTokens = new List<string>() };
	public BoardConfiguration Configuration = new BoardConfiguration();
	public BoardObjectives Objectives = new BoardObjectives();
	public BoardLevelItems LevelItems = new BoardLevelItems();
	[NonSerialized] public BoardStatistics Statistics = new BoardStatistics();
	[NonSerialized] public BoardTab[,] Tabs;
	[NonSerialized] public List<Token> TokenList = new List<Token>();
	[NonSerialized] public List<Token> ImpList = new List<Token>();
	[NonSerialized] public List<Token> LevelItemsList = new List<Token>();
	[NonSerialized] public List<Token> TokensSelecionados = new List<Token>();

	[Header("Scene")]
	public Camera BoardCamera;
	public BoardEditor Editor;
	public SpriteRenderer Background;

	[Header("Config")]
	public float AparecendoSpeed = 6;
	// Seconds idle before the hint arrow shows.
	public float TempoDica = 6;
	// Plain tokens spawned between two level items.
	public int ItensMinSpawn = 8;

	[Header("Runtime")]
	public BoardStatus Status = BoardStatus.bsStarting;
	public bool SpawnActive;
	public bool ShowingHelpSwapMode;
	public bool Key1Locked, Key2Locked, Key3Locked, Key4Locked;
	public float ParadoTickCount, LastMovementTickCount, LastSpawnTickCount, LastLevelItemTickCount;
	public float HintTickCount, CheckNoMoreMoves, BonusMultiplierTickCount;
	public int SpawnLevelItemMinSpawn, TotalCurrentWebs, TotalTokensLivres;
	[NonSerialized] public Transform cachedTrasnform;
	[NonSerialized] public BoardTab TabFocused;
	[NonSerialized] public Token TokenMouseOver, TokenEmFoco, TokenSelecionado, TokenTouch1, TokenTouch2, TouchedToken;
	[NonSerialized] public Token Key1, Key2, Key3, Key4, Lock1, Lock2, Lock3, Lock4;

	bool ImpPendente;
	int ImpsMortos;
	static readonly Dictionary<string, Sprite> SpritesCriados = new Dictionary<string, Sprite>();

	public bool EditorMode { get { return Editor != null; } }

	void Awake () {
		board = this;
		cachedTrasnform = transform;
	}

	void Start () {
		if (EditorMode) { Status = BoardStatus.bsEditor; }
	}

	// Level scene, after BoardSaveLoad.Load: doors locked where their lock is, start-empty cells
	// emptied and no line left standing.
	public void StartBoard()
	{
		Status = BoardStatus.bsStarting;
		if (Tabs == null) { return; }
		Key1Locked = Lock1 != null;
		Key2Locked = Lock2 != null;
		Key3Locked = Lock3 != null;
		Key4Locked = Lock4 != null;
		foreach (BoardTab tab in Tabs) {
			if (tab.Emptyatstart && tab.Token && tab.Token.Info.TipoToken == TipoToken.Token && tab.Token.PresoPattern == TabObstacle.None) {
				tab.Token.Despawn();
			}
		}
		if (Info.AvailableTokens.Count > 1) {
			for (int l = 0; l < Info.TotalLinhas; l++) {
				for (int c = 0; c < Info.TotalColunas; c++) {
					Token t = BoardTokenInColunaLinha(c, l);
					if (!t || t.Info.TipoToken != TipoToken.Token || t.PresoPattern != TabObstacle.None) { continue; }
					for (int i = 0; i < 10 && ((Cor(c - 1, l) == t.TokenID && Cor(c - 2, l) == t.TokenID) || (Cor(c, l - 1) == t.TokenID && Cor(c, l - 2) == t.TokenID)); i++) {
						t.TrocaTipo();
					}
				}
			}
		}
		CreateBorders();
	}

	public void StartGame()
	{
		Statistics = new BoardStatistics();
		if (Tabs == null) { return; }
		FadeIn();
		foreach (BoardTab tab in Tabs) { tab.GlowGoldTile(); }
		SpawnActive = true;
		SpawnLevelItemMinSpawn = ItensMinSpawn;
		ImpsMortos = Objectives.Imp.QtdeCompleted;
		ParadoTickCount = 0;
		Status = BoardStatus.bsPlaying;
	}

	// Editor: an empty grid of Info.TotalColunas x Info.TotalLinhas hidden tabs.
	public void NewBoard()
	{
		BoardSaveLoad.ClearCurrentBoard();
		Objectives = new BoardObjectives();
		LevelItems = new BoardLevelItems();
		Key1Locked = Key2Locked = Key3Locked = Key4Locked = false;
		Tabs = new BoardTab[Info.TotalColunas, Info.TotalLinhas];
		for (int c = 0; c < Info.TotalColunas; c++) {
			for (int l = 0; l < Info.TotalLinhas; l++) {
				BoardTab tab = PoolManager.Pools["BoardItems"].Spawn("Tab").GetComponent<BoardTab>();
				tab.transform.parent = transform;
				tab.Init(this, c, l);
				Tabs[c, l] = tab;
			}
		}
		CreateBorders();
	}

	void Update () {
		// In play the cells take no mouse messages (their collider is off): the token under the mouse gives the cell.
		if (!EditorMode) {
			Collider2D sob = isPlaying() && !EventSystem.current.IsPointerOverGameObject() ? Physics2D.OverlapPoint(BoardCamera.ScreenToWorldPoint(Input.mousePosition)) : null;
			Token t = sob ? sob.GetComponent<Token>() : null;
			TabFocused = t ? t.Anexasdoem : null;
		}
		TokenMouseOver = TabFocused && !TabFocused.IsInvisibleOrLocked() ? TabFocused.Token : null;
		TokenEmFoco = isPlaying() && TokenMouseOver && TokenMouseOver.PodeFocar() ? TokenMouseOver : null;

		if (Status == BoardStatus.bsPlaying && LevelInterface.instance && !LevelInterface.instance.Playing && !HaveMovementsAvailable()) {
			Status = BoardStatus.bsOutOfMoves;
		} else if (Status == BoardStatus.bsOutOfMoves && HaveMovementsAvailable()) {
			Status = BoardStatus.bsPlaying;
		}
		if (!isPlaying() || Tabs == null) { return; }

		float dt = Time.deltaTime;
		ParadoTickCount += dt;
		// Nothing counts as still while anything falls, so LevelInterface never judges a moving board.
		LastMovementTickCount = Mathf.Min(LastMovementTickCount + dt, ParadoTickCount);
		LastSpawnTickCount += dt;
		// A spawn cell sets it to 0 when it drops a level item: plain tokens come before the next.
		if (LastLevelItemTickCount == 0) { SpawnLevelItemMinSpawn = ItensMinSpawn; }
		LastLevelItemTickCount += dt;
		HintTickCount += dt;
		CheckNoMoreMoves += dt;
		BonusMultiplierTickCount += dt;
		Statistics.TimePlaying += dt;
		Statistics.Update();

		ControlaToque();
		VerificaQuedas();
		if (ParadoTickCount > 0.2f) { ChecaCombinacoes(); }
		if (ParadoTickCount <= 0.5f || !EstaTudoRealmenteParado()) { return; }

		if (BonusMultiplierTickCount > 0.5f) { Statistics.BonusMultiplier = 1; }
		if (ImpPendente) { CresceImp(); }
		if (Objectives.Completed() && LevelItems.Items.TrueForAll(i => i.QtdeCompleted >= i.Qtde)) {
			LevelCompleted();
			return;
		}
		if (CheckNoMoreMoves > 1) {
			CheckNoMoreMoves = -2;
			if (!TemJogada()) { SemJogadas(); }
		}
		if (HintTickCount > TempoDica && Dialogs.Modals.Count == 0) {
			HintTickCount = 0;
			ShowHint(true);
		}
	}

	// A press on the focused cell is Token.OnTokenTouch; dragging onto a neighbour while held is
	// OnTokenTouchEnter. TokenTouch1/2 keep the two tokens of a swap until it ends.
	void ControlaToque()
	{
		if (TokenSelecionado && !TokenSelecionado.Anexasdoem) { TokenSelecionado = null; }
		if (TokenTouch1 && !TokenTouch1.FazendoSwapCom) { TokenTouch1 = TokenTouch2 = null; }
		if (Input.GetMouseButtonUp(0)) { TouchedToken = null; }
		if (Dialogs.Modals.Count > 0 || (LevelPowerUpBar.instance && LevelPowerUpBar.instance.ActivePowerUp)) { return; }

		Token t = TokenMouseOver;
		bool arrasta = !Input.GetMouseButtonDown(0);
		if (!arrasta) {
			TouchedToken = t;
			HintTickCount = 0;
			if (!t) { TokenSelecionado = null; return; }
		} else if (!Input.GetMouseButton(0) || !t || !TouchedToken || t == TouchedToken || !TokenSelecionado) {
			return;
		}
		Token anterior = TokenSelecionado;
		Token selecionado = anterior;
		if (arrasta) { t.OnTokenTouchEnter(ref selecionado); } else { t.OnTokenTouch(ref selecionado); }
		if (anterior && t.FazendoSwapCom == anterior) {
			TokenTouch1 = anterior;
			TokenTouch2 = t;
			// Only a dragged token stays TouchedToken, where a power-up made by the swap appears.
			if (!arrasta) { TouchedToken = null; }
		}
		TokenSelecionado = selecionado;
	}

	// Gravity, bottom row first: an empty cell takes the nearest falling token above it (only
	// keys and level items fall through hidden cells), else, where BoardTab allows it, a token
	// sliding down from the upper left or right that cannot fall straight.
	public void VerificaQuedas()
	{
		if (Tabs == null || EditorMode) { return; }
		for (int l = Info.TotalLinhas - 1; l >= 0; l--) {
			for (int c = 0; c < Info.TotalColunas; c++) {
				BoardTab tab = Tabs[c, l];
				if (tab.IsInvisibleOrLocked() || !tab.PodeCairAqui()) { continue; }
				Token caindo = TokenQueCaiEm(c, l);
				if (caindo) { caindo.Derruba(c, l); }
			}
		}
	}

	Token TokenQueCaiEm(int c, int l)
	{
		bool pulou = false;
		for (int L = l - 1; L >= 0; L--) {
			BoardTab acima = Tabs[c, L];
			if (acima.IsInvisibleOrLocked()) { pulou = true; continue; }
			if (!acima.Token) { continue; }
			if (acima.Token.PodeCair() && (!pulou || acima.Token.PodePularLinhasEmBranco())) { return acima.Token; }
			break;
		}
		if (!Tabs[c, l].PodeReceberEscorrendoLaterais()) { return null; }
		int primeiro = Random.Range(0, 2) == 0 ? -1 : 1;
		for (int i = 0; i < 2; i++) {
			int dc = i == 0 ? primeiro : -primeiro;
			BoardTab lado = BoardTabinColunaLinha(c + dc, l - 1);
			if (!lado || lado.IsInvisibleOrLocked() || !lado.Token || !lado.Token.PodeCair()) { continue; }
			BoardTab baixo = Tabs[c + dc, l];
			if (baixo.IsInvisibleOrLocked() || !baixo.PodeCairAqui()) { return lado.Token; }
		}
		return null;
	}

	// Cascades: every still token looks for its lines, then each line found is played. A free
	// token leads it: a line of trapped tokens only would crack its webs and ice every frame.
	void ChecaCombinacoes()
	{
		foreach (BoardTab tab in Tabs) {
			if (!tab.IsInvisibleOrLocked()) { tab.CheckCombinadosCom(); }
		}
		foreach (BoardTab tab in Tabs) {
			Token t = tab.Token;
			if (t && !tab.IsInvisibleOrLocked() && t.CombinandoComTotal > 1 && t.PodeCombinar() && t.PresoPattern == TabObstacle.None) { t.FazCombinacao(); }
		}
	}

	// Called by Token after a swap that made a line.
	public void FezMovimentoValido()
	{
		Statistics.Movements++;
		HintTickCount = 0;
		CheckNoMoreMoves = 0;
		ImpPendente = true;
		if (HintArrow.instance) { HintArrow.instance.Hide(); }
	}

	// Once the board settles after a move: when no imp was hit since the last time, one imp takes
	// a free neighbouring token.
	void CresceImp()
	{
		ImpPendente = false;
		if (Objectives.Imp.QtdeCompleted != ImpsMortos) {
			ImpsMortos = Objectives.Imp.QtdeCompleted;
			return;
		}
		List<Token> imps = ImpList.FindAll(t => t && t.Anexasdoem && !t.Anexasdoem.IsInvisibleOrLocked() && t.CheckGrowImp());
		if (imps.Count == 0) { return; }
		BoardTab de = imps[Random.Range(0, imps.Count)].Anexasdoem;
		List<Token> alvos = new List<Token>();
		for (int dc = -1; dc <= 1; dc++) {
			for (int dl = -1; dl <= 1; dl++) {
				if (BoardTokenInColunaLinhaGrowImp(de.Coluna + dc, de.Linha + dl)) { alvos.Add(Tabs[de.Coluna + dc, de.Linha + dl].Token); }
			}
		}
		if (alvos.Count > 0) { alvos[Random.Range(0, alvos.Count)].GrowImp(); }
	}

	public bool HaveMovementsAvailable()
	{
		return Main.main.player.SaveData.GameMode == GameMode.gmRelaxed || Statistics.Movements < Info.MovementsLimit;
	}

	public bool isPlaying()
	{
		return Status == BoardStatus.bsPlaying;
	}

	public bool EstaTudoRealmenteParado()
	{
		if (Tabs == null) { return false; }
		foreach (BoardTab tab in Tabs) {
			if (tab.IsInvisibleOrLocked()) { continue; }
			Token t = tab.Token;
			if (!t) {
				// An empty cell waits for a spawn or for a token that can fall into it.
				if ((tab.Spawn && SpawnActive) || (tab.PodeCairAqui() && TokenQueCaiEm(tab.Coluna, tab.Linha))) { return false; }
				continue;
			}
			if (t.Morrendo || t.Blocked || t.Aparecendo || t.AnimandoTween || t.EmMovimento > 0 || t.FazendoSwapCom || t.FazendoShuffleCom || !t.NaPosicaoAnexado() || DOTween.IsTweening(t.transform)) {
				return false;
			}
		}
		return true;
	}

	void LevelCompleted()
	{
		Status = BoardStatus.bsLevelCompleted;
		SpawnActive = false;
		TokenSelecionado = TokenTouch1 = TokenTouch2 = null;
		Statistics.MovementsOnLevelCompleted = Statistics.Movements;
		Statistics.MovementsLeftOnLevelCompleted = Mathf.Max(0, Info.MovementsLimit - Statistics.Movements);
		if (HintArrow.instance) { HintArrow.instance.Hide(); }
		Dialogs.ShowDialog(LevelInterface.instance.formLevelCompleted, 1, ShowDialogEffect.Fade);
	}

	// Cheat key "n": every goal met, the level ends.
	public void Skip()
	{
		if (Status != BoardStatus.bsPlaying) { return; }
		foreach (BoardObjective o in new[] { Objectives.Token1, Objectives.Token2, Objectives.Token3, Objectives.Token4, Objectives.Token5, Objectives.GoldTile, Objectives.Gate, Objectives.Web, Objectives.Ice, Objectives.Rock, Objectives.Imp, Objectives.Metal }) {
			o.QtdeCompleted = Mathf.Max(o.QtdeCompleted, o.Qtde);
		}
		foreach (BoardLevelItem item in LevelItems.Items) { item.QtdeCompleted = Mathf.Max(item.QtdeCompleted, item.Qtde); }
		LevelCompleted();
	}

	// --- moves: the search works on a grid of colours, so shuffles can be tried before they are made

	int Cor(int c, int l)
	{
		return Cor(BoardTokenInColunaLinha(c, l));
	}

	static int Cor(Token t)
	{
		return t && t.Info.TipoToken == TipoToken.Token ? t.TokenID : -1;
	}

	// Colour of each plain token (-1 for none); movel: what a swap can move.
	int[,] Cores(out bool[,] movel)
	{
		int[,] cor = new int[Info.TotalColunas, Info.TotalLinhas];
		movel = new bool[Info.TotalColunas, Info.TotalLinhas];
		for (int c = 0; c < Info.TotalColunas; c++) {
			for (int l = 0; l < Info.TotalLinhas; l++) {
				Token t = BoardTokenInColunaLinha(c, l);
				cor[c, l] = Cor(t);
				movel[c, l] = t && t.Info.PodeCair && t.PresoPattern == TabObstacle.None;
			}
		}
		return cor;
	}

	// The other cells of the lines of 3 or more through (x, y), as x * 1000 + y.
	static List<int> Linha(int[,] cor, int x, int y)
	{
		List<int> linha = new List<int>();
		if (cor[x, y] < 0) { return linha; }
		for (int eixo = 0; eixo < 2; eixo++) {
			List<int> run = new List<int>();
			for (int s = -1; s <= 1; s += 2) {
				for (int k = 1; ; k++) {
					int cx = x + (eixo == 0 ? s * k : 0), cy = y + (eixo == 1 ? s * k : 0);
					if (cx < 0 || cy < 0 || cx >= cor.GetLength(0) || cy >= cor.GetLength(1) || cor[cx, cy] != cor[x, y]) { break; }
					run.Add(cx * 1000 + cy);
				}
			}
			if (run.Count >= 2) { linha.AddRange(run); }
		}
		return linha;
	}

	static void Troca(int[,] cor, int c1, int l1, int c2, int l2)
	{
		int id = cor[c1, l1];
		cor[c1, l1] = cor[c2, l2];
		cor[c2, l2] = id;
	}

	// A swap that makes a line: the token at (c, l) moving by (dc, dl) lands in it.
	static bool ProcuraJogada(int[,] cor, bool[,] movel, out int c, out int l, out int dc, out int dl)
	{
		for (c = 0; c < cor.GetLength(0); c++) {
			for (l = 0; l < cor.GetLength(1); l++) {
				for (int d = 0; d < 4; d++) {
					dc = d == 0 ? 1 : d == 1 ? -1 : 0;
					dl = d == 2 ? 1 : d == 3 ? -1 : 0;
					int c2 = c + dc, l2 = l + dl;
					if (!movel[c, l] || c2 < 0 || l2 < 0 || c2 >= cor.GetLength(0) || l2 >= cor.GetLength(1) || !movel[c2, l2]) { continue; }
					Troca(cor, c, l, c2, l2);
					bool faz = Linha(cor, c2, l2).Count > 0;
					Troca(cor, c, l, c2, l2);
					if (faz) { return true; }
				}
			}
		}
		c = l = dc = dl = 0;
		return false;
	}

	// A power-up token on the board is always a move.
	bool TemJogada()
	{
		foreach (BoardTab tab in Tabs) {
			if (tab.Token && !tab.IsInvisibleOrLocked() && tab.Token.Info.TipoToken >= TipoToken.PowerUp01 && tab.Token.Info.TipoToken <= TipoToken.PowerUp03B) { return true; }
		}
		int[,] cor = Cores(out bool[,] movel);
		return ProcuraJogada(cor, movel, out _, out _, out _, out _);
	}

	void SemJogadas()
	{
		FazShuffle(0, Vector3.zero);
		var aviso = LevelInterface.instance ? LevelInterface.instance.labelNoValidMoves : null;
		if (!aviso) { return; }
		aviso.gameObject.SetActive(true);
		aviso.transform.localScale = Vector3.zero;
		aviso.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
		aviso.transform.DOScale(Vector3.zero, 0.5f).SetDelay(2.5f).SetEase(Ease.InBack).OnComplete(() => aviso.gameObject.SetActive(false));
	}

	// Pairs of free plain tokens trade places (Token.FazShuffleCom), so that a move exists after.
	// ParteFixa: the share of them, farthest from Origem (an interface position), that stays put.
	public void FazShuffle(float ParteFixa, Vector3 Origem)
	{
		int[,] cor = Cores(out bool[,] movel);
		List<Token> tokens = new List<Token>();
		foreach (BoardTab tab in Tabs) {
			if (!tab.IsInvisibleOrLocked() && movel[tab.Coluna, tab.Linha] && cor[tab.Coluna, tab.Linha] >= 0 && tab.Token.PodeFocar()) { tokens.Add(tab.Token); }
		}
		Vector3 centro = InterfaceToBoardPos(Origem);
		tokens.Sort((a, b) => Vector3.Distance(a.transform.position, centro).CompareTo(Vector3.Distance(b.transform.position, centro)));
		tokens.RemoveRange(tokens.Count - (int)(tokens.Count * ParteFixa), (int)(tokens.Count * ParteFixa));
		if (tokens.Count < 2) { return; }
		for (int tentativa = 0; tentativa < 20; tentativa++) {
			GameUtils.Shuffle(tokens);
			int[,] teste = (int[,])cor.Clone();
			for (int i = 0; i + 1 < tokens.Count; i += 2) {
				Troca(teste, tokens[i].Anexasdoem.Coluna, tokens[i].Anexasdoem.Linha, tokens[i + 1].Anexasdoem.Coluna, tokens[i + 1].Anexasdoem.Linha);
			}
			if (ProcuraJogada(teste, movel, out _, out _, out _, out _)) { break; }
		}
		for (int i = 0; i + 1 < tokens.Count; i += 2) { tokens[i].FazShuffleCom(tokens[i + 1]); }
		Statistics.Shuffle++;
		CheckNoMoreMoves = 0;
		HintTickCount = 0;
	}

	// SoSeJogadorQuiser: the idle hint follows the player's option; the swap tutorial (false)
	// shows it anyway, and Token.CombinaCom lifts the line's tokens over the help mask.
	public void ShowHint(bool SoSeJogadorQuiser)
	{
		if (Tabs == null || (SoSeJogadorQuiser && !Main.main.player.SaveData.ShowHint)) { return; }
		int[,] cor = Cores(out bool[,] movel);
		if (!ProcuraJogada(cor, movel, out int c, out int l, out int dc, out int dl)) { return; }
		Token t = Tabs[c, l].Token;
		Troca(cor, c, l, c + dc, l + dl);
		List<Token> linha = Linha(cor, c + dc, l + dl).ConvertAll(p => Tabs[p / 1000, p % 1000].Token);
		t.CombinaCom(linha.ToArray());
		HintArrowDirection direcao = dc > 0 ? HintArrowDirection.Right : dc < 0 ? HintArrowDirection.Left : dl > 0 ? HintArrowDirection.Down : HintArrowDirection.Up;
		if (HintArrow.instance) { HintArrow.instance.Show(direcao, t.transform.position.Translate(0, 0, -20)); }
	}

	// --- grid queries

	public BoardTab BoardTabinColunaLinha(int coluna, int linha)
	{
		if (Tabs == null || coluna < 0 || linha < 0 || coluna >= Tabs.GetLength(0) || linha >= Tabs.GetLength(1)) { return null; }
		return Tabs[coluna, linha];
	}

	public Token BoardTokenInColunaLinha(int coluna, int linha)
	{
		return Aberta(coluna, linha) ? Tabs[coluna, linha].Token : null;
	}

	// A plain token an imp can take.
	public bool BoardTokenInColunaLinhaGrowImp(int coluna, int linha)
	{
		Token t = BoardTokenInColunaLinha(coluna, linha);
		return t && t.Info.TipoToken == TipoToken.Token && t.PodeFocar();
	}

	public Token RandomToken()
	{
		return Token.RandomToken();
	}

	public Vector3 BoardToInterfacePos(Vector3 pos)
	{
		if (!LevelInterface.instance) { return pos; }
		return LevelInterface.instance.CameraInterface.ScreenToWorldPoint(BoardCamera.WorldToScreenPoint(pos));
	}

	public Vector3 InterfaceToBoardPos(Vector3 pos)
	{
		if (!LevelInterface.instance) { return pos; }
		return BoardCamera.ScreenToWorldPoint(LevelInterface.instance.CameraInterface.WorldToScreenPoint(pos));
	}

	// Sprites by name from MainConfig; a name it lacks gets a blank sprite of that name, made once.
	public Sprite getTokenSprite(string nome)
	{
		Sprite sprite = Main.main ? Main.main.MainConfig.getSprite(nome) : null;
		if (sprite) { return sprite; }
		nome = nome ?? string.Empty;
		if (!SpritesCriados.TryGetValue(nome, out sprite) || !sprite) {
			sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1f);
			sprite.name = nome;
			SpritesCriados[nome] = sprite;
		}
		return sprite;
	}

	// The editor's item buttons hold the item sprites; placed items must share them.
	public Sprite LevelItemSprite(string item)
	{
		if (EditorLevelItems.instance) {
			Sprite sprite = EditorLevelItems.instance.Sprites.Find(s => s && s.name == item);
			if (sprite) { return sprite; }
		}
		return getTokenSprite(item);
	}

	// --- looks

	public void LoadBackground()
	{
		if (Background) { Background.sprite = getTokenSprite("background_" + Info.Background); }
	}

	public void FadeIn()
	{
		if (Tabs == null) { return; }
		foreach (BoardTab tab in Tabs) { tab.FadeIn((tab.Coluna + tab.Linha) * 0.03f); }
	}

	public void FadeOut()
	{
		SpawnActive = false;
		if (Tabs == null) { return; }
		foreach (BoardTab tab in Tabs) { tab.FadeOut((tab.Coluna + tab.Linha) * 0.02f); }
	}

	// An open cell: on the grid, shown and not behind a locked door.
	bool Aberta(int c, int l)
	{
		BoardTab tab = BoardTabinColunaLinha(c, l);
		return tab && !tab.IsInvisibleOrLocked();
	}

	// Hidden cells next to the open board get its edges: sides b1 (open below), b2 (left),
	// b3 (above), b4 (right); corners Quina1-4 (open only diagonally: down-right, down-left,
	// up-left, up-right). Then the spawn cells: the first open cell of each column, unless NoSpawn.
	public void CreateBorders()
	{
		if (Tabs == null) { return; }
		foreach (BoardTab tab in Tabs) {
			tab.Border1 = string.Empty;
			tab.Border2 = string.Empty;
			tab.border2Sprite.gameObject.SetActive(false);
			tab.border3Sprite.gameObject.SetActive(false);
			tab.border4Sprite.gameObject.SetActive(false);
			tab.Quina1 = tab.Quina2 = tab.Quina3 = tab.Quina4 = false;
			tab.Spawn = false;
		}
		foreach (BoardTab tab in Tabs) {
			if (!tab.IsInvisibleOrLocked()) { continue; }
			int c = tab.Coluna, l = tab.Linha;
			bool baixo = Aberta(c, l + 1), esquerda = Aberta(c - 1, l), cima = Aberta(c, l - 1), direita = Aberta(c + 1, l);
			List<string> lados = new List<string>();
			if (baixo) { lados.Add("b1"); }
			if (esquerda) { lados.Add("b2"); }
			if (cima) { lados.Add("b3"); }
			if (direita) { lados.Add("b4"); }
			for (int i = 0; i < lados.Count; i++) {
				if (i == 0) { tab.Border1 = lados[0]; } else { tab.AddBorder(lados[i]); }
			}
			tab.Quina1 = !baixo && !direita && Aberta(c + 1, l + 1);
			tab.Quina2 = !baixo && !esquerda && Aberta(c - 1, l + 1);
			tab.Quina3 = !cima && !esquerda && Aberta(c - 1, l - 1);
			tab.Quina4 = !cima && !direita && Aberta(c + 1, l - 1);
		}
		for (int c = 0; c < Tabs.GetLength(0); c++) {
			for (int l = 0; l < Tabs.GetLength(1); l++) {
				if (!Aberta(c, l)) { continue; }
				Tabs[c, l].Spawn = !Tabs[c, l].NoSpawn;
				break;
			}
		}
	}

	// A big rock holds its centre token until none of its eight pieces is left.
	public void UpdateBigRockBorders()
	{
		if (Tabs == null) { return; }
		foreach (BoardTab tab in Tabs) {
			if (!tab.Token || tab.Token.PresoPattern != TabObstacle.BigRock) { continue; }
			bool temPedaco = false;
			for (int dc = -1; dc <= 1; dc++) {
				for (int dl = -1; dl <= 1; dl++) {
					BoardTab vizinho = BoardTabinColunaLinha(tab.Coluna + dc, tab.Linha + dl);
					if (vizinho && vizinho.Token && vizinho.Token.Info.TipoToken >= TipoToken.Bigrock_01 && vizinho.Token.Info.TipoToken <= TipoToken.Bigrock_08) { temPedaco = true; }
				}
			}
			if (temPedaco) { continue; }
			tab.Token.PresoPattern = TabObstacle.None;
			Statistics.QuebrouBigRock = true;
			PoolManager.Pools["BoardItems"].Spawn("rock_break_big", tab.transform.position, Quaternion.identity);
		}
	}
}
