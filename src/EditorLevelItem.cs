/*
 * Editor button for one level item sprite. Each fixed step it looks up that item's settings by
 * sprite name, counts the placed level items that use the same sprite and shows both numbers,
 * hiding zeros. Clicking selects the sprite for placing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EditorLevelItem : MonoBehaviour {
    public Image Image;
    public TextMeshProUGUI labelLevel;
    public TextMeshProUGUI labelToAppear;
    public BoardLevelItem item = null;
    public int Qtde;

	// Use this for initialization
	void Start () {
	}

    void FixedUpdate()
    {
       item = Board.board.LevelItems.GetItem(Image.sprite.name);
       Qtde = 0;
        for (int i = 0; i < Board.board.LevelItemsList.Count; i++)
        {
            Token token = Board.board.LevelItemsList[i];
            // Sprites are compared as references, so only tokens showing this exact sprite are
            // counted.
            if (token.ItemSprite.sprite == Image.sprite)
            {
                Qtde++;
            }
        }

		labelLevel.text = Qtde.ToString();
		labelLevel.gameObject.SetActive(Qtde > 0);

		labelToAppear.text = item.Qtde.ToString();
		labelToAppear.gameObject.SetActive(item.Qtde > 0);



    }
	public void Click()
	{
		BoardEditor.instance.ActiveOperation = EditorOperation.LevelItem;
        BoardEditor.instance.ActiveLevelItem = Image.sprite;
	}
    public void Plus()
    {
        item.Qtde++;
    }

    public void Minus()
    {
        item.Qtde--;
        if (item.Qtde < 0) item.Qtde = 0;
    }
}
