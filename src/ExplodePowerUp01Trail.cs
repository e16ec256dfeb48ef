/*
 * Sends a pooled trail from one token to another along a curved path. On arrival it spawns an
 * explosion at the target, starts the target's KillToken coroutine and despawns the trail.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class ExplodePowerUp01Trail : MonoBehaviour
{
    public Token TokenDestino;
    void Start()
    {
    }

    void Update()
    {
    }
    
    public static void Spawn(Token Origem,Token Destino)
    {
        var trail=PoolManager.Pools["BoardItems"].Spawn("ExplodePowerUp1Trail",Origem.transform.position,Quaternion.identity).GetComponent<ExplodePowerUp01Trail>();
        trail.Kill(Destino);
    }
    
    void Kill(Token destino)
    {
        TokenDestino = destino;
        // The target is flagged Blocked as soon as the trail sets off, before the 0.4 s flight
        // ends.
        TokenDestino.Blocked = true;
        transform.DOPath(new[] {transform.position.Translate(-5,20,0),TokenDestino.Anexasdoem.transform.position}, 0.4f, PathType.CatmullRom,PathMode.Full3D,10).SetEase(Ease.InSine).OnComplete(KillToken);
    }

    public void KillToken()
    {
        PoolManager.Pools["BoardItems"].Spawn("ExplodePowerUp1",TokenDestino.transform.position,Quaternion.identity);
        // Unity cannot start a coroutine on an inactive object, so a target that is already
        // deactivated only gets the explosion effect.
        if (TokenDestino.gameObject.activeSelf)
        {
            TokenDestino.StartCoroutine(TokenDestino.KillToken(0.6f,2f));
        }
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }
}
