/*
 * Builds the editor's panel of level item buttons from the Sprites list and slides it in and out
 * horizontally; the static instance is set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class EditorLevelItems : MonoBehaviour {
    public GameObject Prefab;
    public RectTransform Content;
    public List<Sprite> Sprites = new List<Sprite>();
    public ToggleGroup ToggleGroup;

    public bool Visible = true;
    public List<EditorLevelItem> LevelItems = new List<EditorLevelItem>();
    public static EditorLevelItems instance;

	// Use this for initialization

    void Awake()
    {
        instance = this;
    }
	
	void Start () {
        gameObject.SetActive(true);
        Visible = false;
        // Buttons fill a two-column grid: x alternates between -68 and 71, and y drops by 45 after
        // each right-hand button. The first three buttons land at (-68,-28), (71,-28) and
        // (-68,-73).
        int x = -68;
        int y = -28;

        foreach (Sprite sprite in Sprites)
        {
            GameObject btSprite = Instantiate(Prefab);
            btSprite.name = "btLevelItem";
            btSprite.GetComponent<RectTransform>().SetParent(Content);
            btSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            btSprite.GetComponent<EditorLevelItem>().Image.sprite = sprite;
            btSprite.GetComponent<Toggle>().group = ToggleGroup;
            LevelItems.Add(btSprite.GetComponent<EditorLevelItem>());
            if (x == -68)
            {
                x = 71;
            }
            else
            {
                y -= 45;
                x = -68;
            }
        }
    }

    public void Show()
    {
        // The Visible flag keeps moves paired; each tween is relative, so a second Show would push
        // the panel another 500 units.
        if (!Visible)
        {
            transform.DOLocalMoveX(500f, .5f).SetRelative().SetEase(Ease.OutBack);
            Visible = true;
        }
    }
    public void Hide()
    {
        if (Visible)
        {
            transform.DOLocalMoveX(-500f, .5f).SetRelative().SetEase(Ease.InBack);
            Visible = false;
        }
    }

    void Update()
    {
    }
}
