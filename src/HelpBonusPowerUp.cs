/*
 * While the help panel is active, it moves every power-up token and its children onto the
 * "UIGlobal" layer and puts them back on "Board" when the panel is disabled. On enable it also
 * records the last Token found in those hierarchies and places the panel above or below that
 * token's height.
 */
using UnityEngine;
using DG.Tweening;

public class HelpBonusPowerUp : MonoBehaviour
{
    public float Y;

    public Token TokenPowerUp;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {

        foreach (Token t in Board.board.TokenList)
        {
            // Relies on enum order: every TipoToken value from PowerUp01 upward counts as a
            // power-up.
            if (t.Info.TipoToken >= TipoToken.PowerUp01)
            {
                t.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                foreach (Transform child in t.transform.GetComponentsInChildren<Transform>())
                {
                    child.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                    // GetComponentsInChildren includes the root transform itself, so the root
                    // Token is also a candidate. The last match wins.
                    if (child.GetComponent<Token>())
                    {

                        TokenPowerUp = child.GetComponent<Token>();
                        Y = child.localPosition.y;
                    }
                }
            }
        }

        // Y keeps its previous value (initially 0) when no power-up is found. For example, Y = 300
        // places the panel at (27, 220), while Y = 600 places it at (27, -220).
        GetComponent<RectTransform>().anchoredPosition = Y < 500 ? new Vector2(27, 220) : new Vector2(27, -220);
    }

    private void OnDisable()
    {
        foreach (Token t in Board.board.TokenList)
        {
            if (t.Info.TipoToken >= TipoToken.PowerUp01)
            {
                t.gameObject.layer = LayerMask.NameToLayer("Board");
                foreach (Transform child in t.transform.GetComponentsInChildren<Transform>())
                {
                    child.gameObject.layer = LayerMask.NameToLayer("Board");
                }
            }
        }
    }
}
