using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoogleAnalyticsMng : SingletonMonoBehaviour<GoogleAnalyticsMng> 
{
    public GoogleAnalyticsV4 googleAnalytics = null;

    public string[] sceneNames;

    protected override IEnumerator Start() 
    {
        yield return base.Start();

        // Kept across scene loads so screen views keep being reported.
        DontDestroyOnLoad(gameObject);        
    }

    public void StartSession()
    {
        googleAnalytics.StartSession();

        Dispatching();
    }

    void OnApplicationPause(bool pause) 
    {
    }

    void OnLevelWasLoaded(int scene)
    {
        // Uses the scene build index as the index into sceneNames; anything out of range is logged
        // as Invalid Scene.
        string scene_name = sceneNames != null && scene <= (sceneNames.Length - 1) && scene >= 0 ? sceneNames[scene] : "Invalid Scene";
        googleAnalytics.LogScreen(scene_name);

        Dispatching();
    }

    void Dispatching()
    {
        // Sent right after each hit rather than waiting for the periodic dispatch.
        googleAnalytics.DispatchHits();
    }

    public void SetID(string id)
    {
        googleAnalytics.SetUserIDOverride(id);
        Dispatching();
    }

    public void LogEvent(string category, string action, string label, int value)
    {
        googleAnalytics.LogEvent(category, action, label, (long)value);
        Dispatching();
    }

    public void LogScene(string sceneName)
    {
        googleAnalytics.LogScreen(sceneName);
        Dispatching();
    }


    void OnGUI()
    {
        // Pending crash reports are sent and then cleared, so each is logged only once.
        if (CrashReport.reports != null && CrashReport.reports.Length > 0)
        {
            UnityEngine.CrashReport[] reports = CrashReport.reports;
            for(int i = 0; i < reports.Length; ++i)
            {
                UnityEngine.CrashReport report = reports[i];
                googleAnalytics.LogException(report.text + ".. time: " + report.time, false);
            }
            CrashReport.RemoveAll();
        }
    }
}
