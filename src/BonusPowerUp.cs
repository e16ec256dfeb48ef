/*
 * Flies a pooled bonus effect onto a board token and, once it lands, turns that token into another
 * token type before returning itself to the BoardItems pool.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UniRx;
using PathologicalGames;
using DarkTonic.MasterAudio;
public class BonusPowerUp : MonoBehaviour
{

    public Token TokenToTurn;
    public TipoToken SpawnWhat;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Animate(Token _token, TipoToken spawn)
    {
        MasterAudio.PlaySound("bonus_powerup");
        TokenToTurn = _token;
        SpawnWhat = spawn;
        // Shifts the start 30 units along local x and collapses the scale to zero, so the effect
        // pops in beside its spawn point before it travels.
        this.transform.Translate(30, 0, 0);
        this.transform.localScale = new Vector3(0, 0, 1);
        transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutSine);
        transform.DOMove(TokenToTurn.transform.position, 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
       {
           // The token is reconfigured, given its new sprite and unblocked only when the 0.5 s
           // move completes, after the 0.4 s grow has already finished.
           TokenToTurn.Info.Configure(SpawnWhat);
           TokenToTurn.tokenSprite.sprite = Board.board.getTokenSprite(TokenToTurn.Info.TokenSprite);
           TokenToTurn.Blocked = false;
           PoolManager.Pools["BoardItems"].Despawn(this.transform);
       });
    }
}
