// Stand-in for the Google Analytics V4 Unity plugin (GoogleAnalyticsV4 component): nothing is sent;
// screens and events are logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void StartSession() { }
    public void LogScreen(string title) { Debug.Log("GoogleAnalytics screen: " + title); }
    public void DispatchHits() { }
    public void SetUserIDOverride(string userID) { }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { Debug.Log("GoogleAnalytics event: " + eventCategory + ", " + eventAction + ", " + eventLabel + ", " + value); }
    public void LogException(string exceptionDescription, bool isFatal) { }
}
