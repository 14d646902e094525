// Stand-in for the ZalsaNia ads plug-in: keeps the state the code sets and logs what it is asked
// to show; a rewarded video calls back as watched on a later frame.
using System;
using UnityEngine;

namespace ZalsaNia
{
    public class Ads
    {
        public static Ads Instance { get; } = new Ads();

        public readonly BannerAd Banner = new BannerAd();
        public readonly InterstitialAd Interstitial = new InterstitialAd();
        public readonly RewardedVideoAd RewardedVideo = new RewardedVideoAd();
        public readonly OfferWallAd OfferWall = new OfferWallAd();
        public readonly RewardsDetector Rewards = new RewardsDetector();

        /// <summary>Set when an interstitial should be shown as soon as one is ready.</summary>
        public bool NeedShowInterstition;
        /// <summary>Seconds between banner refreshes.</summary>
        public int BannerVerboseRefresh = 30;

        public class BannerAd
        {
            public bool IsShown { get; private set; }
            public void Show() { IsShown = true; Debug.Log("ads: banner shown"); }
            public void Hide() { IsShown = false; Debug.Log("ads: banner hidden"); }
            public bool IsTablet() { return false; }
        }

        public class InterstitialAd
        {
            public int ShownCount { get; private set; }
            public bool IsReady() { return true; }
            public void Show() { ShownCount++; Debug.Log("ads: interstitial shown"); }
        }

        public class RewardedVideoAd
        {
            public void Show(Action<bool> onFinished)
            {
                Debug.Log("ads: rewarded video shown");
                StubSupport.Later.Run(() => onFinished?.Invoke(true));
            }
        }

        public class OfferWallAd
        {
            public void Show() { Debug.Log("ads: offer wall shown"); }
        }

        public class RewardsDetector
        {
            /// <summary>Called with credits the offer wall rewards; no offer is completed here.</summary>
            public Action<double> OnReward { get; private set; }
            public void StartRewardDetection(Action<double> onReward) { OnReward = onReward; }
            public void StopRewardDetection() { OnReward = null; }
        }
    }
}
