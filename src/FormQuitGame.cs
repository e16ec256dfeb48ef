using I2.Loc;
using TMPro;
using UnityEngine;

public class formQuitGame : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    public void QuitGame()
    {
        // Ignored when running inside the Unity editor.
        Application.Quit();
    }

    public void CloseQuitGame()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
