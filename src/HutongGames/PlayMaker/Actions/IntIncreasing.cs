using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Counts current from start to end over time seconds, then fires finishEvent.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Increase int value every frame.")]
	public class IntIncreasing : FsmStateAction 
    {
        public FsmInt start;
        public FsmInt end;
        public FsmFloat time;
        public FsmEvent finishEvent;

        [UIHint(UIHint.Variable)]
        public FsmInt current;

        private float curTime;

        public override void Reset()
        {
            start = null;
            end = null;
            time = null;
            finishEvent = null;
            current = null;
        }

        public override void OnEnter()
        {
            // Restarts the elapsed time each time the state is entered.
            curTime = 0;
            Increase();
        }

        public override void OnUpdate()
        {
            Increase();
        }

        private void Increase()
        {
            // A time of zero or less never updates current and never fires the event.
            if (current != null && time.Value > float.Epsilon)
            {
                curTime += Time.deltaTime;
                // Clamped to 1 so the value stops at end; e.g. start 0, end 100, time 2 at 1 s
                // gives 50.
                var ratio = Mathf.Min(1, curTime / time.Value);
                // Truncates toward zero rather than rounding.
                current.Value = (int)(start.Value * (1 - ratio) + end.Value * ratio);
                // Once finished, the event is raised again on each later update while the state
                // stays active.
                if (ratio >= 1 && finishEvent != null)
                {
                    Fsm.Event(finishEvent);
                }
            }
        }
	}
}
