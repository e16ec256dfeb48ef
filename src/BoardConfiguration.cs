/// <summary>
/// Serializable board settings with defaults: fade-out speed 5 and QuedaSpeed 400.
/// </summary>
[System.Serializable]
public class BoardConfiguration
{
    public int FadeOutSpeed = 5;
    public int QuedaSpeed = 400;

    public BoardConfiguration()
    {
    }
}
