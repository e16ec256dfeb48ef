/*
 * Editor widget for one board objective. Every fixed step it rebinds to the matching objective on
 * the editor's board and shows its count; for token objectives it also sets the sprite and hides
 * itself with zero scale when no sprite is chosen. Obstacle objectives are then capped at the
 * totals in the board's Info. Plus and Minus change the count in steps of 1, of 10 with left
 * Shift, or of 100 with left Alt.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EditorBoardObjective : MonoBehaviour {
    public BoardObjective Objective;
	public BoardObjectiveType ObjectiveType;

	public TextMeshProUGUI label;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Rebinding on every step keeps the widget on the current objective objects, even after the
    /// board's objectives are replaced, for example by loading a level.
    /// </summary>
    void FixedUpdate()
    {
        switch (ObjectiveType)
        {
            case BoardObjectiveType.Gate:
                Objective = BoardEditor.instance.Board.Objectives.Gate;
                label.text = "x " + Objective.Qtde;
                break;
            case BoardObjectiveType.Web:
                Objective = BoardEditor.instance.Board.Objectives.Web;
                label.text = "x " + Objective.Qtde;
                break;
            case BoardObjectiveType.Rock:
                Objective = BoardEditor.instance.Board.Objectives.Rock;
                label.text = "x " + Objective.Qtde;
                break;
            case BoardObjectiveType.Imp:
                Objective = BoardEditor.instance.Board.Objectives.Imp;
                label.text = "x " + Objective.Qtde;
                break;
            case BoardObjectiveType.Metal:
                Objective = BoardEditor.instance.Board.Objectives.Metal;
                label.text = "x " + Objective.Qtde;
                break;
            case BoardObjectiveType.GoldenTile:
                Objective = BoardEditor.instance.Board.Objectives.GoldTile;
                label.text = "x " + Objective.Qtde;
                break;
            case BoardObjectiveType.Token1 :
			Objective = BoardEditor.instance.Board.Objectives.Token1;
			// Token objectives show no label at zero. The zero scale set next also marks the
			// widget as hidden for EditorLevelObjectives, which leaves it out of its layout.
			label.text = Objective.Qtde>0 ? "x " + Objective.Qtde : string.Empty;
			transform.localScale = Objective.spriteId != string.Empty ? new Vector3(.3f,.3f,.3f) : Vector3.zero;
            GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token2:
			Objective = BoardEditor.instance.Board.Objectives.Token2;
			label.text = Objective.Qtde>0 ? "x " + Objective.Qtde : string.Empty;
			transform.localScale = Objective.spriteId != string.Empty ? new Vector3(.3f,.3f,.3f) : Vector3.zero;
            GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token3:
			Objective = BoardEditor.instance.Board.Objectives.Token3;
			label.text = Objective.Qtde>0 ? "x " + Objective.Qtde : string.Empty;
			transform.localScale = Objective.spriteId != string.Empty ? new Vector3(.3f,.3f,.3f) : Vector3.zero;
            GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token4:
			Objective = BoardEditor.instance.Board.Objectives.Token4;
			label.text = Objective.Qtde>0 ? "x " + Objective.Qtde : string.Empty;
			transform.localScale = Objective.spriteId != string.Empty ? new Vector3(.3f,.3f,.3f) : Vector3.zero;
            GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token5:
			Objective = BoardEditor.instance.Board.Objectives.Token5;
			label.text = Objective.Qtde>0 ? "x " + Objective.Qtde : string.Empty;
			transform.localScale = Objective.spriteId != string.Empty ? new Vector3(.3f,.3f,.3f) : Vector3.zero;
            GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            
        }

        // For token objectives total stays equal to their own count, so the cap never lowers them.
        // Other types are capped by the board's counted totals: Qtde 5 with TotalGate 3 becomes 3.
        int total = Objective.Qtde;
        switch (ObjectiveType)
        {
            case BoardObjectiveType.Gate:
                total = Board.board.Info.TotalGate;
                break;
            case BoardObjectiveType.Web:
                total = Board.board.Info.TotalWeb;
                break;
            case BoardObjectiveType.Rock:
                total = Board.board.Info.TotalRock;
                break;
            case BoardObjectiveType.Imp:
                total = Board.board.Info.TotalImp;
                break;
            case BoardObjectiveType.Metal:
                total = Board.board.Info.TotalMetal;
                break;
            case BoardObjectiveType.GoldenTile:
                total = Board.board.Info.TotalGold;
                break;

        }
        if (Objective.Qtde > total)
            Objective.Qtde = total;

    }

    /// <summary>
    /// Left Alt takes precedence over left Shift. There is no upper bound here; the next
    /// FixedUpdate applies the cap.
    /// </summary>
    public void Plus()
    {
        Objective.Qtde += Input.GetKey(KeyCode.LeftAlt) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 10 : 1);
    }

    /// <summary>
    /// Counts stop at zero: 4 minus a Shift step of 10 gives 0.
    /// </summary>
    public void Minus()
    {
        Objective.Qtde -= Input.GetKey(KeyCode.LeftAlt) ? 100 : (Input.GetKey(KeyCode.LeftShift) ? 10 : 1);
        if (Objective.Qtde < 0) Objective.Qtde = 0;
    }
}
