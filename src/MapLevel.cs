/*
 * Drives one level button on the world map. In play mode, Start reads the level's saved record,
 * shows its stars and the finished or current sprite, and starts a pulse on the level the save
 * marks as current; in the editor, Update only renames the object after Level. Clicks on locked
 * levels are refused; any other click selects the level, and a click on the level already selected
 * starts it. The selected button is held by Map.instance, so every button shares one selection.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MapLevel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
	[Header("Config")]
	public Sprite SpriteDisabled;

	public Sprite SpriteSelected;

	public Sprite SpriteFinished;

	public GameObject Star1;

	public GameObject Star2;

	public GameObject Star3;

	public Image LevelSprite;

	[Header("Info")]
	public int Level;

	[Header("Runtime")]
	public LevelInfo LevelInfo;

	public Tweener Shake;

	public static MapLevel ActiveMapLevelButton
	{
		get
		{
			return Map.instance.ActiveMapLevelButton;
		}
		set
		{
			Map.instance.ActiveMapLevelButton = value;
		}
	}

	private void Start()
	{
		if (Application.isPlaying)
		{
			LevelInfo = Main.main.player.SaveData.LevelInfo(Level);
			// Stars show only when the level is completed and a later level is unlocked; e.g.
			// Stars 2 shows the first two.
			if (LevelInfo.Completed && Main.main.player.SaveData.UnlockedLevel > Level)
			{
				Star1.gameObject.SetActive(true);
				Star2.gameObject.SetActive(LevelInfo.Stars >= 2);
				Star3.gameObject.SetActive(LevelInfo.Stars >= 3);
			}
			else
			{
				Star1.gameObject.SetActive(false);
				Star2.gameObject.SetActive(false);
				Star3.gameObject.SetActive(false);
			}
			if (LevelInfo.Completed)
			{
				LevelSprite.sprite = SpriteFinished;
			}
			// This check runs after the finished sprite is set, so the current unlocked level
			// shows as selected even when it is completed.
			if (Main.main.player.SaveData.UnlockedLevel == Level)
			{
				LevelSprite.sprite = SpriteSelected;
			}
			if (Main.main.player.SaveData.Level == Level)
			{
				ActiveMapLevelButton = this;
				transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			}
		}
	}

	private void Update()
	{
		if (Application.isEditor && !Application.isPlaying)
		{
			name = "MapLevel" + Level;
		}
	}

	public void Click()
	{
		if (Main.main.MainConfig.Demo && Level >= 16)
		{
			MasterAudio.PlaySound("sfx-levellocked");
			Dialogs.ShowDialog(Map.instance.formDemoEnded, 0f, ShowDialogEffect.Fade);
		}
		else if (Main.main.player.SaveData.UnlockedLevel < Level)
		{
			MasterAudio.PlaySound("sfx-levellocked");
			transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.1f).SetLoops(2, LoopType.Yoyo);
		}
		else
		{
			if (ActiveMapLevelButton != null)
			{
				// Stops the previous button's pulse and leaves its scale where the tween stopped.
				ActiveMapLevelButton.transform.DOKill();
			}
			ActiveMapLevelButton = this;
			transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
			{
				transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			});
			MasterAudio.PlaySound("sfx-levelselect");
			Map.instance.labelLevel.transform.localScale = Vector3.one;
			Map.instance.labelLevel.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
			// This compares against the old saved level before it is overwritten below, so a first
			// click selects the level and a second click on the same level plays it.
			if (Main.main.player.SaveData.Level == Level)
			{
				Map.instance.Play();
			}
			Main.main.player.SaveData.Level = Level;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		Map.instance.ShowLevelInfo(LevelInfo, GetComponent<RectTransform>().anchoredPosition);
		if (ActiveMapLevelButton != this)
		{
			Shake = transform.DOShakePosition(0.5f, 2f, 30, 90f).SetLoops(-1, LoopType.Yoyo);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		Map.instance.HideLevelInfo();
		Shake.Kill(complete: true);
	}
}
