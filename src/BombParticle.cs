/*
 * Flies a pooled bomb particle onto a token, then spawns an explosion and burns or kills that
 * token. Once its remaining particles have died out, the bomb returns itself to the "BoardItems"
 * pool.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class BombParticle : MonoBehaviour
{    
    public Token Token;
    public ParticleSystem ParticleSystem;
    public bool Dead;
    void Start()
    {
        ParticleSystem = GetComponent<ParticleSystem>();
    }
    void Update()
    {
        // Dead is set only in Explode, so the despawn waits until the hit has happened and the
        // emitted particles have finished.
        if (Dead && ParticleSystem.particleCount <= 0)
        {
            PoolManager.Pools["BoardItems"].Despawn(transform);
        }
    }
    
    internal void Play(Token _token, float Delay)
    {
        Dead = false;
        Token = _token;
        transform.DOMove(Token.transform.position, 0.5f).SetEase(Ease.InSine).SetDelay(Delay).OnComplete(()=>
        {
            Explode();
        });
    }
    
    private void Explode()
    {
        var explosion=PoolManager.Pools["BoardItems"].Spawn("BombParticleExplode",transform.position,Quaternion.identity);
        Dead = true;
        MasterAudio.PlaySound("sfx_fireburn");
        // Unity's bool test on the component is false both for null and for a destroyed token.
        if (Token)
        {
            Token.Blocked = false;
            if (Token.Info.TipoToken == TipoToken.Token && Token.PresoPattern == TabObstacle.None)
            {
                Token.Burn();
            }else if (Token.Anexasdoem != null && !Token.Anexasdoem.QuebraSeTiverAlgo())
            {
                Token.Mata(1f,true);
            }
        }
        PoolManager.Pools["BoardItems"].Despawn(explosion,3f);
    }
}
