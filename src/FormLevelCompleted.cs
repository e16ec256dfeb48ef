/*
 * Runs the level-complete screen. It rates the finished level with stars, records the best results
 * in the save data, and then animates the score, time, moves and objectives in turn. OnEnable
 * starts DoTheMagic, which does the scoring at once and then steps through timed count-ups.
 * ShowStar and both CheckObjective overloads schedule DOTween animations on the star and objective
 * widgets. Turbo divides most waits and speeds most count-ups. A static list of distinct completed
 * levels drives a 20-level achievement.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DG.Tweening.Core;

public class formLevelCompleted : MonoBehaviour
{
    public static formLevelCompleted instance;

    [Header("Config")] public GameObject btContinue;


    public RectTransform Star1;
    public RectTransform Star2;
    public RectTransform Star3;
    public TextMeshProUGUI labelScore;
    public TextMeshProUGUI labelTitle;
    public TextMeshProUGUI lbMoviments;
    public TextMeshProUGUI lbRemainingMovements;
    public TextMeshProUGUI lbTime;

    [Header("Runtime")] public ObjectiveCompleted[] Objectives;
    public float ScoreAnim;
    /// <summary>
    /// Speed factor for the results sequence. The initializer and Start set it to 1.4, and Update
    /// raises it to 5 while any key is held.
    /// </summary>
    public float Turbo = 1.4f;

    // Use this for initialization
    void Start()
    {
        Turbo = 1.4f;
    }

    void OnEnable()
    {
        // The coroutine runs synchronously up to its first yield. So the stars and best results
        // are stored, and the star tweens are started, before the labels below are reset.
        StartCoroutine("DoTheMagic");
        instance = this;

        // The level number fills the placeholder in the translated title format.
        labelTitle.SetText(LocalizationManager.GetTranslation("levelcompleted"), Main.main.player.SaveData.Level);
        lbRemainingMovements.text = "0";
        lbMoviments.text = "0";
        lbTime.text = "0:00";

        // Only distinct level numbers are added, so replaying a level does not move the
        // achievement forward.
        if (!LevelsInARow.Contains(Main.main.player.SaveData.Level))
        {
            LevelsInARow.Add(Main.main.player.SaveData.Level);
        }

        if (LevelsInARow.Count >= 20)
        {
            Achievements.GetAchievementSave("achiev_03").SetQtde(1);
        }
    }

    public System.Collections.IEnumerator DoTheMagic()
    {
        MasterAudio.PlaySound("sfx-frame-show");

        LevelInfo LevelInfo = Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level);

        // Fewer moves give more stars. Example: with Star3Moves 20, Star2Moves 25 and Star1Moves
        // 30, finishing in 22 moves fails the first test and passes the second, giving 2 stars.
        if (Board.board.Statistics.MovementsOnLevelCompleted <= Board.board.Info.Star3Moves)
        {
            Board.board.Statistics.Stars = 3;
        }
        else if (Board.board.Statistics.MovementsOnLevelCompleted <= Board.board.Info.Star2Moves)
        {
            Board.board.Statistics.Stars = 2;
        }
        else if (Board.board.Statistics.MovementsOnLevelCompleted < Board.board.Info.Star1Moves)
        {
            Board.board.Statistics.Stars = 1;
        }
        else
        {
            Board.board.Statistics.Stars = 0;
        }

        // The saved star count is never lowered. An equal count still calls SetStars with the
        // current difficulty.
        if (LevelInfo.Stars <= Board.board.Statistics.Stars)
        {
            LevelInfo.SetStars(Board.board.Statistics.Stars, Main.main.player.SaveData.Difficulty);
        }

        // Keeps the fewest moves, treating zero or less as no record yet.
        if (LevelInfo.Movements <= 0 || LevelInfo.Movements > Board.board.Statistics.MovementsOnLevelCompleted)
        {
            LevelInfo.Movements = Board.board.Statistics.MovementsOnLevelCompleted;
        }

        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);

        if (Board.board.Statistics.Stars >= 1)
        {
            // The star delays of 2, 3 and 4 seconds are not divided by Turbo, so key presses do
            // not shorten them.
            ShowStar(Star1, 2f, "1Star");
        }

        if (Board.board.Statistics.Stars >= 2)
        {
            ShowStar(Star2, 3f, "2Star");
        }

        if (Board.board.Statistics.Stars >= 3)
        {
            ShowStar(Star3, 4f, "3Star");
        }

        lbRemainingMovements.transform.parent.gameObject.SetActive(
            Main.main.player.SaveData.GameMode == GameMode.gmChallenge);
        // At Turbo 1.4 this wait is about 1.43 s.
        yield return new WaitForSeconds(2f / Turbo);

        float ScoreProgress = 0f;

        while (ScoreProgress < 1f)
        {
            // Progress grows by frame time without Turbo, so the score always counts up over about
            // one second. The sound is played on every frame.
            ScoreProgress = Mathf.Clamp(ScoreProgress + Time.deltaTime, 0f, 1f);
            labelScore.text = Mathf.RoundToInt(Board.board.Statistics.Score * ScoreProgress).ToString();
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }

        yield return new WaitForSeconds(0.3f / Turbo);
        float TimeProgress = 0f;

        while (TimeProgress < 1f)
        {
            // This count-up is scaled by Turbo, so at 1.4 it takes about 0.71 s. A play time of
            // 125 seconds ends as "2:05".
            TimeProgress = Mathf.Clamp(TimeProgress + Time.deltaTime * Turbo, 0f, 1f);
            TimeSpan t = TimeSpan.FromSeconds(Board.board.Statistics.TimePlaying * TimeProgress);
            lbTime.text = string.Format("{0}:{1:D2}", t.Minutes, t.Seconds);
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }

        yield return new WaitForSeconds(0.3f / Turbo);
        float MovesProgress = 0f;

        while (MovesProgress < 1f)
        {
            MovesProgress = Mathf.Clamp(MovesProgress + Time.deltaTime * Turbo, 0f, 1f);
            // On the last frame the exact count is written instead of a rounded product.
            if (MovesProgress < 1f)
            {
                lbMoviments.text = Mathf.RoundToInt(Board.board.Statistics.MovementsOnLevelCompleted * MovesProgress)
                    .ToString();
            }
            else
            {
                lbMoviments.text = Board.board.Statistics.MovementsOnLevelCompleted.ToString();
            }

            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }

        // Remaining moves are counted only in challenge mode, matching the row shown or hidden
        // earlier.
        if (Main.main.player.SaveData.GameMode == GameMode.gmChallenge)
        {
            MovesProgress = 0f;

            while (MovesProgress < 1f)
            {
                MovesProgress = Mathf.Clamp(MovesProgress + Time.deltaTime * Turbo, 0f, 1f);
                if (MovesProgress < 1f)
                {
                    lbRemainingMovements.text =
                        Mathf.RoundToInt(Board.board.Statistics.MovementsLeftOnLevelCompleted * MovesProgress).ToString();
                }
                else
                {
                    lbRemainingMovements.text = Board.board.Statistics.MovementsLeftOnLevelCompleted.ToString();
                }

                MasterAudio.PlaySound("sfx-results-number-increase");
                yield return null;
            }
        }

        // Each objective shown adds 0.3/Turbo to Delay, so the icons appear one after another. At
        // Turbo 1.4 the first appears after about 0.36 s and the third after about 0.79 s.
        float Delay = 0.5f / Turbo;
        int ObjectiveIndex = 0;

        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token1);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token2);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token3);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token4);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Token5);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.GoldTile);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Metal);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Rock);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Web);
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Imp);        
        CheckObjective(ref ObjectiveIndex, ref Delay, Board.board.Objectives.Gate);

        // For a level already marked completed, only the chest objective is listed. Otherwise
        // every board level item is checked.
        if (Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).Completed)
        {
            if (LevelObjectives.instance.ChestObjective)
                CheckObjective(ref ObjectiveIndex, ref Delay, LevelObjectives.instance.ChestObjective.ObjectiveItem);
        }
        else
        {
            foreach (BoardLevelItem BoardLevelItem in Board.board.LevelItems.Items)
            {
                CheckObjective(ref ObjectiveIndex, ref Delay, BoardLevelItem);
            }
        }

        // Unused slots up to the fourth are hidden, so Objectives needs at least four entries.
        while (ObjectiveIndex < 4)
        {
            Objectives[ObjectiveIndex].Hide();
            ObjectiveIndex++;
        }

        MasterAudio.PlaySound("sfx-levelcompleted-goals");
        // Waits until the last objective has started, plus 1.5/Turbo seconds.
        yield return new WaitForSeconds(Delay + 1.5f / Turbo);
    }

    private void ShowStar(RectTransform star, float _Delay, string SFX)
    {
        star.gameObject.SetActive(true);
        star.transform.localScale = Vector3.zero;
        // The scale-in starts after the delay and plays the star sound as it begins. When it
        // finishes, the parent starts endless yoyo squash and bob loops.
        star.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).SetDelay(_Delay).OnStart(() =>
        {
            MasterAudio.PlaySound(SFX);
        }).OnComplete(() =>
        {
            star.transform.parent.DOScale(new Vector3(1, 0.9f, 1), 0.5f).SetEase(Ease.InBack)
                .SetLoops(-1, LoopType.Yoyo);
            star.transform.parent.DOLocalMoveY(3, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo)
                .SetRelative(true);
        });
    }

    /// <summary>
    /// Static, so every instance shares it and it lasts for the life of the process.
    /// </summary>
    public static List<int> LevelsInARow = new List<int>();

    private void CheckObjective(ref int ObjectiveIndex, ref float Delay, BoardLevelItem boardLevelItem)
    {
        // An objective with zero quantity takes no slot and adds no delay.
        if (boardLevelItem.Qtde > 0)
        {
            Objectives[ObjectiveIndex].Show(boardLevelItem.LevelObjective.ObjectiveSprite.sprite, Delay,
                boardLevelItem.Qtde, 100, boardLevelItem.Item);
            Delay = Delay + 0.3f / Turbo;
            ObjectiveIndex = ObjectiveIndex + 1;
            if (boardLevelItem.LevelObjective.ObjectiveSprite.sprite.name.Contains("crystal"))
            {
                // The quantity of any item whose sprite name contains "crystal" is added to this
                // achievement.
                Achievements.GetAchievementSave("achiev_15").PlusOne(boardLevelItem.Qtde);
            }
        }
    }

    private void CheckObjective(ref int ObjectiveIndex, ref float Delay, BoardObjective _objective)
    {
        if (_objective.Qtde > 0)
        {
            // Gold comes from the objective itself, whereas the level-item overload always passes
            // 100 and the item name.
            Objectives[ObjectiveIndex].Show(_objective.LevelObjective.ObjectiveSprite.sprite, Delay, _objective.Qtde,
                _objective.Gold(), string.Empty);
            Delay = Delay + 0.3f / Turbo;
            ObjectiveIndex = ObjectiveIndex + 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Turbo is set back to 1.4 only in Start, which runs once per component, not on each
        // OnEnable.
        if (Input.anyKey)
        {
            Turbo = 5f;
        }
    }
}
