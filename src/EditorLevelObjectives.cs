/*
 * Each fixed step recounts the objectives with a positive count into the board's
 * TotalObjectivesNoLevelItem, and stacks the shown objective widgets downward from (-40,-50) in
 * steps of 34 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorLevelObjectives : MonoBehaviour {

    public GameObject[] Objectives;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void FixedUpdate()
    {
        int x = -40;
        int y = -50;
        Board.board.Info.TotalObjectivesNoLevelItem = 0;
        foreach (GameObject objective in Objectives)
        {
            // Widgets scaled to zero are hidden, so they are neither counted nor given a slot in
            // the column.
            if (objective.transform.localScale != Vector3.zero)
            {
                if (objective.GetComponent<EditorBoardObjective>().Objective?.Qtde > 0)
                { 
                    Board.board.Info.TotalObjectivesNoLevelItem++;            
                }
                objective.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y, -1f);
                y -= 34;
            }
        }
    }

    void  OnEnable()
    {
        // The editor may not exist yet when this component is enabled.
        if (BoardEditor.instance)
        {
            BoardEditor.instance.UpdateBoardObjectives();
        }
    }

    public void Close()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
