/*
 * Sets up a screen with a translated title and buttons that open a store page in the browser or
 * load the main menu scene.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuyNow : MonoBehaviour
{
    public TextMeshProUGUI labelTitle;
    void Start()
    {
        // Saved levels 17 and above get the "demoended" text, and lower ones get "demoversion".
        labelTitle.text = LocalizationManager.GetTranslation(Main.main.player.SaveData.Level>=17?"demoended":"demoversion");
    }


    void Update()
    {
        
    }

    public void Buy()
    {
        Application.OpenURL("http://store.example/full-game");
    }

    public void MainMenu()
    {
        LoadingScreen.LoadLevel("mainmenu");
    }
}
