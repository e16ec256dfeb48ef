/*
 * Lets the player cycle through three characters, showing only the selected one's object and its
 * localized name. Next and Prior wrap ActiveChar around 1..3 and refresh the name, while Update
 * toggles the three objects every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UniRx;
using DarkTonic.MasterAudio;
public class SelectPlayer : MonoBehaviour
{
    public GameObject Char1;
    public GameObject Char2;
    public GameObject Char3;
    public TextMeshProUGUI labelName;
    public int ActiveChar = 1;

    void Start()
    {
        UpdateName();
    }

    // Update is called once per frame
    void Update()
    {
        Char1.gameObject.SetActive(ActiveChar == 1);
        Char2.gameObject.SetActive(ActiveChar == 2);
        Char3.gameObject.SetActive(ActiveChar == 3);
    }


    void UpdateName()
    {

        // The translation term is char followed by the index, for example char2 for the second
        // character.
        labelName.text = LocalizationManager.GetTranslation("char" + ActiveChar);
    }

    public void Next()
    {
        ActiveChar++;
        if (ActiveChar > 3)
        {
            ActiveChar = 1;
        }

        UpdateName();
    }

    public void Prior()
    {
        ActiveChar--;
        if (ActiveChar < 1)
        {
            ActiveChar = 3;
        }

        UpdateName();

    }



}
