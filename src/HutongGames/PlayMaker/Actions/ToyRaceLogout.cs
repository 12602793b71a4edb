using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Logout game.
	/// </summary>
	[ActionCategory("Custom")]
	[Tooltip("Logout game.")]
	public class ToyRaceLogout : FsmStateAction
	{
		public bool	destroyPlayMap;

		public override void Reset()
		{
			this.destroyPlayMap	= false;
		}
	
		public override void OnEnter()
		{
			this.Logout();
			base.Finish();
		}

		/// <summary>
		/// Logout runs again on each update, in addition to the call from OnEnter.
		/// </summary>
		public override void OnUpdate()
		{
			this.Logout();
		}

		private void Logout()
		{
			GameSceneMng.Instance.Logout(this.destroyPlayMap);
		}
	}
}
