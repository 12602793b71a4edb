using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Reports a named mission event for the character on the target object.
    /// </summary>
    [ActionCategory("Custom")]
    public class EventMissionOccur : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public string eventName;

        public override void Reset()
        {
        }
        
        public override void OnEnter()
        {
            Occur();
            Finish();
        }

        public override void OnUpdate()
        {
            Occur();
        }

        void Occur()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // The event is raised only when the target has a Character component; otherwise
            // nothing happens.
            if (go != null) {
                Character owner = go.GetComponent<Character>();
                if (owner != null) {
                    PlayMng.Instance.OccurredMissionEvent(owner, eventName);
                }
            }
        }
    }
}
