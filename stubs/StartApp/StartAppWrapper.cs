// Stand-in for the StartApp ads plug-in: logs what it is asked to load and show; the ad takes no
// back press.
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        public static void init() { }
        public static void loadAd() { }
        public static void showAd() { Debug.Log("ads: StartApp ad shown"); }
        public static bool onBackPressed(string gameObjectName) { return false; }
    }
}
