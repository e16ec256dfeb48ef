/*
 * Shows a spent coin amount as a pooled "-N" label that drifts up, shrinks to nothing and returns
 * to the "BoardItems" pool. It changes no coin totals.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;

public class CoinUse : MonoBehaviour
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
        PoolManager.Pools["BoardItems"].Spawn("prefab_coinuse", _position, Quaternion.identity).GetComponent<CoinUse>().Animate(_coin);
    }

    private void Animate(float coins)
    {
        var randMove = Random.Range(1f, 1.5f);
        Coins = coins;
        label.text = "-"+coins.ToString();
        
        transform.DOLocalMoveY(20 + randMove*50f, 1f*randMove).SetRelative();
        transform.DOScale(Vector3.one*0.75f, 0.5f*randMove).SetDelay(0.1f*randMove).SetEase(Ease.OutBack);
        // With randMove 1.0, the label rises 70 units over 1 s and settles to 0.75 scale between
        // 0.1 s and 0.6 s. It then collapses from 1 s to 1.2 s before Some despawns it.
        transform.DOScale(new Vector3(0f,0f,1), 0.2f*randMove).SetDelay(1f*randMove).SetEase(Ease.InBack).OnComplete(Some); 
    }

    private void Some()
    {
        LevelInterface.instance.labelCoin.transform.DOKill(true);
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }
}
