using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Set animation of character.")]
	[ActionCategory("StoryMode")]
	public class StoryMode_SetCharacterAnimation : FsmStateAction
	{
		public FsmInt			playerIndex;
		public FsmString		animation;

		public override void Reset()
		{
			this.playerIndex	= null;
			this.animation		= null;
		}

		public override void OnEnter()
		{
			this.SetAnimation();
			base.Finish();
		}

		private void SetAnimation()
		{
			// The unsigned cast makes a negative index huge, so the range check catches it too.
			uint index		= (uint)this.playerIndex.Value;
			if (PlayMng.Instance.playerNum <= index) {
				Debug.LogError("Overflow player index: " + index + ", num: " + PlayMng.Instance.playerNum);
				return;
			}

			Character character	= PlayMng.Instance.nonSortPlayers[index];
			// Reset clears animation, so it must be assigned in the state before this runs.
			character.source.PlayAnimation(this.animation.Value);
		}
	}
}
