using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stop character controller.
	/// </summary>
	[Tooltip("Stop character controller.")]
	[ActionCategory("StoryMode")]
	public class StoryMode_StopCharacterController : FsmStateAction
	{
		public FsmInt	playerIndex;
		public FsmBool	isStop;

		public override void Reset()
		{
			this.playerIndex	= null;
			this.isStop			= null;
		}
	
		public override void OnEnter()
		{
			this.Stop();
			base.Finish();
		}

		private void Stop()
		{
			// The unsigned cast makes a negative index huge, so the range check catches it too.
			uint index		= (uint)this.playerIndex.Value;
			// isStop goes straight to ForcedStop, so one action covers both true and false.
			bool stop	= this.isStop.Value;

			if (PlayMng.Instance.playerNum <= index) {
				Debug.LogError("Overflow player index: " + index + ", num: " + PlayMng.Instance.playerNum);
				return;
			}

			PlayMng.Instance.nonSortPlayers[index].GetController().ForcedStop(stop);
		}
	}
}
