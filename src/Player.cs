/*
 * Holds the player's persistent progress as serializable classes. Player wraps a PlayerSaveData,
 * which keeps the current and unlocked level, per-level LevelInfo records, power-ups, crystals,
 * dialogs seen and help flags. The lookups LevelInfo, GetCrystalSave and GetPowerUpSave search
 * their list by key and append a new default entry when none matches, so callers never get null
 * and a lookup alone grows the save. LevelInfo keeps one record per difficulty, alongside
 * top-level played, completed and star values that its setters update together.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerDialog
{
	public List<string> Dialogs = new List<string>();
}

[Serializable]
public class PowerUpSave
{
	public LevelPowerUps PowerUp;

	public int Level = 1;

	public bool Unlocked;

	public int Tokens;
}

public class LevelInfoDifficulty
{
	public bool Played;

	public bool Completed;

	public int Stars;

	public Difficulty Difficulty;
}

[Serializable]
public class LevelInfo
{
	public LevelInfoDifficulty Casual = new LevelInfoDifficulty();

	public LevelInfoDifficulty Expert = new LevelInfoDifficulty();

	public int Level;

	public bool _Played;

	public bool _Completed;

	public int _Stars;

	public int Movements;

	public int Stars => _Stars;

	public bool Completed => _Completed;

	public bool Played => _Played;

	public void SetPlayed(Difficulty _difficulty)
	{
		// The top-level flag is set for any difficulty; a Difficulty value other than Casual or
		// Expert changes only the top-level fields.
		_Played = true;
		switch (_difficulty)
		{
		case Difficulty.Casual:
			Casual.Played = true;
			break;
		case Difficulty.Expert:
			Expert.Played = true;
			break;
		}
	}

	public void SetCompleted(Difficulty _difficulty)
	{
		_Completed = true;
		switch (_difficulty)
		{
		case Difficulty.Casual:
			Casual.Completed = true;
			break;
		case Difficulty.Expert:
			Expert.Completed = true;
			break;
		}
	}

	public void SetStars(int _stars, Difficulty _difficulty)
	{
		// Stars reports whichever value was set last on either difficulty, e.g. 3 on Casual and
		// then 1 on Expert leaves 1.
		_Stars = _stars;
		switch (_difficulty)
		{
		case Difficulty.Casual:
			Casual.Stars = _stars;
			break;
		case Difficulty.Expert:
			Expert.Stars = _stars;
			break;
		}
	}
}

[Serializable]
public class CrystalSave
{
	public string Name;

	public int Qtde;

	public int QtdeShowedAnimation;

	public bool ShowedBookAnimation;
}

[Serializable]
public class PlayerSaveData
{
	public string Name;

	/// <summary>
	/// Level is the selected level and UnlockedLevel the highest reachable one; both start at 1.
	/// </summary>
	public int UnlockedLevel = 1;

	public int Level = 1;

	public int Coin;

	public float Score;

	public GameMode GameMode = GameMode.gmChallenge;

	public Difficulty Difficulty;

	public float MapOffSet = 2730f;

	public bool NeedShowIntro = true;

	public bool Ending;

	public bool BookRasgado;

	public List<LevelInfo> Levels = new List<LevelInfo>();

	public List<PowerUpSave> PowerUp = new List<PowerUpSave>();

	public List<string> GoldCollected = new List<string>();

	public List<int> UnlockedBookPages = new List<int>();

	public PlayerDialog PlayerDialog = new PlayerDialog();

	public int ActivePageBook = 1;

	public List<string> Help = new List<string>();

	public bool ShowHelp = true;

	public bool ShowHint = true;

	public bool NeedUnlockBagBook = true;

	public List<CrystalSave> CrystalFoundList = new List<CrystalSave>();

	internal int TotalStars()
	{
		int total = 0;
		foreach (LevelInfo level in Levels)
		{
			// Only completed levels count, e.g. completed levels with 3 and 2 stars plus an
			// uncompleted level with 1 star give 5.
			if (level.Completed)
			{
				total += level.Stars;
			}
		}
		return total;
	}

	public CrystalSave GetCrystalSave(string Name)
	{
		foreach (CrystalSave crystalFound in CrystalFoundList)
		{
			if (crystalFound.Name == Name)
			{
				return crystalFound;
			}
		}
		CrystalSave crystalSave = new CrystalSave();
		crystalSave.Name = Name;
		crystalSave.Qtde = 0;
		CrystalFoundList.Add(crystalSave);
		return crystalSave;
	}

	public void CrystalsFound(BoardLevelItem boardLevelItem)
	{
		CrystalSave crystalSave = GetCrystalSave(boardLevelItem.Item);
		// Adds the larger of the two counts, e.g. Qtde 3 and QtdeCompleted 5 adds 5.
		crystalSave.Qtde += Mathf.Max(boardLevelItem.Qtde, boardLevelItem.QtdeCompleted);
	}

	public LevelInfo LevelInfo(int _Level)
	{
		foreach (LevelInfo level in Levels)
		{
			if (level.Level == _Level)
			{
				return level;
			}
		}
		LevelInfo levelInfo = new LevelInfo();
		levelInfo.Level = _Level;
		Levels.Add(levelInfo);
		return levelInfo;
	}
}

[Serializable]
public class Player
{
	public int Ending;

	public PlayerSaveData SaveData = new PlayerSaveData();

	public Player()
	{
	}

	public Player(string _name)
	{
		SaveData.Name = _name;
	}

	private void Start()
	{
	}

	public void Update()
	{
	}

	/// <summary>
	/// Unlocked level only ever grows, so replaying an earlier level and advancing does not lower it.
	/// </summary>
	public void NextLevel()
	{
		SaveData.Level++;
		if (SaveData.Level > SaveData.UnlockedLevel)
		{
			SaveData.UnlockedLevel = SaveData.Level;
		}
	}

	public PowerUpSave GetPowerUpSave(LevelPowerUps powerUp)
	{
		foreach (PowerUpSave item in SaveData.PowerUp)
		{
			if (item.PowerUp == powerUp)
			{
				return item;
			}
		}
		PowerUpSave powerUpSave = new PowerUpSave();
		powerUpSave.PowerUp = powerUp;
		SaveData.PowerUp.Add(powerUpSave);
		return powerUpSave;
	}
}
