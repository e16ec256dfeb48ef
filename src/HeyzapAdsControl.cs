// Plain stand-in for the game's ad wrapper: the ad network cannot be had here, so each call is
// only noted in Calls and no ad is shown.
using System.Collections.Generic;

public static class HeyzapAdsControl
{
    public static readonly List<string> Calls = new List<string>();

    public static void StartAds()
    {
        Calls.Add("StartAds");
    }

    public static void ShowAds()
    {
        Calls.Add("ShowAds");
    }

    public static void ShowInventivizedAds()
    {
        Calls.Add("ShowInventivizedAds");
    }
}
