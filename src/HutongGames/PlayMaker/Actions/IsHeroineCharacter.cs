using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Sends trueEvent or falseEvent depending on whether the character is the heroine.
	/// </summary>
	[ActionCategory("Custom")]
	public class IsHeroineCharacter : FsmStateAction 
    {
        public FsmGameObject characterObj;

        [ActionSection("Events")]
        public FsmEvent trueEvent;
        public FsmEvent falseEvent;

        public override void Reset()
        {
            characterObj = null;
        }

        public override void OnEnter()
        {
            IsHeroine();
            Finish();
        }

        private void IsHeroine()
        {
            // With no object, neither event is sent.
            var go = characterObj.Value;
            if (go != null)
            {
                // A missing Character is passed on as null to IsHeroine.
                var cha = go.GetComponent<Character>();
                if (PlayMng.Instance.IsHeroine(cha))
                {
                    Fsm.Event(trueEvent);
                }
                else
                {
                    Fsm.Event(falseEvent);
                }
            }
        }
	}
}
