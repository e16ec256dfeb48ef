/*
 * Drives a move-based star meter. Every frame it writes the moves left for each star, works out a
 * fill height from the moves made, and knocks off each star the first time its threshold is
 * passed. The meter's height is tweened toward that target one tween at a time, and stops changing
 * once extra moves are bought. Hovering shows a hint panel, and GenerateBonusPowerup flies a bonus
 * effect onto random tokens until it reaches one that PodeCombinar accepts.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelScore : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler
{
    [Header("Config")] 
    public float Star3BarPos = 0.333f;

    public float Star2BarPos = 0.65f;
    [Header("Runtime")] 
    private float FillAmount=1f;
    [Header("UI")]    
    public Image FillBar;

    public Image Halo;
    public RectTransform FillBarRectTransform;
    public CanvasGroup MovesHint;
    public CanvasGroup FillBarCanvasGroup;
    public TextMeshProUGUI Moves3Star;
    public TextMeshProUGUI Moves2Star;
    public TextMeshProUGUI Moves1Star;

    public RectTransform Star3Image;
    public RectTransform Star2Image;
    public RectTransform Star1Image;

    public ParticleSystem Bonus;
    /// <summary>
    /// Each Derrubou flag lets its star's fall animation and sound play only once. Nothing in this
    /// class resets them.
    /// </summary>
    public bool DerrubouStar3;
    public bool DerrubouStar2;
    public bool DerrubouStar1;

    private bool Animating;
    public int MovementsLeft;

    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one reachable through it.
    /// </summary>
    public static LevelScore instance;
    

    public void Awake()
    {
        instance = this;
    }
   

    void Start()
    {
        FillBar.fillAmount = 472;
        // The hint panel starts hidden until the pointer enters.
        MovesHint.alpha = 0;
    }

 
    void FixedUpdate()
    {

    }
    void Update()
    {
        Moves3Star.SetText("{0}", Board.board.Info.Star3Moves - Board.board.Statistics.Movements);
        Moves2Star.SetText("{0}", Board.board.Info.Star2Moves - Board.board.Statistics.Movements);
        Moves1Star.SetText("{0}", Board.board.Info.Star1Moves - Board.board.Statistics.Movements);
        
        int MovimentosFeitos = 0;
        // During play the live move count is used. Otherwise the count recorded at level
        // completion is used, so the meter stops moving after the level ends.
        MovimentosFeitos = Board.board.Status == BoardStatus.bsPlaying?Board.board.Statistics.Movements:Board.board.Statistics.MovementsOnLevelCompleted;
        MovementsLeft = Board.board.Info.MovementsLimit - MovimentosFeitos;

        if (MovimentosFeitos <= Board.board.Info.Star3Moves)
        {
            // Goes from 472 at 0 moves down to Star3BarPos at Star3Moves. With Star3Moves 10 and 5
            // moves made, 472 - 471.667 * 0.5 gives about 236.17.
            FillAmount = (472 - (472 - Star3BarPos) * ((float)MovimentosFeitos / Board.board.Info.Star3Moves));
        }
        else if (MovimentosFeitos <= Board.board.Info.Star2Moves)
        {
            if (!DerrubouStar3)
            {
                DerrubouStar3 = true;
                MasterAudio.PlaySound("sfx_starlost");
                Star3Image.DOLocalJump(new Vector3(UnityEngine.Random.Range(-100, 100), -300f, 0f), 150f, 1, 3f).SetRelative().OnComplete(() => { Star3Image.gameObject.SetActive(false); });
                ;
                Star3Image.transform.parent.GetComponent<CanvasGroup>().DOFade(0f, 1.5f).SetDelay(1.5f);
                Moves3Star.gameObject.SetActive(false);
            }
            // At Star3Moves the expression would equal Star3BarPos, so this segment starts where
            // the first one ended.
            FillAmount = (Star3BarPos + (Star3BarPos - Star2BarPos) * ((float)(MovimentosFeitos - Board.board.Info.Star3Moves)) / (Board.board.Info.Star3Moves - Board.board.Info.Star2Moves));
        }
        else
        {
            if (!DerrubouStar2)
            {
                DerrubouStar2 = true;
                MasterAudio.PlaySound("sfx_starlost");
                Star2Image.DOLocalJump(new Vector3(UnityEngine.Random.Range(-100, 100), -300f, 0f), 150f, 1, 3f).SetRelative().OnComplete(() => { Star2Image.gameObject.SetActive(false); });
                ;
                Star2Image.transform.parent.GetComponent<CanvasGroup>().DOFade(0f, 1.5f).SetDelay(1.5f);
                Moves2Star.gameObject.SetActive(false);
            }
            if (MovimentosFeitos <= Board.board.Info.MovementsLimit)
            {
                // At Star2Moves the ratio is 0 and this gives Star2BarPos - 122. The ratio's
                // denominator is one move smaller than the span from Star2Moves to MovementsLimit.
                FillAmount = (Star2BarPos-(122 + (Star2BarPos - 122) * ((float)(MovimentosFeitos - Board.board.Info.Star2Moves) / (Board.board.Info.MovementsLimit - Board.board.Info.Star2Moves-1))));
            }
            else
            {
                FillAmount = 0;
                Halo.DOFade(0f, 0.5f);
            }
        }

        // The last star falls when no moves are left, whichever fill branch ran above.
        if (MovementsLeft <= 0)
        {
            if (!DerrubouStar1)
            {
                DerrubouStar1 = true;
                Star1Image.DOLocalJump(new Vector3(UnityEngine.Random.Range(-100, 100), -300f, 0f), 150f, 1, 3f).SetRelative().OnComplete(() => { Star1Image.gameObject.SetActive(false); });
                ;
                Star1Image.transform.parent.GetComponent<CanvasGroup>().DOFade(0f, 1.5f).SetDelay(1.5f);
                Moves1Star.gameObject.SetActive(false);
                MasterAudio.PlaySound("sfx_starlost");
            }
        }

        if (FillAmount < 0)
            FillAmount = 0;


        if (Animating==false)
        {
            // Animating blocks a new tween until the current 0.5 s one completes. The bar's height
            // target is FillAmount plus 118, with its width fixed at 54.
            if (FillBarRectTransform.sizeDelta.y != FillAmount + 118 && !Board.board.Statistics.BoughtExtraMoves)
            {
                Animating = true;

                DOTween.To(() => FillBarRectTransform.sizeDelta, x => FillBarRectTransform.sizeDelta = x, new Vector2(54, FillAmount + 118), 0.5f).SetEase(Ease.InOutSine).OnComplete(() => { Animating = false; });
                ;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHint();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideHint();
    }

    public void ShowHint()
    {
        MovesHint.DOFade(1f, 1f);
        FillBarCanvasGroup.DOFade(0.5f, 1f);
    }

    public void HideHint()
    {
        MovesHint.DOFade(0f, 1f);
        FillBarCanvasGroup.DOFade(1f, 1f);
    }



    /// <summary>
    /// The Bonus effect is reset to a fixed local position and toggled off and on. It then flies at
    /// 300 units per second to a random token from the board.
    /// </summary>
    public void GenerateBonusPowerup()
    {
        MasterAudio.PlaySound("sfx-levelcompleted-goals");
        MasterAudio.PlaySound("sfx_magic");
        Bonus.transform.gameObject.SetActive(false);
        Bonus.transform.localPosition = new Vector3(-473, 200, -10);
        Bonus.transform.gameObject.SetActive(true);
        Token Token = Board.board.RandomToken();
        Bonus.transform.DOMove(Token.transform.position, 300f).SetEase(Ease.InOutSine).SetSpeedBased().OnComplete(() =>
        {
            BonusMataOuVaiParaoProximo(Token);
        });
    }

    private void BonusMataOuVaiParaoProximo(Token token)
    {
        // A token that is active and passes PodeCombinar gets "PowerUp01" as SpawnAoMorrer and is
        // passed to Mata. Otherwise the effect retargets a token from Token.RandomToken over 1 s
        // and checks again, repeating until one qualifies.
        if (token.isActiveAndEnabled && token.PodeCombinar())
        {
            token.SpawnAoMorrer = "PowerUp01";
            token.Mata(1f, true);
        }
        else
        {
            token = Token.RandomToken();
            Bonus.transform.DOMove(token.transform.position, 1f).OnComplete(() => { BonusMataOuVaiParaoProximo(token); });
        }
    }
}
