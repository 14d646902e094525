// Stand-in for the fruit game's ads plug-in (AdsManager): logs the interstitials it is asked to show.
using UnityEngine;

public class AdsManager
{
    public static AdsManager instance { get; } = new AdsManager();

    public void ShowInterstitial() { Debug.Log("ads: AdsManager interstitial shown"); }
}
