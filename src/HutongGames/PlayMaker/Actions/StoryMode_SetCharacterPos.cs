using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Show script bubble.")]
	[ActionCategory("StoryMode")]
	public class StoryMode_SetCharacterPos : FsmStateAction
	{
		public FsmInt playerIndex;
		public FsmGameObject	target;
		public FsmVector3	position;

		public override void Reset()
		{
			this.playerIndex	= null;
			this.target			= null;
			this.position		= null;
		}
	
		public override void OnEnter()
		{
			this.SetPos();
			base.Finish();
		}

		private void SetPos()
		{
			// The unsigned cast makes a negative index huge, so the range check catches it too.
			uint index		= (uint)this.playerIndex.Value;
			if (PlayMng.Instance.playerNum <= index) {
				Debug.LogError("Overflow player index: " + index + ", num: " + PlayMng.Instance.playerNum);
				return;
			}

			// A target object takes priority over position. When both are unset, the character is
			// not moved.
			if(this.target.Value != null) {
				PlayMng.Instance.nonSortPlayers[index].SetPosition(this.target.Value.transform.position);
			} else if(this.position != null) {
				PlayMng.Instance.nonSortPlayers[index].SetPosition(this.position.Value);
			}
		}
	}
}
