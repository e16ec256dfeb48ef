/*
 * Runs the remove-ads offer dialog, where the player can buy the "removeads" product, restore an
 * earlier purchase, or decline and get an ad instead. Opening the dialog subscribes to the IAP
 * manager's purchase events and closing it unsubscribes, so results only reach an open dialog. Buy
 * and AlreadyBought both swap the offer panel for an animated "please wait" panel. A success
 * unlocks the game and closes the dialog. A failure shows a message, and StopPleaseWait later
 * fades the offer back in. AnimatingPleaseWait is shared between the label coroutine and the
 * failure handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

using TMPro;
using I2.Loc;

using DG.Tweening;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class formRemoveAds : MonoBehaviour
{
    public Button btRemoveAds;
    public TextMeshProUGUI labelPleaseWait;
    public Button btAlreadyBought;

    public CanvasGroup RemoveAdsCanvasGroup;
    public CanvasGroup PleaseWaitCanvasGroup;

    /// <summary>
    /// Keeps the UpdatePleaseWaitLabel loop running; clearing it lets the coroutine end after its
    /// current four-step cycle.
    /// </summary>
    bool AnimatingPleaseWait = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnEnable()
    {
        // Relative infinite yoyo pulse: a button at scale 1 grows to 1.15 over one second and
        // shrinks back, repeating until OnDisable kills it.
        btRemoveAds.transform.DOScale(Vector3.one * 0.15f, 1f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

        // Paired with the removals in OnDisable so that reopening the dialog never stacks
        // duplicate handlers.
        Main.main.MyIAPManager.OnPurchaseSucceededEvent += OnPurchaseSucceededEvent;
        Main.main.MyIAPManager.OnPurchaseFailedEvent += OnPurchaseFailedEvent;

        // Restore relies on IAppleExtensions in AlreadyBought, so the restore button is offered
        // only for the Apple publishers.
        btAlreadyBought.gameObject.SetActive(Main.main.MainConfig.Publisher == Publisher.iOSFree || Main.main.MainConfig.Publisher == Publisher.iOSFull || Main.main.MainConfig.Publisher == Publisher.MacAppStore);
    }
    public void OnDisable()
    {
        btRemoveAds.transform.DOKill();

        Main.main.MyIAPManager.OnPurchaseSucceededEvent -= OnPurchaseSucceededEvent;
        Main.main.MyIAPManager.OnPurchaseFailedEvent -= OnPurchaseFailedEvent;
    }

    public void Buy()
    {
        ShowPleaseWait();
        // The outcome arrives later through OnPurchaseSucceededEvent or OnPurchaseFailedEvent, not
        // as a return value.
        Main.main.MyIAPManager.controller.InitiatePurchase("removeads");
    }
    public void MaybeLater()
    {
        // Declining resets both remove-ads counters to 5 before the dialog closes and an ad is
        // shown.
        Map.NeedShowAd = 3;
        Main.main.SaveData.ShowRemoveAdsCountToShow = 5;
        Main.main.SaveData.ShowRemoveAdsCount = Main.main.SaveData.ShowRemoveAdsCountToShow;

        Dialogs.CloseDialog(gameObject);

        HeyzapAdsControl.ShowInventivizedAds();
    }
    public void AlreadyBought()
    {
        ShowPleaseWait();
        Main.main.MyIAPManager.extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {
            // The first phase of restoration. If no more responses are received on ProcessPurchase then 
            // no purchases are available to be restored.

            if (result == false)
                OnPurchaseFailedRestoredEvent();
        });
    }
    void OnPurchaseFailedRestoredEvent()
    {
        labelPleaseWait.text = LocalizationManager.GetTranslation("nopurchase");

        StopCoroutine(UpdatePleaseWaitLabel());
        // Ends the dot animation loop, so the "nopurchase" text stays fully visible until
        // StopPleaseWait runs three seconds later.
        AnimatingPleaseWait = false;
        Invoke("StopPleaseWait", 3);
    }
    public void ShowPleaseWait()
    {
        PleaseWaitCanvasGroup.DOKill(false);
        RemoveAdsCanvasGroup.DOKill(false);

        // The offer fades out over 0.5 s and is then deactivated. The wait panel waits those 0.5 s
        // before fading in, so the two panels never overlap.
        RemoveAdsCanvasGroup.DOFade(0, 0.5f).OnComplete(() =>
        {
            RemoveAdsCanvasGroup.gameObject.SetActive(false);
        });

        PleaseWaitCanvasGroup.alpha = 0;
        PleaseWaitCanvasGroup.gameObject.SetActive(true);

        PleaseWaitCanvasGroup.DOFade(1, 0.5f).SetDelay(0.5f);

        StartCoroutine(UpdatePleaseWaitLabel());
    }
    public void StopPleaseWait()
    {
        PleaseWaitCanvasGroup.transform.DOKill(true);
        RemoveAdsCanvasGroup.transform.DOKill(true);

        labelPleaseWait.maxVisibleCharacters = -1;
        StopCoroutine(UpdatePleaseWaitLabel());

        PleaseWaitCanvasGroup.alpha = 1;
        // Timeline: the wait panel holds for 3 s and fades out over 1 s, ending at 4 s. At 4 s the
        // offer panel starts its own 0.5 s fade-in.
        PleaseWaitCanvasGroup.DOFade(0, 1).OnComplete(() =>
        {
            PleaseWaitCanvasGroup.gameObject.SetActive(false);
        }).SetDelay(3f);

        RemoveAdsCanvasGroup.alpha = 0;
        RemoveAdsCanvasGroup.gameObject.SetActive(true);

        RemoveAdsCanvasGroup.DOFade(1, 0.5f).SetDelay(4);
    }

    void OnPurchaseFailedEvent(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed: " + i.transactionID + " -" + p.ToString());

        ShowPurchaseFailedMessage();
    }
    void ShowPurchaseFailedMessage()
    {
        // Resets the panels first, then overwrites the label, so the failure text shows during the
        // 3 s hold. The second StopPleaseWait call restarts that timeline.
        StopPleaseWait();
        labelPleaseWait.text = LocalizationManager.GetTranslation("purchasefailed");

        Invoke("StopPleaseWait", 3);
    }

    void OnPurchaseSucceededEvent(PurchaseEventArgs args)
    {
        StopPleaseWait();

        Debug.Log("Purchase OK: " + args.purchasedProduct.transactionID);
        // Only the flag is set here; the dialog closes right after.
        Main.main.SaveData.UnlockedGame = true;

        Dialogs.CloseDialog(gameObject);
    }
    
    public IEnumerator UpdatePleaseWaitLabel()
    {
        string text = LocalizationManager.GetTranslation("pleasewait");
        // The three appended dots are what the loop below reveals one at a time.
        text += "...";

        labelPleaseWait.text = text;
        AnimatingPleaseWait = true;

        while (AnimatingPleaseWait == true)
        {
            // Each pass shows 0, 1, 2 and then 3 dots, 0.1 s apart. For a translation "Wait", the
            // text "Wait..." is 7 long, so the visible counts are 4, 5, 6 and 7.
            labelPleaseWait.maxVisibleCharacters = labelPleaseWait.text.Length - 3;
            yield return new WaitForSeconds(0.1f);

            labelPleaseWait.maxVisibleCharacters = labelPleaseWait.text.Length - 2;
            yield return new WaitForSeconds(0.1f);

            labelPleaseWait.maxVisibleCharacters = labelPleaseWait.text.Length - 1;
            yield return new WaitForSeconds(0.1f);

            labelPleaseWait.maxVisibleCharacters = labelPleaseWait.text.Length;
            yield return new WaitForSeconds(0.1f);
        }
    }
}
