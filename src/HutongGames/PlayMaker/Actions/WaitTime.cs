using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Wait time.
	/// </summary>
	[ActionCategory("Custom")]
	[Tooltip("Wait time.")]
	public class WaitTime : FsmStateAction
	{
		[RequiredField]
		public FsmFloat remainTime;
		public FsmEvent finishEvent;
		private float timer;

		public override void Reset()
		{
			this.remainTime			= 1.0f;
			this.finishEvent		= null;
		}
	
		public override void OnEnter()
		{
			this.timer = this.remainTime.Value;
			// A zero or negative time fires the event and finishes at once, without waiting a
			// frame.
			if(this.remainTime.Value <= 0.0f) {
				base.Fsm.Event(finishEvent);
				base.Finish();
				return;
			}
		}

		public override void OnUpdate()
		{
			this.timer	-= Time.deltaTime;
			// float.Epsilon is the smallest positive float, so in practice this is timer <= 0.
			if (this.timer <= float.Epsilon) {
				// Finish comes before the event here, the reverse of the order in OnEnter.
				base.Finish();
				if(this.finishEvent != null) {
					base.Fsm.Event(finishEvent);
				}
			}
		}
	}
}
