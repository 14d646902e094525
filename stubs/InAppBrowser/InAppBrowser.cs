// Stand-in for the in-app browser plug-in (InAppBrowser): opening a page logs its address; no page
// is fetched or shown.
using UnityEngine;

public static class InAppBrowser
{
    public static void OpenURL(string url)
    {
        Debug.Log("InAppBrowser: open " + url);
    }
}
