using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Adds torque (rotational force) to a Game Object.")]
	public class AddTorque2D : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Rigidbody2D))]
        [Tooltip("The GameObject to add torque to.")]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("Torque around the X axis. To leave unchanged, set to 'None'.")]
		public FsmFloat torque;
		
        [Tooltip("The type of force to apply. See Unity Physics docs.")]
        public ForceMode2D forceMode;

        [Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			torque = new FsmFloat {UseVariable = true};
			forceMode = ForceMode2D.Force;
			everyFrame = false;
		}

		public override void Awake()
		{
			// Needed so OnFixedUpdate runs; with everyFrame set the torque is re-added each
			// physics step.
			Fsm.HandleFixedUpdate = true;
		}

		public override void OnEnter()
		{
			DoAddTorque();

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnFixedUpdate()
		{
			DoAddTorque();
		}
			
		void DoAddTorque()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			} 
			
			if (go.rigidbody2D == null)
			{
				LogWarning("Missing rigid body: " + go.name);
				return;
			}
			
			// A 2D body turns only about the axis out of the plane, so a single float is the whole
			// torque.
			go.rigidbody2D.AddTorque(torque.Value, forceMode);
		}
	}
}
