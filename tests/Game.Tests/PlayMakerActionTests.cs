using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PlayMakerActionTests
{
    // An IntIncreasing action counting the FSM variable "coin" from 0 to 100 over the given time.
    static IntIncreasing RunCounter(PlayMakerFSM fsm, float time)
    {
        IntIncreasing action = new IntIncreasing();
        action.start = 0;
        action.end = 100;
        action.time = time;
        action.finishEvent = new FsmEvent("COUNT_DONE");
        action.current = fsm.FsmVariables.GetFsmInt("coin");
        fsm.RunAction(action);
        return action;
    }

    [Fact]
    public void IntIncreasingCountsOverTimeThenFiresFinishEvent()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("Counter").AddComponent<PlayMakerFSM>();
        RunCounter(fsm, 1f);

        EngineHost.RunSeconds(0.5f);
        Assert.InRange(fsm.FsmVariables.GetFsmInt("coin").Value, 45, 55);
        Assert.Empty(fsm.EventsSent);

        EngineHost.RunSeconds(0.6f);
        Assert.Equal(100, fsm.FsmVariables.GetFsmInt("coin").Value);
        Assert.Equal("COUNT_DONE", fsm.Fsm.LastEvent.Name);
        Assert.Contains("COUNT_DONE", fsm.EventsSent);
    }

    [Fact]
    public void IntIncreasingWithZeroTimeNeverCountsOrFires()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("Counter").AddComponent<PlayMakerFSM>();
        fsm.FsmVariables.GetFsmInt("coin").Value = 7;
        RunCounter(fsm, 0f);

        EngineHost.RunSeconds(0.5f);
        Assert.Equal(7, fsm.FsmVariables.GetFsmInt("coin").Value);
        Assert.Empty(fsm.EventsSent);
    }
}
