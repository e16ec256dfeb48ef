// Plain stand-in for the game's store-link wrapper: no store page can be opened here, so each
// call is only noted in Calls.
using System.Collections.Generic;

public static class RateControl
{
    public static readonly List<string> Calls = new List<string>();

    public static void ShowMoreGames()
    {
        Calls.Add("ShowMoreGames");
    }
}
