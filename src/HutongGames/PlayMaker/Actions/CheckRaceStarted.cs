using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Check race started status.")]
	public class CheckRaceStarted : FsmStateAction
	{
		public bool everyFrame;
    
		[ActionSection("Events")]
		public FsmEvent checkEvent;
    
		public override void Reset()
        {
            everyFrame = false;
            checkEvent = null;
        }

		public override void OnEnter()
		{
            CheckRaceStart();
            if(!everyFrame)
            {
                Finish();
            }
		}

		public override void OnUpdate()
		{
            CheckRaceStart();
		}

        private void CheckRaceStart()
        {
            // checkEvent is sent only after the race has started. With everyFrame false, a race
            // not yet started finishes the action without any event.
            if (PlayMng.Instance.startedGame == true)
            {
                Fsm.Event(checkEvent);
            }
        }
	}

}
