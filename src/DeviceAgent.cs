using UnityEngine;

public static class DeviceAgent
{
    private const float WEBVIEW_W_INSET = 0.03f;
    private const float WEBVIEW_H_INSET = 0.05f;
    private const float WEBVIEW_RIGHT_INSET = 0.09f;

	public static bool IsOtherMusicPlaying ()
	{
		return __IsOtherMusicPlaying ();
	}

    public static void OpenHtmlWebView(string html, int width, int height, int closeX, int closeY, int closeSize, int round, float borderSize, float br, float bg, float bb, float ba)
    {
        __OpenHtmlWebView(html, width, height, closeX, closeY, closeSize, round, borderSize, br, bg, bb, ba);
    }

	public static void OpenMailApp(string email, string subject, string body)
	{
		__OpenMailApp (email, subject, body);
	}

	public static void OpenUrl(string url)
	{
		__OpenUrl (url);
	}

	/// <summary>
	/// Always answers no.
	/// </summary>
	private static bool __IsOtherMusicPlaying ()
	{
		return false;
	}

	private static void OnReceivedMessage (UniWebView webView, UniWebViewMessage message) {
		if (string.Equals (message.path, "close")) {
			//Hide webview.
			webView.Hide();
			//Remove the delegate. This step is essential otherwise it will keep adding delegates to webview.OnReceivedMessage.
			webView.OnReceivedMessage   -= OnReceivedMessage;
			// Every open adds these handlers again, so all five must be removed here; a leftover
			// one would fire twice on the next popup.
			webView.OnLoadComplete      -= OnLoadComplete;
			webView.OnWebViewShouldClose-= OnWebViewShouldClose;
			webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
			webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;

			// close link
			UniWebViewInstance.Instance.webView.SetActive(false);
			UniWebViewInstance.Instance.closeButton.SetActive(false);
		}
	}

	private static void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
		if (success) {
			webView.Show();
		}
		else {
			Debug.Log("Something wrong in webview loading: " + errorMessage);
		}
	}

	/// <summary>
	/// Handles only the shared popup view, hiding its holder and close button; any other view is
	/// refused.
	/// </summary>
	private static bool OnWebViewShouldClose(UniWebView webView) {
		if (webView == UniWebViewInstance.Instance.uniWebView) {
			//reset value
			UniWebViewInstance.Instance.webView.SetActive(false);
			UniWebViewInstance.Instance.closeButton.SetActive(false);
			return true;
		}
		return false;
	}

	private static void OnEvalJavaScriptFinished(UniWebView webView, string result) {
		Debug.Log("js result: " + result);
	}

    /// <summary>
    /// Insets are fractions of the current screen, with a wider right margin than left. For
    /// example, at 1920x1080 this gives top 54, left 57, bottom 54, right 172.
    /// </summary>
    private static UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        return new UniWebViewEdgeInsets(
            (int)(Screen.height * WEBVIEW_H_INSET), 
            (int)(Screen.width * WEBVIEW_W_INSET), 
            (int)(Screen.height * WEBVIEW_H_INSET),
            (int)(Screen.width * WEBVIEW_RIGHT_INSET));
    }

    private static void __OpenHtmlWebView(string html, int width, int height, int closeX, int closeY, int closeSize, int round, float borderSize, float br, float bg, float bb, float ba)
    {
        // When webView is null the UniWebView component is never created, so nothing is opened.
        if (UniWebViewInstance.Instance.webView != null)
        {
            if (UniWebViewInstance.Instance.uniWebView == null)
            {
                UniWebViewInstance.Instance.uniWebView = UniWebViewInstance.Instance.webView.AddComponent<UniWebView>();
            }

			// These handlers are removed only when the page sends "close", so they are added once
			// per open.
			UniWebViewInstance.Instance.uniWebView.OnReceivedMessage    += OnReceivedMessage;
			UniWebViewInstance.Instance.uniWebView.OnLoadComplete       += OnLoadComplete;
			UniWebViewInstance.Instance.uniWebView.OnWebViewShouldClose += OnWebViewShouldClose;
			UniWebViewInstance.Instance.uniWebView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
            UniWebViewInstance.Instance.uniWebView.InsetsForScreenOreitation += InsetsForScreenOreitation;
            // Starts the view pushed off-screen by a bottom inset of twice the screen height;
            // OnLoadComplete shows it only once the HTML has loaded, and the delegate insets apply
            // afterwards.
            UniWebViewInstance.Instance.uniWebView.insets.bottom = Screen.height*2;
        }

        if (UniWebViewInstance.Instance.webView == null)
        {
            return;
        }

        // Relative links in the HTML resolve against the game's data folder.
        string baseURL = Application.dataPath;
        
        UniWebViewInstance.Instance.webView.SetActive(true);
        UniWebViewInstance.Instance.closeButton.SetActive(true);

        UniWebViewInstance.Instance.uniWebView.LoadHTMLString(html, baseURL);
    }

	private static void __OpenMailApp (string email, string subject, string body)
	{
		// Subject and body are escaped before being joined into the mailto link; an absent one
		// (null) stays empty.
		Application.OpenURL ("mailto:" + email + "?subject=" + System.Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + System.Uri.EscapeDataString(body ?? string.Empty));
	}

	private static void __OpenUrl (string url)
	{
		Application.OpenURL (url);
	}

}
