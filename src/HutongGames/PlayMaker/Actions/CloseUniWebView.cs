using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Close UniWebView.")]
	public class CloseUniWebView : FsmStateAction
	{
        
		public override void Reset()
        {
            
        }

        public override void OnEnter()
        {
            Close();
            Finish();
        }

        private void Close()
        {
            // Nothing is closed unless webView exists. uniWebView is only hidden if present, but
            // closeButton is used unchecked, so it must be assigned whenever webView is.
            if (UniWebViewInstance.Instance.webView != null)
            {
                if (UniWebViewInstance.Instance.uniWebView != null)
                {
                    UniWebViewInstance.Instance.uniWebView.Hide();
                }
                UniWebViewInstance.Instance.webView.SetActive(false);
                UniWebViewInstance.Instance.closeButton.SetActive(false);
            }
        }
    }
}
