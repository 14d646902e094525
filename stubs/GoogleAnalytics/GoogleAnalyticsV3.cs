// Stand-in for the Google Analytics V3 plug-in: a component that logs the events it is given.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("analytics: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}
