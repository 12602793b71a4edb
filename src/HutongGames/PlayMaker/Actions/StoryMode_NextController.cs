using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Set next controller to character.
	/// </summary>
	[ActionCategory("StoryMode")]
	[Tooltip("Set next controller to character.")]
	public class StoryMode_NextController : FsmStateAction
	{
		public FsmInt	playerIndex;

		public override void Reset()
		{
			this.playerIndex		= null;
		}

		public override void OnEnter()
		{
			this.NextController();
			base.Finish();
		}

		
		private void NextController()
		{

			// The unsigned cast turns a negative index into a huge value, so the range check below
			// rejects it too.
			uint index		= (uint)this.playerIndex.Value;
			if (PlayMng.Instance.playerNum <= index) {
				Debug.LogError("Overflow player index: " + index + ", num: " + PlayMng.Instance.playerNum);
				return;
			}

			// nonSortPlayers is indexed directly by playerIndex.
			Character character	= PlayMng.Instance.nonSortPlayers[index];
			character.NextController();
		}
	}
}
