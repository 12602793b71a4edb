using UnityEngine;
using System;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Smoothly Rotates a Game Object so its forward vector points in the specified Direction.")]
    public class SmoothDirLookAtDir : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmGameObject target;

        public FsmFloat speed;

		public override void Reset()
		{
			gameObject = null;
			target = null;
			speed = 5.0f;
		}
		
		/// <summary>
		/// The action never calls Finish, so it keeps running until the state is left.
		/// </summary>
		public override void OnEnter()
		{
		}
		
		public override void OnUpdate()
		{
			DoSmoothLookAtDirection();
		}

		void DoSmoothLookAtDirection()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
				return;

            Vector3 pos = go.transform.position;
            Vector3 targetPos = target.Value.transform.position;
            Vector3 dir = (targetPos - pos).normalized;

            // This is the blend fraction for the frame. Example: 5 * 0.016 = 0.08. Vector3.Lerp
            // clamps it to [0, 1], so with a long frame the object snaps straight to the target.
            float s = speed.Value * Time.deltaTime;
            dir = Vector3.Lerp(go.transform.right, dir, s);
            go.transform.right = dir;
		}
    }
}
