/*
 * Displays one objective on the level HUD as an icon, a counter of what remains, a completed mark
 * and hover help text. Set binds the view either to a BoardObjective or to a BoardLevelItem and
 * links that object back to this view. Every physics step, FixedUpdate recomputes the remaining
 * quantity and rolls the shown counter toward it. On reaching zero it hides the counter, plays the
 * completion sound and pulses the icon, and for board objectives it also spawns a 5000 point score
 * effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UniRx;
using DarkTonic.MasterAudio;

public class LevelObjective : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    [Header("Config")]
    public Image ObjectiveSprite;
    public TextMeshProUGUI label;
    public GameObject Completed;

    public CanvasGroup Help;
    public TextMeshProUGUI HelpText;

    [Header("RunTime")]
    public BoardObjective Objective;
    public BoardLevelItem ObjectiveItem;
    /// <summary>
    /// The counter as currently shown; it lags behind the real remaining count so that changes roll
    /// visibly.
    /// </summary>
    public float Value;
    public ObjectiveType ObjectiveType;

    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        // The remaining count is Qtde minus QtdeCompleted of whichever source ObjectiveType
        // selects.
        int ValorObjetivo = 0;
        switch (ObjectiveType)
        {
            case ObjectiveType.Objetive:
                {
                    ValorObjetivo = Objective.Qtde - Objective.QtdeCompleted;
                }
                break;
            case ObjectiveType.LevelItem:
                {
                    ValorObjetivo = ObjectiveItem.Qtde - ObjectiveItem.QtdeCompleted;
                }
                break;
        }

        // Value steps toward the target at 20 per second and the clamp stops it overshooting; with
        // fixedDeltaTime 0.02 and a target 3 lower, it moves 0.4 per step and arrives in about
        // eight steps.
        if (Value > ValorObjetivo)
        {
            Value = Mathf.Clamp(Value - (Time.fixedDeltaTime * 20), ValorObjetivo, Value);
        }
        if (Value < ValorObjetivo)
        {
            Value = Mathf.Clamp(Value + (Time.fixedDeltaTime * 20), Value, ValorObjetivo);
        }

        // The cast truncates, so 2.6 displays as 2.
        label.SetText("{0}", (int)Value);
        if (Value < 0)
        {
            Value = 0;
        }
        if (Value <= 0)
        {
            label.gameObject.SetActive(false);
            // The sound, pulse and score fire only while the Completed mark is still inactive,
            // that is once per drop to zero; if the count rises again the mark is hidden, so a
            // later drop repeats them.
            if (!Completed.gameObject.activeSelf)
            {
                //Toca Som de Completed
                MasterAudio.PlaySound("sfx_task_completed");

                ObjectiveSprite.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetLoops(6, LoopType.Yoyo).SetEase(Ease.OutBack);
                //Solta os pontos
                if (this.ObjectiveType == ObjectiveType.Objetive)
                {
                    ScoreEffect.Spawn(5000f, this.transform.position, 1, true);
                }
            }

            Completed.gameObject.SetActive(true);

        }
        else
        {
            label.gameObject.SetActive(true);
            Completed.gameObject.SetActive(false);
        }
        //Se for zero mostra feito do contrario mostra a bolinha com o numero
    }

    public void Set(string spriteId, BoardObjective _objective)
    {
        // The gold tile objective uses the coin sprite instead of the given id.
        Sprite _sprite = Board.board.getTokenSprite(_objective == Board.board.Objectives.GoldTile ? "golden_tile-coin" : spriteId);

        Objective = _objective;

        _objective.LevelObjective = this;
        ObjectiveSprite.sprite = _sprite;
        Value = Objective.Qtde - Objective.QtdeCompleted;
        this.ObjectiveType = ObjectiveType.Objetive;

    }

    public void Set(Sprite sprite, BoardLevelItem boardLevelItem)
    {
        ObjectiveSprite.gameObject.SetActive(true);
        ObjectiveItem = boardLevelItem;
        boardLevelItem.LevelObjective = this;
        ObjectiveSprite.sprite = sprite;
        Value = ObjectiveItem.Qtde - ObjectiveItem.QtdeCompleted;
        this.ObjectiveType = ObjectiveType.LevelItem;
    }

    public void Glow()
    {
        // Skips the pulse while any tween runs on this transform, so repeated calls do not stack
        // scaling.
        if (!DOTween.IsTweening(this.transform))
        {
            this.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f).SetEase(Ease.InOutBounce).SetLoops(2, LoopType.Yoyo);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Help appears only for a non-empty Item key, which also serves as the localization term
        // for the text.
        if (ObjectiveItem.Item != string.Empty)
        {
            this.Help.gameObject.SetActive(true);
            this.Help.alpha = 0;
            this.HelpText.text = LocalizationManager.GetTranslation(ObjectiveItem.Item);

            DOTween.To(() => this.Help.alpha, x =>
            {
                this.Help.alpha = x;
            }, 1, 0.4f);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        DOTween.To(() => this.Help.alpha, x =>
        {
            this.Help.alpha = x;
        }, 0, 0.1f).OnComplete(() =>
        {
            this.Help.gameObject.SetActive(false);
        });
    }


}
