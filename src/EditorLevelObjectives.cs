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

    /// <summary>
    /// Recounts objectives with a nonzero count and stacks visible entries 34 units apart from y
    /// -50, each step.
    /// </summary>
    void FixedUpdate()
    {
        int linha = -40;
        int colinha = -50;
        Board.board.Info.TotalObjectivesNoLevelItem = 0;
        foreach (GameObject Objective in Objectives)
        {
            // Zero-scaled entries are skipped and leave no gap in the list.
            if (Objective.transform.localScale != Vector3.zero)
            {
                if (Objective.GetComponent<EditorBoardObjective>().Objective?.Qtde > 0)
                { 
                    Board.board.Info.TotalObjectivesNoLevelItem++;            
                }
                Objective.GetComponent<RectTransform>().anchoredPosition = new Vector3(linha, colinha, -1f);
                colinha -= 34;
            }
        }
    }

    void  OnEnable()
    {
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
