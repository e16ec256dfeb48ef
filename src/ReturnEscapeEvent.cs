/// <summary>
/// Flags set by Main when Escape or Return is pressed and no open dialog takes the key.
/// </summary>
public static class ReturnEscapeEvent
{
    public static bool EscapePressed;
    public static bool OkPressed;
}
