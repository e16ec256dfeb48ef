/*
 * Holds the loading screen's label, fill bar, fade layers and three particle effects, and
 * publishes itself through the static instance so LoadingScreen can drive them. Awake sets every
 * particle tint alpha to zero so the effects start invisible. Start hides the canvas group, shows
 * the translated text, lifts the game cursor above its siblings and closes open modals.
 */
using UnityEngine;
using DG.Tweening;

public class Loading : MonoBehaviour {
	public TMPro.TextMeshProUGUI label;
	public string LoadingText;
	public UnityEngine.UI.Image FillBar;
	public CanvasGroup CanvasGroup;
	public UnityEngine.UI.Image Black;
	public ParticleSystem ParticleSystem;
	public Renderer ParticleSystemRenderer;
	public ParticleSystem ParticleSystem2;
	public Renderer ParticleSystemRenderer2;
	public ParticleSystem ParticleHalo;
	public Renderer ParticleHaloRenderer;

	public static Loading instance;


	void Awake(){
		instance = this;

		// Alpha 0 here pairs with LoadingScreen.Update, which later ties the tint alpha to the
		// canvas group's fade.
		ParticleSystemRenderer.material.SetColor ("_TintColor", new Color (1, 1, 1, 0));
		ParticleSystemRenderer2.material.SetColor ("_TintColor", new Color (1, 1, 1, 0));
		ParticleHaloRenderer.material.SetColor ("_TintColor", new Color (1, 1, 1, 0));
	}

	// Use this for initialization
	void Start () {
		CanvasGroup.alpha = 0;
		LoadingText = I2.Loc.LocalizationManager.GetTranslation ("loading");
		// Appends an ellipsis only when one is missing, so "Loading" becomes "Loading..." while a
		// translation already holding "..." is shown unchanged.
		label.text = LoadingText.Contains ("...") ? LoadingText : LoadingText + "...";

		if (Main.main.GameCursor)
			Main.main.GameCursor.transform.SetAsLastSibling ();
		Dialogs.CloseModals ();
	}
	
	// Update is called once per frame
	void Update () {

	}
}
