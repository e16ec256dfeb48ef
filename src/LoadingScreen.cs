/*
 * Moves the game into a target scene by way of an intermediate "loading" scene. The static
 * LoadLevel records the target in LevelToLoad, blocks the UI, fades the screen to black and then
 * opens the "loading" scene. When this component starts there, the LoadScene coroutine fades in
 * the loading UI and begins loading the target asynchronously with activation held back. It then
 * advances the fill bar and halo, fades everything out and calls ExitNow, which lets the new scene
 * activate. The static fields carry the target and the loading flag across scenes, and Awake takes
 * the Loading panel from its static instance.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour {

	public static bool LoadingNow = false;
	public static string LevelToLoad = "mainmenu";
	public static string LasttLevelLoaded = string.Empty;

	public static string NeedBackTo = string.Empty;


	AsyncOperation async;


	public Loading Loading;

	public void Awake(){
		Loading = global::Loading.instance;
	}

	// Use this for initialization
	void Start () {
		DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName ("Ambience", "Night", true);
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume (1, 1);
		Resources.UnloadUnusedAssets ();
		StartCoroutine (LoadScene ());
	}

	public void ExitNow(){
		Loading.FillBar.fillAmount = 0;
		Main.main.BlockedUITickCount = 0.5f;
		LoadingNow = false;
		// This is what releases the scene that LoadScene loaded with activation held back.
		async.allowSceneActivation = true;
		Main.main.FadeOutBlack ();
		Dialogs.CloseModals ();
		Main.main.BlockedUITickCount = 0;
	}


	public void OnEnable(){
		Loading.CanvasGroup.alpha = 0;
	}

	public static void LoadLevel (string _Level){
		// A "credits" request leaves LasttLevelLoaded on the previous level.
		if (_Level != "credits")
			LasttLevelLoaded = _Level;
			
		LoadingNow = true;
		LevelToLoad = _Level;
		// SetBlockedUITickCount only ever raises the countdown, so this blocks the UI for up to
		// 100 seconds of fixed time unless ExitNow sets it back to 0.
		Main.main.SetBlockedUITickCount (100);
		Dialogs.Modals.Clear ();
		LevelToLoad = _Level;

		Main.main.FadeInBlack (() => {
			// The check keeps a request made while already in the loading scene from reloading it.
			if (SceneManager.GetActiveScene ().name != "loading") {
				SceneManager.LoadScene ("loading");
			}
		});
			
		Main.main.BlackFront.GetComponentInChildren<Animator> ().SetTrigger ("Stop");
	}
	
	// Update is called once per frame
	public void Update () {
		// The tint follows the panel's fade at 70%, so a canvas alpha of 0.5 gives particle alpha
		// 0.35.
		Loading.ParticleSystemRenderer.material.SetColor ("_TintColor", new Color(1, 1, 1, 0.7f * global::Loading.instance.CanvasGroup.alpha));
		Loading.ParticleSystemRenderer2.material.SetColor ("_TintColor", new Color(1, 1, 1, 0.7f * global::Loading.instance.CanvasGroup.alpha));
		Loading.ParticleHaloRenderer.material.SetColor ("_TintColor", new Color(1, 1, 1, 0.7f * global::Loading.instance.CanvasGroup.alpha));
	}

	IEnumerator LoadScene(){
		Loading.Black.color = new Color (0, 0, 0, 0);
		Loading.CanvasGroup.DOFade (1, 0.5f);
		Loading.ParticleSystem.Play();
		Loading.ParticleHalo.transform.localPosition = new Vector3 (-273, -17.2f, 0);
		Loading.ParticleHalo.Play ();
		Loading.ParticleHalo.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		Loading.Black.DOFade (0.5f, 0.5f);
		yield return new WaitForSeconds (0.5f);



		async = SceneManager.LoadSceneAsync (LevelToLoad);
		// With activation off, Unity stops async.progress at 0.9 until ExitNow allows activation.
		async.allowSceneActivation = false;

		Main.main.BlackFront.GetComponentInChildren<Animator> ().SetTrigger ("Animate");

		float fillValue = 0;
		// The bar moves by 0.01 per step only while it trails async.progress, so it never shows
		// more than is loaded. The loop stops at 0.9, which matches where progress stops.
		while (fillValue < 0.9f) {
			if (fillValue < async.progress)
				fillValue += 0.01f;
		
			Loading.FillBar.fillAmount = fillValue;
			// The halo x-position is 527 * fill - 273, so fill 0 gives -273 and fill 1 gives 254.
			Loading.ParticleHalo.transform.localPosition = new Vector3 (527 * fillValue - 273, -17.2f, 0);
			yield return new WaitForSeconds (0.01f);
		}
		// The last 0.9 to 1 runs without checking progress, in about ten 0.01 steps.
		while (fillValue < 1) {
			fillValue += 0.01f;
			Loading.FillBar.fillAmount = fillValue;
			Loading.ParticleHalo.transform.localPosition = new Vector3 (527 * fillValue - 273, -17.2f, 0);
			yield return new WaitForSeconds (0.01f);
		}
			
		Loading.ParticleHalo.Stop ();
		Loading.ParticleHalo.transform.localPosition = new Vector3 (-273, -17.2f, 0);
		Loading.ParticleHalo.gameObject.SetActive (false);

		Loading.Black.DOFade (0, 0.5f);
		// The canvas fade is delayed 0.5 s so it follows the black fade, and the 1 s wait covers
		// both before ExitNow.
		Loading.CanvasGroup.DOFade (0, 0.5f).SetDelay (0.5f);
		yield return new WaitForSeconds (1);
		ExitNow();
	}
}
