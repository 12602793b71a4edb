using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Landing controller setting.
	/// </summary>
	[Tooltip("Landing controller setting.")]
	[ActionCategory("StoryMode")]
	public class StoryMode_LandingCtrlSetting : FsmStateAction
	{
		public FsmInt		playerIndex;
		public FsmGameObject	target;
		public FsmVector3	position;
		public FsmFloat		decreaseSpeedDist;
		public FsmString	endAnimation;

		public override void Reset()
		{
			this.playerIndex		= null;
			this.target			= null;
			this.position			= null;
			this.decreaseSpeedDist	= null;
		}
	
		public override void OnEnter()
		{
			this.LandingSetting();
			base.Finish();
		}


		private void LandingSetting()
		{
			// A negative index such as -1 becomes 4294967295 after the cast, so this one
			// comparison rejects negatives as well as indexes past playerNum.
			uint index		= (uint)this.playerIndex.Value;
			if (PlayMng.Instance.playerNum <= index) {
				Debug.LogError("Overflow player index: " + index + ", num: " + PlayMng.Instance.playerNum);
				return;
			}

			Character character	= PlayMng.Instance.nonSortPlayers[index];
			LandingController ctrl	= character.GetController().gameObject.GetComponent<LandingController>();
			if (ctrl == null) {
				Debug.LogError("Failed to get LandingController component: " + index);
				return;
			}

			// target wins over position. When neither is set, the goal is the world origin.
			Vector3 pos	= Vector3.zero;
			if(this.target != null && this.target.Value != null) {
				pos		= this.target.Value.transform.position;
			} else if(this.position != null) {
				pos		= this.position.Value;
			}

			// Falls back to 10 when no slowdown distance is given.
			float dist	= 10.0f;
			if (this.decreaseSpeedDist != null) {
				dist	= this.decreaseSpeedDist.Value;
			}

			ctrl.GoalInSetting(pos, dist, StoryModeMng.GetInstance().storyScene.fsm);

			// An unset endAnimation is stored as an empty string, not null.
			string anim	= string.Empty;
			if (this.endAnimation != null) {
				anim	= this.endAnimation.Value;
			}
			ctrl.endAnimation	= anim;
		}
	}
}
