/*
 * Runs the main menu scene. Awake sets the static instance, shows or hides buttons according to
 * publisher and unlock state, and fades in from black. Start makes sure there is an active player,
 * or opens player creation when there are none, and then starts the delayed intro tweens and the
 * looping mist. The public methods are button handlers that open dialogs created by
 * MainConfig.LoadPrefabs or load other scenes.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System;

public class MainMenu : MonoBehaviour
{
    public static MainMenu instance;

    [Header("Config")]
    public Image edWelcomeBack;
	public TextMeshProUGUI edWelcome;
	public Animator MenuAnimator;
	public TextMeshProUGUI BuildVersion;

	[Header("Animator")]
    public RectTransform Mist1, Mist2;

	[Header("Dialogs")]
	public Dialog formCreatePlayer;
	public formError formError;
	public RectTransform formPlayers, btExtras;
	public CanvasGroup btAchievements;
	public GameObject btLevelEditor;
	public RectTransform btUnlockNow, btQuit, btMoreGames;
	public Animator Animator;

	public List<Image> Clouds = new List<Image>();

	private void Awake()
    {
        // Set on every Awake, so it always points at the most recently loaded menu.
        instance = this;
        
        MenuAnimator.SetBool("Play", true);
        btUnlockNow.gameObject.SetActive(false);
        BuildVersion.text = string.Format("<color=white>Version</color> {0} <color=white>- Build</color> {1}", Main.Version, Main.VersionDate);
	    // The version label is visible only in cheat mode, which MainConfig turns on for every
	    // debug build.
	    BuildVersion.gameObject.SetActive(Main.main.MainConfig.CheatMode);

        Main.main.FadeOutBlack();

        // Mobile and Windows Store publishers never show Quit. A locked game shows Unlock Now, and
        // an unlocked one shows More Games. In the locked case btMoreGames keeps whatever state
        // the scene gave it.
        if (Main.main.MainConfig.Publisher == Publisher.iOSFree || Main.main.MainConfig.Publisher == Publisher.iOSFull ||
		    Main.main.MainConfig.Publisher == Publisher.GoogleAndroidFree || Main.main.MainConfig.Publisher == Publisher.GoogleAndroidFull ||
			Main.main.MainConfig.Publisher == Publisher.AmazonAndroidFree || Main.main.MainConfig.Publisher == Publisher.AmazonAndroidFull ||
			Main.main.MainConfig.Publisher == Publisher.WindowsStore || Main.main.MainConfig.Publisher == Publisher.WindowsStoreFull)
        {
            btQuit.gameObject.SetActive(false);
            if (!Main.main.SaveData.UnlockedGame)
            {
                btUnlockNow.gameObject.SetActive(true);
            }
            else
            {
                btUnlockNow.gameObject.SetActive(false);
                btMoreGames.gameObject.SetActive(true);
            }
        }
        else
        {
            btQuit.gameObject.SetActive(true);
            btMoreGames.gameObject.SetActive(false);
            btUnlockNow.gameObject.SetActive(false);
        }
    }

    void Start()
	{
		LoadingScreen.LasttLevelLoaded = "mainmenu";

		// Clears a placeholder name so that the check below treats that player as having no name.
		if (Main.main.player != null && Main.main.player.SaveData.Name == "Player(Editor)")
		{
			Main.main.player.SaveData.Name = string.Empty;
		}

		if (Main.main.player == null || Main.main.SaveData.ActivePlayerIndex == -1 || Main.main.player.SaveData.Name == string.Empty)
		{
			if (Main.main.SaveData.playerList.Count == 0)
			{
				// Opens player creation only when no player exists at all. When players exist, the
				// first one is chosen instead.
				Dialogs.ShowDialog(formCreatePlayer, 2);
			}
			else
			{
				Main.main.SaveData.ActivePlayerIndex = 0;
			}
		}

		// Ease In
		btExtras.GetComponent<CanvasGroup>().alpha = 0;
		// The tween reads and writes the CanvasGroup alpha through lambdas, going from 0 to 1 over
		// 1 s after a 1.5 s delay. Every intro effect here uses the same 1.5 s start.
		DOTween.To(() => btExtras.GetComponent<CanvasGroup>().alpha, x => btExtras.GetComponent<CanvasGroup>().alpha = x, 1, 1).SetDelay(1.5f).SetEase(Ease.OutSine);
		
		edWelcomeBack.color = new Color(0,0,0,0);
		edWelcomeBack.DOFade(0.4f, 0.2f).SetDelay(1.5f);
		edWelcome.transform.localScale = new Vector3(0,0,1);
		edWelcome.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).SetDelay(1.5f);
		
		if (Main.main.MainConfig.UseAchievements)
		{
			btAchievements.gameObject.SetActive(true);
			btAchievements.alpha = 0;
			btAchievements.DOFade(1, 0.5f).SetDelay(1.5f);
		}
		else
		{
			btAchievements.gameObject.SetActive(false);
		}

		// The last argument, 1.5, makes the menu sound start together with the 1.5 s intro tweens.
		MasterAudio.PlaySound("sfx_menu_in", 1f, null, 1.5f);
        Main.main.SetBlockedUITickCount(2);
        
        if(Main.main.MainConfig.LevelEditor == false)
        {
            btLevelEditor.gameObject.SetActive(false);
        }

        /* CLOUD MOVEMENT */
        Mist1.anchoredPosition = new Vector2(-6450, 0);
        Mist2.anchoredPosition = new Vector2(-6450, 0);
        Mist1.DOAnchorPos(new Vector2(6450, 0), 350, false).SetEase(Ease.Linear).SetLoops(-1);
        Mist2.DOAnchorPos(new Vector2(6450, 0), 300, false).SetEase(Ease.Linear).SetLoops(-1);
        /* CLOUD MOVEMENT END */
    }

    public void ChangePlayer()
    {
        Dialogs.ShowDialog(formPlayers);
    }

    public void Quit()
    {
        Dialogs.ShowDialog(Main.main.formQuitGame);
    }

    public void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions);
    }

    public void Play()
    {
        Main.main.Save();

        // Save runs before NeedShowIntro is cleared, so the cleared value is not part of that
        // save.
        if (Main.main.player.SaveData.NeedShowIntro)
        {
            LoadingScreen.LoadLevel("intro");
            Main.main.player.SaveData.NeedShowIntro = false;
        }
        else
        {
            LoadingScreen.LoadLevel("map");
        }	
	}
    
    public void LevelEditor()
    {
	    Main.main.Save();
	    LoadingScreen.LoadLevel("editor");

    }

    public void Extras()
    {
        Dialogs.ShowDialog(Main.main.formExtras);
    }

    public void Update()
    {
	    
    }

    void FixedUpdate()
    {
        // Rebuilt on every physics step from the "welcome" format string. When there is no player,
        // the translated word "player" replaces the name.
        edWelcome.text = string.Format(LocalizationManager.GetTranslation("welcome"), Main.main.player != null ? Main.main.player.SaveData.Name : LocalizationManager.GetTranslation("player"));
    }

    public void BuyNow()
    {
        // Loads the "demo" scene, while MainConfig.BuyNow loads "paywall".
        LoadingScreen.LoadLevel("demo");
    }

    public void UnlockNow()
    {
        Dialogs.ShowDialog(Main.main.formRemoveAds);
    }

    public void Achievements()
    {
        Dialogs.ShowDialog(Main.main.formAchievements);
    }

    public void MoreGames()
    {
        RateControl.ShowMoreGames();
    }
}
