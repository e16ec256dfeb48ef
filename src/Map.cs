/*
 * Runs the level-map scene. Start restores the scroll position and then decides which book
 * animations, page-unlock animations, story dialogs and ad prompts to run. Button handlers save
 * progress and load other scenes. Most shared state lives in Main.main.player.SaveData (Level,
 * UnlockedLevel, UnlockedBookPages, PlayerDialog) and in Main.main.BlockedUITickCount, which
 * ShowDialog checks before it opens anything. Coroutines raise that block while they animate and
 * end by calling ShowDialog or ShowBook. FixedUpdate keeps the level label and the saved scroll
 * offset current, so the next Start can restore the offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using I2.Loc;
using System;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UnityEngine.Events;

/// <summary>
/// One entry of a dialog sequence passed to MapDialog.Show; CharAfterReceiveItem defaults to -1 and
/// the three item strings default to empty.
/// </summary>
public class MapDialogInfo
{
    public MapDialogInfo(string _Tag, int _Char, string _FoundItemToChar = "", string _FoundItemToBook = "", string _UnlockItem = "", int _CharAfterReceiveItem = -1)
    {
        Tag = _Tag;
        Char = _Char;
        CharAfterReceiveItem = _CharAfterReceiveItem;
        FoundItemToChar = _FoundItemToChar;
        FoundItemToBook = _FoundItemToBook;
        UnlockItem = _UnlockItem;
    }

    public string Tag;
    public int Char;
    public int CharAfterReceiveItem;
    public string FoundItemToChar;
    public string FoundItemToBook;
    public string UnlockItem;
}

public class Map : MonoBehaviour
{
    public static Map instance = null;

    [Header("Editor")]
    public TextMeshProUGUI labelLevel;
    public RectTransform Content;
    public Dialog formMenu;
    public Dialog formBook;
    public Dialog formDemoEnded;
    public Dialog formGameCompleted;
    public formHelpMap formHelpMap;
    public MapDialog MapDialog;
    public Book Book;
    public CanvasGroup btAchievements;

    [Header("Book")]
    public Image btBook;
    public Image btBookBagBook;
    public Image BookIcon;

    [Header("Editor")]
    public RectTransform btPlay;
    public RectTransform ArrowBook;
    public List<Sprite> IngredientSprites;
    public RectTransform ScrollView;
    bool ShowedDemoMessage;
    bool NeedGlowBook;
    public RectTransform GlowBook;


    private void Awake()
    {
        // Static access point; the most recent Map to run Awake replaces any earlier one.
        instance = this;

        // In demo builds, once UnlockedLevel reaches 16 the play button is hidden and the
        // demo-ended dialog opens at once.
        if (Main.main.MainConfig.Demo && Main.main.player.SaveData.UnlockedLevel >= 16)
        {
            btPlay.gameObject.SetActive(false);
            Dialogs.ShowDialog(formDemoEnded, 0, ShowDialogEffect.Fade);
        }

        btAchievements.gameObject.SetActive(Main.main.MainConfig.UseAchievements);
    }

    public void OnDisable()
    {
    }

    private void Start()
    {
        // Restores the vertical scroll offset that FixedUpdate wrote into save data during the
        // last visit.
        Content.anchoredPosition = new Vector2(0, Main.main.player.SaveData.MapOffSet);
        Book.UpdateBook();

        // ShowDialog returns early while BlockedUITickCount is above zero, so no story dialog can
        // open during this first second.
        Main.main.SetBlockedUITickCount(1.0f);
        // Auto-scrolling to the active level button waits 1.5 s, and only above level 1; -1 keeps
        // FixedUpdate's countdown idle. The direct FixedUpdate call sets the label and starts the
        // countdown before the first physics step.
        NeedFocusButtonTickCount = Main.main.player.SaveData.Level > 1 ? 1.50f : -1.0f;
        FixedUpdate();

        // From level 6 on, the bag-book unlock animation plays once; after it has played, the
        // unlocked state is applied directly.
        if (Main.main.player.SaveData.Level >= 6)
        {
            if (Main.main.player.SaveData.NeedUnlockBagBook)
            {
                StartCoroutine(ShowUnlockBagBook());
            }
            else
            {
                btBook.enabled = false;
                btBookBagBook.gameObject.SetActive(true);
            }
        }

        // Opens the book once if any crystal reached 20 without its book animation; the next loop
        // can still call ShowBook a second time.
        foreach (CrystalSave Crystal in Main.main.player.SaveData.CrystalFoundList)
        {
            if (Crystal.Qtde >= 20 && !Crystal.ShowedBookAnimation)
            {
                ShowBook();
                break;
            }
        }

        // Only entries whose name contains "crystal" and that have unshown quantity trigger the
        // book here.
        foreach (CrystalSave Crystal in Main.main.player.SaveData.CrystalFoundList)
        {
            if (Crystal.QtdeShowedAnimation < Crystal.Qtde && Crystal.Name.Contains("crystal"))
            {
                ShowBook();
                break;
            }
        }

        // The && chain stops at the first check that returns true. Earlier pairs for passed levels
        // are silently unlocked as they are evaluated. Example: at Level 13 with no pages
        // unlocked, pages 1, 2 and 3 are added and page 4 is animated. Story dialogs are scheduled
        // only when no page animation started.
        if (!this.CheckNeedUnlockPage(9, 1) &&
             !this.CheckNeedUnlockPage(10, 2) &&
             !this.CheckNeedUnlockPage(12, 3) &&
             !this.CheckNeedUnlockPage(13, 4) &&
             !this.CheckNeedUnlockPage(14, 5) &&
             !this.CheckNeedUnlockPage(16, 6) &&
             !this.CheckNeedUnlockPage(17, 7) &&
             !this.CheckNeedUnlockPage(18, 8) &&
             !this.CheckNeedUnlockPage(19, 9) &&
             !this.CheckNeedUnlockPage(20, 10)
             )
        {
            StartCoroutine(DelayedShowDialog());
        }

        GlowBook.gameObject.SetActive(NeedGlowBook);

        Main.main.FadeOutBlack();

        // The book button becomes clickable only from UnlockedLevel 6.
        btBook.GetComponent<Button>().interactable = Main.main.player.SaveData.UnlockedLevel >= 6;

        // Without the unlocked game, each map visit counts ShowRemoveAdsCount down, and at zero or
        // below the remove-ads dialog is shown. Otherwise the static NeedShowAd, which keeps its
        // value across scene loads, counts down; it starts at 0, so the first such visit goes 0 →
        // -1, shows an ad and resets the counter to 3.
        if (!Main.main.SaveData.UnlockedGame)
        {
            Main.main.SaveData.ShowRemoveAdsCount--;
            if (Main.main.SaveData.ShowRemoveAdsCount <= 0)
            {
                Dialogs.ShowDialog(Main.main.formRemoveAds, 2.0f, ShowDialogEffect.Fade);
            }
            else
            {
                NeedShowAd--;
                if (NeedShowAd <= 0)
                {
                    NeedShowAd = 3;
                    HeyzapAdsControl.ShowAds();
                    frameRemoveAds.Show();
                }
            }
        }
    }

    /// <summary>
    /// Three attempts one second apart; each attempt returns early while the UI is blocked or a
    /// modal is open, so later attempts can still succeed.
    /// </summary>
    public IEnumerator DelayedShowDialog()
    {
        yield return new WaitForSeconds(1.0f);
        this.ShowDialog();

        yield return new WaitForSeconds(1.0f);
        this.ShowDialog();

        yield return new WaitForSeconds(1.0f);
        this.ShowDialog();
    }

    /// <summary>
    /// Returns true only when it has started the animation for this page.
    /// </summary>
    bool CheckNeedUnlockPage(int Level, int Page)
    {
        if (Main.main.player.SaveData.Level == Level && !Main.main.player.SaveData.UnlockedBookPages.Contains(Page))
        {
            // Odd pages use the left side and even pages the right side of BookPages[(Page-1)/2].
            // Page 3: FloorToInt(2.9)=2, 2/2=1, so BookPages[1].LeftPage. Page 4:
            // FloorToInt(3.9)=3, 3/2=1, so BookPages[1].RightPage.
            StartCoroutine(AnimateNewPage(Page % 2 != 0 ? this.Book.BookPages[Mathf.FloorToInt(Page - 0.10f) / 2].LeftPage.GetComponent<RectTransform>() : this.Book.BookPages[Mathf.FloorToInt(Page - 0.10f) / 2].RightPage.GetComponent<RectTransform>(), Page));
            return true;
        }
        else if (Main.main.player.SaveData.Level >= Level && !Main.main.player.SaveData.UnlockedBookPages.Contains(Page))
        {
            // Pages for levels already passed are recorded without any animation.
            Main.main.player.SaveData.UnlockedBookPages.Add(Page);
        }

        return false;
    }



    /// <summary>
    /// Lifts the page onto MapCanvas, scales it in, then flies it toward the book while it spins,
    /// shrinks and fades. Afterwards the page is put back exactly where it was, recorded as
    /// unlocked, and the book is opened. The 5 s block covers the 4 s of waits.
    /// </summary>
    IEnumerator AnimateNewPage(RectTransform page, int Page)
    {
        Main.main.SetBlockedUITickCount(5.0f);
        this.Book.CheckCrystals(false);
        page.parent.GetComponent<BookPage>().UpdateCrystals();

        // Parent, sibling index and anchored position are saved so the page can be restored inside
        // the book after being reparented.
        Transform OldCanvas = page.parent;
        int OldPosition = page.GetSiblingIndex();
        Vector2 OldAnchoredPosition = page.anchoredPosition;
        MasterAudio.PlaySound("sfx_task_completed");
        page.transform.SetParent(MapCanvas.transform);
        page.anchoredPosition = Page % 2 == 0 ? new Vector2(0.0f, 0.0f) : new Vector2(1055.0f, 133.0f);
        page.transform.localScale = new Vector3(0, 0, 0);
        page.transform.DOScale(new Vector3(0.7f, 0.7f, 0.70f), 2.0f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(2.0f);


        page.DOAnchorPos(Page % 2 == 0 ? new Vector2(-220.0f, -230.0f) : new Vector2(518.0f, -234.0f), 2.0f);
        page.transform.DORotate(new Vector3(-360.0f, 0.0f, 360.0f), 2.0f, RotateMode.FastBeyond360);
        page.transform.DOScale(Vector3.one * 0.1f, 2.0f);
        // The fade starts at 1.6 s so that it ends together with the 2 s move.
        page.GetComponent<CanvasGroup>().DOFade(0.0f, 0.4f).SetDelay(1.6f);
        yield return new WaitForSeconds(2.0f);

        // The page is recorded only here, after both waits; if the scene ends earlier, Start finds
        // it still locked and plays the animation again.
        Main.main.player.SaveData.UnlockedBookPages.Add(Page);

        page.transform.SetParent(OldCanvas);
        page.transform.SetSiblingIndex(OldPosition);
        page.localEulerAngles = Vector3.zero;
        page.transform.localScale = Vector3.one;
        page.GetComponent<CanvasGroup>().alpha = 1.0f;
        page.anchoredPosition = OldAnchoredPosition;

        // Converts the page to a 1-based spread: page 3 gives FloorToInt(1.45)+1=2 and page 4
        // gives FloorToInt(1.95)+1=2, matching BookPages[1].
        Main.main.player.SaveData.ActivePageBook = Mathf.FloorToInt((Page - 0.10f) / 2.0f) + 1;
        this.ShowBook();

        Main.main.Save();
    }

    /// <summary>
    /// The flag is cleared before the first wait, so the animation runs once even if the scene is
    /// left midway. BookIcon fades in, then shrinks and spins away while the bag-book image fades
    /// in; the old book image is disabled when that fade completes.
    /// </summary>
    IEnumerator ShowUnlockBagBook()
    {
        Main.main.SetBlockedUITickCount(5.0f);
        Main.main.player.SaveData.NeedUnlockBagBook = false;

        yield return new WaitForSeconds(1.0f);
        MasterAudio.PlaySound("sfx_task_completed");
        BookIcon.gameObject.SetActive(true);
        BookIcon.color = new Color(1, 1, 1, 0);
        BookIcon.DOFade(1.0f, 0.5f);

        yield return new WaitForSeconds(1.0f);

        btBookBagBook.gameObject.SetActive(true);
        btBookBagBook.color = new Color(1, 1, 1, 0);



        BookIcon.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-200, -250), 1.0f);
        BookIcon.GetComponent<RectTransform>().DOScale(Vector3.zero, 1.0f).SetEase(Ease.InBack);
        BookIcon.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0.0f, 0.0f, -720f), 1.0f, RotateMode.FastBeyond360);

        yield return new WaitForSeconds(1.0f);
        btBookBagBook.DOFade(1.0f, 1.0f).OnComplete(delegate ()
        {
            btBook.enabled = false;
        });
        Main.main.Save();

        // Clears the 5 s block early so the ShowDialog call below is not rejected.
        Main.main.BlockedUITickCount = 0.0f;

        ShowDialog();
    }

    /// <summary>
    /// Seconds left before auto-scrolling to the active level button; zero or below means idle.
    /// </summary>
    public float NeedFocusButtonTickCount = 1.50f;
    void FixedUpdate()
    {
        //Focalizar no botão ou coisa parecida
        if (NeedFocusButtonTickCount > 0.0f && Dialogs.Modals.Count == 0)
        {
            NeedFocusButtonTickCount -= Time.fixedDeltaTime;
            if (NeedFocusButtonTickCount <= 0.0f && MapLevel.ActiveMapLevelButton != null)
            {
                var y = MapLevel.ActiveMapLevelButton.GetComponent<RectTransform>().anchoredPosition.y;
                // Target y is 1354 minus the button's y, clamped to 0..2730: a button at y 500
                // gives 854, and a button at y 2000 gives -646, which becomes 0.
                Content.DOAnchorPos(new Vector2(Content.anchoredPosition.x, Mathf.Clamp(1354.0f - y, 0, 2730.0f)), 2.0f).SetEase(Ease.InOutSine);
                NeedFocusButtonTickCount = 0.0f;
            }
        }

        if (Main.main.player.SaveData.Level > 100) Main.main.player.SaveData.Level = 100;
        labelLevel.text = Main.main.player.SaveData.Level.ToString();
        // Saved on every fixed step, so the scroll position survives any way of leaving the scene.
        Main.main.player.SaveData.MapOffSet = Content.anchoredPosition.y;
    }

    private bool ShowDemoMessage()
    {
        if (Main.main.player.SaveData.Level >= 17)
        {
            LoadingScreen.LoadLevel("demo");
            return true;
        }

        return false;
    }


    public void Play()
    {
        // The paywall path returns before Main.main.Save, so progress is saved only on the normal
        // path.
        if (!Main.main.SaveData.UnlockedGame && Main.main.player.SaveData.Level >= 15)
        {
            LoadingScreen.LoadLevel("paywall");
            return;
        }

        Main.main.Save();
        LoadingScreen.LoadLevel("level");
    }

    public void Menu()
    {
        Dialogs.ShowDialog(formMenu, 0, ShowDialogEffect.Fade);
    }

    public void MainMenu()
    {
        Main.main.Save();
        LoadingScreen.LoadLevel("mainmenu");
    }

    public void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions, 0, ShowDialogEffect.Fade);
    }

    public void QuitGame()
    {
        Dialogs.ShowDialog(Main.main.formQuitGame, 0, ShowDialogEffect.Fade);
    }

    /// <summary>
    /// Clears the glow and kills tweens on the book button. When the help overlay is open, the book
    /// is shown with 1 instead of 0 as the second argument and the help is closed.
    /// </summary>
    public void ShowBook()
    {
        NeedGlowBook = false;
        GlowBook.gameObject.SetActive(false);
        btBook.transform.DOKill();

        if (formHelpMap.gameObject.activeSelf)
        {
            Dialogs.ShowDialog(formBook, 1, ShowDialogEffect.Fade);
            formHelpMap.CloseHelp();
        }
        else
        {
            Dialogs.ShowDialog(formBook, 0, ShowDialogEffect.Fade);
        }
    }

    /// <summary>
    /// True when the tag "dialog"+level is not yet recorded and UnlockedLevel has reached that
    /// level; for example, level 8 checks "dialog8".
    /// </summary>
    bool NeedShowDialog(int _Level)
    {
        return !Main.main.player.SaveData.PlayerDialog.Dialogs.Contains("dialog" + _Level) && Main.main.player.SaveData.UnlockedLevel >= _Level;
    }

    /// <summary>
    /// Every threshold is tested in ascending order and none stops the others, so one call can pass
    /// several sequences to MapDialog.Show. The key checked is the first argument of Show, not the
    /// tags of the entries.
    /// </summary>
    public void ShowDialog()
    {
        if (Main.main.BlockedUITickCount > 0.0f || Dialogs.Modals.Count > 0) return;

        if (NeedShowDialog(1))
            MapDialog.Show("dialog1", new MapDialogInfo[] { new MapDialogInfo("dialog1", 2), new MapDialogInfo("dialog2", 1) });

        if (NeedShowDialog(3))
            MapDialog.Show("dialog3", new MapDialogInfo[] { new MapDialogInfo("dialog3", 3), new MapDialogInfo("dialog4", 1), new MapDialogInfo("dialog5", 3), new MapDialogInfo("dialog6", 3), new MapDialogInfo("dialog7", 1), new MapDialogInfo("dialog8", 3) });

        if (NeedShowDialog(6))
            MapDialog.Show("dialog6", new MapDialogInfo[] { new MapDialogInfo("dialog9", 4), new MapDialogInfo("dialog10", 1), new MapDialogInfo("dialog11", 4), new MapDialogInfo("dialog12", 4) });

        if (NeedShowDialog(8))
            MapDialog.Show("dialog8", new MapDialogInfo[] { new MapDialogInfo("dialog13", 5), new MapDialogInfo("dialog14", 1), new MapDialogInfo("dialog15", 5) }, delegate ()
            {
                ShowAndRasgaBook();
            });

        if (NeedShowDialog(20))
            MapDialog.Show("dialog20", new MapDialogInfo[] { new MapDialogInfo("dialog19", 4), new MapDialogInfo("dialog20", 1) });

        if (NeedShowDialog(21))
            MapDialog.Show("dialog21", new MapDialogInfo[] { new MapDialogInfo("dialog21", 5), new MapDialogInfo("dialog22", 5), new MapDialogInfo("dialog23", 1), new MapDialogInfo("dialog24", 5) });

        if (NeedShowDialog(41))
            MapDialog.Show("dialog41", new MapDialogInfo[] { new MapDialogInfo("dialog25", 2), new MapDialogInfo("dialog26", 1) });

        if (NeedShowDialog(61))
            MapDialog.Show("dialog61", new MapDialogInfo[] { new MapDialogInfo("dialog27", 3), new MapDialogInfo("dialog28", 1) });

        if (NeedShowDialog(81))
            MapDialog.Show("dialog81", new MapDialogInfo[] { new MapDialogInfo("dialog29", 4), new MapDialogInfo("dialog30", 1) });

        if (NeedShowDialog(91))
            MapDialog.Show("dialog91", new MapDialogInfo[] { new MapDialogInfo("dialog31", 3), new MapDialogInfo("dialog32", 3), new MapDialogInfo("dialog33", 1), new MapDialogInfo("dialog34", 3) });

        if (NeedShowDialog(92))
            MapDialog.Show("dialog92", new MapDialogInfo[] { new MapDialogInfo("dialog35", 5), new MapDialogInfo("dialog36", 3), new MapDialogInfo("dialog37", 2), new MapDialogInfo("dialog38", 4), new MapDialogInfo("dialog39", 1) });

        // Needs UnlockedLevel 101, although FixedUpdate caps Level at 100; when this sequence
        // completes, the game-completed dialog opens.
        if (NeedShowDialog(101))
            MapDialog.Show("dialog101", new MapDialogInfo[] { new MapDialogInfo("dialog40", 1), new MapDialogInfo("dialog41", 6), new MapDialogInfo("dialog42", 7), new MapDialogInfo("dialog43", 1), new MapDialogInfo("dialog44", 3), new MapDialogInfo("dialog45", 2), new MapDialogInfo("dialog46", 4), new MapDialogInfo("dialog47", 1) }, delegate () { ShowGameCompleted(); });
    }

    private void ShowGameCompleted()
    {
        Dialogs.ShowDialog(formGameCompleted, 0, ShowDialogEffect.Fade);
    }

    private void ShowAndRasgaBook()
    {
        // The public NeedRasgarBook flag is set before formBook is shown.
        NeedRasgarBook = true;
        Dialogs.ShowDialog(formBook, 1, ShowDialogEffect.Fade);
    }

    public void TerminouRasgarBook()
    {
        // Records BookRasgado and, after 1 s, shows the follow-up sequence without a
        // NeedShowDialog check.
        Main.main.player.SaveData.BookRasgado = true;
        DOVirtual.DelayedCall(1.0f, delegate ()
        {
            MapDialog.Show("dialog8_2", new MapDialogInfo[] { new MapDialogInfo("dialog16", 5), new MapDialogInfo("dialog17", 4), new MapDialogInfo("dialog18", 1) });
        });
    }

    public Sprite GetIngredientSprite(string name)
    {
        // Linear search by sprite name that skips null entries; with duplicate names the first
        // match wins, and null is returned when nothing matches.
        foreach (Sprite Spr in IngredientSprites)
        {
            if (Spr != null && Spr.name == name) return Spr;
        }

        return null;
    }

    public void Credits()
    {
        LoadingScreen.LoadLevel("credits");
    }

    public void Achievements()
    {
        Dialogs.ShowDialog(Main.main.formAchievements);
    }

    #region I.A
    public void HideLevelInfo()
    {
        InfoCanvasGroup.gameObject.SetActive(false);
    }

    public void ShowLevelInfo(LevelInfo LevelInfo, Vector3 Position)
    {
        // The completed panel, the locked badge (level above UnlockedLevel) and the click-to-play
        // prompt (the current unlocked level, not yet completed) are toggled independently.
        LevelInfoObject.gameObject.SetActive(LevelInfo.Completed);
        LockedObject.gameObject.SetActive((LevelInfo.Level > Main.main.player.SaveData.UnlockedLevel));
        ClickToPlayObject.gameObject.SetActive(LevelInfo.Level == Main.main.player.SaveData.UnlockedLevel && !LevelInfo.Completed);

        // The localized "level" format string receives the level number wrapped in a white color
        // tag.
        labelLevelInfo.text = string.Format(LocalizationManager.GetTranslation("level"), "<color=white>" + LevelInfo.Level + "</color>");
        labelMovesInfo.text = LevelInfo.Movements.ToString();

        // Alpha is reset to 0 so that every show fades in from transparent.
        InfoCanvasGroup.alpha = 0;
        InfoCanvasGroup.DOFade(1, 0.5f);
        InfoCanvasGroup.gameObject.SetActive(true);
        // Position is passed with 0, 125, 0 to GameUtils.Translate, and the result becomes the
        // panel's anchored position.
        InfoCanvasGroup.GetComponent<RectTransform>().anchoredPosition = (Vector2)GameUtils.Translate(Position, 0, 125, 0);
    }
    #endregion

    #region map outside UI

    public Camera MapCamera;
    public Canvas MapCanvas;

    public CanvasGroup InfoCanvasGroup;
    public RectTransform LevelInfoObject;
    public RectTransform LockedObject;
    public RectTransform ClickToPlayObject;
    public TextMeshProUGUI labelLevelInfo;
    public TextMeshProUGUI labelMovesInfo;

    public MapLevel ActiveMapLevelButton;

    #endregion

    public bool NeedRasgarBook;

    public frameRemoveAds frameRemoveAds;
    public static int NeedShowAd;
}
