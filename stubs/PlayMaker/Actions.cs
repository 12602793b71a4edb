// Stand-in for PlayMaker's own SendMessage action (HutongGames.PlayMaker.Actions.SendMessage), which
// the game's FSM graphs use to call a script's method by name: here without a parameter, sent to the
// target's behaviours as GameObject.SendMessage does. The host's prefabs run it where a graph would
// (PlayMakerFSM.OnEvent).
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FunctionCall
    {
        public string FunctionName = string.Empty;
    }
}

namespace HutongGames.PlayMaker.Actions
{
    public class SendMessage : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FunctionCall functionCall;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
                go.SendMessage(functionCall.FunctionName);
            Finish();
        }
    }
}
