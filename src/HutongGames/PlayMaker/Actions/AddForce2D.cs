using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

	[ActionCategory("Custom")]
	[Tooltip("Adds a force to a Game Object. Use Vector3 variable and/or Float variables for each axis.")]
	public class AddForce2D : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Rigidbody2D))]
        [Tooltip("The GameObject to apply the force to.")]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		[Tooltip("Optionally apply the force at a position on the object. This will also add some torque. The position is often returned from MousePick or GetCollisionInfo actions.")]
		public FsmVector3 atPosition;
		
		[UIHint(UIHint.Variable)]
        [Tooltip("A Vector2 force to add. Optionally override any axis with the X, Y parameters.")]
		public FsmVector3 vector;
		
        [Tooltip("Force along the X axis. To leave unchanged, set to 'None'.")]
		public FsmFloat x;

        [Tooltip("Force along the Y axis. To leave unchanged, set to 'None'.")]
		public FsmFloat y;

        [Tooltip("Apply the force in world or local space.")]
		public Space space;

        [Tooltip("The type of force to apply. See Unity Physics docs.")]
        public ForceMode2D forceMode;

        [Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;

		public override void Reset()
		{
			gameObject = null;
			atPosition = new FsmVector3() {  UseVariable = true};
			vector = null;
			x = new FsmFloat { UseVariable = true };
			y = new FsmFloat { UseVariable = true };
			space = Space.World;
			forceMode = ForceMode2D.Force;
			everyFrame = false;
		}

		/// <summary>
		/// Makes the FSM call OnFixedUpdate, so repeated force is applied in the physics step
		/// rather than every rendered frame.
		/// </summary>
		public override void Awake()
		{
			Fsm.HandleFixedUpdate = true;
		}

		public override void OnEnter()
		{
			DoAddForce();
			
			// With everyFrame set the action stays active and OnFixedUpdate adds the force again
			// on each physics step.
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnFixedUpdate()
		{
			DoAddForce();
		}

		void DoAddForce()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// No target means nothing is applied and nothing is logged.
			if (go == null)
			{
				return;
			} 
			
			if (go.rigidbody2D == null)
			{
				LogWarning("Missing 2D rigid body: " + go.name);
				return;
			}
			
			// use x, y values if no vector variable

			Vector2 theForce = vector.IsNone ? new Vector2(x.Value, y.Value) : (Vector2)vector.Value;
			
			// override x, y components of vector

			if (!x.IsNone) 
			{
				// A set axis overrides the vector's component, e.g. vector (3, 4) with x = 10
				// gives (10, 4).
				theForce.x = x.Value;
			}

			if (!y.IsNone) 
			{
				theForce.y = y.Value;
			}

	
			// NOTE: AddRelativeForce doesn't have an 'atPosition' variant
			
			if (space == Space.World)
			{
				if (!atPosition.IsNone)
				{
					// atPosition is a world point; its offset from the centre of mass also adds
					// torque. Its z is dropped.
					go.rigidbody2D.AddForceAtPosition(theForce, atPosition.Value, forceMode);
				}
				else
				{
					go.rigidbody2D.AddForce(theForce, forceMode);
				}
			}
			else
			{
				// atPosition is not used in Self space.
				go.rigidbody2D.AddRelativeForce(theForce, forceMode);
			}
		}
	}
}
