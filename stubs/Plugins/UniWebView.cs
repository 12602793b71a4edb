// Stand-in for the UniWebView plugin (UniWebView component, UniWebViewMessage,
// UniWebViewEdgeInsets, UniWebViewOrientation): no page is drawn; the view keeps what it was asked
// (the HTML, its base URL, shown or hidden). Loading an HTML string completes at once (OnLoadComplete);
// the page sends no messages.
using UnityEngine;

public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public struct UniWebViewMessage
{
    /// <summary>The path of a "uniwebview://path?args" message sent by the page.</summary>
    public string path { get; private set; }

    public UniWebViewMessage(string path) : this() { this.path = path; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

    public bool shown { get; private set; }
    public string htmlString { get; private set; }
    public string baseUrl { get; private set; }

    public void Show() { shown = true; }
    public void Hide() { shown = false; }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        this.htmlString = htmlString;
        this.baseUrl = baseUrl;
        if (OnLoadComplete != null) OnLoadComplete(this, true, null);
    }
}
