using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	public class TranslateToForward : FsmStateAction
	{
		public FsmOwnerDefault	gameObject;
		public FsmFloat			speed;

		public override void Reset()
		{
			this.gameObject	= null;
			this.speed		= null;
		}

		/// <summary>
		/// Never calls Finish, so the object keeps moving until the state is left.
		/// </summary>
		public override void OnUpdate()
		{
			this.Translate( Time.deltaTime );
		}

		private void Translate(float deltaTime)
		{
			GameObject go	= base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (go != null) {
				// Moves along the local X axis, applied in world space. Speed 5 at 60 fps is about
				// 0.083 units per frame.
				go.transform.Translate(go.transform.right * this.speed.Value * deltaTime, Space.World);
			}
		}
	}
}
