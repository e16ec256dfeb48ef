/*
 * Shows a popup for a newly unlocked power-up. Show fills a localized label, chooses a character
 * picture, places the panel and the mask on that power-up's button, and reveals the arrow only
 * once the dialog is shown. Close fades the arrow, then hides and closes the dialog.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpUnlocked : MonoBehaviour
{
    public TextMeshProUGUI labelText;
    public GameObject Char2;
    public GameObject Char3;
    public ArrowHelp Arrow;
    public RectTransform Mask;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Show(string helpTag, LevelPowerUps powerup, int Char, float ArrowOffSetY = 0f, float ArrowOffSetX=500f)
    {
        labelText.text = LocalizationManager.GetTranslation(helpTag);

        // A Char of 2 or 3 shows that picture; any other value hides both.
        Char2.gameObject.SetActive(Char==2);

        Char3.gameObject.SetActive(Char == 3);

	    // Lightning gets a fixed height and arrow spot; the other kinds sit 250 units below their
	    // button, which must be in LevelPowerUpBar's list.
	    if (powerup == LevelPowerUps.Lightning)
	    {
	        transform.position = new Vector3(transform.position.x,-470,transform.position.z);
	        Arrow.transform.localPosition = new Vector3(470, -110, -10);
	    }
	    else
	    {
            transform.position = new Vector3(transform.position.x, LevelPowerUpBar.instance.GetPowerUp(powerup).transform.position.y - 250f, transform.position.z);
            Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(ArrowOffSetX, ArrowOffSetY);
        }
        Mask.transform.position = LevelPowerUpBar.instance.GetPowerUp(powerup).transform.position;
        // Hidden here and shown by the ShowDialog callback.
        Arrow.gameObject.SetActive(false);


	    Dialogs.ShowDialog(GetComponent<Dialog>(), 2, ShowDialogEffect.Fade, () =>
	    {
	        Arrow.Show(Arrow.transform.position, Arrow.GetComponent<ArrowHelp>().Offset, Vector3.zero);
	        return;
	    });


    }

    public void Close()
    {
        Main.main.SetBlockedUITickCount(0.5f);
        // The UI is blocked for the same 0.5 s that the arrow's alpha fades to 0.
        DOTween.ToAlpha(() => Arrow.GetComponent<Image>().color, x => Arrow.GetComponent<Image>().color = x, 0f, 0.5f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            Dialogs.CloseDialog(GetComponent<Dialog>());
            
        });
    }
    public void OnDisable()
    {
        Debug.Log("Disable");
    }
}
