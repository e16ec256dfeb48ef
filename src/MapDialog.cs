/*
 * Plays a queued conversation over the map with character portraits, a dialog box and looping
 * bubble animations. Show loads the given entries into MapDialogs, hides every portrait and starts
 * ShowDialog on the first entry. Each NextDialog call shows the new front of the queue; once the
 * queue is empty, SkipDialog records DialogTag in the save data, closes the dialog and calls
 * OnClose. For each line, ShowChar places the box and sets the localized text, and
 * ShowCharIfNeeded brings portraits in while tracking ActiveLeftChar and ActiveRightChar. Start
 * separately keeps six bubbles rising and fading in a loop.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapDialog : MonoBehaviour
{
	[Header("Editor")]
	public List<Image> Personagens;

	public RectTransform BoxDialog;

	public TextMeshProUGUI BoxDialogTitleLeftLabel;

	public TextMeshProUGUI BoxDialogTitleRightLabel;

	public TextMeshProUGUI labelDialog;

	public RectTransform DialogNext;

	private MapDialogInfo ActiveDialog;

	public CanvasGroup btBook;

	public ParticleSystem GreenParticle;

	public ParticleSystem GreenParticleExplode;

	public List<MapDialogInfo> MapDialogs = new List<MapDialogInfo>();

	public List<Image> IngredImages = new List<Image>();

	/// <summary>
	/// This is the idle bubble pool: SpawnBubble takes a bubble from the front and returns it to
	/// the back after its fade, so Start needs at least six entries here.
	/// </summary>
	public List<Image> BubbleList = new List<Image>();

	[Header("RunTime")]
	public string DialogTag;

	public Image ActiveLeftChar;

	public Image ActiveRightChar;

	public int ActiveChar = -1;

	public Action OnClose;

	private float DialogDelay;

	public bool NeedFadeDialog;

	private void Start()
	{
		SpawnBubble();
		SpawnBubble();
		SpawnBubble();
		SpawnBubble();
		SpawnBubble();
		SpawnBubble();
	}

	private void SpawnBubble()
	{
		Image Bubble = BubbleList[0];
		// Both bounds are ints, so this gives a whole number of seconds from 3 to 6.
		float riseTime = UnityEngine.Random.Range(3, 7);
		Bubble.color = Color.white;
		BubbleList.RemoveAt(0);
		Bubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(Bubble.GetComponent<RectTransform>().anchoredPosition.x, 60f);
		Bubble.GetComponent<RectTransform>().DOAnchorPosY(190f, riseTime).SetEase(Ease.Linear);
		// Fade starts one second before the rise ends, e.g. riseTime 5 fades from 4s to 5s, then the
		// bubble restarts at y 60.
		Bubble.DOFade(0f, 1f).SetDelay(riseTime - 1f).OnComplete(delegate
		{
			BubbleList.Add(Bubble);
			SpawnBubble();
		});
	}

	private void Update()
	{
	}

	public void Show(string _DialogTag, MapDialogInfo[] _Dialogs, Action _OnClose = null)
	{
		DialogTag = _DialogTag;
		MapDialogs.Clear();
		MapDialogs.AddRange(_Dialogs);
		OnClose = _OnClose;
		ActiveChar = -1;
		ActiveLeftChar = null;
		ActiveRightChar = null;
		BoxDialog.gameObject.SetActive(true);
		BoxDialog.GetComponent<CanvasGroup>().alpha = 0f;
		foreach (Image personagem in Personagens)
		{
			personagem.gameObject.SetActive(false);
		}
		DialogDelay = 0f;
		// The first line runs on Main.main's coroutine host, while NextDialog later starts lines
		// on this component.
		Main.main.StartCoroutine(ShowDialog(MapDialogs[0]));
		Dialogs.ShowDialog(GetComponent<Dialog>(), 0f, ShowDialogEffect.Move);
	}

	public IEnumerator ShowDialog(MapDialogInfo mapDialogInfo)
	{
		ActiveDialog = mapDialogInfo;
		// Remove drops the first match, and callers pass MapDialogs[0], so this pops the front of
		// the queue.
		MapDialogs.Remove(mapDialogInfo);
		if (ActiveChar == -1)
		{
			// ActiveChar is -1 right after Show, so the first line waits half a second before
			// appearing.
			yield return new WaitForSeconds(0.5f);
		}
		ActiveChar = ActiveDialog.Char;
		if (ActiveDialog.Tag == "dialog16")
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound("witch");
		}
		if (ActiveDialog.Tag == "dialog40")
		{
			float _Delay = 0f;
			ShowCharIfNeeded(6, ref _Delay);
			ShowCharIfNeeded(7, ref _Delay);
		}
		// Waits for the portrait fades that ShowChar adds up, e.g. 0.6 s when characters 1 and 2
		// both appear fresh.
		yield return new WaitForSeconds(ShowChar(ActiveDialog.Char, ActiveDialog.Tag));
		yield return null;
	}

	private float ShowChar(int _Char, string _Tag)
	{
		float _Delay = 0f;
		// Any speaker other than character 1 puts the box and title on the left; character 1 moves
		// them to the right.
		if (_Char != 1)
		{
			BoxDialog.anchoredPosition = new Vector2(-140f, -214f);
			BoxDialogTitleLeftLabel.transform.parent.gameObject.SetActive(true);
			BoxDialogTitleRightLabel.transform.parent.gameObject.SetActive(false);
			BoxDialogTitleLeftLabel.text = LocalizationManager.GetTranslation("char" + _Char);
		}
		else
		{
			BoxDialog.anchoredPosition = new Vector2(150f, -214f);
			BoxDialogTitleLeftLabel.transform.parent.gameObject.SetActive(false);
			BoxDialogTitleRightLabel.transform.parent.gameObject.SetActive(true);
			BoxDialogTitleRightLabel.text = LocalizationManager.GetTranslation("char" + _Char);
		}
		if (_Tag == "dialog41")
		{
			BoxDialogTitleLeftLabel.transform.parent.gameObject.SetActive(false);
			BoxDialogTitleRightLabel.transform.parent.gameObject.SetActive(true);
			BoxDialogTitleRightLabel.text = LocalizationManager.GetTranslation("char" + _Char);
		}
		// Character 1 is brought in first on every line, so it stays on screen beside any other
		// speaker.
		ShowCharIfNeeded(1, ref _Delay);
		ShowCharIfNeeded(_Char, ref _Delay);
		if (_Tag == "ending")
		{
			BoxDialog.GetComponent<CanvasGroup>().alpha = 0f;
		}
		else
		{
			BoxDialog.GetComponent<CanvasGroup>().alpha = 1f;
			// This is set when character 5 enters, so after that entrance the box fades in over
			// two seconds once.
			if (NeedFadeDialog)
			{
				NeedFadeDialog = false;
				BoxDialog.GetComponent<CanvasGroup>().alpha = 0f;
				BoxDialog.GetComponent<CanvasGroup>().DOFade(1f, 2f);
			}
		}
		labelDialog.text = LocalizationManager.GetTranslation(_Tag);
		return _Delay;
	}

	private void ShowCharIfNeeded(int _Char, ref float _Delay)
	{
		if (_Char > 3)
		{
			GreenParticle.gameObject.SetActive(false);
		}
		// Character n uses slot n-1, and a portrait that is already active returns here and adds
		// no delay.
		if (Personagens[_Char - 1].gameObject.activeSelf)
		{
			return;
		}
		bool charChanged = false;
		if (_Char != 1 && ActiveLeftChar != Personagens[_Char - 1])
		{
			// A new left speaker hides the previous left portrait, unless character 4 (slot 3) is
			// active, in which case the old one stays.
			if (!Personagens[3].gameObject.activeSelf && ActiveLeftChar)
			{
				ActiveLeftChar.gameObject.SetActive(false);
			}
			ActiveLeftChar = Personagens[_Char - 1];
			charChanged = true;
		}
		if (_Char == 1 && ActiveRightChar != Personagens[_Char - 1])
		{
			charChanged = true;
			ActiveRightChar = Personagens[_Char - 1];
		}
		if (!charChanged)
		{
			return;
		}
		if (_Char == 5)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound("sfx_teleport");
			NeedFadeDialog = true;
			Personagens[_Char - 1].GetComponent<_2dxFX_DesintegrationFX>().Desintegration = 1f;
			DOTween.To(() => Personagens[_Char - 1].GetComponent<_2dxFX_DesintegrationFX>().Desintegration, delegate(float x)
			{
				Personagens[_Char - 1].GetComponent<_2dxFX_DesintegrationFX>().Desintegration = x;
			}, 0f, 2f);
			Personagens[_Char - 1].gameObject.SetActive(true);
			Personagens[_Char - 1].color = new Color(1f, 1f, 1f, 1f);
		}
		// Characters 6 and 7 always appear as a pair and add no delay.
		if (_Char == 6 || _Char == 7)
		{
			Personagens[5].gameObject.SetActive(true);
			Personagens[6].gameObject.SetActive(true);
		}
		else
		{
			if (_Char != 1)
			{
				Personagens[5].gameObject.SetActive(false);
				Personagens[6].gameObject.SetActive(false);
			}
			if (_Char != 1 && _Char != 5)
			{
				Personagens[_Char - 1].gameObject.SetActive(true);
				Personagens[_Char - 1].color = new Color(1f, 1f, 1f, 0f);
				DOTween.ToAlpha(() => Personagens[_Char - 1].color, delegate(Color x)
				{
					Personagens[_Char - 1].color = x;
				}, 1f, 0.3f);
			}
			Personagens[_Char - 1].gameObject.SetActive(true);
			_Delay += 0.3f;
		}
	}

	public void NextDialog()
	{
		if (MapDialogs.Count > 0)
		{
			StartCoroutine(ShowDialog(MapDialogs[0]));
		}
		else
		{
			SkipDialog();
		}
	}

	public void SkipDialog()
	{
		// The tag is appended before closing and OnClose runs last, both when the queue empties
		// and on a direct skip.
		Main.main.player.SaveData.PlayerDialog.Dialogs.Add(DialogTag);
		BoxDialog.gameObject.SetActive(false);
		Dialogs.CloseDialog(gameObject);
		OnClose?.Invoke();
	}
}
