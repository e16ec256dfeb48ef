/*
 * Credits a coin reward at once and shows it as a pooled floating label that pops in, flies to the
 * level interface's coin counter, then pulses that counter and despawns. CoinsAnimating is raised
 * when the coins are credited and lowered when the label arrives, so it holds credited coins whose
 * labels are still in flight.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinBonus : MonoBehaviour
{
    public TextMeshPro label;
    public float Coins;
    void Start()
    {
    }

    void Update()
    {
    }
    
    public void OnSpawned()
    {
        label.color = new Color(label.color.r,label.color.g,label.color.b,1f);
    }
    
    public static void Spawn(float _coin, Vector3 _position)
    {
        PoolManager.Pools["BoardItems"].Spawn("prefab_coinbonus", _position, Quaternion.identity).GetComponent<CoinBonus>().Animate(_coin);
        // Save data and statistics take the truncated integer amount before any animation runs.
        Main.main.player.SaveData.Coin += (int) _coin;
        Board.board.Statistics.Coins+=(int)_coin;
        Board.board.Statistics.CoinsAnimating += (int)_coin;
    }

    private void Animate(float coins)
    {
        transform.localScale = Vector3.one;
        label.color=new Color(label.color.r,label.color.g,label.color.b,0f);
        Coins = coins;
        label.text = coins.ToString();
        
        transform.DOScale(Vector3.one * 1.1f, 0.25f).SetEase(Ease.OutBounce).OnComplete(() => {
            MoveToInterface();
        });
    }

    public void MoveToInterface()
    {
        var randMove = Random.Range(1f, 1.5f);
        DOTween.ToAlpha(() => this.label.color, x => this.label.color = x, 1f, 0.3f);
        transform.DOLocalMoveY(20 + randMove*50f, 1f*randMove).SetRelative();
        transform.DOMove(LevelInterface.instance.labelCoin.transform.position.Translate(-50,0,0), 1f*randMove).SetEase(Ease.InBack); 
        transform.DOScale(Vector3.one*0.75f, 0.5f*randMove).SetDelay(0.1f*randMove).SetEase(Ease.OutBack);
        // With randMove 1.2, the move to the counter lasts 1.2 s. This last shrink starts at 0.7 s
        // and lasts 0.5 s, so it also ends at 1.2 s, when Some runs.
        transform.DOScale(Vector3.one*0.1f, 0.5f).SetDelay(1f*randMove-0.5f).SetEase(Ease.InBack).OnComplete(Some); 
    }

    private void Some()
    {
        MasterAudio.PlaySound("sfx-coins");
        Board.board.Statistics.CoinsAnimating -= Coins;
        // Completing the counter's running tweens first stops a new pulse from stacking on an
        // unfinished one.
        LevelInterface.instance.labelCoin.transform.DOKill(true);
        LevelInterface.instance.labelCoin.transform.DOScale(Vector3.one*1.1f, 0.4f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutBack);
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }
}
