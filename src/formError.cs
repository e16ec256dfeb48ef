using TMPro;
using UnityEngine;

/// <summary>
/// Modal message box for input errors; its button calls Close.
/// </summary>
public class formError : MonoBehaviour
{
    public TextMeshProUGUI labelMessage;

    public void Show(string message)
    {
        labelMessage.text = message;
        Dialogs.ShowDialog(gameObject);
    }

    public void Close()
    {
        Dialogs.CloseDialog(gameObject);
    }
}
