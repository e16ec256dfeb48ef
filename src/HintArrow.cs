/*
 * Shows a single hint arrow that points in one of four directions, bobs back and forth, fades in
 * and then fades out and hides itself. Awake publishes the component through the static instance.
 * Show places and rotates it, restarts its tween and resets the timer. Update drives the fade from
 * TickCount and deactivates the object once the arrow is fully transparent. Hide stops it at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UniRx;

public class HintArrow : MonoBehaviour
{

    public SpriteRenderer Arrow;
    public SpriteRenderer Glow;

    public HintArrowDirection Direction;

    /// <summary>
    /// Seconds since the last Show; below 5 the arrow fades in, from 5 on it fades out.
    /// </summary>
    public float TickCount = 0;

    public static HintArrow instance;

    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha changes by one unit per second and is clamped to 0..1, so each fade takes about
        // one second.
        Arrow.color = TickCount < 5 ? new Color(1, 1, 1, Mathf.Clamp(Arrow.color.a + Time.deltaTime, 0, 1)) : new Color(1, 1, 1, Mathf.Clamp(Arrow.color.a - Time.deltaTime, 0, 1));
        // The glow follows the arrow alpha scaled to at most 70 of 255; for example, alpha 0.5
        // gives 35.
        Glow.color = new Color32(255, 195, 0, (byte)Mathf.RoundToInt( (Arrow.color.a *70) ));
        if (TickCount > 5)
        {
            // Hiding waits until alpha is exactly 0, which the clamp reaches after about a second
            // of fading out.
            if (Arrow.color.a == 0)
            {
                this.gameObject.SetActive(false);
                this.transform.DOKill();
            }
        }
        TickCount += Time.deltaTime;
    }

    public void Show(HintArrowDirection _dir, Vector3 _position)
    {
        this.Direction = _dir;
        this.gameObject.transform.position = _position;
        this.gameObject.SetActive(true);
        // Starts fully transparent, and the timer reset below makes Update fade it in again from
        // zero.
        Arrow.color = new Color(1, 1, 1, 0);
        TickCount = 0;
        this.transform.DOKill();

        switch (_dir)
        {
            case HintArrowDirection.Left:
                {
                    this.gameObject.transform.localEulerAngles = new Vector3(0, 0, 180);
                    // Ten one-second yoyo loops move 50 units along local x and back; the DOKill
                    // above stops any earlier tween, so repeated Show calls do not stack motion.
                    this.transform.DOLocalMoveX(-50,1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                }
                break;
            case HintArrowDirection.Right:
                {
                    this.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                    this.transform.DOLocalMoveX(50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                }
                break;
            case HintArrowDirection.Up:
                {
                    this.gameObject.transform.localEulerAngles = new Vector3(0, 0, 90);
                    this.transform.DOLocalMoveY(50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                }
                break;
            case HintArrowDirection.Down:
                {
                    this.transform.DOLocalMoveY(-50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                    this.gameObject.transform.localEulerAngles = new Vector3(0, 0, 270);
                }
                break;
        }
    }

    public void Hide()
    {
        this.transform.DOKill();
        this.gameObject.SetActive(false);
    }

}
