using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Show script bubble.
	/// </summary>
	[Tooltip("Show script bubble.")]
	[ActionCategory("StoryMode")]
	public class StoryMode_ShowBubble : FsmStateAction
	{
		public StoryModeScriptBubbleMng.BubblePositionType	bubblePositionType;
		public FsmString	portraitName;
		public FsmString	scriptId;
		public FsmInt bubbleCounter;

		public override void Reset()
		{
			// Defaults to the top-left bubble.
			this.bubblePositionType	= StoryModeScriptBubbleMng.BubblePositionType.LeftTop;
			this.portraitName		= null;
			this.scriptId			= null;
			this.bubbleCounter = null;
		}

		public override void OnEnter()
		{
			this.ShowBubble();
			base.Finish();
		}


		private void ShowBubble()
		{
			SingletonMonoBehaviour<StoryModeScriptBubbleMng>.Instance.ShowScriptBubble(this.bubblePositionType, this.portraitName.Value, this.scriptId.Value);
			// bubbleCounter is optional. When it is bound, it counts the bubbles shown so the FSM
			// can branch on how many have appeared.
			if( this.bubbleCounter != null ){
				this.bubbleCounter.Value += 1;
			}
		}
	}
}
