/*
 * Sells ten extra moves for 500 coins. Buy either charges the coins, closes the dialog and adds
 * the moves one at a time through a coroutine, or, if the player is short, plays a timed "need
 * more coins" animation while the button is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class formOutOfMoves : MonoBehaviour
{
    public RectTransform btBuy;
    public RectTransform Coin;
    public RectTransform NeedMoreCoins;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Buy()
    {
        // Exactly 500 coins is enough.
        if (Main.main.player.SaveData.Coin >= 500)
        {
            CoinUse.Spawn(500, btBuy.transform.position);
            Main.main.player.SaveData.Coin -= 500;
            MasterAudio.PlaySound("sfx_use_coin");
            MasterAudio.PlaySound("sfx-coins");
            // Started on Main.main rather than on this dialog, so the coroutine does not depend on
            // the object that is closed next.
            Main.main.StartCoroutine(Plus10Moves());
            Dialogs.CloseDialog(gameObject);
            Board.board.Statistics.BoughtExtraMoves = true;
        }
        else
        {
            // The first Button under this dialog stays disabled until the message finishes
            // shrinking, about 1.5 s later.
            GetComponentInChildren<Button>().interactable = false;
            Coin.transform.DOScale(new Vector3(0f, 0f, 1f), 0.2f);
            MasterAudio.PlaySound("sfx-needmorecoins");
            NeedMoreCoins.transform.localScale = new Vector3(0f, 0f, 1f);
            NeedMoreCoins.gameObject.SetActive(true);
            NeedMoreCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            NeedMoreCoins.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetEase(Ease.InBack).SetDelay(1f).OnComplete(()=>
            {
                NeedMoreCoins.gameObject.SetActive(false);
                Coin.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                GetComponentInChildren<Button>().interactable = true;
            });
        }


    }

    private IEnumerator Plus10Moves()
    {
        yield return new WaitForSeconds(0.5f);
        LevelInterface.instance.Playing = true;
        // After the 0.5 s wait come ten steps 0.1 s apart, so a limit of N becomes N+10 over about
        // 1.5 s.
        for (int i = 1; i <= 10; i++)
        {
            Board.board.Info.MovementsLimit++;
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return new WaitForSeconds(0.1f);
        }
    }
}
