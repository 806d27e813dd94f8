// Stand-in for Google Analytics for Unity (global GoogleAnalyticsV3), not rebuilt: a component that
// logs each call with its arguments and sends nothing.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static GoogleAnalyticsV3 instance;

    void Awake()
    {
        if (instance == null) instance = this;
    }

    public void StartSession() { Debug.Log("[GoogleAnalytics] StartSession"); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalytics] LogEvent " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
    }
}
