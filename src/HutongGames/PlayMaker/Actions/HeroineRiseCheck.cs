using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Fires checkEvent when the heroine's rising state equals checkRise.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Check heroine rising status.")]
	public class HeroineRiseCheck : FsmStateAction 
    {
        public bool everyFrame;

        public bool checkRise;

        [UIHint(UIHint.Variable)]
        public FsmBool store;

        [ActionSection("Events")]
        public FsmEvent checkEvent;

        public override void Reset()
        {
            everyFrame = false;
            checkRise = false;
            store = null;
            checkEvent = null;
        }

        public override void OnEnter()
        {
            CheckRise();
            if(!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            CheckRise();
        }

        private void CheckRise()
        {
            // Needs the play manager and its heroine player to exist.
            if (PlayMng.Instance.heroinePlayer.isRising == checkRise)
            {
                // With everyFrame set, the event fires on every frame the condition holds.
                Fsm.Event(checkEvent);
            }
        }
	}
}
