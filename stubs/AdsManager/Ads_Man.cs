// Stand-in for the fruit game's second ads plug-in (Ads_Man): logs the interstitials it is asked to show.
using UnityEngine;

public static class Ads_Man
{
    public static void ShowInterstitial() { Debug.Log("ads: Ads_Man interstitial shown"); }
}
