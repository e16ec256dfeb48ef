/*
 * Popup that announces an unlocked achievement with localized text, an icon, a slide animation, a
 * sound and an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;

public class formAchievementUnlocked : MonoBehaviour
{
	public TextMeshProUGUI labelTitle;
	public TextMeshProUGUI labelDescription;
	public Image   Icon;
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	/// <summary>
	/// Text keys are the achievement name and the name plus _desc. The panel rises from y -136 to
	/// 114 over two seconds, starts back down five seconds after the call, and deactivates about
	/// seven seconds in; while active, CheckAchievementsCompleted holds back further popups.
	/// </summary>
	public void Show(AchievementSave AchievementSave)
	{
		this.gameObject.SetActive(true);

		labelTitle.text = I2.Loc.LocalizationManager.GetTranslation(AchievementSave.Name);       
		labelDescription.text = I2.Loc.LocalizationManager.GetTranslation(AchievementSave.Name + "_desc");
		Icon.sprite = Main.main.MainConfig.getSprite(AchievementSave.Name);
		transform.GetComponent<RectTransform>().anchoredPosition = new Vector2( -294, -136);

		transform.GetComponent<RectTransform>().DOAnchorPos( new Vector2( -294, 114), 2.0f).SetEase(Ease.OutBack);
		transform.GetComponent<RectTransform>().DOAnchorPos( new Vector2( -294, -136), 2.0f).SetEase(Ease.InBack).SetDelay( 5.0f).OnComplete( () => { this.gameObject.SetActive(false); });

		MasterAudio.PlaySound("sfx_achievementunlocked");

		Analytics.CustomEvent("Achievement Unlocked", new System.Collections.Generic.Dictionary<string, object>()
		{
			{ "Achievement", AchievementSave.Name }
		});
	}
}
