/*
 * Shows one spread of the book: its crystal slots and meter come from the save entry named by
 * Item, its halves are visible only when unlocked, and it runs the tearing, new-crystal and
 * completion animations that Book starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class BookPage : MonoBehaviour
{
    [Header("Config")]
    public string Item;
    /// <summary>
    /// Slot i is shown when the save holds more than i crystals, so with Qtde 3 slots 0 to 2 are
    /// visible.
    /// </summary>
    public List<Image> Crystals;
    public Image Fragment;
    public Image Meter;
    public RectTransform LeftPage;
    public RectTransform RightPage;
    public Image RippedLeft;
    public Image RippedRight;
    public int LeftPageNumber;
    public int RightPageNumber;

    [Header("Runtime")]
    public CrystalSave CrystalSave;



    void Start()
    {
        UpdateCrystals();
    }

    public void UpdateCrystals()
    {
        if (Item != string.Empty)
        {
            CrystalSave = Main.main.player.SaveData.GetCrystalSave(Item);
        }

        for (int i = 0; i < Crystals.Count; i++)
        {
            Image crystal = Crystals[i];
            crystal.gameObject.SetActive(CrystalSave.Qtde > i);
        }

        // Twenty crystals fill the meter: Qtde 5 gives 0.25, and Image clamps anything above 1.
        // The first child image, if any, mirrors the fill.
        Meter.fillAmount = CrystalSave.Qtde / 20f;
        if (Meter.transform.childCount > 0)
        {
            Meter.transform.GetChild(0).GetComponent<Image>().fillAmount = Meter.fillAmount;
        }
    }

    void Update()
    {

    }

    public bool LeftPageActive()
    {
        // Every half counts as unlocked while Map.NeedRasgarBook is set or before UnlockedLevel 8;
        // after that only numbers listed in UnlockedBookPages do.
        return Map.instance.NeedRasgarBook || Main.main.player.SaveData.UnlockedLevel < 8 || Main.main.player.SaveData.UnlockedBookPages.Contains(LeftPageNumber);
    }

    bool RightPageActive()
    {
        return Map.instance.NeedRasgarBook || Main.main.player.SaveData.UnlockedLevel < 8 || Main.main.player.SaveData.UnlockedBookPages.Contains(RightPageNumber);
    }

    public void OnEnable()
    {
        // Re-evaluated on each enable, so a half unlocked while the page was hidden shows next
        // time.
        LeftPage.gameObject.SetActive(LeftPageActive());
        RightPage.gameObject.SetActive(RightPageActive());
    }


    public void ArrancaPaginas(float Delay = 1)
    {
        StartCoroutine(ArrancaPagina(Delay));
    }

    /// <summary>
    /// Only the call with Delay exactly 1, the first page Book tears, fades and stretches its
    /// ripped images in. Each call then wobbles both halves and, after 0.6 seconds, stretches them
    /// and slides them 1000 units outward.
    /// </summary>
    IEnumerator ArrancaPagina(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        if (Delay == 1)
        {
            RippedLeft.color = new Color(1, 1, 1, 0);
            RippedLeft.gameObject.SetActive(true);
            RippedRight.gameObject.SetActive(true);
            RippedRight.color = new Color(1, 1, 1, 0);

            RippedLeft.DOFade(1, 1).SetDelay(1);
            RippedRight.DOFade(1, 1).SetDelay(1);

            RippedLeft.transform.localScale = new Vector3(0, 1, 1);
            RippedRight.transform.localScale = new Vector3(0, 1, 1);

            RippedLeft.transform.DOScale(Vector3.one, 1).SetEase(Ease.InOutBack).SetDelay(1);
            RippedRight.transform.DOScale(Vector3.one, 1).SetEase(Ease.InOutBack).SetDelay(1);
        }

        LeftPage.transform.DOScale(new Vector3(1.2f, 1, 1), 0.3f).SetEase(Ease.InOutBounce).SetLoops(2, LoopType.Yoyo);
        RightPage.transform.DOScale(new Vector3(1.2f, 1, 1), 0.3f).SetEase(Ease.InOutBounce).SetLoops(2, LoopType.Yoyo);

        MasterAudio.PlaySound("paper_pull");
        // Same sound again, delayed half a second.
        MasterAudio.PlaySound("paper_pull", 1f, null, 0.5f);

        yield return new WaitForSeconds(0.6f);
        MasterAudio.PlaySound("rip_paper");
        LeftPage.transform.DOScale(new Vector3(2f, 1, 1), 1).SetEase(Ease.InBounce);

        LeftPage.transform.DOLocalMoveX(-1000, 0.5f).SetEase(Ease.InSine).SetDelay(0.5f).SetRelative();

        RightPage.transform.DOScale(new Vector3(2f, 1, 1), 1).SetEase(Ease.InBounce);
        RightPage.transform.DOLocalMoveX(1000, 0.5f).SetEase(Ease.InSine).SetDelay(0.5f).SetRelative();
        yield return null;
    }

    internal void ShowRasgadoSemAnimacao()
    {
        LeftPage.gameObject.SetActive(LeftPageActive());
        RightPage.gameObject.SetActive(RightPageActive());
        // Each locked half is replaced by its ripped image.
        RippedLeft.gameObject.SetActive(!LeftPageActive());
        RippedRight.gameObject.SetActive(!RightPageActive());
    }

    /// <summary>
    /// Slots past QtdeShowedAnimation start at double scale and transparent, then visible ones fade
    /// in one second apart from 2 seconds: with 3 animated and Qtde 5, slots 4 and 5 fade at 2 and
    /// 3 seconds, settle in scale half a second later, and a hit sound follows one second after
    /// each fade.
    /// </summary>
    public IEnumerator AnimateNewCrystals()
    {
        // A page switched to and away in the same frame has not run Start: take its save entry now.
        UpdateCrystals();
        foreach (Image crystal in Crystals)
        {
            if (CrystalSave.QtdeShowedAnimation < Crystals.IndexOf(crystal) + 1)
            {
                crystal.transform.localScale = Vector3.one * 2f;
                crystal.color = new Color(1, 1, 1, 0);
            }
        }
        yield return new WaitForSeconds(0.5f);
        float Delay = 2f;
        foreach (Image crystal in Crystals)
        {
            if (crystal.gameObject.activeSelf && CrystalSave.QtdeShowedAnimation < Crystals.IndexOf(crystal) + 1)
            {
                crystal.DOFade(1, 1).SetDelay(Delay).OnStart(() =>
                {
                    MasterAudio.PlaySound("blub");
                });
                crystal.transform.DOScale(Vector3.one, 1).SetEase(Ease.InOutBack).SetDelay(Delay + 0.5f);

                MasterAudio.PlaySound("sfx-stone-hit", 1f, null, Delay + 1f);

                Delay++;
            }
            else
            {
                // Already-animated or hidden slots are put back to normal scale and full opacity.
                crystal.transform.localScale = Vector3.one;
                crystal.color = new Color(1, 1, 1, 1);
            }
        }

        // Stored at once, while the tweens still run, so a later call animates only newer
        // crystals.
        CrystalSave.QtdeShowedAnimation = CrystalSave.Qtde;
        Book.instance.DisableEnablePriorNextButtons();

    }

    public void AnimateCrystalsCompleted()
    {
        foreach (Image crystal in Crystals)
        {

            // Endless pulse to 1.2 and back on every slot, shown or not.
            crystal.transform.DOScale(Vector3.one * 1.2f, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }
    }
}
