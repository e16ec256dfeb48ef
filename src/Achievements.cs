/*
 * Tracks achievement progress in the save data and reports it through an in-game popup or, for the
 * Steam publisher, through Steam stats. Entries are found or created by name in
 * GetAchievementSave, and SetQtde clamps progress to each entry's maximum and raises the
 * completion flags. CheckAchievementsCompleted recomputes progress from the player's save, shows
 * at most one pending popup per call and then pushes the state to Steam. JustCompleted stays set
 * until DisableJustCompleted clears it, so HaveJustCompleted can be polled in between.
 */
using UnityEngine;
using I2.Loc;
using System;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Steamworks;

[System.Serializable]
public class AchievementSave
{
    public string Name = string.Empty;
    public int    QtdeMax = 1;
    public bool   Completed;

    public bool   JustCompleted;
    public int    Qtde;
    public bool   NeedShowAchievementUnlocked;
    
    public AchievementSave()
    {
    }

    /// <summary>
    /// Ignored once Completed. Example: with QtdeMax 10, SetQtde(12) stores 10 and completes the
    /// entry, and a later SetQtde(3) changes nothing; before completion a lower value is stored as
    /// given.
    /// </summary>
    public void SetQtde(int _Qtde)
    {
        if (Completed)
            return;
        
        Qtde = _Qtde;

        if (Qtde >= QtdeMax)
        {
            Qtde = QtdeMax;
            Completed = true;
            JustCompleted = true;
            // Steam receives completion through UpdateSteamAppStoreAchievements, so no popup is
            // queued for that publisher.
            NeedShowAchievementUnlocked = Main.main.MainConfig.Publisher != Publisher.Steam;
        }
    }

    public void PlusOne(int _ToSum = 1)
    {
        SetQtde(Qtde + _ToSum); 
    }
}
    

public static class Achievements    
{
    public static int  LevelsInaRow = 0;
    /// <summary>
    /// QtdeMax is used only when a new entry is created; a stored entry keeps its own maximum.
    /// </summary>
    public static AchievementSave GetAchievementSave(string Name, int QtdeMax = 1)
    {
        // With more than 36 stored entries, the first 36 are removed before the search, so 40
        // entries leave the last 4.
        if (Main.main.SaveData.AchievementsList.Count > 36)
        {
            Main.main.SaveData.AchievementsList.RemoveRange(0, 36);
        }

        foreach (AchievementSave AchievementSave in Main.main.SaveData.AchievementsList)
        {
            if (AchievementSave.Name == Name)
                return AchievementSave;
        }

        AchievementSave NewObject = new AchievementSave();
        NewObject.Name       = Name;
        NewObject.QtdeMax    = QtdeMax;
        NewObject.Completed  = false;

        Main.main.SaveData.AchievementsList.Add(NewObject);
        return NewObject;
    }

