using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Loads an HTML text asset and shows it in a device web view with a close button and border.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Open html web view with plugin.")]
	public class OpenHtmlWebView : FsmStateAction 
    {
        public FsmString file;
        public FsmFloat width;
        public FsmFloat height;
        public FsmInt closeButtonSize;
        public FsmFloat closeButtonX;
        public FsmFloat closeButtonY;
        public FsmInt round;
        public FsmFloat borderSize;
        public FsmFloat borderRed;
        public FsmFloat borderGreen;
        public FsmFloat borderBlue;
        public FsmFloat borderAlpha;

        /// <summary>
        /// closeButtonX and closeButtonY are not cleared here.
        /// </summary>
        public override void Reset()
        {
            file = null;
            width = null;
            height = null;
            closeButtonSize = null;
            round = null;
            borderSize = null;
            borderRed = null;
            borderGreen = null;
            borderBlue = null;
            borderAlpha = null;
        }

        public override void OnEnter()
        {
            OpenWebView();
            Finish();
        }

        public override void OnUpdate()
        {
            OpenWebView();
        }

        private void OpenWebView()
        {
            try
            {
                // file names an asset loaded through PoolManager, not a web address.
                var ta = PoolManager.Instance.Load(file.Value) as TextAsset;
                if (ta == null)
                {
                    Debug.LogError("Failed to load html TextAsset: " + file.Value);
                    return;
                }

                var content = ta.text;
                // Pixel sizes and close button position are truncated to ints before passing on.
                DeviceAgent.OpenHtmlWebView(
                    content,
                    (int)width.Value,
                    (int)height.Value,
                    (int)closeButtonX.Value,
                    (int)closeButtonY.Value,
                    closeButtonSize.Value,
                    round.Value,
                    borderSize.Value,
                    borderRed.Value,
                    borderGreen.Value,
                    borderBlue.Value,
                    borderAlpha.Value
                );
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
	}
}
