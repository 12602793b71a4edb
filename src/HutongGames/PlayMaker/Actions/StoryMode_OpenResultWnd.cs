using DefineBuddy;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Open story game result window.
	/// </summary>
	[ActionCategory("StoryMode")]
	[Tooltip("Open story game result window.")]
	public class StoryMode_OpenResultWnd : FsmStateAction
	{
		public FsmString	completeText;
		public FsmString	failedText;
		public FsmBool		missionComplete;
		public FsmVector3	posFromCenter;

		public override void Reset()
		{
			this.completeText		= null;
			this.failedText			= null;
			this.missionComplete	= null;
		}
	
		public override void OnEnter()
		{
			this.Open();
			base.Finish();
		}

	
		private void Open()
		{
			int			addCoin		= PlayMng.Instance.heroinePlayer.coin;
			// Experience gained this race. For example, 1500 at race end minus 1200 before gives
			// 300.
			int			addExp		= DefineNetwork.m_raceEndExp - DefineNetwork.m_userExp;
			bool		complete	= this.missionComplete.Value;
			string		text		= (complete == true) ? completeText.Value : failedText.Value;
			// The window is placed relative to the player camera, offset by posFromCenter.
			Vector3		pos			= MapMng.Instance.playerCamera.transform.position + this.posFromCenter.Value;

			// The last argument is true when the mission failed.
			StoryModeSceneMng.GetInstance().OpenResultWindow(pos, addExp, addCoin, text, !complete);
		}

	}
}
