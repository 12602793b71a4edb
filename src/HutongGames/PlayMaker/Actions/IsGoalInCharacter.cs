using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Fires finishEvent once the owner's Character has reached the goal.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get goal in status of character.")]
	public class IsGoalInCharacter : FsmStateAction 
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public bool everyFrame;

        public FsmEvent finishEvent;

        public override void Reset()
        {
            gameObject = null;
            everyFrame = false;
            finishEvent = null;
        }

        public override void OnEnter()
        {
            IsGoalIn();
            if(!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            IsGoalIn();
        }

        private void IsGoalIn()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                var cha = go.GetComponent<Character>();
                // Not-yet-arrived characters send nothing; with everyFrame the check repeats each
                // frame.
                if (cha != null && cha.isGoalin)
                {
                    Fsm.Event(finishEvent);
                }
            }
        }
	}
}
