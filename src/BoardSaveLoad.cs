/*
 * Converts a board to and from JSON level files. BoardSaveLoad captures the board's info,
 * configuration, objectives, level items and one BoardTabSave per visible tab, and Save writes
 * them to a padded file name. The static Load reads that same name, either from the save folder in
 * the level editor or from Resources in a build, fills a fresh instance with PopulateObject and
 * copies the settings onto Board.board. FinishLoading then empties the board through
 * ClearCurrentBoard, spawns a full grid of pooled tabs and lets each saved record overwrite the
 * tab at its coordinates, before borders and background are built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
#pragma warning disable CS0618 // Type or member is obsolete
/// <summary>
/// Serialized state of one board tab: its grid position, flags and special tile values, plus the
/// token's kind, sprite name and pattern when the tab holds a token.
/// </summary>
public class BoardTabSave
{
    public int Linha;
    public int Coluna;
    public string Token = string.Empty;
    public bool EmptyAtStart;
#pragma warning restore CS0618 // Type or member is obsolete
    public bool NoSpawn;
    public TabObstacle PresoPattern;
    public TipoToken TipoToken;
    public int TokenSpecial;
    public int TokenSpecial2;
    public int Locked;

    public BoardTabSave()
    {

    }

    /// <summary>
    /// Token stays empty unless the token is a plain Token, or a LevelItem that has an item sprite;
    /// tabs without a token keep the default kind and pattern.
    /// </summary>
    public BoardTabSave(BoardTab _tab)
    {
        Linha = _tab.Linha;
        Coluna = _tab.Coluna;
        NoSpawn = _tab.NoSpawn;
        EmptyAtStart = _tab.Emptyatstart;
        TokenSpecial = _tab.GoldTile;
        TokenSpecial2 = _tab.MetalTile;
        Locked = _tab.Locked;
        if (_tab.Token)
        {

            TipoToken = _tab.Token.Info.TipoToken;
            if (TipoToken == TipoToken.Token)
            {
                Token = _tab.Token.tokenSprite.sprite.name;
            }
            if (TipoToken == TipoToken.LevelItem)
            {
                if (_tab.Token.ItemSprite.sprite)
                    Token = _tab.Token.ItemSprite.sprite.name;
            }
            PresoPattern = _tab.Token.PresoPattern;
        }


    }

    /// <summary>
    /// Writes the saved values back onto a tab that already exists, then passes this record to the
    /// tab's Init together with the board.
    /// </summary>
    public void Load(BoardTab _tab)
    {
        _tab.Linha = Linha;
        _tab.Coluna = Coluna;
        _tab.NoSpawn = NoSpawn;
        _tab.Emptyatstart = EmptyAtStart;
        _tab.Locked = Locked;

        // Outside the editor, gold the player has already collected is not restored. The key is
        // level, column and row joined by underscores, so level 12, column 3, row 5 gives
        // "12_3_5". TokenSpecial is zeroed on this record as well as on the tab.
        if (!Board.board.EditorMode)
        {
            if (TokenSpecial > 0)
                if (Main.main.player.SaveData.GoldCollected.Contains(Main.main.player.SaveData.Level + "_" + Coluna + "_" + Linha))
                    TokenSpecial = 0;
        }

        _tab.GoldTile = TokenSpecial;
        _tab.MetalTile = TokenSpecial2;
        _tab.Init(Board.board, this);
    }
}
#pragma warning disable CS0618 // Type or member is obsolete
/// <summary>
/// Top-level saved level; these public fields are what JsonConvert writes and PopulateObject fills.
/// </summary>
public class BoardSaveLoad
{
    public List<BoardTabSave> BoardTabs;
    public BoardConfiguration Configuration;
    public BoardInfo Info;
    public BoardObjectives Objetives;
    public BoardLevelItems LevelItems;
#pragma warning restore CS0618 // Type or member is obsolete

    /// <summary>
    /// Empty constructor used by Load before PopulateObject fills the fields.
    /// </summary>
    public BoardSaveLoad()
    {

    }

    /// <summary>
    /// Keeps references to the board's settings objects and snapshots only visible tabs; hidden
    /// cells get no record and are rebuilt as default tabs in FinishLoading.
    /// </summary>
    public BoardSaveLoad(Board _board)
    {
        //salva as configuracoes
        Info = _board.Info;
        Configuration = _board.Configuration;
        Objetives = _board.Objectives;
        LevelItems = _board.LevelItems;

        BoardTabs = new List<BoardTabSave>();
        //salva as casas do tabuleiro
        foreach (BoardTab tab in _board.Tabs)
        {
            if (tab.Visible)
            {
                BoardTabs.Add(new BoardTabSave(tab));
            }
        }
    }
    public void Save()
    {
        // Pads the level to three digits and appends e for expert: level 7 gives 007.txt, expert
        // level 42 gives 042e.txt and level 123 gives 123.txt.
        string filePath = Path.Combine(Main.main.MainConfig.SaveFolder, "levels/") + ((Info.Level < 10) ? "00" : (Info.Level < 100) ? "0" : string.Empty) + Info.Level + ((Info.Expert) ? "e" : string.Empty) + ".txt";
        string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(this);
        byte[] bytes = Encoding.UTF8.GetBytes(jsonString);
        File.WriteAllBytes(filePath, bytes);
    }
    public static bool Load(int _level, bool Expert)
    {
        string filePath = string.Empty;
        // The editor reads the .txt from the same folder Save writes to; a build reads a TextAsset
        // from Resources, whose path carries no extension.
        if (Main.main.MainConfig.LevelEditor)
        {
            filePath = Path.Combine(Main.main.MainConfig.SaveFolder, "levels/") + ((_level < 10) ? "00" : (_level < 100) ? "0" : string.Empty) + _level + ((Expert) ? "e" : string.Empty) + ".txt";
        }
        else
        {
            filePath = "Levels/" + ((_level < 10) ? "00" : (_level < 100) ? "0" : string.Empty) + _level + ((Expert) ? "e" : string.Empty);
        }
        // The player's level is set before the read, so it changes even when the file is missing
        // and false is returned.
        Main.main.player.SaveData.Level = _level;
        byte[] bytes = null;
        if (Main.main.MainConfig.LevelEditor)
        {
            if (!File.Exists(filePath))
            {

                return false;
            }
            bytes = File.ReadAllBytes(filePath);
        }
        else
        {
            TextAsset asset = Resources.Load(filePath, typeof(TextAsset)) as TextAsset;
            // A missing resource leaves bytes null, which makes Load return false.
            bytes = asset != null ? asset.bytes : null;
        }
        if (bytes != null)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            BoardSaveLoad _boardSave = new BoardSaveLoad();
#pragma warning restore CS0618 // Type or member is obsolete
            string jsonString = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            // Fields that are absent from the JSON keep their constructed values, which is why
            // LevelItems can be null and is replaced below.
            Newtonsoft.Json.JsonConvert.PopulateObject(jsonString, _boardSave);
            Board.board.Info = _boardSave.Info;
            Board.board.Configuration = _boardSave.Configuration;
            Board.board.Objectives = _boardSave.Objetives;
            Board.board.LevelItems = _boardSave.LevelItems;
            if (Board.board.LevelItems == null)
            {
                Board.board.LevelItems = new BoardLevelItems();
            }
            // The expert flag comes from the caller, not from the file.
            Board.board.Info.Expert = Expert;

            // The board settings are assigned first, so the board already holds this level's Info
            // when tabs, borders and background are rebuilt.
            _boardSave.FinishLoading();
            if (Board.board.EditorMode)
            {
                if (Board.board.Editor)
                {
                    Board.board.Editor.LoadAvailableTokens();
                }
            }
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Needs Info and BoardTabs to be set. The grid is sized columns by rows from Info, and each
    /// saved record must have coordinates inside it or the indexing throws.
    /// </summary>
    public void FinishLoading()
    {
        //limpa o tab e os tokens da board atual
        ClearCurrentBoard();
        //cria a variavel de tabs
        Board.board.Tabs = new BoardTab[Info.TotalColunas, Info.TotalLinhas];
        //cria os tabs
        for (int coluna = 0; coluna <= Info.TotalColunas - 1; coluna++)
        {
            // Each cell first gets a default tab from the BoardItems pool, so cells without a
            // saved record still exist.
            for (int linha = 0; linha <= Info.TotalLinhas - 1; linha++)
            {
                //cria o tab e adiciona o mesmo a array de tabs
                BoardTab _tab = PathologicalGames.PoolManager.Pools["BoardItems"].Spawn("Tab").GetComponent<BoardTab>();
                _tab.transform.parent = Board.board.transform;
                _tab.Init(Board.board, coluna, linha);
                Board.board.Tabs[coluna, linha] = _tab;
            }
        }
        //cria os tokens e cria as imperfeicoes
        foreach (BoardTabSave _tabdata in BoardTabs)
        {
            // Records address the grid as [Coluna, Linha], matching the order in which the array
            // was filled.
            BoardTab _tab = Board.board.Tabs[_tabdata.Coluna, _tabdata.Linha];
            _tabdata.Load(_tab);
        }
        Board.board.CreateBorders();
        Board.board.LoadBackground();

    }

    /// <summary>
    /// Returns every tab and its token to the BoardItems pool, then any tokens left in TokenList,
    /// and empties the token, imp and level item lists; when Tabs is null, as on a first load, the
    /// tab pass is skipped.
    /// </summary>
    public static void ClearCurrentBoard()
    {
        if (Board.board.Tabs != null)
        {
            //destroi todos os tabs e os tokens
            for (int coluna = 0; coluna < Board.board.Tabs.GetLength(0); coluna++)
            {
                for (int linha = 0; linha < Board.board.Tabs.GetLength(1); linha++)
                {

                    BoardTab _tab = Board.board.Tabs[coluna, linha];
                    //limpa o token
                    if (_tab.Token)
                    {
                        // IsSpawned skips tokens already returned to the pool, so a token is not
                        // despawned twice.
                        if (PathologicalGames.PoolManager.Pools["BoardItems"].IsSpawned(_tab.Token.transform))
                        {
                            PathologicalGames.PoolManager.Pools["BoardItems"].Despawn(_tab.Token.transform);
                        }
                    }
                    //limpa o tab
                    PathologicalGames.PoolManager.Pools["BoardItems"].Despawn(_tab.transform);
                }
            }
            // Nulling the grid makes a repeated call skip the tab pass and lets FinishLoading
            // assign a new array.
            Board.board.Tabs = null;
        }
        //garante que limpou todos os tokens da board

        for (int i = 0; i < Board.board.TokenList.Count; i++)
        {
            // This second pass reaches tokens that are listed on the board but did not sit on a
            // tab; tokens despawned above fail IsSpawned and are skipped.
            Token token = Board.board.TokenList[i];
            if (token != null)
            {
                if (PathologicalGames.PoolManager.Pools["BoardItems"].IsSpawned(token.transform))
                {
                    PathologicalGames.PoolManager.Pools["BoardItems"].Despawn(token.transform);
                }
            }
        }

        Board.board.TokenList.Clear();
        Board.board.ImpList.Clear();
        Board.board.LevelItemsList.Clear();
    }
}
#pragma warning restore CS0618 // Type or member is obsolete
