/*
 * Runs the startup splash screens while the next scene loads. Start begins loading up to three
 * splash images from streaming assets, fades a black overlay out, and starts loading the scene
 * named splash with activation held back. Update advances to the next image every two seconds
 * while the overlay is fully clear, swapping sprites behind a fade-in. After the last image it
 * fades in once more, and GoToMenu then lets the loaded scene activate.
 */
using System.Collections;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;

public class PublisherSplash : MonoBehaviour
{
	public SpriteFadeInOut Black;

	private bool Completed;

	public bool LoadingMain = true;

	private float Delay;

	public int SplashNow = 1;

	public Sprite Splash1;

	private string Splash1File;

	public Sprite Splash2;

	private string Splash2File;

	public Sprite Splash3;

	private string Splash3File;

	public SpriteRenderer SplashSprites;

	private AsyncOperation async;

	public bool PodeSair;

	private void Start()
	{
		Splash1File = Application.streamingAssetsPath + "/splash1.jpg";
		Splash2File = Application.streamingAssetsPath + "/splash2.jpg";
		Splash3File = Application.streamingAssetsPath + "/splash3.jpg";
		StartCoroutine("LoadSplash1");
		StartCoroutine("LoadSplash2");
		StartCoroutine("LoadSplash3");
		Black.gameObject.SetActive(true);
		Black.FadeOut();
		LoadingMain = false;
		StartCoroutine(LoadSplash());
	}

	private IEnumerator LoadSplash1()
	{
		// Paths containing :// are read through WWW and others from disk; a missing file leaves
		// the sprite as it was set in the inspector.
		if (Splash1File.Contains("://"))
		{
			WWW request = new WWW(Splash1File);
			yield return request;
			if (request.texture)
			{
				Splash1 = Sprite.Create(request.texture, new Rect(0f, 0f, request.texture.width, request.texture.height), new Vector2(0.5f, 0.5f), 1f);
			}
		}
		else
		{
			Texture2D texture = new Texture2D(2, 2);
			if (File.Exists(Splash1File))
			{
				texture.LoadImage(File.ReadAllBytes(Splash1File));
				Splash1 = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
			}
		}
		// Only the first image is put on screen by its loader; the others are shown later by
		// Update.
		SplashSprites.sprite = Splash1;
	}

	private IEnumerator LoadSplash2()
	{
		if (Splash2File.Contains("://"))
		{
			WWW request = new WWW(Splash2File);
			yield return request;
			if (request.texture)
			{
				Splash2 = Sprite.Create(request.texture, new Rect(0f, 0f, request.texture.width, request.texture.height), new Vector2(0.5f, 0.5f), 1f);
			}
			yield break;
		}
		Texture2D texture = new Texture2D(2, 2);
		if (File.Exists(Splash2File))
		{
			texture.LoadImage(File.ReadAllBytes(Splash2File));
			Splash2 = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
		}
	}

	private IEnumerator LoadSplash3()
	{
		if (Splash3File.Contains("://"))
		{
			WWW request = new WWW(Splash3File);
			yield return request;
			if (request.texture)
			{
				Splash3 = Sprite.Create(request.texture, new Rect(0f, 0f, request.texture.width, request.texture.height), new Vector2(0.5f, 0.5f), 1f);
			}
			yield break;
		}
		Texture2D texture = new Texture2D(2, 2);
		if (File.Exists(Splash3File))
		{
			texture.LoadImage(File.ReadAllBytes(Splash3File));
			Splash3 = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
		}
	}

	private void Update()
	{
		if (!Completed)
		{
			Delay += Time.deltaTime;
			if (Delay > 2f && !Completed && Black._spriteNative.color.a == 0f)
			{
				Delay = 0f;
				SplashNow++;
				// A missing second image is skipped, so SplashNow goes from 1 to 3 in one step; a
				// missing third image falls through to the ending check.
				if (SplashNow == 2 && !Splash2)
				{
					SplashNow++;
				}
				if (SplashNow == 2 && Splash2)
				{
					Black.FadeIn(ShowSplash2);
					return;
				}
				if (SplashNow == 3 && Splash3)
				{
					Black.FadeIn(ShowSplash3);
					return;
				}
				if (!LoadingMain)
				{
					Completed = true;
					Black.FadeIn(GoToMenu);
				}
				else
				{
					Delay = 3.5f;
				}
			}
			if (Input.anyKeyDown && Black._spriteNative.color.a == 0f && Delay > 1f)
			{
				// A key press after one second pushes Delay past two, so the next frame moves on.
				Delay = 4f;
			}
		}
	}

	private void ShowSplash3()
	{
		SplashSprites.sprite = Splash3;
		Black.FadeOut();
	}

	private void ShowSplash2()
	{
		SplashSprites.sprite = Splash2;
		Black.FadeOut();
	}

	public void GoToMenu()
	{
		async.allowSceneActivation = true;
	}

	private IEnumerator LoadSplash()
	{
		async = Application.LoadLevelAsync("splash");
		// With activation held back, the operation does not finish, so PodeSair stays false until
		// GoToMenu allows activation; async is assigned before the first yield, so it is already
		// set by the end of Start.
		async.allowSceneActivation = false;
		yield return async;
		PodeSair = true;
	}
}
