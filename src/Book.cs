/*
 * Runs a UI book of crystal pages whose open page is kept in the save as ActivePageBook, a 1-based
 * index into BookPages shared by paging, CheckAnimateCrystals and the completion coroutine. Each
 * enable picks one of three modes from map and save flags: the RasgaPaginas tearing sequence, the
 * torn book fixed on its saved spread, or normal browsing with prior and next buttons.
 * CheckCrystals then maps earth, air, water and fire to pages 0 to 3, animates newly found
 * crystals there, and flies a completed crystal's amulet onto BookPages[4] once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using DG.Tweening;

public class Book : MonoBehaviour
{
    public RectTransform btPrior;
    public RectTransform btNext;
    public BookPage ActivePage;
    public Image Witch;
    public Image AmuletFire;
    public Image AmuletAir;
    public Image AmuletWater;
    public Image AmuletEarth;
    public Image AmuletFire_LastPage;
    public Image AmuletAir_LastPage;
    public Image AmuletWater_LastPage;
    public Image AmuletEarth_LastPage;
    public Image AmuletAnim;
    /// <summary>
    /// Set in Awake; BookPage reaches back through it to refresh the buttons after its crystal
    /// animation.
    /// </summary>
    public static Book instance;

    [Header("Config")]
    public List<BookPage> BookPages = new List<BookPage>();

    bool ShowingCrystalCompleted = false;

    // Use this for initialization
    private void Awake()
    {
        instance = this;
        Witch.gameObject.SetActive(false);
        AmuletAnim.gameObject.SetActive(false);
    }
    void Start()
    {
    }

    void OnEnable()
    {
        Main.main.player.SaveData.GetCrystalSave("crystal_earth");
        Main.main.player.SaveData.GetCrystalSave("crystal_air");
        Main.main.player.SaveData.GetCrystalSave("crystal_water");
        Main.main.player.SaveData.GetCrystalSave("crystal_fire");


        // Every page starts hidden so each branch below shows only the pages it needs.
        foreach (BookPage bp in BookPages)
        {
            bp.gameObject.SetActive(false);
        }


        // All pages are enabled here because RasgaPaginas tears each of them in turn; it hides the
        // buttons itself once the witch has appeared.
        if (Map.instance.NeedRasgarBook)
        {
            foreach (BookPage bp in BookPages)
            {
                bp.gameObject.SetActive(true);
            }
            CheckCrystals();
            StartCoroutine(RasgaPaginas());
        }
        else if (Main.main.player.SaveData.BookRasgado)
        {
            // ActivePageBook is 1-based, so a saved value of 1 opens BookPages[0].
            ActivePage = BookPages[Main.main.player.SaveData.ActivePageBook - 1];
            ActivePage.gameObject.SetActive(true);
            // Locked halves of this spread show their ripped images, and the buttons stay hidden
            // on the torn book.
            BookPages[Main.main.player.SaveData.ActivePageBook - 1].ShowRasgadoSemAnimacao();
            btPrior.gameObject.SetActive(false);
            btNext.gameObject.SetActive(false);

            CheckCrystals();
        }
        else
        {
            btPrior.gameObject.SetActive(true);
            btNext.gameObject.SetActive(true);
            ActivePage = BookPages[Main.main.player.SaveData.ActivePageBook - 1];
            ActivePage.gameObject.SetActive(false);
            ActivePage = BookPages[Main.main.player.SaveData.ActivePageBook - 1];
            ActivePage.gameObject.SetActive(true);

            CheckCrystals();
        }

        // Runs after every branch; when BookRasgado is set it keeps both buttons hidden whatever
        // the page.
        DisableEnablePriorNextButtons();
    }

    /// <summary>
    /// A crystal at 20 or more with AnimateIfNeeded set plays the completion animation on the first
    /// call and is shown settled on the last page afterwards; any other crystal has both amulet
    /// images hidden and its unanimated crystals played on its page. Passing false sends even
    /// completed crystals down the hiding branch, and names matching none of the four are skipped.
    /// </summary>
    public void CheckCrystals(bool AnimateIfNeeded = true)
    {
        foreach (CrystalSave cs in Main.main.player.SaveData.CrystalFoundList)
        {
            if (cs.Qtde >= 20 && AnimateIfNeeded)
            {
                if (!cs.ShowedBookAnimation)
                {
                    // Set before the coroutine starts, so a later CheckCrystals takes the static
                    // branch instead of replaying it.
                    cs.ShowedBookAnimation = true;
                    if (cs.Name == "crystal_earth")
                    {
                        // CheckAnimateCrystals may switch to this page first; the coroutine then
                        // shows the same page and waits four seconds before the amulet leaves.
                        CheckAnimateCrystals(cs, BookPages[0]);
                        StartCoroutine(CrystalCompletedAnimation(AmuletEarth, AmuletEarth_LastPage, 0));
                    }

                    if (cs.Name == "crystal_air")
                    {
                        CheckAnimateCrystals(cs, BookPages[1]);
                        StartCoroutine(CrystalCompletedAnimation(AmuletAir, AmuletAir_LastPage, 1));
                    }
                    if (cs.Name == "crystal_water")
                    {
                        CheckAnimateCrystals(cs, BookPages[2]);
                        StartCoroutine(CrystalCompletedAnimation(AmuletWater, AmuletWater_LastPage, 2));
                    }
                    if (cs.Name == "crystal_fire")
                    {
                        CheckAnimateCrystals(cs, BookPages[3]);
                        StartCoroutine(CrystalCompletedAnimation(AmuletFire, AmuletFire_LastPage, 3));
                    }
                }
                else
                {
                    if (cs.Name == "crystal_earth")
                    {
                        AmuletEarth_LastPage.gameObject.SetActive(true);
                        AmuletEarth.gameObject.SetActive(false);
                        AmuletEarth.transform.parent.gameObject.SetActive(false);
                        BookPages[0].AnimateCrystalsCompleted();

                        // Endless pulse between scale 1 and 1.1, one second each way.
                        AmuletEarth_LastPage.transform.DOScale(Vector3.one * 1.1f, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                    }

                    if (cs.Name == "crystal_air")
                    {
                        AmuletAir_LastPage.gameObject.SetActive(true);
                        AmuletAir.gameObject.SetActive(false);
                        AmuletAir.transform.parent.gameObject.SetActive(false);
                        BookPages[1].AnimateCrystalsCompleted();

                        AmuletAir_LastPage.transform.DOScale(Vector3.one * 1.1f, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

                    }
                    if (cs.Name == "crystal_water")
                    {
                        AmuletWater_LastPage.gameObject.SetActive(true);
                        AmuletWater.gameObject.SetActive(false);
                        AmuletWater.transform.parent.gameObject.SetActive(false);
                        BookPages[2].AnimateCrystalsCompleted();

                        AmuletWater_LastPage.transform.DOScale(Vector3.one * 1.1f, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                    }
                    if (cs.Name == "crystal_fire")
                    {
                        AmuletFire_LastPage.gameObject.SetActive(true);
                        AmuletFire.gameObject.SetActive(false);
                        AmuletFire.transform.parent.gameObject.SetActive(false);
                        BookPages[3].AnimateCrystalsCompleted();

                        AmuletFire_LastPage.transform.DOScale(Vector3.one * 1.1f, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                    }
                }

            }
            else
            {
                // Reached below 20 crystals, or when AnimateIfNeeded is false.
                if (cs.Name == "crystal_earth")
                {
                    AmuletEarth_LastPage.gameObject.SetActive(false);
                    AmuletEarth.gameObject.SetActive(false);
                    CheckAnimateCrystals(cs, BookPages[0]);
                }

                if (cs.Name == "crystal_air")
                {
                    AmuletAir_LastPage.gameObject.SetActive(false);
                    AmuletAir.gameObject.SetActive(false);
                    CheckAnimateCrystals(cs, BookPages[1]);

                }
                if (cs.Name == "crystal_water")
                {
                    AmuletWater_LastPage.gameObject.SetActive(false);
                    AmuletWater.gameObject.SetActive(false);
                    CheckAnimateCrystals(cs, BookPages[2]);
                }
                if (cs.Name == "crystal_fire")
                {
                    AmuletFire_LastPage.gameObject.SetActive(false);
                    AmuletFire.gameObject.SetActive(false);
                    CheckAnimateCrystals(cs, BookPages[3]);
                }
            }
        }
    }

    /// <summary>
    /// Acts only when the save holds more crystals than have been animated: with Qtde 5 and
    /// QtdeShowedAnimation 3 it shows the page, animates slots 4 and 5 and saves the page's 1-based
    /// index. When several crystals qualify, the last one in CrystalFoundList leaves its page
    /// active.
    /// </summary>
    void CheckAnimateCrystals(CrystalSave crystalSave, BookPage _BookPage)
    {
        if (crystalSave.QtdeShowedAnimation < crystalSave.Qtde)
        {
            ActivePage.gameObject.SetActive(false);
            ActivePage = _BookPage;
            ActivePage.gameObject.SetActive(true);
            StartCoroutine(_BookPage.AnimateNewCrystals());
            Main.main.player.SaveData.ActivePageBook = BookPages.IndexOf(_BookPage) + 1;
        }
    }

    /// <summary>
    /// Timeline: one second on the last page, the witch appears as Desintegration tweens from 1 to
    /// 0 over two seconds, every page is torn from last to first, then the witch dissolves back
    /// before the dialog closes and the map is told.
    /// </summary>
    IEnumerator RasgaPaginas()
    {
        ActivePage = BookPages[BookPages.Count - 1];
        ActivePage.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        Witch.gameObject.SetActive(true);
        MasterAudio.PlaySound("sfx_teleport");
        Witch.GetComponent<_2dxFX_DesintegrationFX>().Desintegration = 1;

        DOTween.To(() => { return Witch.GetComponent<_2dxFX_DesintegrationFX>().Desintegration; }, x => Witch.GetComponent<_2dxFX_DesintegrationFX>().Desintegration = x, 0, 2);

        yield return new WaitForSeconds(2);

        btPrior.gameObject.SetActive(false);
        btNext.gameObject.SetActive(false);

        // Each page starts tearing 2.5 seconds after the one before: with five pages the delays
        // are 1, 3.5, 6, 8.5 and 11 and the loop leaves 13.5, which is the wait below. Only the
        // page given exactly 1, the last one, runs the ripped-image fade in ArrancaPagina.
        float _Delay = 1;
        for (int k = BookPages.Count - 1; k >= 0; k--)
        {
            BookPage bp = BookPages[k];
            bp.gameObject.SetActive(true);
            bp.ArrancaPaginas(_Delay);

            _Delay += 2.5f;
        }

        yield return new WaitForSeconds(_Delay);

        MasterAudio.PlaySound("sfx_teleport");
        Witch.GetComponent<_2dxFX_DesintegrationFX>().Desintegration = 0;
        DOTween.To(() => { return Witch.GetComponent<_2dxFX_DesintegrationFX>().Desintegration; }, x => Witch.GetComponent<_2dxFX_DesintegrationFX>().Desintegration = x, 1, 2);

        yield return new WaitForSeconds(2);

        Dialogs.CloseDialog(gameObject);

        // Cleared only at the end, since BookPage treats every half as visible while this flag is
        // set.
        Map.instance.NeedRasgarBook = false;
        Map.instance.TerminouRasgarBook();
    }

    /// <summary>
    /// Requests a four-second UI block while the crystal's page is shown, then a copy of the amulet
    /// in AmuletAnim pops out, drifts to anchored position (-15, 325), and three seconds later
    /// flies onto the matching amulet on BookPages[4], where the real image replaces it. The scene
    /// takes about nine seconds.
    /// </summary>
    IEnumerator CrystalCompletedAnimation(Image Crystal, Image CrystalLastPage, int BookPage)
    {
        Main.main.SetBlockedUITickCount(4f);
        ActivePage.gameObject.SetActive(false);
        ActivePage = BookPages[BookPage];
        ActivePage.gameObject.SetActive(true);
        instance.DisableEnablePriorNextButtons();


        yield return new WaitForSeconds(4);

        MasterAudio.PlaySound("sfx_task_completed");
        MasterAudio.PlaySound("sfx_amulet_sparkle");

        ShowingCrystalCompleted = true;
        // The destination amulet is hidden so the flying copy lands in an empty slot until it
        // reappears at the end.
        CrystalLastPage.gameObject.SetActive(false);
        AmuletAnim.gameObject.SetActive(true);
        AmuletAnim.sprite = Crystal.sprite;
        AmuletAnim.transform.localScale = Vector3.one;
        AmuletAnim.SetNativeSize();
        AmuletAnim.transform.position = Crystal.transform.position;
        AmuletAnim.transform.DOScale(Vector3.one * 1.2f, 1).SetEase(Ease.OutBounce);
        AmuletAnim.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-15f, 325), 2).SetDelay(1);
        Crystal.gameObject.SetActive(false);
        Crystal.transform.parent.GetComponent<Image>().DOFade(0, 0.5f);

        yield return new WaitForSeconds(3);

        ActivePage.gameObject.SetActive(false);
        // Index 4 is the fixed page every amulet flies to.
        ActivePage = BookPages[4];
        ActivePage.gameObject.SetActive(true);


        AmuletAnim.transform.DOMove(CrystalLastPage.transform.position, 2);
        AmuletAnim.transform.DOScale(Vector3.one, 2).SetEase(Ease.InBack);
        instance.DisableEnablePriorNextButtons();
        yield return new WaitForSeconds(2);

        MasterAudio.PlaySound("sfx_impact");
        CrystalLastPage.gameObject.SetActive(true);
        AmuletAnim.gameObject.SetActive(false);
        ShowingCrystalCompleted = false;

        // IndexOf gives 4, stored as 5 to keep the save 1-based.
        Main.main.player.SaveData.ActivePageBook = BookPages.IndexOf(ActivePage) + 1;
        ActivePage.AnimateCrystalsCompleted();

        instance.DisableEnablePriorNextButtons();
        CrystalLastPage.transform.DOScale(Vector3.one * 1.1f, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }


    void Update()
    {

    }

    public void UpdateBook()
    {


    }

    /// <summary>
    /// The guard uses the 1-based ActivePageBook as a 0-based index, so it checks the page after
    /// the current one: at 2 it tests BookPages[2], the third page. The page turns only when that
    /// page exists and its left half is unlocked.
    /// </summary>
    public void NextPage()
    {
        if (Main.main.player.SaveData.ActivePageBook < BookPages.Count && BookPages[Main.main.player.SaveData.ActivePageBook].LeftPageActive())
        {
            ActivePage.gameObject.SetActive(false);
            Main.main.player.SaveData.ActivePageBook++;
            ActivePage = BookPages[Main.main.player.SaveData.ActivePageBook - 1];
            ActivePage.gameObject.SetActive(true);
        }

        DisableEnablePriorNextButtons();
    }

    public void OnDisable()
    {
        // Started on the Map rather than here, as coroutines on this object stop when it is
        // deactivated.
        Map.instance.StartCoroutine(Map.instance.DelayedShowDialog());
        // A close mid-scene stops CrystalCompletedAnimation: its flying amulet is hidden with it.
        AmuletAnim.gameObject.SetActive(false);
    }

    public void PriorPage()
    {
        if (Main.main.player.SaveData.ActivePageBook > 1)
        {
            ActivePage.gameObject.SetActive(false);
            Main.main.player.SaveData.ActivePageBook--;
            ActivePage = BookPages[Main.main.player.SaveData.ActivePageBook - 1];
            ActivePage.gameObject.SetActive(true);
        }

        DisableEnablePriorNextButtons();
    }

    public void DisableEnablePriorNextButtons()
    {
        // The torn book shows only its active spread, so neither button shows there.
        btPrior.gameObject.SetActive(!Main.main.player.SaveData.BookRasgado && Main.main.player.SaveData.ActivePageBook > 1);
        // Mirrors the NextPage guard so the button shows only when NextPage would turn the page;
        // the bounds test comes first so BookPages is not indexed past its end on the last page.
        btNext.gameObject.SetActive(!Main.main.player.SaveData.BookRasgado && Main.main.player.SaveData.ActivePageBook < BookPages.Count && BookPages[Main.main.player.SaveData.ActivePageBook].LeftPageActive());
    }
}
