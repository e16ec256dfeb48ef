/*
 * Per-level counters and scoring state for the current board. Update advances a timer each frame
 * and, in cheat mode, lets keys act on the focused token; AddBonusMultiplier raises the multiplier
 * and unlocks achievements at set values; ToExcel formats one result row.
 */
using UnityEngine;

[System.Serializable]
public class BoardStatistics
{
    public int       Box;
    public int       Gold;
    public int       Ice;
    public int       Matchs;
    public int       Tokens;
    public int       Movements;
    public int       Score;
    public int       Coins;
    public int       Stars;
    private float    LastBonusPowerUpTickCount;
    public float     CoinsAnimating;
    public int       Shuffle;
    public int       Bomb;
    public float     TimePlaying;
    public int       MovementsLeftOnLevelCompleted;
    public int       MovementsOnLevelCompleted;
    public bool      BoughtExtraMoves;
    public float     BonusMultiplier = 1.0f;
    public bool      QuebrouBigRock;

    public BoardStatistics()
	{
	}

    public void Update()
    {
        LastBonusPowerUpTickCount += Time.deltaTime;

        // In cheat mode with a focused token, keys Z, X, C and V each assign a different
        // SpawnAoMorrer value before calling Mata(1) on it.
        if (Main.main.MainConfig.CheatMode && Board.board.TokenEmFoco)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                Board.board.TokenEmFoco.SpawnAoMorrer = "PowerUp01";
                Board.board.TokenEmFoco.Mata(1);
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                Board.board.TokenEmFoco.SpawnAoMorrer = "PowerUp03A";
                Board.board.TokenEmFoco.Mata(1);
            }

            if (Input.GetKeyDown(KeyCode.C))
            {
                Board.board.TokenEmFoco.SpawnAoMorrer = "PowerUp03B";
                Board.board.TokenEmFoco.Mata(1);
            }

            if (Input.GetKeyDown(KeyCode.V))
            {
                Board.board.TokenEmFoco.SpawnAoMorrer = "PowerUp04";
                Board.board.TokenEmFoco.Mata(1);
            }
        }
    }

    public string ToExcel()
    {
        // Comma-separated row: level, whole seconds played (12.9 becomes 12), moves used and left,
        // score, stars, coins, then True or False for challenge mode and for casual difficulty.
        return $"{Board.board.Info.Level},{(int)TimePlaying},{MovementsOnLevelCompleted},{MovementsLeftOnLevelCompleted},{Score},{Stars},{Coins},{Main.main.player.SaveData.GameMode == GameMode.gmChallenge},{Main.main.player.SaveData.Difficulty == Difficulty.Casual}";
    }

    /// <summary>
    /// Also resets the board's BonusMultiplierTickCount. From the default of 1, the fourteenth call
    /// reaches 15 for achiev_01, the nineteenth 20 for achiev_06 and the twenty-fourth 25 for
    /// achiev_14; SetQtde ignores completed entries, so later calls change nothing there.
    /// </summary>
    public void AddBonusMultiplier()
    {
        BonusMultiplier += 1.0f;
        Board.board.BonusMultiplierTickCount = 0.0f;

        if (BonusMultiplier >= 15)
        {
            Achievements.GetAchievementSave("achiev_01").SetQtde(1);
        }

        if (BonusMultiplier >= 20)
        {
            Achievements.GetAchievementSave("achiev_06").SetQtde(1);
        }

        if (BonusMultiplier >= 25)
        {
            Achievements.GetAchievementSave("achiev_14").SetQtde(1);
        }
    }
}
