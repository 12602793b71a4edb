/*
 * PlayMaker action that forwards its message string as an event to both the Flurry and Google
 * Analytics singleton managers.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Log Flurry event.")]
	public class FlurryLogEvent : FsmStateAction
	{
		public string message;
		
		public FlurryLogEvent() {

		}
		
		public override void Reset()
		{
			message = null;
		}
		
		public override void OnEnter()
		{
			LogEvent();
			
			base.Finish();
		}
		
		public override void OnUpdate()
		{
			LogEvent();
		}
		private void LogEvent(){
			string messageId = this.message;
			SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent(messageId);
			// The category is fixed, the message fills both action and label, and the value is
			// always 5.
			SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent("UI Event", messageId, messageId, 5);
		}
	}
}
