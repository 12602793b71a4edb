/*
 * Bridges the game to the Flurry analytics SDK on Android through JNI, as one scene-persistent
 * singleton. Start waits for the base singleton setup, then opens the Flurry session once per
 * process, guarded by a static flag that all instances share. Public logging wrappers and the
 * pause handler call private methods that reach the cached Java FlurryAgent class. Off Android
 * that class is null, and the session, event and error calls return early. Quitting ends the
 * session and clears the flag.
 */
using System.Collections;
using DefineBuddy;
using UnityEngine;

/// <summary>
/// Flurryを管理するスクリプト。
/// </summary>
public class FlurryMng : SingletonMonoBehaviour<FlurryMng>
{
    #region Definiton
    /// <summary>
    /// Values follow the ordinals of the enum that Flurry's logEvent returns, because
    /// JavaObjectToEventRecordStatus casts that ordinal straight to this type, so the member order
    /// must stay as it is.
    /// </summary>
    public enum EventRecordStatus
    {
        Failed = 0,
        Recorded = 1,
        UniqueCountExceeded = 2,
        ParamsCountExceeded = 3,
        LogCountExceeded = 4,
        LoggingDelayed = 5,
    };

    public enum LOGLEVEL
    {
        FlurryLogLevelNone = 0,
        FlurryLogLevelCriticalOnly = 1,
        FlurryLogLevelDebug = 2,
        FlurryLogLevelAll = 3,
    };

    private const string TEST_APIKEY = "YOUR_FLURRY_TEST_API_KEY";
    private const string TOYRACE_APIKEY = "YOUR_FLURRY_API_KEY";
    private const string TOYRACE_APIKEY_ANDROID = "YOUR_FLURRY_ANDROID_API_KEY";
    #endregion

    #region Static Method Field
    private static readonly string s_FlurryAgentClassName = "com.flurry.android.FlurryAgent";
    private static readonly string s_UnityPlayerClassName = "com.unity3d.player.UnityPlayer";
    private static readonly string s_UnityPlayerActivityName = "currentActivity";

    /// <summary>セッション開始中か</summary>
    private static bool startSession = false;

    private static AndroidJavaClass s_FlurryAgent;
    /// <summary>
    /// Returns null on any platform but Android. Otherwise it builds the Java class wrapper on
    /// first use and caches it in the static field, so every instance shares one wrapper until
    /// OnDestroy disposes and clears it.
    /// </summary>
    private static AndroidJavaClass FlurryAgent
    {
        get
        {

            if (Application.platform != RuntimePlatform.Android)
            {
                return null;
            }

            if (null == s_FlurryAgent)
            {
                s_FlurryAgent = new AndroidJavaClass(s_FlurryAgentClassName);
            }
            return s_FlurryAgent;
        }
    }
    #endregion

    /// <summary>APIキー</summary>
    public string apiKey = TOYRACE_APIKEY;
    public string apiKeyAndroid = TOYRACE_APIKEY_ANDROID;
    /// <summary>デバッグモードを実施するかどうか</summary>
    public bool debugMode = true;
    /// <summary>デバック時のログレベル設定</summary>
    public LOGLEVEL debugLogLevel = LOGLEVEL.FlurryLogLevelAll;

    #region MonoBehaviour methods.
    /// <summary>
    /// The base Start is awaited first so the singleton is set up before the session opens. Because
    /// the flag is static, a second instance in a later scene skips init and onStartSession.
    /// </summary>
    protected override IEnumerator Start()
    {
        yield return base.Start();
        DontDestroyOnLoad(gameObject);

        if (!startSession)
        {
            StartSession();
            startSession = true;
        }
        SetDebugMode(debugMode, debugLogLevel);
        
    }

    /// <summary>
    /// The wrappers only report a missing session to the Unity console; they still forward the
    /// call, and off Android the private method returns without sending.
    /// </summary>
    public void FlurryLogEvent(string eventName) {
        if( ! startSession)
        {
            Debug.LogError("Flurry error!! Not started session, but tried to log event");
        }
        LogEvent(eventName);
    }
    public void FlurryLogEventWithParameters(string eventName, System.Collections.Hashtable parameters) {
        if (!startSession)
        {
            Debug.LogError("Flurry error!! Not started session, but tried to log event with parameters");
        }
        LogEventWithParameters(eventName, parameters);
    }
    public void FlurryLogError(string errorId, string msg) {
        if (!startSession)
        {
            Debug.LogError("Flurry error!! Not started session, but tried to log error");
        }
        LogError(errorId, msg);
    }
    void Update()
    {

    }

    /// <summary>
    /// The Java class is disposed and the field cleared, so a later access through FlurryAgent
    /// creates a fresh wrapper instead of using a disposed one.
    /// </summary>
    protected override void OnDestroy()
    {
        if (null != s_FlurryAgent)
        {
            s_FlurryAgent.Dispose();
        }
        s_FlurryAgent = null;
        base.OnDestroy();
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing passes false and resuming passes true. For example, backgrounding the app logs
        // "Deactive_App" once a session has started, and returning logs "Active_App".
        StartSession(pause ? false : true);
        
    }


