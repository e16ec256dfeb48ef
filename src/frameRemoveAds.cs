/*
 * Slides a remove-ads banner into view and back out, and opens the remove-ads dialog on request.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using TMPro;
using I2.Loc;

public class frameRemoveAds : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Close()
    {
        // Moves 200 units up, relative to wherever it is, and only deactivates once the move
        // completes.
        transform.DOLocalMoveY(200, 2f).SetRelative().SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
    public void Show()
    {
        gameObject.SetActive(true);

        // Starts at local y 936; the relative -200 move brings it to 736 over 2 s.
        transform.localPosition = new Vector3(0, 936, 0);
        transform.DOLocalMoveY(-200, 2f).SetRelative().SetEase(Ease.OutBack);

    }

    public void RemoveAds()
    {
        Dialogs.ShowDialog(Main.main.formRemoveAds, 0f, ShowDialogEffect.Fade);
    }
}
