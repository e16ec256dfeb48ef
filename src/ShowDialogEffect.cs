/// <summary>
/// How Dialogs.ShowDialog brings a dialog in: at once, fading in, or sliding in.
/// </summary>
public enum ShowDialogEffect
{
    None,
    Fade,
    Move
}
