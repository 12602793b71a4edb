using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Show cut scene.
	/// </summary>
	[ActionCategory("StoryMode")]
	[Tooltip("Show cut scene.")]
	public class StoryMode_ShowCutScene : FsmStateAction
	{
		public FsmInt	cutScene;

		public override void Reset()
		{
			this.cutScene	= null;
		}
	
		public override void OnEnter()
		{
			this.Show();
			base.Finish();
		}

		private void Show()
		{
			// A negative cutScene wraps to a large unsigned number, so -1 becomes 4294967295.
			StoryModeSceneMng.GetInstance().ShowCutScene((uint)this.cutScene.Value);
		}
	}
}
