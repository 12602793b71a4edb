using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Opens a link through the device layer.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Open url.")]
	public class OpenUrl : FsmStateAction 
    {
        public FsmString url;

        public override void Reset()
        {
            url = null;
        }

        public override void OnEnter()
        {
            Open();
            Finish();
        }

        public override void OnUpdate()
        {
            Open();
        }

        private void Open()
        {
            // An empty url is passed as null.
            DeviceAgent.OpenUrl(string.IsNullOrEmpty(url.Value) ? null : url.Value);
        }
	}
}
