/*
 * Holds the game's global settings and handles startup, saving and language for the rest of the
 * game, which reaches it through Main.main.MainConfig. Awake runs once per process: it resolves
 * and creates the save folder, builds the version text, forces cheat mode in debug builds and
 * sends a start event. Load then reads save.dat into the existing Main.main.SaveData, applies
 * screen, volume and language settings, and starts ads for locked games. SaveGame writes that same
 * object back as BSON. Update handles the frame-time readout, the periodic achievement check and
 * the cheat and debug hotkeys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using System.IO;
using System.Text;
using System.Diagnostics;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;

public class MainConfig : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads; only the first MainConfig to reach Awake
    /// does the setup there.
    /// </summary>
    public static bool MainConfigStarted = false;

    [Header("Editor")]
    public TextMeshProUGUI BuildVersion;
    public TextMeshProUGUI BuildFPS;
    public Canvas Canvas, CanvasFront, CanvasLoading, CanvasCursor;

    [Header("Config")]
    public bool UseAchievements;
    public bool CheatMode, Demo, ExternalTranslation;
    public GameLanguage GameLanguage;
    public bool LevelEditor, LogLevelsInfo;
    public Publisher Publisher;

    [Header("RunTime")]
    System.Single deltaTime = 0.0f;
    public bool ShowBuildVersion = false;
    /// <summary>
    /// Countdown in scaled seconds; Update resets it to 2 each time it runs the achievement check.
    /// </summary>
    public float TimeToCheckAchievements;

    

    public List<Sprite> Sprites = new List<Sprite>();
    public string SaveFolder = string.Empty;
    public string BuildVersionText = string.Empty;

    public MyGameConfig Config;

    /// <summary>
    /// Copied into SaveData.UnlockedGame by StartUnlockedInfo, and only when no save file exists
    /// yet.
    /// </summary>
    public bool FullGame = true;

    void Awake()
    {
        // The flag is static, so a MainConfig created by a later scene load returns here and
        // leaves the folder, text and analytics alone.
        if (MainConfigStarted)
        {
            return;
        }
    
    // Called with the default CreateIfNotExists = false, so the folder is created on the next
    // lines instead. The call reads Main.main.MainConfig.Publisher, so Main.main must already be
    // set when this Awake runs.
    SaveFolder = GetSaveFolder();
    Debug.Log("Save Folder : " + SaveFolder);
    if (!Directory.Exists(SaveFolder))
    {
            Directory.CreateDirectory(SaveFolder);
            
        }
    
    // Backslashes become forward slashes so Windows paths display the same way as other platforms'
    // paths.
    BuildVersionText = "Save Folder : " + SaveFolder.Replace("\\", "/") + "\n";
    BuildVersionText += string.Format("Build {0} {1} - Publisher: {2}", Main.Version, Main.VersionDate, Publisher);
    // The panel starts visible only when ShowBuildVersion is set. The Ctrl+Alt toggle in Update
    // relies on the panel and the flag starting out equal.
    BuildVersion.transform.parent.gameObject.SetActive(ShowBuildVersion);
    BuildVersion.text = BuildVersionText;
    Debug.Log(BuildVersionText);

    
    // Debug builds always get cheat mode, whatever the inspector value is.
    if (Debug.isDebugBuild)
    {
        CheatMode = true;
    }
    
    var eventName = "Game Started";
    Dictionary<string, object> eventData = new Dictionary<string, object>();
    eventData.Add("Publisher", this.Publisher.ToString());
    Analytics.CustomEvent(eventName, eventData);

    MainConfigStarted = true;
}

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Exponential moving average with factor 0.1. For example, a smoothed 0.020 s and a new
        // frame of 0.030 s give 0.020 + 0.1 × 0.010 = 0.021 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        if (CheatMode)
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // F5 sets 5x speed only from normal speed. From any other scale, including F4's
                // 0.1, it returns to 1.
                Time.timeScale = Time.timeScale == 1f ? 5 : 1;
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                Time.timeScale = Time.timeScale == 1f ? 0.1f : 1f;
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                Main.main.player.SaveData.Coin += 1000;
            }
        }

        // Time.deltaTime is scaled time, so the F5 speed-up makes checks come more often in real
        // time, and a time scale of 0 stops them.
        if (Main.main.MainConfig.UseAchievements)
        {
            TimeToCheckAchievements -= Time.deltaTime;
            if (TimeToCheckAchievements <= 0)
            {
                TimeToCheckAchievements = 2;
                Achievements.CheckAchievementsCompleted();
            }
        }

        if (ShowBuildVersion)
        {
            // Example: a smoothed 0.0167 s shows as "16.7 ms (60 fps)".
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            BuildFPS.text = string.Format(" {0:0.0} ms ({1:0.} fps)", msec, fps);
        }

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
        {
            if (Input.GetKeyDown(KeyCode.B) || Input.GetKeyDown(KeyCode.V))
            {
                // The panel and the flag are flipped separately, so they stay matched only because
                // Awake set them equal.
                BuildVersion.transform.parent.gameObject.SetActive(!BuildVersion.transform.parent.gameObject.activeSelf);
                ShowBuildVersion = !ShowBuildVersion;
            }
        }

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.S))
        {
            // Opens the save folder path with the system's default handler.
            Application.OpenURL(SaveFolder);
        }
    }

    /// <summary>
    /// Returns true when it has loaded a translation table from StreamingAssets, which tells Load
    /// to skip ConfiguraGameLanguage. Returns false, changing nothing, when ExternalTranslation is
    /// off.
    /// </summary>
    public bool CheckExternalTranslation()
    {
        Debug.Log(LocalizationManager.CurrentLanguage);

        if (ExternalTranslation)
        {
            string Language = string.Empty;

            switch (this.GameLanguage)
            {
                case GameLanguage.AutoDetect:
                    // AutoDetect reads a generic lang.txt rather than choosing a file from the
                    // system language.
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/lang.txt", Encoding.UTF8);
                    break;
                case GameLanguage.English:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/en.txt", Encoding.UTF8);
                    break;
                case GameLanguage.French:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/fr.txt", Encoding.UTF8);
                    break;
                case GameLanguage.German:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/de.txt", Encoding.UTF8);
                    break;
                case GameLanguage.Portuguese:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/br.txt", Encoding.UTF8);
                    break;
                case GameLanguage.Spanish:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/es.txt", Encoding.UTF8);
                    break;
                case GameLanguage.Italian:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/it.txt", Encoding.UTF8);
                    break;
                case GameLanguage.Dutch:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/nl.txt", Encoding.UTF8);
                    break;
                case GameLanguage.Polish:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/pl.csv", Encoding.UTF8);
                    break;
                case GameLanguage.Czech:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/cz.csv", Encoding.UTF8);
                    break;
                case GameLanguage.Russian:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/ru.csv", Encoding.UTF8);
                    break;
                case GameLanguage.Japanese:
                    Language = LocalizationReader.ReadCSVfile(Application.streamingAssetsPath + "/ja.txt", Encoding.UTF8);
                    // Japanese is the only case here that also writes the saved language name.
                    Main.main.SaveData.GameLanguage = "Japanese";
                    break;
                default:
                    // Any enum value without a case throws, so a new GameLanguage member needs a
                    // case both here and in ConfiguraGameLanguage.
                    throw new ArgumentOutOfRangeException();
            }

            // The file is read as tab-separated and replaces the contents of localization source 0
            // instead of merging with it.
            LocalizationManager.Sources[0].Import_CSV(string.Empty, Language, eSpreadsheetUpdateMode.Replace, '\t');
            // The language switched to is entry 1 of source 0's language list after the import, so
            // the file's column order decides which language is shown.
            LocalizationManager.CurrentLanguage = LocalizationManager.Sources[0].mLanguages[1].Name;
            LocalizationManager.LocalizeAll();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Decides the language when no external table is used. A save with no language gets the system
    /// language; any GameLanguage other than AutoDetect then overrides it.
    /// </summary>
    public void ConfiguraGameLanguage()
    {
        if (Main.main.SaveData.GameLanguage == string.Empty)
        {
            Main.main.SaveData.GameLanguage = Application.systemLanguage.ToString();
        }

        switch (this.GameLanguage)
        {
            case GameLanguage.AutoDetect:
                break;
            case GameLanguage.English:
                Main.main.SaveData.GameLanguage = "English";
                break;
            case GameLanguage.French:
                Main.main.SaveData.GameLanguage = "French";
                break;
            case GameLanguage.German:
                Main.main.SaveData.GameLanguage = "German";
                break;
            case GameLanguage.Portuguese:
                Main.main.SaveData.GameLanguage = "Portuguese";
                break;
            case GameLanguage.Spanish:
                Main.main.SaveData.GameLanguage = "Spanish";
                break;
            case GameLanguage.Italian:
                Main.main.SaveData.GameLanguage = "Italian";
                break;
            case GameLanguage.Dutch:
                Main.main.SaveData.GameLanguage = "Dutch";
                break;
            case GameLanguage.Polish:
                Main.main.SaveData.GameLanguage = "Polish";
                break;
            case GameLanguage.Czech:
                Main.main.SaveData.GameLanguage = "Czech";
                break;
            case GameLanguage.Russian:
                Main.main.SaveData.GameLanguage = "Russian";
                break;
            case GameLanguage.Japanese:
                Main.main.SaveData.GameLanguage = "Japanese";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // The name is assigned to the localization manager and then read back, so the saved value
        // ends up as whatever the manager holds after the assignment.
        LocalizationManager.CurrentLanguage = Main.main.SaveData.GameLanguage;
        Main.main.SaveData.GameLanguage = LocalizationManager.CurrentLanguage;
    }

    /// <summary>
    /// Each dialog is created from Resources, placed under the main Canvas, centred at the local
    /// origin and left hidden until Dialogs.ShowDialog opens it.
    /// </summary>
    public void LoadPrefabs()
    {
        Debug.Log("Starting Form Options...");
        Main.main.formOptions = ((GameObject)Instantiate(Resources.Load("Prefabs/formOptions"))).GetComponent<Dialog>();
        Main.main.formOptions.transform.SetParent(Canvas.transform);
        Main.main.formOptions.transform.localPosition = Vector3.zero;
        Main.main.formOptions.gameObject.SetActive(false);

        Debug.Log("Starting Form Quit Game...");
        Main.main.formQuitGame = ((GameObject)Instantiate(Resources.Load("Prefabs/formQuitGame"))).GetComponent<Dialog>();
        Main.main.formQuitGame.transform.SetParent(Canvas.transform);
        Main.main.formQuitGame.gameObject.SetActive(false);
        Main.main.formQuitGame.transform.localPosition = Vector3.zero;

        Debug.Log("Starting FormGameMode...");
        Main.main.formGameMode = ((GameObject)Instantiate(Resources.Load("Prefabs/formGameMode"))).GetComponent<Dialog>();
        Main.main.formGameMode.transform.SetParent(Canvas.transform);
        Main.main.formGameMode.gameObject.SetActive(false);
        Main.main.formGameMode.transform.localPosition = Vector3.zero;

        Debug.Log("Starting Form Extras");
        Main.main.formExtras = ((GameObject)Instantiate(Resources.Load("Prefabs/formExtras"))).GetComponent<Dialog>();
        Main.main.formExtras.transform.SetParent(Canvas.transform);
        Main.main.formExtras.gameObject.SetActive(false);
        Main.main.formExtras.transform.localPosition = Vector3.zero;

        // formRemoveAds is created only for a locked game. MainMenu shows its unlock button only
        // in that case, and that button opens this dialog.
        if (Main.main.SaveData.UnlockedGame == false)
        {
            Debug.Log("Starting Remove Ads");
            Main.main.formRemoveAds = ((GameObject)Instantiate(Resources.Load("Prefabs/formRemoveAds"))).GetComponent<Dialog>();
            Main.main.formRemoveAds.transform.SetParent(Canvas.transform);
            Main.main.formRemoveAds.transform.localPosition = Vector3.zero;
            Main.main.formRemoveAds.gameObject.SetActive(false);
        }
    }

    public void Load()
    {
        Debug.Log("Load Game");
        Debug.Log("Persistet Data Path = " + SaveFolder);

        if (File.Exists(Path.Combine(SaveFolder, "save.dat")))
        {
            // The existence check uses this instance's SaveFolder, but the read goes through
            // Main.main.MainConfig.SaveFolder. Both give the same path only while they are the
            // same object.
            var data = File.ReadAllBytes(Path.Combine(Main.main.MainConfig.SaveFolder, "save.dat"));
            using (var ms = new MemoryStream(data))
            {
                var js = new JsonSerializer();
                var bs = new BsonReader(ms);
                // Populate fills the existing SaveData instance, so any field missing from the
                // file keeps its current value.
                js.Populate(bs, Main.main.SaveData);
            }

            // Windows Store builds never have full screen set from here, either from the save or
            // by default.
            if (Main.main.MainConfig.Publisher != Publisher.WindowsStore)
            {
                Main.main.SetFullScreen(Main.main.SaveData.FullScreen);
            }
            
            Main.main.SetMusicVolume(Main.main.SaveData.MusicVolume);
            Main.main.SetSFXVolume(Main.main.SaveData.SfxVolume);
        }
        else
        {
            if (Main.main.MainConfig.Publisher != Publisher.WindowsStore)
            {
                Main.main.SetFullScreen(true);
            }
            
            // A first run clears the language and unlocks according to FullGame.
            // ConfiguraGameLanguage below then sees the empty name and uses the system language.
            Main.main.SaveData.GameLanguage = string.Empty;
            LocalizationManager.CurrentLanguage = Main.main.SaveData.GameLanguage;
            StartUnlockedInfo();
            Debug.Log("No Previous Game Found...");
        }

        if (!CheckExternalTranslation())
        {
            ConfiguraGameLanguage();
        }

        // Checked after both branches, so it uses either the loaded flag or the one just set by
        // StartUnlockedInfo.
        if (Main.main.SaveData.UnlockedGame == false)
        {
            HeyzapAdsControl.StartAds();
        }
    }

    public void SaveGame()
    {
        // Nothing is written while there are no players, so an existing save.dat is left as it is.
        if (Main.main.SaveData.playerList.Count > 0)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            
            string savePath = Path.Combine(SaveFolder, "save.dat");
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // The Vector2 and Vector3 converters apply to writing only; the reader in Load creates
            // a plain JsonSerializer.
            settings.Converters = new JsonConverter[] { new Vector2Converter(), new Vector3Converter() };
            // FileMode.Create replaces any existing save.dat completely.
            using (var fs = new FileStream(savePath, FileMode.Create))
            {
                var js = JsonSerializer.Create(settings);
                using (var bs = new BsonWriter(fs))
                {
                    js.Serialize(bs, Main.main.SaveData);
                }
            }

            stopWatch.Stop();
            UnityEngine.Debug.Log("Time taken Save Dat: " + stopWatch.Elapsed);
        }
    }

    public void BuyNow()
    {
        LoadingScreen.LoadLevel("paywall");
    }

    internal void StartUnlockedInfo()
    {
        Main.main.SaveData.UnlockedGame = FullGame;
    }

    public Sprite getSprite(string _SpriteName)
    {
        // Returns the first sprite with that exact name, or null if there is none. The Unity bool
        // check skips list slots that are empty or hold destroyed sprites.
        return Sprites.FirstOrDefault(sprite => sprite && sprite.name == _SpriteName);
    }

    /// <summary>
    /// Steam builds save to a fixed subfolder of persistentDataPath; every other publisher uses
    /// persistentDataPath itself. Folders are created only when CreateIfNotExists is true.
    /// </summary>
    public static string GetSaveFolder(bool CreateIfNotExists = false)
    {
        if (Main.main.MainConfig.Publisher == Publisher.Steam)
        {
            string saveFolder = Path.Combine(Application.persistentDataPath, "Example Studio/Secrets of Magic 2 - Witches and Wizards/");
            if (CreateIfNotExists && !Directory.Exists(saveFolder))
            {
                Directory.CreateDirectory(saveFolder);
            }
            if (CreateIfNotExists && !Directory.Exists(Application.persistentDataPath))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
            }

            return saveFolder;
        }
        else
        {
            return Application.persistentDataPath;
        }
    }
}
