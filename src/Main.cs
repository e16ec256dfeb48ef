/*
 * Persistent singleton that holds the game's global state: save data, config, the UI-blocking
 * countdown, the screen resolution, audio volumes and the full-screen black overlay. Awake keeps
 * the first instance across scene loads and destroys any later copy. Start records the desktop
 * resolution and runs StartGame once, which loads the config and achievements, and it sends a game
 * launched in the "loading" scene on to the main menu. FixedUpdate counts down the UI block and
 * pushes the saved volumes into MasterAudio. Update applies pending resolution changes, ticks the
 * active player and routes Escape and Return to the top modal. FadeInBlack and FadeOutBlack drive
 * the overlay that LoadingScreen uses.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class Main : MonoBehaviour
{


    public static string Version = "1.1.8";
    public static string VersionDate = "Oct-05-2017";
    public static Main main;

    public Player player
    {
        get
        {
            // The default ActivePlayerIndex of -1, or any index outside playerList, yields no
            // player.
            if (SaveData.ActivePlayerIndex >= 0 && SaveData.ActivePlayerIndex <= SaveData.playerList.Count - 1)
            {
                return SaveData.playerList[SaveData.ActivePlayerIndex];
            }
            return null;
        }
    }

    [Header("Editor")]
    public GameObject BlockUI;

    public Dialog formOptions;
    public Dialog formQuitGame;
    public Dialog formExtras;
    public Dialog formGameMode;
    public Dialog formRemoveAds;

    public MainConfig MainConfig;
    public MyIAPManager MyIAPManager;

    public const int ScorePorToken = 10;
    public UnityEngine.UI.Image BlackFront;
    public RectTransform formAchievements;
    public formAchievementUnlocked formAchievementUnlocked;

    [Header("Runtime")]
    public GameCursor GameCursor;

    public bool GameStarted;
    public bool LoadingFinished;
    public bool NeedChangeResolution;
    public Vector2 RunningResolution;
    public float RunningTime;
    public float BlockedUITickCount;

    [Header("SaveData")]
    public SaveData SaveData;

    void Awake()
    {
        Application.targetFrameRate = 60;
        Application.runInBackground = false;

        DOTween.SetTweensCapacity(350, 50);

        if (main == null)
        {
            Debug.Log("Starting Main...");
            DontDestroyOnLoad(gameObject);
            main = this;
        }
        else
        {
            // A later Main, such as one in a scene loaded again, is destroyed so only the first
            // instance remains.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        RunningResolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        Debug.Log("Start Game... Resolution " + RunningResolution.ToString());
        StartGame();

        // The IAP manager is created only while the game is not unlocked and none is assigned.
        if (!main.SaveData.UnlockedGame && MyIAPManager == null)
        {
            MyIAPManager = new MyIAPManager();
        }

        if (SceneManager.GetActiveScene().name == "loading")
        {
            LoadingScreen.LoadLevel("mainmenu");
        }
        // LoadLevel only starts a fade, so FinishLoading runs right away in the same frame.
        FinishLoading();
    }

    public void StartGame()
    {
        if (!GameStarted)
        {
            GameStarted = true;
            Load();

            if (MainConfig.UseAchievements)
            {
                Achievements.StartAchievements();
            }
        }
    }

    public void Load()
    {
        MainConfig.Load();
    }

    void FixedUpdate()
    {
        RunningTime += Time.fixedDeltaTime;
        // The countdown keeps falling below zero, and BlockUI stays active only while it is
        // positive, so a value of 0.5 blocks input for half a second of fixed time.
        BlockedUITickCount -= Time.fixedDeltaTime;
        BlockUI.gameObject.SetActive(BlockedUITickCount > 0);

        // Volumes are pushed only once MasterAudio exists and has finished warming.
        if (!DarkTonic.MasterAudio.MasterAudio.IsWarming && DarkTonic.MasterAudio.MasterAudio.SafeInstance != null)
        {
            DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = SaveData.SfxVolume;
            DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = SaveData.MusicVolume;
        }
    }

    public void SetBlockedUITickCount(float f)
    {
        // A shorter request never cuts an active block short; for example, 0.5 while 100 is
        // pending is ignored.
        if (f > BlockedUITickCount)
            BlockedUITickCount = f;
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            // Losing focus triggers a save through MainConfig.
            Save();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (NeedChangeResolution)
        {
            // The flag is cleared first, so each request causes a single resolution change.
            NeedChangeResolution = false;
            ChangeGameRosolution();
        }

        if (player != null)
            player.Update();

        // Return / Escape key intercepts.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The top modal is the last one in Dialogs.Modals. Its escape button is clicked only
            // if it exists, is interactable and has persistent listeners; otherwise the press is
            // passed on through ReturnEscapeEvent.
            if (Dialogs.Modals.Count > 0 && Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton != null && Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton.interactable && Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton.onClick.GetPersistentEventCount() > 0)
            {
                Dialogs.Modals[Dialogs.Modals.Count - 1].EscapeButton.onClick.Invoke();
            }
            else
            {
                ReturnEscapeEvent.EscapePressed = true;
            }
        }

        // Return / Enter key intercepts.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // This follows the same rule as Escape, using the top modal's OK button.
            if (Dialogs.Modals.Count > 0 && Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton != null && Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton.interactable & Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton.onClick.GetPersistentEventCount() > 0)
            {
                Dialogs.Modals[Dialogs.Modals.Count - 1].OkButton.onClick.Invoke();
            }
            else
            {
                ReturnEscapeEvent.OkPressed = true;
            }
        }
    }

    #region Setters

    public void SetSFXVolume(float value)
    {
        SaveData.SfxVolume = value;
    }

    public void SetMusicVolume(float value)
    {
        SaveData.MusicVolume = value;
    }

    public void ChangeFirstCursor()
    {
        SetCustomCursor(SaveData.CustomCursor);
    }

    /// <summary>
    /// Stores the choice; the cursor shown is always the system's.
    /// </summary>
    public void SetCustomCursor(bool customCursor)
    {
        SaveData.CustomCursor = customCursor;
        Cursor.visible = true;
    }

    public void FinishLoading()
    {
        Debug.Log("Finishing Loading...");
        LoadingFinished = true;
        MainConfig.LoadPrefabs();
    }

    public void Save()
    {
        MainConfig.SaveGame();
    }

    public void SetFullScreen(bool _fullScreen)
    {
        SaveData.FullScreen = _fullScreen;
        Screen.fullScreen = _fullScreen;
        // The actual resize happens on the next Update through ChangeGameRosolution.
        NeedChangeResolution = true;

        // On macOS, after loading, the resize is also repeated at about 0.2, 0.7 and 1.7 seconds.
        if (Application.platform == RuntimePlatform.OSXPlayer && LoadingFinished)
            StartCoroutine(ChangeResolutionMac(_fullScreen));
    }

    public IEnumerator ChangeResolutionMac(bool _fullscreen)
    {
        yield return new WaitForSeconds(0.2f);
        ChangeGameRosolution();
        yield return new WaitForSeconds(0.5f);
        ChangeGameRosolution();
        yield return new WaitForSeconds(1);
        ChangeGameRosolution();

        // After the retries, windowed mode is set again when full screen is off.
        if (!main.SaveData.FullScreen)
        {
            Screen.fullScreen = false;
        }
    }

    void ChangeGameRosolution()
    {
        if (!main.SaveData.FullScreen)
        {
            // Windowed size is 80% of the starting resolution, so 1920x1080 becomes 1536x864.
            Screen.SetResolution((int)(RunningResolution.x * 0.8f), (int)(RunningResolution.y * 0.8f), false);
            Debug.Log(string.Format("Windowed Mode - {0}x{1}", (int)(RunningResolution.x * 0.8f), (int)(RunningResolution.y * 0.8f)));
        }
        else
        {
            // In full screen the resolution is set again only when it differs from the recorded
            // one.
            if (Screen.currentResolution.width != RunningResolution.x || Screen.currentResolution.height != RunningResolution.y)
            {
                Screen.SetResolution((int)RunningResolution.x, (int)RunningResolution.y, true);
            }
            Debug.Log(string.Format("Full Screen - {0}x{1}", (int)RunningResolution.x, (int)RunningResolution.y));
        }
    }

    #endregion

    #region Unity Events

    public void OnLevelWasLoaded(int level)
    {
        // Modals from the previous scene are dropped whenever a level loads.
        Dialogs.Modals.Clear();
    }

    public void FadeInBlack(Action _OnComplete = null, float _Alpha = 1)
    {
        // Making BlackFront the last sibling draws it above the other UI. The build-version parent
        // is then moved after it so that text stays visible.
        BlackFront.rectTransform.SetAsLastSibling();
        BlackFront.color = new Color(1, 1, 1, 0);
        BlackFront.gameObject.SetActive(true);
        // The callback runs when the 0.5 s fade ends; LoadLevel uses it to open the loading scene.
        DOTween.ToAlpha(() => BlackFront.color, x => BlackFront.color = x, _Alpha, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
        {
            if (_OnComplete != null)
            {
                _OnComplete();
            }
        });
        MainConfig.BuildVersion.transform.parent.SetAsLastSibling();
    }

    public void FadeOutBlack(Action _OnComplete = null)
    {
        BlackFront.rectTransform.SetAsLastSibling();
        // The fade always starts from full opacity, whatever the current alpha, and the overlay is
        // hidden once it reaches zero.
        BlackFront.color = new Color(1, 1, 1, 1);
        DOTween.ToAlpha(() => BlackFront.color, x => BlackFront.color = x, 0, 0.3f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            BlackFront.gameObject.SetActive(false);
            if (_OnComplete != null)
            {
                _OnComplete();
            }
        });
        MainConfig.BuildVersion.transform.parent.SetAsLastSibling();
    }

    void OnApplicationQuit()
    {
        Debug.Log("Application ending after " + Time.time + " seconds");
    }

    #endregion
}
