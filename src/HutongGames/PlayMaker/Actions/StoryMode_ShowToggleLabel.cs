using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Show alert label to toggle color.
	/// </summary>
	[Tooltip("Show alert label to toggle color.")]
	[ActionCategory("StoryMode")]
	public class StoryMode_ShowToggleLabel : FsmStateAction
	{
		public FsmString text;
		public FsmColor color1;
		public FsmColor color2;
		public FsmFloat time;

		public override void Reset()
		{
			this.text		= null;
			this.color1	= null;
			this.color2	= null;
			this.time	= null;
		}
	
		public override void OnEnter()
		{
			this.ShowToggleLabel();
			base.Finish();
		}

		private void ShowToggleLabel()
		{
			// Reset clears all four fields, so each must be assigned in the state. Their values
			// pass through unchanged.
			StoryModeSceneMng.GetInstance().ShowToggleColorAlertLabel(this.text.Value, this.color1.Value, this.color2.Value, this.time.Value);
		}
	}
}
