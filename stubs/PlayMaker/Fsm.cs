// Stand-in for PlayMaker's runtime (HutongGames.PlayMaker): FsmEvent, Fsm (the state machine an
// action runs in) and FsmStateAction (the base of the actions in src/HutongGames/PlayMaker/Actions).
// There are no states or transitions here (the FSM graphs are assets): PlayMakerFSM.RunAction runs
// one action at a time the way a state would; Fsm.Event records the event and ends the running actions,
// as the transition it fires would leave the state.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        public string Name { get; private set; }

        public FsmEvent(string name) { Name = name; }

        public override string ToString() { return Name; }
    }

    public class Fsm
    {
        /// <summary>The PlayMakerFSM that owns this FSM.</summary>
        public PlayMakerFSM FsmComponent { get; private set; }

        public GameObject Owner { get { return FsmComponent != null ? FsmComponent.gameObject : null; } }

        /// <summary>Set by actions (in Awake) that work in OnFixedUpdate.</summary>
        public bool HandleFixedUpdate { get; set; }

        /// <summary>The last event fired through Event.</summary>
        public FsmEvent LastEvent { get; private set; }

        public Fsm(PlayMakerFSM fsmComponent)
        {
            FsmComponent = fsmComponent;
        }

        /// <summary>The owner when the option is UseOwner, else the GameObject variable's value.</summary>
        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null)
                return null;
            if (ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
                return Owner;
            return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : null;
        }

        /// <summary>
        /// Records the event (a null event is ignored, as in PlayMaker), passes it on to the owning
        /// PlayMakerFSM's log of events sent and ends the state's running actions.
        /// </summary>
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent == null)
                return;
            LastEvent = fsmEvent;
            if (FsmComponent != null)
            {
                FsmComponent.SendEvent(fsmEvent.Name);
                FsmComponent.ExitState();
            }
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public GameObject Owner { get; set; }
        public bool Finished { get; set; }

        public virtual void Reset() { }
        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnExit() { }

        public void Finish()
        {
            Finished = true;
        }

        public void LogWarning(string text)
        {
            Debug.LogWarning(text);
        }
    }
}