    /// <summary>
    /// Unlike the parameterless private overload, this one does not open a Flurry session. It logs
    /// the state change only after the session flag is set, and it starts the network session
    /// request coroutine in every case.
    /// </summary>
    public void StartSession(bool start)
    {
        if (startSession) LogEvent(start ? "Active_App" : "Deactive_App");
        StartCoroutine(DefineNetwork.RequestSession(start));
        
    }

    void OnApplicationQuit()
    {
        // EndSession runs only if a session was opened, and the flag is reset so a repeated quit
        // call does nothing.
        if (startSession == true)
        {
            EndSession();
            startSession = false;
        }
    }
    #endregion

    #region Static methods.
    private void SetAppVersion(string version)
    {
        FlurryAgent.CallStatic("setVersionName", version);
    }

    private void SetDebugMode(bool on, LOGLEVEL logLevel)
    {
    }

    private void SetSessionExpireSeconds(int second)
    {
    }

    private void StartSession()
    {
        // FlurryAgent is null off Android: nothing to send.
        if (FlurryAgent == null) return;
        // Launch the Flurry Session in onStart
        // http://developer.android.com/reference/com/flurry/android/FlurryAgent.html#onStartSession(android.content.Context)
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass(s_UnityPlayerClassName))
        using (AndroidJavaObject UnityPlayerActivity = UnityPlayer.GetStatic<AndroidJavaObject>(s_UnityPlayerActivityName))
        {
            // init receives the current Unity activity and the Android key before onStartSession
            // is called. Each block fetches the activity again and disposes its wrappers when it
            // ends.
            FlurryAgent.CallStatic("init", UnityPlayerActivity, apiKeyAndroid);
        }
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass(s_UnityPlayerClassName))
        using (AndroidJavaObject UnityPlayerActivity = UnityPlayer.GetStatic<AndroidJavaObject>(s_UnityPlayerActivityName))
        {
            FlurryAgent.CallStatic("onStartSession", UnityPlayerActivity);
        }
    }

    private void EndSession()
    {
        if (FlurryAgent == null) return;
        // Terminate the Flurry Session in onStop
        // http://developer.android.com/reference/com/flurry/android/FlurryAgent.html#onEndSession(android.content.Context)
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass(s_UnityPlayerClassName))
        using (AndroidJavaObject UnityPlayerActivity = UnityPlayer.GetStatic<AndroidJavaObject>(s_UnityPlayerActivityName))
        {
            FlurryAgent.CallStatic("onEndSession", UnityPlayerActivity);
        }
    }

    private void SetUserID(string userId)
    {
        FlurryAgent.CallStatic("setUserId", userId);
    }

    private void SetUserAge(int age)
    {
        FlurryAgent.CallStatic("setAge", age);
    }

    private void SetUserGender(bool male)
    {
        // True is sent as 1 and false as 0.
        FlurryAgent.CallStatic("setGender", male ? 1 : 0);
    }

    private void SetGPSLocation(double latitude, double longitude, float horAccuracy, float verAccuracy)
    {
        FlurryAgent.CallStatic("setLocation", latitude, longitude);
    }

    private void LogEvent(string eventName)
    {
        if (FlurryAgent == null) return;
        // The Java enum that logEvent returns is converted through its ordinal.
        EventRecordStatus status = JavaObjectToEventRecordStatus(FlurryAgent.CallStatic<AndroidJavaObject>("logEvent", eventName));
    }

    private void LogEventWithParameters(string eventName, Hashtable parameters)
    {
        if (FlurryAgent == null) return;
        // A Hashtable can't cross JNI: the parameters go over as a java.util.HashMap of strings.
        using (AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap"))
        {
            foreach (DictionaryEntry parameter in parameters)
            {
                // Each key and value is converted with ToString before the put call, so every
                // value must be non-null.
                map.Call<AndroidJavaObject>("put", parameter.Key.ToString(), parameter.Value.ToString());
            }
            EventRecordStatus status = JavaObjectToEventRecordStatus(FlurryAgent.CallStatic<AndroidJavaObject>("logEvent", eventName, map, false));
        }
    }

    private void LogError(string errorId, string msg)
    {
        if (FlurryAgent == null) return;
        FlurryAgent.CallStatic("onError", errorId, msg, string.Empty);
    }

    private static EventRecordStatus JavaObjectToEventRecordStatus(AndroidJavaObject javaObject)
    {
        // Reads the Java enum's ordinal and casts it. For example, ordinal 1 becomes Recorded and
        // 4 becomes LogCountExceeded.
        return (EventRecordStatus)javaObject.Call<int>("ordinal");
    }
    #endregion
}
