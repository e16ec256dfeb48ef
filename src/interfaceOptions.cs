/*
 * Options dialog. On enable it copies saved settings into its widgets and takes a SaveData backup.
 * Widget handlers push changes straight to Main or the save data. Ok saves and, if the game mode
 * changed while in the "level" scene, reloads that scene after a second. Cancel restores the
 * backup. A pop-up language panel picks the localization language, and the flag button reflects
 * the saved language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DarkTonic.MasterAudio;

using TMPro;

using I2.Loc;
using UnityEngine.SceneManagement;

public class interfaceOptions : MonoBehaviour
{
    public Slider SFXVolume;
    public Slider MusicVolume;

    [Header("Editor")]
    public TextMeshProUGUI labelGameMode;
    public TextMeshProUGUI labelDifficulty;

    [Header("Buttons")]
    public Toggle cbCustomCursor;
    public Toggle cbFullScreen;
    public Toggle cbShowHelp;
    public Toggle cbShowHint;

    public RectTransform btOk;
    public RectTransform btCancel;

    public Image btFlag;

    [Header("Language")]
    public List<Sprite> SpriteFlags = new List<Sprite>();
    public List<Toggle> LanguageToggles = new List<Toggle>();

    public RectTransform LanguageGameObject;
    public void Awake()
    {
        // The cursor and full-screen options apply only off mobile, so they are hidden there.
        cbCustomCursor.gameObject.SetActive(!Application.isMobilePlatform);
        cbFullScreen.gameObject.SetActive(!Application.isMobilePlatform);
    }

    public static bool IsWindowsMobile
    {
        get
        {
            return false;
        }
    }

    // Start is called before the first frame update
    void Start ()
    {

	}

    void OnEnable ()
    {
        // The checks allow these toggles to be unassigned.
        if (cbCustomCursor)
        {
            cbCustomCursor.isOn = Main.main.SaveData.CustomCursor;
        }
        if (cbFullScreen)
        {
            cbFullScreen.isOn = Main.main.SaveData.FullScreen;
        }
        // Help and hint are per-player settings, so they are loaded only when a player is active.
        if (Main.main.player != null)
        {
            cbShowHelp.isOn = Main.main.player.SaveData.ShowHelp;
            cbShowHint.isOn = Main.main.player.SaveData.ShowHint;
        }
        
		SFXVolume.value = Main.main.SaveData.SfxVolume;
        MusicVolume.value = Main.main.SaveData.MusicVolume;

        UpdateFlagSprite();
        UpdateGameMode();

        // Taken after every widget is filled in, so Cancel can roll back anything changed while
        // the dialog is open.
        Main.main.SaveData.Backup();
    }
    private void UpdateGameMode()
    {
        if (Main.main.player == null) return;
        labelGameMode.text = LocalizationManager.GetTranslation((Main.main.player.SaveData.GameMode == GameMode.gmChallenge ? "challenge" : "relaxed"));
        labelDifficulty.text = LocalizationManager.GetTranslation((Main.main.player.SaveData.Difficulty == Difficulty.Casual ? "casual" : "expert"));
    }
    public void UpdateFlagSprite()
    {
        // The flag button's parent is visible only when the configured language is AutoDetect.
        btFlag.transform.parent.gameObject.SetActive(Main.main.MainConfig.GameLanguage == GameLanguage.AutoDetect);

        if (btFlag.transform.parent.gameObject.activeSelf == false)
        {
            // With the flag hidden, OK and Cancel are centred at x -105 and 105, keeping their y.
            btOk.anchoredPosition = new Vector2(-105, btOk.anchoredPosition.y);
            btCancel.anchoredPosition = new Vector2(105, btCancel.anchoredPosition.y);
        }

        // Matches by substring and the first hit wins. "Portuguese (Brazil)" gives the Brazil
        // flag, and any language not listed falls back to "Usa".
        if (Main.main.SaveData.GameLanguage.Contains("Portuguese"))
            btFlag.sprite = getFlagSprite("Brazil");
        else if (Main.main.SaveData.GameLanguage.Contains("French"))
            btFlag.sprite = getFlagSprite("France");
        else if (Main.main.SaveData.GameLanguage.Contains("German"))
            btFlag.sprite = getFlagSprite("Germany");
        else if (Main.main.SaveData.GameLanguage.Contains("Italian"))
            btFlag.sprite = getFlagSprite("Italy");
        else if (Main.main.SaveData.GameLanguage.Contains("Dutch"))
            btFlag.sprite = getFlagSprite("Netherlands");
        else if (Main.main.SaveData.GameLanguage.Contains("Japanese"))
            btFlag.sprite = getFlagSprite("Japan");
        else if (Main.main.SaveData.GameLanguage.Contains("Russian"))
            btFlag.sprite = getFlagSprite("Russia");
        else if (Main.main.SaveData.GameLanguage.Contains("Spanish"))
            btFlag.sprite = getFlagSprite("Spain");
        else if (Main.main.SaveData.GameLanguage.Contains("Polish"))
            btFlag.sprite = getFlagSprite("Poland");
        else if (Main.main.SaveData.GameLanguage.Contains("Czech"))
            btFlag.sprite = getFlagSprite("Czech-Republic");
        else
            btFlag.sprite = getFlagSprite("Usa");
    }
    /// <summary>
    /// Linear search of SpriteFlags by asset name; returns null when no sprite has that name.
    /// </summary>
    private Sprite getFlagSprite(string sprite)
    {
        foreach (Sprite sp in SpriteFlags)
        {
            if (sp.name == sprite)
                return sp;
        }
        return null;
    }

    public void ShowHelp(bool _value)
    {
        if (Main.main.player == null) return;
        Main.main.player.SaveData.ShowHelp = _value;
    }
    public void ShowHint(bool _value)
    {
        if (Main.main.player == null) return;
        Main.main.player.SaveData.ShowHint = _value;
    }
    public void CustomCursor(bool _value)
    {
        Main.main.SetCustomCursor(_value);
    }
    public void FullScreen(bool _value)
    {
        Main.main.SetFullScreen(_value);
    }

    public void SetSFXVolume(float _Volume)
    {
        Main.main.SetSFXVolume(_Volume);
    }
    public void SetMusicVolume(float _Volume)
    {
        Main.main.SetMusicVolume(_Volume);
    }

    // Update is called once per frame
    void Update ()
    {      
	}

    public void Ok()
    {
        Main.main.Save();
        Dialogs.CloseDialog(this.GetComponent<Dialog>());

        // The reload is limited to the "level" scene; elsewhere, saving is enough.
        if (Main.main.SaveData.ChangedGameMode())
        {
            if (SceneManager.GetActiveScene().name == "level")
            {
                // Sets the blocked-UI tick count before the delayed call.
                Main.main.SetBlockedUITickCount(1);

                // After one second, the open modals are closed and the level is reloaded through
                // the loading screen.
                DOVirtual.DelayedCall(1f, () =>
                {
                    Dialogs.CloseModals();
                    LoadingScreen.LoadLevel("level");
                });
            }
        }
    }
    public void Cancel()
    {
        // Rolls SaveData back to the copy taken in OnEnable before the dialog closes.
        Main.main.SaveData.Restore();

        Dialogs.CloseDialog(this.GetComponent<Dialog>());
    }


    public void Portuguese(bool isOn)
    {
        // Switching toggles also fires the previously selected toggle's handler with false, and
        // that call returns here. Choosing German after Dutch runs Dutch(false), which does
        // nothing, then German(true), which applies the change.
        if (!isOn) return;
        // The language is assigned only when it differs from the current one.
        if (LocalizationManager.CurrentLanguage != "Portuguese (Brazil)")
            LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
        // Stores the full language name, which UpdateFlagSprite and Language match by substring.
        Main.main.SaveData.GameLanguage = "Portuguese (Brazil)";
        UpdateFlagSprite();
    }
    public void English(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "English (United States)")
            LocalizationManager.CurrentLanguage = "English (United States)";
        Main.main.SaveData.GameLanguage = "English (United States)";
        UpdateFlagSprite();
    }
    public void German(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "German")
            LocalizationManager.CurrentLanguage = "German";
        Main.main.SaveData.GameLanguage = "German";
        UpdateFlagSprite();
    }
    public void Italian(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Italian")
            LocalizationManager.CurrentLanguage = "Italian";
        Main.main.SaveData.GameLanguage = "Italian";
        UpdateFlagSprite();
    }
    public void Japanese(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Japanese")
            LocalizationManager.CurrentLanguage = "Japanese";
        Main.main.SaveData.GameLanguage = "Japanese";
        UpdateFlagSprite();
    }
    public void French(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "French")
            LocalizationManager.CurrentLanguage = "French";
        Main.main.SaveData.GameLanguage = "French";
        UpdateFlagSprite();
    }
    public void Dutch(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Dutch")
            LocalizationManager.CurrentLanguage = "Dutch";
        Main.main.SaveData.GameLanguage = "Dutch";
        UpdateFlagSprite();
    }
    public void Russian(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Russian")
            LocalizationManager.CurrentLanguage = "Russian";
        Main.main.SaveData.GameLanguage = "Russian";
        UpdateFlagSprite();
    }
    public void Polish(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Polish")
            LocalizationManager.CurrentLanguage = "Polish";
        Main.main.SaveData.GameLanguage = "Polish";
        UpdateFlagSprite();
    }
    public void Spanish(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Spanish")
            LocalizationManager.CurrentLanguage = "Spanish";
        Main.main.SaveData.GameLanguage = "Spanish";
        UpdateFlagSprite();
    }
    public void Czech(bool isOn)
    {
        if (!isOn) return;
        if (LocalizationManager.CurrentLanguage != "Czech")
            LocalizationManager.CurrentLanguage = "Czech";
        Main.main.SaveData.GameLanguage = "Czech";
        UpdateFlagSprite();
    }

    public void Language()
    {
        // The panel's background image stays off while the panel scales up from zero and is turned
        // back on when the tween completes.
        LanguageGameObject.GetComponent<Image>().enabled = false;
        LanguageGameObject.transform.localScale = new Vector3(0, 0, 1f);
        LanguageGameObject.gameObject.SetActive(true);

        LanguageGameObject.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            LanguageGameObject.GetComponent<Image>().enabled = true;
        });

        // Toggle indices follow this order: 0 English, 1 Dutch, 2 Spanish, 3 German, 4 Japanese, 5
        // French, 6 Portuguese, 7 Italian. Any other saved language sets no toggle here.
        if (Main.main.SaveData.GameLanguage.Contains("English"))
            LanguageToggles[0].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Dutch"))
            LanguageToggles[1].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Spanish"))
            LanguageToggles[2].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("German"))
            LanguageToggles[3].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Japanese"))
            LanguageToggles[4].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("French"))
            LanguageToggles[5].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Portuguese"))
            LanguageToggles[6].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Italian"))
            LanguageToggles[7].isOn = true;

        MasterAudio.PlaySound("sfx_menu_in");
    }
    public void LanguageClose()
    {
        LanguageGameObject.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetEase(Ease.InSine).OnComplete(()=>
        {
            LanguageGameObject.gameObject.SetActive(false);
        });

        // The background image is turned off at once, while the panel shrinks over 0.5 s and is
        // deactivated only when that finishes.
        LanguageGameObject.GetComponent<Image>().enabled = false;

        MasterAudio.PlaySound("sfx_menu_out");
    }

    public void ChangeGameMode()
    {
        // Opens the game-mode dialog; the labels pick up its result through the FixedUpdate
        // refresh.
        Dialogs.ShowDialog(Main.main.formGameMode, 0, ShowDialogEffect.Fade);
    }

    public void FixedUpdate()
    {
        // Refreshing on every physics step keeps the mode and difficulty labels current after the
        // game-mode dialog changes them. It does nothing while no player is active.
        UpdateGameMode();
    }
}
