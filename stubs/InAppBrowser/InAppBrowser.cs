// Stand-in for the in-app browser plug-in: logs the address it is asked to open, like the engine
// stand-in's Application.OpenURL; no page is shown.
using UnityEngine;

public static class InAppBrowser
{
    public static void OpenURL(string url) { Debug.Log("InAppBrowser.OpenURL " + url); }
}
