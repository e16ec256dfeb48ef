using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class formMenu : MonoBehaviour
{
    void Start()
    {
    }

    private void Options()
    {
        // Opens the options dialog held by Main.
        Dialogs.ShowDialog(Main.main.formOptions);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
