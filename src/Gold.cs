/*
 * Pooled particle effect with a "+Value" score label that rises, pops in and shrinks away. It
 * despawns itself once both its particles and the text animation are done.
 */
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;

public class Gold : MonoBehaviour
{
    public TextMeshPro Score;
    public float TickTime;
    void Start()
    {
    }

    public void OnSpawned()
    {
        Score.transform.localPosition = Vector3.zero;
        TickTime = 0;
    }

    public void Animate(int  Value)
    {
        Score.text = "+"+Value;
        Score.transform.localScale = new Vector3(0,0,1);
        Score.transform.DOLocalMoveY(100,3f);
        Score.transform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack).SetDelay(0.1f);
        Score.transform.DOScale(new Vector3(0,0,1),0.5f).SetEase(Ease.InBack).SetDelay(2.5f);
    }
    void Update()
    {
        TickTime += Time.deltaTime;
        // The 3 s floor matches the label's final shrink, which ends at 2.5 + 0.5 s.
        if (GetComponent<ParticleSystem>().particleCount <= 0 && TickTime>=3f)
        {
            PoolManager.Pools["BoardItems"].Despawn(transform);
        }
        
    }
}
