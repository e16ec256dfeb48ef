/*
 * Pops an objective icon in from zero scale after a delay and shows its count as " x" followed by
 * the total. Hide collapses it back to zero scale but leaves it active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DarkTonic.MasterAudio;
using I2.Loc;

public class ObjectiveCompleted : MonoBehaviour 
{
    public Image spriteObjective;
    public TextMeshProUGUI labelQtde;

    public int Total;
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    public void Show(Sprite _sprite, float _delay, int _total, int _gold, string Name= "")
    {
        spriteObjective.sprite = _sprite;

        // Starting at zero scale makes the InOutBack tween grow the icon from nothing once the
        // delay elapses.
        gameObject.transform.localScale = new Vector3(0, 0, 1);
        gameObject.SetActive(true);

        transform.DOScale(Vector3.one, 0.2f).SetDelay(_delay).SetEase(Ease.InOutBack);

        Total = _total;
        labelQtde.text = " x" + Total;
	}
	public void Hide()
	{
        gameObject.transform.localScale = new Vector3(0, 0, 1);
	}
}
