/*
 * Serializable store for options, the player roster and achievement records. Backup copies the
 * current options and the active player's mode, difficulty and help flags into private fields.
 * Restore writes them back and reapplies them through Main's setters, so changes made after Backup
 * can be undone. ChangedGameMode reports whether difficulty differs from the backup, and TemPlayer
 * searches the roster by name.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SaveData {

	public bool CustomCursor = true;
	public bool FullScreen = true;
	public float MusicVolume = 0.7f;
	public float SfxVolume = 0.7f;
	public int ActivePlayerIndex = -1;

	bool _CustomCursor;
	bool _FullScreen;
	float _MusicVolume;
	float _SfxVolume;
	bool _ShowHelp;
	bool _ShowHint;

	GameMode _GameMode;
	Difficulty _Difficulty;

	public string GameLanguage = string.Empty;

	public List<Player> playerList = new List<Player> ();

	public List<AchievementSave> AchievementsList = new List<AchievementSave> ();

	public bool UnlockedGame = true;

	public int ShowRemoveAdsCountToShow = 0;
	public int ShowRemoveAdsCount = 5;


	public void Backup(){
		_FullScreen = FullScreen;
		_MusicVolume = MusicVolume;
		_SfxVolume = SfxVolume;
		_CustomCursor = CustomCursor;
		// With no active player, only the global options are copied and the per-player backups
		// keep their earlier values.
		if (Main.main.player == null) return;
		_GameMode = Main.main.player.SaveData.GameMode;
		_Difficulty = Main.main.player.SaveData.Difficulty;
		_ShowHelp = Main.main.player.SaveData.ShowHelp;
		_ShowHint = Main.main.player.SaveData.ShowHint;
	}

	public bool ChangedGameMode(){
		// Only Difficulty is compared against the backup; GameMode is not checked.
		return Main.main.player != null && _Difficulty != Main.main.player.SaveData.Difficulty;
	}

	public void Restore(){
		FullScreen = _FullScreen;
		MusicVolume = _MusicVolume;
		SfxVolume = _SfxVolume;
		CustomCursor = _CustomCursor;	
		if (Main.main.player != null) {
			Main.main.player.SaveData.GameMode = _GameMode;
			Main.main.player.SaveData.Difficulty = _Difficulty;
			Main.main.player.SaveData.ShowHelp = _ShowHelp;
			Main.main.player.SaveData.ShowHint = _ShowHint;
		}

		// Reapplying through Main also sets Screen.fullScreen and queues a resolution change.
		Main.main.SetFullScreen (FullScreen);
		Main.main.SetMusicVolume (MusicVolume);
		Main.main.SetSFXVolume (SfxVolume);
		Main.main.SetCustomCursor (CustomCursor);
	}

	public bool TemPlayer(string name){
		bool retorno = false;
		// This is an exact string match, and an empty list returns false.
		foreach (Player _Player in playerList) {
			if (_Player.SaveData.Name == name) {
				retorno = true;
				break;
			}
		}
		return retorno;
	}
}
