/*
 * Runs the dialog that upgrades a power-up from level 1 to 2 or from 2 to 3. Show stores the
 * power-up, then fills the price, target level, localized title and description, and the help
 * picture for its kind and next level before opening the dialog. Buy checks the player's coins
 * against the same price. If they are enough, it charges them, raises the level, resets the saved
 * token count and closes the dialog. If not, it plays a timed "need more coins" animation and
 * locks the button until it ends.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using DigitalRuby.ThunderAndLightning;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PowerUpUpgrade : MonoBehaviour
{
    public TextMeshProUGUI labelTitle;
    public TextMeshProUGUI labelDescription;
    public TextMeshProUGUI labelPrice;
    public TextMeshProUGUI labelLevel;
    public RectTransform Level1;
    public RectTransform Level2;
    public RectTransform Level3;
    public RectTransform btBuy;
    public RectTransform Coin;
    public RectTransform NeedMoreCoins;
    public LightningBoltShapeSphereScript Raio;
    public Image Image;

    public RectTransform HelpWand2;
    public RectTransform HelpWand3;

    public RectTransform HelpStake2;
    public RectTransform HelpStake3;

    public RectTransform HelpTorch2;
    public RectTransform HelpTorch3;

    public RectTransform HelpHammer2;
    public RectTransform HelpHammer3;

    public RectTransform PowerUpImage;

    [Header("Runtime")]
    public LevelPowerUp PowerUp;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
	{

	    
	}

    public void Buy()
    {
	    // The price depends on the current level: level 1 costs PriceToUpgrade1, any other level
	    // costs PriceToUpgrade2, both here and in Show.
	    if (Main.main.player.SaveData.Coin >= (PowerUp.PowerUpSave.Level == 1 ? PowerUp.PriceToUpgrade1 : PowerUp.PriceToUpgrade2))
	    {
	        CoinUse.Spawn(PowerUp.PowerUpSave.Level == 1 ? PowerUp.PriceToUpgrade1 : PowerUp.PriceToUpgrade2, btBuy.transform.position);
	        Main.main.player.SaveData.Coin = Main.main.player.SaveData.Coin - (PowerUp.PowerUpSave.Level == 1 ? PowerUp.PriceToUpgrade1 : PowerUp.PriceToUpgrade2);
            // The level is raised only after the coins are taken; ControlLevelUnlock then
            // refreshes the power-up for its new level.
            PowerUp.PowerUpSave.Level++;
            PowerUp.ControlLevelUnlock();
	        Dialogs.CloseDialog(gameObject);
	        MasterAudio.PlaySound("sfx_use_coin");
            MasterAudio.PlaySound("sfx-coins");

            PowerUp.PowerUpSave.Tokens = 1000;

            Achievements.GetAchievementSave("achiev_04", 1).SetQtde(1);
        }
        else
	    {
	        // The button stays off until the shrink tween's callback runs, so repeated taps can't
	        // stack the animation.
	        GetComponentInChildren<Button>().interactable = false;

            Coin.transform.DOScale(new Vector3(0f,0f,1f), 0.2f);
	        MasterAudio.PlaySound("sfx-needmorecoins");
            NeedMoreCoins.transform.localScale = new Vector3(0f,0f,1f);
	        NeedMoreCoins.gameObject.SetActive(true);
	        // Timeline: the notice grows over 0–0.5 s, holds, shrinks over 1–1.5 s, then the coin
	        // grows back over 0.3 s and the button is re-enabled.
	        NeedMoreCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

	        NeedMoreCoins.transform.DOScale(new Vector3(0f,0f,1f), 0.5f).SetEase(Ease.InBack).SetDelay(1).OnComplete(() =>
	        {
	            NeedMoreCoins.gameObject.SetActive(false);
                Coin.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
	            GetComponentInChildren<Button>().interactable = true;
	        });

	    }
	}

    public void Show(LevelPowerUp _PowerUp)
    {
        PowerUp = _PowerUp;
        // Level2 shows from level 1 and Level3 from level 2; Level1 is left as it is.
        Level2.gameObject.SetActive(PowerUp.PowerUpSave.Level >= 1);
        Level3.gameObject.SetActive(PowerUp.PowerUpSave.Level >= 2);
        labelPrice.text =(PowerUp.PowerUpSave.Level == 1 ? PowerUp.PriceToUpgrade1.ToString() : PowerUp.PriceToUpgrade2.ToString());

        // The translated "upgrade" text is used as a format and filled with the target level: 2
        // when the current level is 1, otherwise 3.
        labelLevel.SetText(LocalizationManager.GetTranslation("upgrade"), PowerUp.PowerUpSave.Level == 1 ? 2 : 3);
        Image.sprite = _PowerUp.Sprite;
        // Raio's radius is 2 before the first upgrade and 5 for any other level.
        Raio.Radius = PowerUp.PowerUpSave.Level == 1 ? 2 : 5;
	    switch (PowerUp.PowerUp)
	    {
	        case LevelPowerUps.Wand:
	            labelTitle.text = LocalizationManager.GetTranslation("wand_upgrade");
                // Description keys end with the current level, so a level-1 wand reads
                // "help_wand_upgrade1".
                labelDescription.text = LocalizationManager.GetTranslation("help_wand_upgrade"+ PowerUp.PowerUpSave.Level);
	            HelpHammer2.gameObject.SetActive(false);
	            HelpHammer3.gameObject.SetActive(false);
	            HelpStake2.gameObject.SetActive(false);
	            HelpStake3.gameObject.SetActive(false);
	            HelpTorch2.gameObject.SetActive(false);
	            HelpTorch3.gameObject.SetActive(false);
	            // Each case turns every help picture off except its own kind's picture for the
	            // next level: the "2" one at level 1, the "3" one at level 2.
	            HelpWand2.gameObject.SetActive(PowerUp.PowerUpSave.Level == 1);
	            HelpWand3.gameObject.SetActive(PowerUp.PowerUpSave.Level == 2);
	            PowerUpImage.anchoredPosition = new Vector2(-161f, -151f);
                break;
            case LevelPowerUps.Torch:
	            labelTitle.text = LocalizationManager.GetTranslation("torch_upgrade");
                labelDescription.text = LocalizationManager.GetTranslation("help_torch_upgrade" + PowerUp.PowerUpSave.Level);
                HelpHammer2.gameObject.SetActive(false);
	            HelpHammer3.gameObject.SetActive(false);
	            HelpStake2.gameObject.SetActive(false);
	            HelpStake3.gameObject.SetActive(false);
	            HelpTorch2.gameObject.SetActive(PowerUp.PowerUpSave.Level == 1);
	            HelpTorch3.gameObject.SetActive(PowerUp.PowerUpSave.Level == 2);
	            HelpWand2.gameObject.SetActive(false);
	            HelpWand3.gameObject.SetActive(false);
                PowerUpImage.anchoredPosition = new Vector2(-161f, -151f);
                break;
            case LevelPowerUps.Stake:
	            labelTitle.text = LocalizationManager.GetTranslation("stake_upgrade");
                labelDescription.text = LocalizationManager.GetTranslation("help_stake_upgrade" + PowerUp.PowerUpSave.Level);
                HelpHammer2.gameObject.SetActive(false);
	            HelpHammer3.gameObject.SetActive(false);
	            HelpStake2.gameObject.SetActive(PowerUp.PowerUpSave.Level == 1);
	            HelpStake3.gameObject.SetActive(PowerUp.PowerUpSave.Level == 2);
	            HelpTorch2.gameObject.SetActive(false);
	            HelpTorch3.gameObject.SetActive(false);
	            HelpWand2.gameObject.SetActive(false);
	            HelpWand3.gameObject.SetActive(false);
                PowerUpImage.anchoredPosition = new Vector2(-161f, -151f);
                break;
            case LevelPowerUps.Whirlwind:
                labelTitle.text = LocalizationManager.GetTranslation("whirlwind_upgrade");
                labelDescription.text = LocalizationManager.GetTranslation("help_whirlwind_upgrade" + PowerUp.PowerUpSave.Level);
                HelpHammer2.gameObject.SetActive(false);
                HelpHammer3.gameObject.SetActive(false);
                HelpStake2.gameObject.SetActive(false);
                HelpStake3.gameObject.SetActive(false);
                HelpTorch2.gameObject.SetActive(false);
                HelpTorch3.gameObject.SetActive(false);
                HelpWand2.gameObject.SetActive(false);
                HelpWand3.gameObject.SetActive(false);
                // Whirlwind and Lightning have no help pictures, so the power-up image is centered
                // at x 0 instead of -161.
                PowerUpImage.anchoredPosition = new Vector2(0f, -151f);
                break;
            case LevelPowerUps.Hammer:
	            labelTitle.text = LocalizationManager.GetTranslation("hammer_upgrade");
                labelDescription.text = LocalizationManager.GetTranslation("help_hammer_upgrade" + PowerUp.PowerUpSave.Level);
                HelpHammer2.gameObject.SetActive(PowerUp.PowerUpSave.Level == 1);
	            HelpHammer3.gameObject.SetActive(PowerUp.PowerUpSave.Level == 2);
	            HelpStake2.gameObject.SetActive(false);
	            HelpStake3.gameObject.SetActive(false);
	            HelpTorch2.gameObject.SetActive(false);
	            HelpTorch3.gameObject.SetActive(false);
	            HelpWand2.gameObject.SetActive(false);
	            HelpWand3.gameObject.SetActive(false);
                PowerUpImage.anchoredPosition = new Vector2(-161f, -151f);
                break;
            case LevelPowerUps.Lightning:
	            labelTitle.text = LocalizationManager.GetTranslation("lightning_upgrade");
                labelDescription.text = LocalizationManager.GetTranslation("help_lightning_upgrade" + PowerUp.PowerUpSave.Level);
                HelpHammer2.gameObject.SetActive(false);
	            HelpHammer3.gameObject.SetActive(false);
	            HelpStake2.gameObject.SetActive(false);
	            HelpStake3.gameObject.SetActive(false);
	            HelpTorch2.gameObject.SetActive(false);
	            HelpTorch3.gameObject.SetActive(false);
	            HelpWand2.gameObject.SetActive(false);
	            HelpWand3.gameObject.SetActive(false);
                PowerUpImage.anchoredPosition = new Vector2(0f, -151f);
                break;
	        default:
	            // Any LevelPowerUps value without a case throws, and the dialog is not opened.
	            throw new System.ArgumentOutOfRangeException();
	    }

        Dialogs.ShowDialog(gameObject);
    }
}
