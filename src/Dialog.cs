using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A modal form. While it is the top of Dialogs.Modals, Main clicks EscapeButton on Escape and
/// OkButton on Return.
/// </summary>
public class Dialog : MonoBehaviour
{
    public Button EscapeButton;
    public Button OkButton;
}
