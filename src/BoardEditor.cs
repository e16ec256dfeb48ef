/*
 * Runs a level editor that keeps the chosen edit tool in ActiveOperation and, each frame a mouse
 * button is held, applies that tool to the tile under the pointer. The left button places tokens
 * or toggles tile flags, the right button removes them, and every edit pass rebuilds the objective
 * sprites from Board.board.Info.AvailableTokens. A fixed-step pass recounts visible tiles and
 * obstacles from scratch and copies those counts and the level settings into labels, recomputing
 * star thresholds when auto-calculation is on. Saving, loading and stepping between levels go
 * through BoardSaveLoad, keyed by Main.main.player.SaveData.Level and the expert flag, where -1
 * means an unsaved new board. Numeric buttons step settings by sizes chosen by held modifier keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Most members work on the static Board.board, while Start and EditorNew also write through the
/// Board field. EditorNew sets sizes on Board.Info and then loops over Board.board.Info, so both
/// must refer to the same board.
/// </summary>
public class BoardEditor : MonoBehaviour
{

    /// <summary>
    /// Set in Awake. EditorNew, SetAvailableTokens and SaveOk check it before calling
    /// UpdateBoardObjectives.
    /// </summary>
    public static BoardEditor instance = null;

    /// <summary>
    /// Set to true at the end of Start, once a level or a blank board is in place.
    /// </summary>
    public static bool Running;

    /// <summary>
    /// The tool Update applies to the focused tile, chosen by SetOperation from the pressed
    /// button's name. It starts as CreateTab, so a left drag reveals tiles.
    /// </summary>
    public EditorOperation ActiveOperation = EditorOperation.CreateTab;

    public Board Board;

    /// <summary>
    /// SetOperation sets this so the press that picks a tool doesn't also edit a tile. While it is
    /// true, Update skips editing and then clears it at its end.
    /// </summary>
    public bool IgnoreClick = false;

    /// <summary>
    /// The tile handled by the current drag. Update acts only when the focused tile differs from
    /// it, so holding a button over one tile applies the tool once. It goes back to null when no
    /// button is held.
    /// </summary>
    public BoardTab LastTabEdited;

    public BoardTab LastTabFocused;

    public LevelItemsImport LevelItems = new LevelItemsImport();

    /// <summary>
    /// Dialog opened by Load.
    /// </summary>
    public Dialog formLoad;

    /// <summary>
    /// Dialog opened by SaveAs, which is also the path taken by Save and Play when the level has no
    /// number yet.
    /// </summary>
    public Dialog formSave;

    /// <summary>
    /// Mirrors Info.AutoCalculateScore. FixedUpdate overwrites isOn every step, so the board info
    /// holds the real value and AutoCalculateScore(bool) is how the checkbox writes it.
    /// </summary>
    public Toggle cbAutoCalculate;

    /// <summary>
    /// Key1 to Key4 feed SetActiveKeyLock, which stores the inverse of each toggle in
    /// Board.board.Key1Locked to Key4Locked.
    /// </summary>
    public Toggle Key1;

    public Toggle Key2;

    public Toggle Key3;

    public Toggle Key4;

    /// <summary>
    /// FixedUpdate refreshes these labels, except labelLevelName (set in Update),
    /// labelAvailableTokens (set by the token-toggle handlers) and labelLevelSaved (shown by
    /// SaveOk).
    /// </summary>
    [Header("Runtime")]
    public TextMeshProUGUI labelLevelCasualExpert;

    public TextMeshProUGUI labelLevelSaved;

    public TextMeshProUGUI labelLevelName;

    public TextMeshProUGUI labelBackground;

    public TextMeshProUGUI labelSpiders;

    public TextMeshProUGUI labelMaxLevelItems;

    public TextMeshProUGUI labelSpidersMovements;

    public TextMeshProUGUI labelAvailableTokens;

    public TextMeshProUGUI labelSize;

    public TextMeshProUGUI labelMovimentsLimitValue;

    public TextMeshProUGUI labelLevelGold;

    public TextMeshProUGUI labelLevelMetal;

    public TextMeshProUGUI labelLevelWeb;

    public TextMeshProUGUI labelLevelRock;

    public TextMeshProUGUI labelLevelImp;

    public TextMeshProUGUI labelLevelGate;

    public TextMeshProUGUI label1Star;

    public TextMeshProUGUI label2Star;

    public TextMeshProUGUI label3Star;

    public TextMeshProUGUI labelLevelItems;

    /// <summary>
    /// EditorNew hides btNew, btNext and btSave, and Load and SaveOk show them again, so a blank
    /// board has no next or quick-save button until it has a number. Update shows btPrior only
    /// while the saved level is above 1.
    /// </summary>
    public GameObject btNew;

    public GameObject btNext;

    public GameObject btPrior;

    public GameObject btSave;

    /// <summary>
    /// Its Update is called from this component's Update each frame.
    /// </summary>
    public BoardEditorLevelTokens LevelTokens;

    /// <summary>
    /// Panel with one Toggle per token type, where each toggle's GameObject name is the token id
    /// kept in Info.AvailableTokens. A y rotation of -90 (read back as 270) marks the panel as
    /// hidden.
    /// </summary>
    public GameObject AvailableTokens;

	/// <summary>
	/// Sprite that the LevelItem tool passes to SpawnToken.
	/// </summary>
	public Sprite ActiveLevelItem;


    /// <summary>
    /// Registers the singleton and creates the levels folder under the configured save folder if it
    /// is missing, so later saves have a target. It also hides the saved notice until SaveOk shows
    /// it.
    /// </summary>
    public void Awake()
    {
        BoardEditor.instance = this;
        if (!Directory.Exists(Path.Combine(Main.main.MainConfig.SaveFolder, "levels/")))
        {
            Directory.CreateDirectory(Path.Combine(Main.main.MainConfig.SaveFolder, "levels/"));
        }
        this.labelLevelSaved.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds an empty board at 100×100 tile size, then tries the level stored in save data at the
    /// stored difficulty. A stored -1 (new board) is turned into 1 first, so startup always tries a
    /// numbered level. If the load fails, EditorNew makes a blank board instead.
    /// </summary>
    private void Start()
    {
        this.Board.Info.TabWidth = 100;
        this.Board.Info.TabHeight = 100;
        // Turns the token panel edge-on so it starts hidden, at the angle ShowHideAvailableTokens
        // tests for.
        this.AvailableTokens.transform.eulerAngles = new Vector3(0f, -90f, 0f);
        // Fills Info.AvailableTokens from the toggles' initial scene state before any board
        // exists.
        this.SetAvailableTokens();
        this.Board.NewBoard();
        if (Main.main.player.SaveData.Level == -1)
        {
            Main.main.player.SaveData.Level = 1;
        }
        // Load's result decides the fallback: false leads to a blank single-player board.
        if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level, Main.main.player.SaveData.Difficulty == Difficulty.Expert))
        {
            this.EditorNew(false);
        }
        BoardEditor.Running = true;
    }

    /// <summary>
    /// Totals are zeroed and rebuilt on every step instead of being adjusted on each edit, so edit
    /// code never has to keep them in sync. The grid scan counts visible tiles and each obstacle
    /// kind, then the counts, the crystal total and the star thresholds are written to labels.
    /// </summary>
    private void FixedUpdate()
    {
        this.labelLevelCasualExpert.text = Board.board.Info.Expert ? "EXPERT" : "CASUAL";
        this.labelLevelCasualExpert.color = Board.board.Info.Expert ? Color.red : Color.white;
        this.labelBackground.text = Board.board.Info.Background.ToString();
        this.labelSpiders.text = Board.board.Info.Spiders.ToString();
        this.labelMaxLevelItems.text = Board.board.Info.MaxLevelItems.ToString();
        this.labelSpidersMovements.text = "Moves: " + Board.board.Info.SpidersMovements;
        this.labelMovimentsLimitValue.text = Board.board.Info.MovementsLimit.ToString();
        this.cbAutoCalculate.isOn = Board.board.Info.AutoCalculateScore;
        // Bounds of the visible tiles. -1 means none seen yet, so the first visible tile sets all
        // four.
        int minX = -1;
        int minY = -1;
        int maxX = -1;
        int maxY = -1;
        Board.board.Info.TotalGold = 0;
        Board.board.Info.TotalMetal = 0;
        Board.board.Info.TotalWeb = 0;
        Board.board.Info.TotalGate = 0;
        Board.board.Info.TotalImp = 0;
        Board.board.Info.TotalRock = 0;
        Board.board.Info.TotalLevelItems = 0;
        int counter = 0;
        // Scans columns 0 to TotalColunas-2 and rows 0 to TotalLinhas-2. On the 15×12 board from
        // EditorNew that is 14×11 = 154 cells, the same range EditorNew makes visible.
        for (int i = 0; i < Board.board.Info.TotalColunas - 1; i++)
        {
            for (int j = 0; j < Board.board.Info.TotalLinhas - 1; j++)
            {
                // Hidden tiles add nothing to any count, even if they still hold gold, metal or a
                // token.
                if (Board.board.Tabs[i, j].Visible)
                {
                    // Gold and metal count tiles with a non-zero value, not the sum of the values,
                    // so a tile with gold 2 adds 1.
                    if (Board.board.Tabs[i, j].GoldTile > 0)
                    {
                        Board.board.Info.TotalGold++;
                    }
                    if (Board.board.Tabs[i, j].MetalTile > 0)
                    {
                        Board.board.Info.TotalMetal++;
                    }
                    // Web is tested as an obstacle pattern on the token, while gate, imp and rock
                    // are tested as token types. One token can therefore add to the web count and
                    // to one type count.
                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.PresoPattern == TabObstacle.Web)
                    {
                        Board.board.Info.TotalWeb++;
                    }
                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.Gate)
                    {
                        Board.board.Info.TotalGate++;
                    }
                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.Imp)
                    {
                        Board.board.Info.TotalImp++;
                    }
                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.Rock)
                    {
                        Board.board.Info.TotalRock++;
                    }
                    // Every visible tile is counted here, whatever it holds, and shown as the tile
                    // total.
                    counter++;
                    if (minX == -1 || i < minX)
                    {
                        minX = i;
                    }
                    if (minY == -1 || j < minY)
                    {
                        minY = j;
                    }
                    if (maxX == -1 || i > maxX)
                    {
                        maxX = i;
                    }
                    if (maxY == -1 || j > maxY)
                    {
                        maxY = j;
                    }
                }
            }
        }
        // Each editor level-item entry adds both its own quantity and its item's quantity to the
        // crystal total.
        foreach(EditorLevelItem litem in EditorLevelItems.instance.LevelItems)
			Board.board.Info.TotalLevelItems += litem.Qtde + litem.item.Qtde;
 
        this.labelLevelItems.text = "Crystals (" + Board.board.Info.TotalLevelItems + ")";
        this.labelSize.text = counter + " Tiles";
        this.labelLevelGold.text = Board.board.Info.TotalGold.ToString();
        this.labelLevelMetal.text = Board.board.Info.TotalMetal.ToString();
        this.labelLevelWeb.text = Board.board.Info.TotalWeb.ToString();
        this.labelLevelGate.text = Board.board.Info.TotalGate.ToString();
        this.labelLevelImp.text = Board.board.Info.TotalImp.ToString();
        this.labelLevelRock.text = Board.board.Info.TotalRock.ToString();
        // With auto-calculation on, CalculateScore runs before the star labels are read, so they
        // always show fresh values. The star buttons switch it off so that manual values are not
        // recomputed.
        if (Board.board.Info.AutoCalculateScore)
        {
            Board.board.Info.CalculateScore();
        }
        this.label1Star.text = Board.board.Info.Star1Moves.ToString();
        this.label2Star.text = Board.board.Info.Star2Moves.ToString();
        this.label3Star.text = Board.board.Info.Star3Moves.ToString();
    }

    /// <summary>
    /// Each frame, the arrow keys step between levels, the name label and back button are
    /// refreshed, and then the active tool is applied while a mouse button is held. The left button
    /// is checked before the right, and both branches return early.
    /// </summary>
    private void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			this.PriorLevel();
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			this.NextLevel();
		}
		// -1 is shown as "New".
		this.labelLevelName.text = ((Board.board.Info.Level != -1) ? Board.board.Info.Level.ToString() : "New");
		// Hides the back button on level 1 and on a new board (-1).
		this.btPrior.gameObject.SetActive(Main.main.player.SaveData.Level > 1);
		this.LevelTokens.Update();

		// Editing needs a focused tile that reports CanBeEdited. With no focus, nothing is edited
		// and LastTabEdited is left as it was.
		if (!this.IgnoreClick && BoardTab.TabFocused && BoardTab.TabFocused.CanBeEdited())
		{
			if (Input.GetMouseButton(0))
			{
				// Moving onto a new tile edits it, while staying on the same tile does nothing
				// until the pointer leaves it.
				if (this.LastTabEdited != BoardTab.TabFocused)
				{
					this.LastTabEdited = BoardTab.TabFocused;
					switch (this.ActiveOperation)
					{
					// Shows the tile with gold and metal cleared, and removes any token.
					case EditorOperation.CreateTab:
						this.SetLastTabVisible(true);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						break;
					// Places the lowest-numbered key not already on the board. For example, with
					// Key1 and Key2 present it spawns Key3. With all four placed, the tile is
					// still shown and emptied but gets no key.
					case EditorOperation.Key:
						this.SetLastTabVisible(true);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						if (Board.board.Key1 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Key1);
							break;
						}
						if (Board.board.Key2 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Key2);
							break;
						}
						if (Board.board.Key3 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Key3);
							break;
						}
						if (Board.board.Key4 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Key4);
						}
						break;
					// Locks follow the same first-free rule as keys, from Lock1 to Lock4.
					case EditorOperation.Lock:
						this.SetLastTabVisible(true);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						if (Board.board.Lock1 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Lock1);
							break;
						}
						if (Board.board.Lock2 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Lock2);
							break;
						}
						if (Board.board.Lock3 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Lock3);
							break;
						}
						if (Board.board.Lock4 == null)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Lock4);
						}
						break;
					// Switches gold between 1 and 0, and any other value becomes 1 (for example 2
					// becomes 1). Configure then redraws the tile.
					case EditorOperation.Gold:
						if (this.LastTabEdited.GoldTile != 1)
						{
							this.LastTabEdited.GoldTile = 1;
						}
						else
						{
							this.LastTabEdited.GoldTile = 0;
						}
						this.LastTabEdited.Configure();
						break;
					case EditorOperation.Metal:
						if (this.LastTabEdited.MetalTile != 1)
						{
							this.LastTabEdited.MetalTile = 1;
						}
						else
						{
							this.LastTabEdited.MetalTile = 0;
						}
						this.LastTabEdited.Configure();
						break;
					// Obstacle and power-up tools show the tile without clearing gold or metal, so
					// those layers stay under the new token.
					case EditorOperation.Rock:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.Rock);
						break;
					case EditorOperation.Gate:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.Gate);
						break;
					case EditorOperation.PowerUp1:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUp01);
						break;
					case EditorOperation.PowerUp3a:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUp03A);
						break;
					case EditorOperation.PowerUp3b:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUp03B);
						break;
					case EditorOperation.PowerUp2:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUp02);
						break;
					// Level items clear gold and metal first and use ActiveLevelItem as the
					// token's sprite.
					case EditorOperation.LevelItem:
						this.SetLastTabVisible(true);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.LevelItem, this.ActiveLevelItem);
						break;
					case EditorOperation.Imp:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.Imp);
						break;
					// Big rock keeps any existing token and only sets its pattern, spawning a
					// plain token only when the tile is empty. Ice and web replace the token
					// instead.
					case EditorOperation.Bigrock:
						this.SetLastTabVisible(false);
						if (!this.LastTabEdited.Token)
						{
							this.LastTabEdited.SpawnToken(false, TipoToken.Token);
						}
						this.LastTabEdited.Token.PresoPattern = TabObstacle.BigRock;
						break;
					case EditorOperation.Ice:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.Token);
						this.LastTabEdited.Token.PresoPattern = TabObstacle.Ice;
						break;
					// The flag tools toggle their flag only on visible tiles and never change
					// visibility or the token.
					case EditorOperation.NoSpawn:
						if (this.LastTabEdited.Visible)
						{
							this.LastTabEdited.NoSpawn = !this.LastTabEdited.NoSpawn;
						}
						break;
					case EditorOperation.EmptyAtStart:
						if (this.LastTabEdited.Visible)
						{
							this.LastTabEdited.Emptyatstart = !this.LastTabEdited.Emptyatstart;
						}
						break;
					case EditorOperation.Web:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.Token);
						this.LastTabEdited.Token.PresoPattern = TabObstacle.Web;
						break;
					case EditorOperation.Token:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.Token);
						break;
					case EditorOperation.PowerUpHammer:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUpHammer);
						break;
					case EditorOperation.PowerUpLightning:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUpLightning);
						break;
					case EditorOperation.PowerUpStake:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUpStake);
						break;
					case EditorOperation.PowerUpTorch:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUpTorch);
						break;
					case EditorOperation.PowerUpWand:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUpWand);
						break;
					case EditorOperation.PowerUpWhirlwind:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						this.LastTabEdited.SpawnToken(false, TipoToken.PowerUpWhirlwind);
						break;
					}
				}
				// Runs on every frame the left button is held, even when the tile did not change.
				this.UpdateBoardObjectives();
				return;
			}
			if (Input.GetMouseButton(1))
			{
				if (this.LastTabEdited != BoardTab.TabFocused)
				{
					this.LastTabEdited = BoardTab.TabFocused;
					switch (this.ActiveOperation)
					{
					// Hides a visible tile and strips its token, gold and metal. Borders are
					// rebuilt only when a tile was actually hidden.
					case EditorOperation.CreateTab:
						if (this.LastTabEdited.Visible)
						{
							this.LastTabEdited.Visible = false;
							if (this.LastTabEdited.Token)
							{
								this.LastTabEdited.Token.Despawn();
							}
							this.LastTabEdited.GoldTile = 0;
							this.LastTabEdited.MetalTile = 0;
							this.LastTabEdited.Configure();
							Board.board.CreateBorders();
						}
						break;
					case EditorOperation.Rock:
					case EditorOperation.Ice:
					case EditorOperation.Imp:
					case EditorOperation.Gate:
					case EditorOperation.PowerUp1:
					case EditorOperation.PowerUp3a:
					case EditorOperation.PowerUp3b:
					case EditorOperation.PowerUp2:
					case EditorOperation.Key:
					case EditorOperation.Lock:
					case EditorOperation.Bigrock:
					case EditorOperation.PowerUpHammer:
					case EditorOperation.PowerUpLightning:
					case EditorOperation.PowerUpStake:
					case EditorOperation.PowerUpTorch:
					case EditorOperation.PowerUpWand:
					case EditorOperation.PowerUpWhirlwind:
						// For the big rock tool, the big rock is undone on the token before the
						// token is despawned like the other tools do.
						if (this.ActiveOperation == EditorOperation.Bigrock && this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.RemoveBigRock();
						}
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						break;
					case EditorOperation.LevelItem:
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						break;
					// The right button always clears gold or metal, unlike the left button's
					// toggle.
					case EditorOperation.Gold:
						this.LastTabEdited.GoldTile = 0;
						this.LastTabEdited.Configure();
						break;
					case EditorOperation.Metal:
						this.LastTabEdited.MetalTile = 0;
						this.LastTabEdited.Configure();
						break;
					// The right button sets the flag to false instead of toggling it, again only
					// on visible tiles.
					case EditorOperation.NoSpawn:
						if (this.LastTabEdited.Visible)
						{
							this.LastTabEdited.NoSpawn = false;
						}
						break;
					case EditorOperation.EmptyAtStart:
						if (this.LastTabEdited.Visible)
						{
							this.LastTabEdited.Emptyatstart = false;
						}
						break;
					// Removing a web also makes a hidden tile visible, which the other removal
					// tools don't do.
					case EditorOperation.Web:
						this.SetLastTabVisible(false);
						if (this.LastTabEdited.Token)
						{
							this.LastTabEdited.Token.Despawn();
						}
						break;
					}
				}
				this.UpdateBoardObjectives();
				return;
			}
			else
			{
				// With no button held the drag ends, so the next press edits a tile again even if
				// it is the same one.
				this.LastTabEdited = null;
			}
		}
		// Reached only on frames where no edit ran, which is where a pending IgnoreClick is
		// cleared.
		this.IgnoreClick = false;
	}


    /// <summary>
    /// Clears the objectives, then fills slots 1 to 5 from the first five available token ids in
    /// list order. With three tokens, Token4 and Token5 get string.Empty, and any token past the
    /// fifth gets no slot.
    /// </summary>
    public void UpdateBoardObjectives()
    {
        Board.board.Objectives.Clear();
        Board.board.Objectives.Token1.spriteId = ((Board.board.Info.AvailableTokens.Count >= 1) ? Board.board.Info.AvailableTokens[0] : string.Empty);
        Board.board.Objectives.Token2.spriteId = ((Board.board.Info.AvailableTokens.Count >= 2) ? Board.board.Info.AvailableTokens[1] : string.Empty);
        Board.board.Objectives.Token3.spriteId = ((Board.board.Info.AvailableTokens.Count >= 3) ? Board.board.Info.AvailableTokens[2] : string.Empty);
        Board.board.Objectives.Token4.spriteId = ((Board.board.Info.AvailableTokens.Count >= 4) ? Board.board.Info.AvailableTokens[3] : string.Empty);
        Board.board.Objectives.Token5.spriteId = ((Board.board.Info.AvailableTokens.Count >= 5) ? Board.board.Info.AvailableTokens[4] : string.Empty);
    }


	/// <summary>
	/// Helper for the tile tools that needs LastTabEdited set. It zeroes gold and metal only when
	/// asked, reconfigures the tile, and shows it if hidden. Borders are rebuilt only when
	/// visibility changes, so repeated edits on a visible tile don't rebuild them.
	/// </summary>
	private void SetLastTabVisible(bool ClearGold = true)
	{
		if (ClearGold)
		{
			this.LastTabEdited.GoldTile = 0;
			this.LastTabEdited.MetalTile = 0;
		}
		this.LastTabEdited.Configure();
		if (!this.LastTabEdited.Visible)
		{
			this.LastTabEdited.Visible = true;
			Board.board.CreateBorders();
		}
	}


	/// <summary>
	/// Resets to a blank board with level -1 in both board info and save data, so the next Save or
	/// Play goes through the save dialog. Two-player mode widens the board from 15 to 17 columns
	/// and moves it left from x -450 to -530. Column, row and tile sizes are set before NewBoard
	/// runs.
	/// </summary>
	public void EditorNew(bool TwoPlayerMode = false)
	{
		Board.board.transform.localPosition = new Vector3(TwoPlayerMode ? -530f : -450f, Board.board.transform.localPosition.y, Board.board.transform.localPosition.z);

		this.Board.Info.TotalColunas = (TwoPlayerMode ? 17 : 15); 
		this.Board.Info.TwoPlayer = TwoPlayerMode;
		this.Board.Info.TotalLinhas = 12;
		this.Board.Info.TabWidth = 65;
		this.Board.Info.TabHeight = 65;
		// These buttons stay hidden until Load or SaveOk shows them.
		this.btNext.gameObject.SetActive(false);
		this.btSave.gameObject.SetActive(false);
		this.btNew.gameObject.SetActive(false);
		this.Board.NewBoard();
		Board.board.Info.Level = -1;
		Main.main.player.SaveData.Level = -1;
		// Makes the scanned range visible: 14×11 cells in single-player and 16×11 in two-player.
		for (int i = 0; i < Board.board.Info.TotalColunas - 1; i++)
		{
			for (int j = 0; j < Board.board.Info.TotalLinhas - 1; j++)
			{
				Board.board.Tabs[i, j].Visible = true;
			}
		}
		if (BoardEditor.instance)
		{
			BoardEditor.instance.UpdateBoardObjectives();
		}
		// Borders are built once, after every cell has been shown.
		Board.board.CreateBorders();
	}

    


	/// <summary>
	/// Event-trigger handler that picks the tool from the pressed button's GameObject name, so the
	/// names must match the scene buttons exactly. An unknown name keeps the current tool. The
	/// argument is cast to PointerEventData, so it must come from a pointer event.
	/// </summary>
	public void SetOperation(BaseEventData _item)
	{
		PointerEventData item = (PointerEventData)_item;
		if (item.pointerPress.name == "btTab")
		{
			this.ActiveOperation = EditorOperation.CreateTab;
		}
		if (item.pointerPress.name == "btKey")
		{
			this.ActiveOperation = EditorOperation.Key;
		}
		if (item.pointerPress.name == "btLock")
		{
			this.ActiveOperation = EditorOperation.Lock;
		}
		if (item.pointerPress.name == "btGold")
		{
			this.ActiveOperation = EditorOperation.Gold;
		}
		if (item.pointerPress.name == "btMetal")
		{
			this.ActiveOperation = EditorOperation.Metal;
		}
		if (item.pointerPress.name == "btWeb")
		{
			this.ActiveOperation = EditorOperation.Web;
		}
		if (item.pointerPress.name == "btRock")
		{
			this.ActiveOperation = EditorOperation.Rock;
		}
		if (item.pointerPress.name == "btGate")
		{
			this.ActiveOperation = EditorOperation.Gate;
		}
		if (item.pointerPress.name == "btImp")
		{
			this.ActiveOperation = EditorOperation.Imp;
		}
		if (item.pointerPress.name == "btIce")
		{
			this.ActiveOperation = EditorOperation.Ice;
		}
		if (item.pointerPress.name == "btNoSpawn")
		{
			this.ActiveOperation = EditorOperation.NoSpawn;
		}
		if (item.pointerPress.name == "btEmpty")
		{
			this.ActiveOperation = EditorOperation.EmptyAtStart;
		}
		if (item.pointerPress.name == "btToken")
		{
			this.ActiveOperation = EditorOperation.Token;
		}
		if (item.pointerPress.name == "btPowerUp1")
		{
			this.ActiveOperation = EditorOperation.PowerUp1;
		}
		if (item.pointerPress.name == "btPowerUp3a")
		{
			this.ActiveOperation = EditorOperation.PowerUp3a;
		}
		if (item.pointerPress.name == "btPowerUp3b")
		{
			this.ActiveOperation = EditorOperation.PowerUp3b;
		}
		if (item.pointerPress.name == "btPowerUp2")
		{
			this.ActiveOperation = EditorOperation.PowerUp2;
		}
		if (item.pointerPress.name == "btBigRock")
		{
			this.ActiveOperation = EditorOperation.Bigrock;
		}
		if (item.pointerPress.name == "btPowerUpHammer")
		{
			this.ActiveOperation = EditorOperation.PowerUpHammer;
		}
		if (item.pointerPress.name == "btPowerUpLighning")
		{
			this.ActiveOperation = EditorOperation.PowerUpLightning;
		}
		if (item.pointerPress.name == "btPowerUpStake")
		{
			this.ActiveOperation = EditorOperation.PowerUpStake;
		}
		if (item.pointerPress.name == "btPowerUpTorch")
		{
			this.ActiveOperation = EditorOperation.PowerUpTorch;
		}
		if (item.pointerPress.name == "btPowerUpWand")
		{
			this.ActiveOperation = EditorOperation.PowerUpWand;
		}
		if (item.pointerPress.name == "btPowerUpWhirlwind")
		{
			this.ActiveOperation = EditorOperation.PowerUpWhirlwind;
		}

		// Keeps the press that chose the tool from also editing the tile under the pointer.
		this.IgnoreClick = true;
	}
    


    /// <summary>
    /// Chooses the direction from the panel's current y angle. At 270 (the -90 set in Start) it
    /// turns to 0 with an out-bounce over 0.5 s, and at any other angle it turns back to -90. An
    /// angle in the middle of a tween, such as 300, is not 270, so a press during the show
    /// animation hides the panel.
    /// </summary>
    public void ShowHideAvailableTokens()
    {
        if (this.AvailableTokens.transform.eulerAngles.y == 270f)
        {
            this.AvailableTokens.transform.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.Fast).SetEase(Ease.OutBounce);
            return;
        }
        this.AvailableTokens.transform.DOLocalRotate(new Vector3(0f, -90f, 0f), 0.5f, RotateMode.Fast).SetEase(Ease.InBounce);
    }

    /// <summary>
    /// Reverse of SetAvailableTokens: each toggle is set from whether its name is in
    /// Info.AvailableTokens, and the count label is updated. The objectives are not refreshed here.
    /// </summary>
    public void LoadAvailableTokens()
    {
        Toggle[] toggles = this.AvailableTokens.GetComponentsInChildren<Toggle>();
		foreach (Toggle toggle in toggles)
		{
			toggle.isOn = Board.board.Info.AvailableTokens.Contains(toggle.name);
		}
		this.labelAvailableTokens.text = "Available Tokens (" + Board.board.Info.AvailableTokens.Count + ")";
        
    }

    /// <summary>
    /// Rebuilds Info.AvailableTokens from the toggles that are on, in child order. That order
    /// decides which objective slot each token fills in UpdateBoardObjectives.
    /// </summary>
    public void SetAvailableTokens()
    {
        Board.board.Info.AvailableTokens.Clear();
        Toggle[] toggles = this.AvailableTokens.GetComponentsInChildren<Toggle>();
		foreach (Toggle toggle in toggles)
		{
			if (toggle.isOn)
			{
				Board.board.Info.AvailableTokens.Add(toggle.name);
			}
		}
        this.labelAvailableTokens.text = "Available Tokens (" + Board.board.Info.AvailableTokens.Count + ")";
        if (BoardEditor.instance)
        {
            BoardEditor.instance.UpdateBoardObjectives();
        }
    }


    /// <summary>
    /// Refreshes objectives first, then saves a numbered level at once, while a new board (-1)
    /// opens the save dialog instead.
    /// </summary>
    public void Save()
	{
		this.UpdateBoardObjectives();
		if (Board.board.Info.Level != -1)
		{
			this.SaveOk();
			return;
		}
		this.SaveAs();
	}

	public void SaveAs()
	{
		Dialogs.ShowDialog (this.formSave, 0f, ShowDialogEffect.Fade, null);
	}
    
	/// <summary>
	/// Shows the buttons that EditorNew hid as soon as the dialog opens, before any level is
	/// picked.
	/// </summary>
	public void Load()
	{
		this.btNext.gameObject.SetActive(true);
		this.btSave.gameObject.SetActive(true);
		this.btNew.gameObject.SetActive(true);
		Dialogs.ShowDialog (this.formLoad, 0f, ShowDialogEffect.Fade, null);
	}

	/// <summary>
	/// Writes the board through BoardSaveLoad and stores its level in save data, so the editor
	/// reopens on it. The notice scales in over 0.5 s, and a second tween delayed by 1 s scales it
	/// out by about 1.5 s.
	/// </summary>
	public void SaveOk()
	{
		this.btNext.gameObject.SetActive(true);
		this.btSave.gameObject.SetActive(true);
		this.btNew.gameObject.SetActive(true);
		// Save, NextLevel, PriorLevel and Play each check the level is not -1 before calling here.
		Main.main.player.SaveData.Level = Board.board.Info.Level;
		new BoardSaveLoad(Board.board).Save();
		if (BoardEditor.instance)
		{
			BoardEditor.instance.UpdateBoardObjectives();
		}
		this.labelLevelSaved.gameObject.SetActive(true);
		this.labelLevelSaved.text = "Level " + Board.board.Info.Level + " Saved! \n" + (Board.board.Info.Expert ? "EXPERT" : "CASUAL");
		this.labelLevelSaved.transform.localScale = new Vector3(0f, 0f, 1f);
		this.labelLevelSaved.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
		this.labelLevelSaved.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetDelay(1f)
			.SetEase(Ease.InBack);
	}

	/// <summary>
	/// Saves the current level before leaving it. The load waits until the end of the frame so the
	/// cleared board is gone first. A new board (level -1) has no number to save or step from.
	/// </summary>
	public void NextLevel()
	{
		if (Board.board.Info.Level == -1)
		{
			return;
		}
		this.SaveOk();
		BoardSaveLoad.ClearCurrentBoard();
		this.StartCoroutine(this.NextLevelCoroutine());
	}

	/// <summary>
	/// Steps the save-data counter and loads that number at the expert flag the board info holds
	/// after the wait. For example, casual 7 moves to casual 8.
	/// </summary>
	private IEnumerator NextLevelCoroutine()
	{
		yield return new WaitForEndOfFrame();
		if (Board.board.Info.Expert)
		{
			Main.main.player.SaveData.Level++;
			// If no level exists with the next number, the counter is rolled back and the current
			// level is loaded again.
			if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level, true))
			{
				BoardSaveLoad.Load(--Main.main.player.SaveData.Level, true);
			}
		}
		else
		{
			Main.main.player.SaveData.Level++;
			if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level, false))
			{
				BoardSaveLoad.Load(--Main.main.player.SaveData.Level, false);
			}
		}
	}

	/// <summary>
	/// Mirror of NextLevel, stepping down instead of up. It does nothing on a new board.
	/// </summary>
	public void PriorLevel()
	{
		if (Board.board.Info.Level == -1)
		{
			return;
		}
		this.SaveOk();
		BoardSaveLoad.ClearCurrentBoard();
		this.StartCoroutine(this.PriorLevelCoroutine());
	}

	/// <summary>
	/// If the lower number can't be loaded, the counter goes back up and the same level reloads.
	/// For example, from level 1, level 0 is tried and level 1 is loaded again.
	/// </summary>
	private IEnumerator PriorLevelCoroutine()
	{
		yield return new WaitForEndOfFrame();
		if (Board.board.Info.Expert)
		{
			Main.main.player.SaveData.Level--;
			if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level, true))
			{
				BoardSaveLoad.Load(++Main.main.player.SaveData.Level, true);
			}
		}
		else
		{
			Main.main.player.SaveData.Level--;
			if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level, false))
			{
				BoardSaveLoad.Load(++Main.main.player.SaveData.Level, false);
			}
		}
	}

	/// <summary>
	/// Saves, sets the difficulty in save data from the level's expert flag, and switches to the
	/// "level" scene, where save data points at this level. An unnumbered board opens the save
	/// dialog instead of playing.
	/// </summary>
	public void Play()
	{
		if (Board.board.Info.Level == -1)
		{
			this.SaveAs();
			return;
		}
		this.SaveOk();
		Main.main.player.SaveData.Difficulty = (Board.board.Info.Expert ? Difficulty.Expert : Difficulty.Casual);
		SceneManager.LoadScene("level");
	}

	/// <summary>
	/// Cycles the background through 1 to 6, wrapping 6 to 1, and LoadBackground applies the new
	/// value.
	/// </summary>
	public void NextBackground()
	{
		Board.board.Info.Background++;
		if (Board.board.Info.Background > 6)
		{
			Board.board.Info.Background = 1;
		}
		Board.board.LoadBackground();
	}

	/// <summary>
	/// Going down wraps 1 to 6.
	/// </summary>
	public void PriorBackground()
	{
		Board.board.Info.Background--;
		if (Board.board.Info.Background < 1)
		{
			Board.board.Info.Background = 6;
		}
		Board.board.LoadBackground();
	}

	/// <summary>
	/// The step is 100 with Left Alt, else 10 with Left Shift, else 1. Alt wins when both keys are
	/// held.
	/// </summary>
	public void MoreMovimentsLimit()
	{
		Board.board.Info.MovementsLimit += (Input.GetKey(KeyCode.LeftAlt) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 10 : 1));
	}

	/// <summary>
	/// Uses the same steps as MoreMovimentsLimit and clamps at 0, so 5 minus 10 with Shift gives 0.
	/// </summary>
	public void LessMoviments()
	{
		Board.board.Info.MovementsLimit -= (Input.GetKey(KeyCode.LeftAlt) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 10 : 1));
		if (Board.board.Info.MovementsLimit < 0)
		{
			Board.board.Info.MovementsLimit = 0;
		}
	}

	/// <summary>
	/// Uses the same Alt/Shift step sizes as the movement limit.
	/// </summary>
	public void MoreLevelGold()
	{
		Board.board.Info.LevelGold += (Input.GetKey(KeyCode.LeftAlt) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 10 : 1));
	}

	/// <summary>
	/// Clamped at 0, so 30 minus 100 with Alt gives 0.
	/// </summary>
	public void LessLevelGold()
	{
		Board.board.Info.LevelGold -= (Input.GetKey(KeyCode.LeftAlt) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 10 : 1));
		if (Board.board.Info.LevelGold < 0)
		{
			Board.board.Info.LevelGold = 0;
		}
	}

	/// <summary>
	/// Turns every token toggle off, orders the toggles by fresh GUIDs as a random sort key, then
	/// switches the first five on and adds their names in that order. The panel needs at least five
	/// toggles, and any beyond five stay off. Objectives are refreshed from the new list.
	/// </summary>
	public void ShuffleTokens()
	{
		Board.board.Info.AvailableTokens.Clear();
		Toggle[] toggles = this.AvailableTokens.GetComponentsInChildren<Toggle>();
		foreach (Toggle toggle in toggles)
		{
			toggle.isOn = false;
		}
		Toggle[] shuffledToggles = (from n in toggles
		orderby Guid.NewGuid()
		select n).ToArray<Toggle>();
		for (int i = 0; i < 5; i++)
		{
			shuffledToggles[i].isOn = true;
			Board.board.Info.AvailableTokens.Add(shuffledToggles[i].name);
		}
		this.labelAvailableTokens.text = "Available Tokens (" + Board.board.Info.AvailableTokens.Count + ")";
		this.UpdateBoardObjectives();
	}


	/// <summary>
	/// Steps by one with no upper bound, and FixedUpdate shows the new value.
	/// </summary>
	public void MoreSpiders()
	{
		Board.board.Info.Spiders++;
	}

	public void MoreSpidersMovements()
	{
		Board.board.Info.SpidersMovements++;
	}

	/// <summary>
	/// Clamped at 0.
	/// </summary>
	public void LessSpiders()
	{
		Board.board.Info.Spiders--;
		if (Board.board.Info.Spiders < 0)
		{
			Board.board.Info.Spiders = 0;
		}
	}

	/// <summary>
	/// Spider moves never go below 1, while the spider count may reach 0.
	/// </summary>
	public void LessSpidersMovements()
	{
		Board.board.Info.SpidersMovements--;
		if (Board.board.Info.SpidersMovements < 1)
		{
			Board.board.Info.SpidersMovements = 1;
		}
	}


	/// <summary>
	/// Clamped at 0.
	/// </summary>
	public void LessLevelItems()
	{
		Board.board.Info.MaxLevelItems--;
		if (Board.board.Info.MaxLevelItems < 0)
		{
			Board.board.Info.MaxLevelItems = 0;
		}
	}

	public void MoreLevelItems()
	{
		Board.board.Info.MaxLevelItems++;
		if (Board.board.Info.MaxLevelItems < 0)
		{
			Board.board.Info.MaxLevelItems = 0;
		}
	}

	/// <summary>
	/// Bound to the checkbox, and FixedUpdate writes the stored value back into it.
	/// </summary>
	public void AutoCalculateScore(bool _value)
	{
		Board.board.Info.AutoCalculateScore = _value;
	}

	/// <summary>
	/// Switches auto-calculation off so FixedUpdate keeps the manual value. The step is 100 with
	/// Left Ctrl, 1 with Left Shift, 1000 with Left Alt, otherwise 10. The keys are tested in that
	/// order, so Ctrl wins when several are held.
	/// </summary>
	public void Plus1Star()
	{
		Board.board.Info.AutoCalculateScore = false;
		Board.board.Info.Star1Moves += (Input.GetKey(KeyCode.LeftControl) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 1 : (Input.GetKey(KeyCode.LeftAlt) ? 1000 : 10)));
	}

	/// <summary>
	/// Same switch-off and step sizes as Plus1Star, applied to the two-star threshold.
	/// </summary>
	public void Plus2Star()
	{
		Board.board.Info.AutoCalculateScore = false;
		Board.board.Info.Star2Moves += (Input.GetKey(KeyCode.LeftControl) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 1 : (Input.GetKey(KeyCode.LeftAlt) ? 1000 : 10)));
	}

	/// <summary>
	/// Same switch-off and step sizes as Plus1Star, applied to the three-star threshold.
	/// </summary>
	public void Plus3Star()
	{
		Board.board.Info.AutoCalculateScore = false;
		Board.board.Info.Star3Moves += (Input.GetKey(KeyCode.LeftControl) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 1 : (Input.GetKey(KeyCode.LeftAlt) ? 1000 : 10)));
	}

	/// <summary>
	/// Subtracts using the same step sizes as Plus1Star and also switches auto-calculation off.
	/// </summary>
	public void Minus1Star()
	{
		Board.board.Info.AutoCalculateScore = false;
		Board.board.Info.Star1Moves -= (Input.GetKey(KeyCode.LeftControl) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 1 : (Input.GetKey(KeyCode.LeftAlt) ? 1000 : 10)));
	}

	public void Minus2Star()
	{
		Board.board.Info.AutoCalculateScore = false;
		Board.board.Info.Star2Moves -= (Input.GetKey(KeyCode.LeftControl) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 1 : (Input.GetKey(KeyCode.LeftAlt) ? 1000 : 10)));
	}

	public void Minus3Star()
	{
		Board.board.Info.AutoCalculateScore = false;
		Board.board.Info.Star3Moves -= (Input.GetKey(KeyCode.LeftControl) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 1 : (Input.GetKey(KeyCode.LeftAlt) ? 1000 : 10)));
	}

	/// <summary>
	/// A toggle that is on leaves its key unlocked. Borders are rebuilt once, after all four flags
	/// are set.
	/// </summary>
	public void SetActiveKeyLock()
	{
		Board.board.Key1Locked = !this.Key1.isOn;
		Board.board.Key2Locked = !this.Key2.isOn;
		Board.board.Key3Locked = !this.Key3.isOn;
		Board.board.Key4Locked = !this.Key4.isOn;
		Board.board.CreateBorders();
	}


}
