using UnityEngine;

public class UniWebViewInstance : SingletonMonoBehaviour<UniWebViewInstance>
{
    public GameObject webView;
    public UniWebView uniWebView { get; set; }
    public GameObject closeButton;

    /// <summary>
    /// Base Awake runs first so the singleton is set up before the web view is looked up.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();    
        uniWebView = webView.GetComponent<UniWebView>();
    }
}
