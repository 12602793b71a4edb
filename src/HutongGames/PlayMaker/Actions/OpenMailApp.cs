using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Opens the device mail app with optional address, subject and body.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Open mail app.")]
	public class OpenMailApp : FsmStateAction 
    {
        public FsmString email;
        public FsmString subject;
        public FsmString body;

        public override void Reset()
        {
            email = null;
            subject = null;
            body = null;
        }

        public override void OnEnter()
        {
            OpenMail();
            Finish();
        }

        public override void OnUpdate()
        {
            OpenMail();
        }

        private void OpenMail()
        {
            // Empty strings are passed as null so the device side can treat them as absent.
            DeviceAgent.OpenMailApp(
                string.IsNullOrEmpty(email.Value) ? null : email.Value,
                string.IsNullOrEmpty(subject.Value) ? null : subject.Value,
                string.IsNullOrEmpty(body.Value) ? null : body.Value
            );
        }
	}
}