    public static void CheckAchievementsCompleted()
    {
        // Counts levels 1 to 10 that have three stars.
        int QtdeThreeStars = 0;

        if (Main.main.player != null)
        {
            for (int Laco = 1; Laco <= 10; Laco++)
            {
                if (Main.main.player.SaveData.LevelInfo(Laco).Stars == 3)
                    QtdeThreeStars++;
            }

            GetAchievementSave("achiev_02").SetQtde(QtdeThreeStars);
            GetAchievementSave("achiev_05").SetQtde(Main.main.player.SaveData.TotalStars());
            GetAchievementSave("achiev_23").SetQtde(Main.main.player.SaveData.TotalStars());
            GetAchievementSave("achiev_07").SetQtde(Main.main.player.SaveData.UnlockedLevel - 1);
            // Power-up achievements get 1 when that power-up is at level 3, else 0, which meets
            // their maximum of 1.
            GetAchievementSave("achiev_16").SetQtde(Main.main.player.GetPowerUpSave(LevelPowerUps.Wand).Level == 3 ? 1 : 0);
            GetAchievementSave("achiev_17").SetQtde(Main.main.player.GetPowerUpSave(LevelPowerUps.Torch).Level == 3 ? 1 : 0);
            GetAchievementSave("achiev_18").SetQtde(Main.main.player.GetPowerUpSave(LevelPowerUps.Stake).Level == 3 ? 1 : 0);
            GetAchievementSave("achiev_19").SetQtde(Main.main.player.GetPowerUpSave(LevelPowerUps.Whirlwind).Level == 3 ? 1 : 0);
            GetAchievementSave("achiev_20").SetQtde(Main.main.player.GetPowerUpSave(LevelPowerUps.Hammer).Level == 3 ? 1 : 0);
            GetAchievementSave("achiev_21").SetQtde(Main.main.player.GetPowerUpSave(LevelPowerUps.Lightning).Level == 3 ? 1 : 0);

            // In challenge mode the ending writes 100, the full maximum set for achiev_22.
            if (Main.main.player.SaveData.GameMode == GameMode.gmChallenge)
            {
                if (Main.main.player.SaveData.Ending)
                {
                    GetAchievementSave("achiev_22").SetQtde(100);
                }
                else
                {
                    GetAchievementSave("achiev_22").SetQtde(Main.main.player.SaveData.UnlockedLevel - 1);
                }
            }
        }
        
        // Runs even without a player; re-applying each entry's own count completes any entry whose
        // count already meets its maximum.
        foreach (AchievementSave AchievementSave in Main.main.SaveData.AchievementsList)
        {   
            AchievementSave.SetQtde(AchievementSave.Qtde);

            if (AchievementSave.NeedShowAchievementUnlocked)
            {
                // Blocked UI, an open modal or a popup still on screen makes the method return
                // with the flag kept for a later call, skipping the Steam update; since Show
                // activates the popup, only one popup starts per call.
                if (Main.main.BlockedUITickCount > 0 || Dialogs.Modals.Count > 0 || Main.main.formAchievementUnlocked.gameObject.activeSelf)
                    return;

                AchievementSave.NeedShowAchievementUnlocked = false;
                Main.main.formAchievementUnlocked.Show(AchievementSave);
            }
        }

        UpdateSteamAppStoreAchievements();
    }

    public static bool HaveJustCompleted()
    {
        foreach (AchievementSave AchievementSave in Main.main.SaveData.AchievementsList)
        {
            if (AchievementSave.JustCompleted)
                return true;
        }

        return false;
    }

    public static void DisableJustCompleted()
    {
        foreach (AchievementSave AchievementSave in Main.main.SaveData.AchievementsList)
        {
            AchievementSave.JustCompleted = false;
        }
    }

    /// <summary>
    /// Registers the 24 achievements and their maxima, 1 where none is given; existing entries are
    /// returned as stored, so progress is not reset.
    /// </summary>
    public static void StartAchievements()
    {
        GetAchievementSave("achiev_01");
        GetAchievementSave("achiev_02", 10);     
        GetAchievementSave("achiev_03");   
        GetAchievementSave("achiev_04");   
        GetAchievementSave("achiev_05", 200);   
        GetAchievementSave("achiev_06");    
        GetAchievementSave("achiev_07", 50);
        GetAchievementSave("achiev_08", 650);
        GetAchievementSave("achiev_09", 120);
        GetAchievementSave("achiev_10", 380);
        GetAchievementSave("achiev_11", 280);
        GetAchievementSave("achiev_12", 28);
        GetAchievementSave("achiev_13", 50);
        GetAchievementSave("achiev_14");
        GetAchievementSave("achiev_15", 78);
        GetAchievementSave("achiev_16");
        GetAchievementSave("achiev_17");
        GetAchievementSave("achiev_18");
        GetAchievementSave("achiev_19");
        GetAchievementSave("achiev_20");
        GetAchievementSave("achiev_21");
        GetAchievementSave("achiev_22", 100);
        GetAchievementSave("achiev_23", 300);
        GetAchievementSave("achiev_24", 30);
    }

    /// <summary>
    /// Counted achievements (QtdeMax above 1) get a stat named Name plus _stat, completed ones are
    /// set as achievements, and StoreStats runs once after the loop.
    /// </summary>
    public static void UpdateSteamAppStoreAchievements()
    {
        if (Main.main.MainConfig.Publisher == Publisher.Steam)
        {
            foreach (AchievementSave AchievementSave in Main.main.SaveData.AchievementsList)
            {
                if (AchievementSave.QtdeMax > 1) 
                {
                    SteamUserStats.SetStat(AchievementSave.Name + "_stat", AchievementSave.Qtde);         
                }

                if (AchievementSave.Completed)
                {
                    SteamUserStats.SetAchievement(AchievementSave.Name);                
                }
            }
        
            SteamUserStats.StoreStats();
        }
    }
}
