// Stand-in for PlayMaker's PlayMakerFSM component (global namespace, as in PlayMaker).
// - FsmVariables holds the FSM's named variables (the scripts push data in and read some back).
// - SendEvent(name) appends to EventsSent and reports to the static EventSent hook (the host prints
//   it); no graph runs, since the FSM graphs are assets that are not here.
// - RunAction(action) runs one action as a PlayMaker state would: Fsm/Owner set, Awake, OnEnter;
//   then OnUpdate every Update (and OnFixedUpdate every FixedUpdate when Fsm.HandleFixedUpdate) while
//   it is not finished; OnExit once it finishes or an event it fires leaves the state (Fsm.Event).
//   Several actions may run at once.
// - OnEvent(name, action) stands for the graph's answer to an event: each SendEvent(name) then runs a
//   new action that action makes for this FSM (RunAction), as the state the event leads to would; none
//   when it makes null (the graph's condition leads elsewhere).
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    /// <summary>Called for every event sent to any FSM; the host sets it to print them.</summary>
    public static System.Action<PlayMakerFSM, string> EventSent;

    private string fsmName = "FSM";
    private readonly FsmVariables fsmVariables = new FsmVariables();
    private readonly List<string> eventsSent = new List<string>();
    private readonly List<FsmStateAction> runningActions = new List<FsmStateAction>();
    private Fsm fsm;
    private readonly Dictionary<string, List<System.Func<PlayMakerFSM, FsmStateAction>>> eventActions = new Dictionary<string, List<System.Func<PlayMakerFSM, FsmStateAction>>>();

    public string FsmName { get { return fsmName; } set { fsmName = value; } }

    public FsmVariables FsmVariables { get { return fsmVariables; } }

    /// <summary>The names of the events sent to this FSM, oldest first.</summary>
    public List<string> EventsSent { get { return eventsSent; } }

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
                fsm = new Fsm(this);
            return fsm;
        }
    }

    public void SendEvent(string eventName)
    {
        eventsSent.Add(eventName);
        if (EventSent != null)
            EventSent(this, eventName);
        List<System.Func<PlayMakerFSM, FsmStateAction>> actions;
        if (eventActions.TryGetValue(eventName, out actions))
        {
            foreach (System.Func<PlayMakerFSM, FsmStateAction> action in actions)
            {
                FsmStateAction made = action(this);
                if (made != null)
                    RunAction(made);
            }
        }
    }

    public void OnEvent(string eventName, System.Func<PlayMakerFSM, FsmStateAction> action)
    {
        if (!eventActions.ContainsKey(eventName))
            eventActions[eventName] = new List<System.Func<PlayMakerFSM, FsmStateAction>>();
        eventActions[eventName].Add(action);
    }

    public void RunAction(FsmStateAction action)
    {
        action.Fsm = Fsm;
        action.Owner = gameObject;
        action.Finished = false;
        runningActions.Add(action);
        action.Awake();
        action.OnEnter();
        EndIfFinished(action);
    }

    /// <summary>Ends every running action, as leaving the state does.</summary>
    public void ExitState()
    {
        foreach (FsmStateAction action in runningActions)
            action.Finished = true;
    }

    void Update()
    {
        foreach (FsmStateAction action in runningActions.ToArray())
        {
            if (!runningActions.Contains(action))
                continue;
            if (!action.Finished)
                action.OnUpdate();
            EndIfFinished(action);
        }
    }

    void FixedUpdate()
    {
        if (!Fsm.HandleFixedUpdate)
            return;
        foreach (FsmStateAction action in runningActions.ToArray())
        {
            if (!runningActions.Contains(action))
                continue;
            if (!action.Finished)
                action.OnFixedUpdate();
            EndIfFinished(action);
        }
    }

    private void EndIfFinished(FsmStateAction action)
    {
        if (action.Finished && runningActions.Remove(action))
            action.OnExit();
    }
}
