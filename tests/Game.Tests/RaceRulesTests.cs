using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Race rules that run on fixed steps: the racers' timers, the modifier chains behind every
// controller stat, and the Bezier paths.
[Collection("Engine")]
public class RaceRulesTests
{
    // A timer owner stepped once per physics step, as PlayMng steps each racer.
    class TimerProbe : TimerComponent
    {
        public int steps;
        public List<string> fired = new List<string>();

        void FixedUpdate()
        {
            steps++;
            ForcedFixedUpdate();
        }

        public void Begin(float time, string name, onTimer then = null)
        {
            StartTimer(time, gameObject, p => { fired.Add(name + "@" + steps); if (then != null) then(p); });
        }

        public void BeginNow(string name)
        {
            Begin(0f, name);
        }
    }

    // Steps a controller in the order Character.ForcedFixedUpdate does.
    class ControllerStepper : MonoBehaviour
    {
        public Controller controller;

        void FixedUpdate()
        {
            controller.UpdateStunAttr();
            controller.ForcedFixedUpdate();
            controller.UpdateAttrs();
            controller.MoveProcess(transform, false);
        }
    }

    // One physics step per frame.
    static void ResetEngine()
    {
        EngineHost.Reset();
        Application.targetFrameRate = 50;
    }

    static Controller CreateController(CharacterData data)
    {
        GameObject go = new GameObject("Racer");
        Controller controller = go.AddComponent<Controller>();
        controller.Initiate(null, data, 0f);
        go.AddComponent<ControllerStepper>().controller = controller;
        return controller;
    }

    [Fact]
    public void TimersCountFixedStepsAndOneAddedByACallbackFiresInTheSamePass()
    {
        ResetEngine();
        TimerProbe timer = new GameObject("Timer").AddComponent<TimerProbe>();

        // A second is 50 steps of 0.0200001; a timer the callback adds is checked in the same pass.
        timer.Begin(1f, "second");
        timer.Begin(0.1f, "tenth", p => timer.BeginNow("chained"));
        EngineHost.RunFrames(60);

        Assert.Equal(new[] { "tenth@5", "chained@5", "second@50" }, timer.fired);
    }

    [Fact]
    public void ModifiersApplyInAttachOrderWithTenacityOnTheFirstLinkOnly()
    {
        ResetEngine();
        // Tenacity 20 gives the rate 0.8.
        CharacterData data = new CharacterData { acceleration = 10f, tenacity = 20f };
        Controller addFirst = CreateController(data);
        Controller mulFirst = CreateController(data);

        // (10 + 5 * 0.8) * 2 = 28, while (10 * 2 * 0.8) + 5 = 21: the second link gets rate 1.
        addFirst.AttachAttribute(Controller.AttrType.Acceleration, new AddAttribute { fValue = 5f, applyTenacity = true });
        addFirst.AttachAttribute(Controller.AttrType.Acceleration, new MulAttribute { fValue = 2f, applyTenacity = true });
        mulFirst.AttachAttribute(Controller.AttrType.Acceleration, new MulAttribute { fValue = 2f, applyTenacity = true });
        mulFirst.AttachAttribute(Controller.AttrType.Acceleration, new AddAttribute { fValue = 5f, applyTenacity = true });
        Assert.Equal(28f, addFirst.acceleration, 4);
        Assert.Equal(21f, mulFirst.acceleration, 4);

        // A Set link drops everything before it; a tenacity-aware Div scales its divisor.
        SetAttribute set = new SetAttribute { fValue = 3f };
        addFirst.AttachAttribute(Controller.AttrType.Acceleration, set);
        Assert.Equal(3f, addFirst.acceleration, 4);
        addFirst.DetachAttribute(Controller.AttrType.Acceleration, set);
        Assert.Equal(28f, addFirst.acceleration, 4);

        Controller div = CreateController(data);
        div.AttachAttribute(Controller.AttrType.Acceleration, new DivAttribute { fValue = 2f, applyTenacity = true });
        div.AttachAttribute(Controller.AttrType.Acceleration, new SubAttribute { fValue = 1f, applyTenacity = true });
        Assert.Equal(10f / 1.6f - 1f, div.acceleration, 4);
    }

    [Fact]
    public void TimedModifiersExpireOnFixedStepsAndCollisionRemovesOnlyMarkedOnes()
    {
        ResetEngine();
        Controller controller = CreateController(new CharacterData { maxSpeed = 10f, tenacity = 20f });

        // Max speed ticks with the tenacity rate 0.8: the block's tenacity-aware x0.5 for 1 s
        // (10 * 0.5 * 0.8 = 4) ends after 0.8 s, while a 0.1 s x2 without tenacity is dropped by
        // the sixth tick. Each step reads the value before ticking.
        controller.AttachAttribute(Controller.AttrType.MaxSpeed, new MulAttribute { fValue = 0.5f, time = 1f, applyTenacity = true });
        controller.AttachAttribute(Controller.AttrType.MaxSpeed, new MulAttribute { fValue = 2f, time = 0.1f });
        EngineHost.RunFrames(1);
        Assert.Equal(8f, controller.maxSpeed, 4);
        EngineHost.RunFrames(6);
        Assert.Equal(4f, controller.maxSpeed, 4);
        EngineHost.RunFrames(34);
        Assert.Equal(4f, controller.maxSpeed, 4);
        EngineHost.RunFrames(1);
        Assert.Equal(10f, controller.maxSpeed, 4);

        // Only modifiers marked removeWhenCollision leave the chain, adjacent ones too.
        controller.AttachAttribute(Controller.AttrType.Shield, new AddAttribute { nValue = 1, removeWhenCollision = true });
        controller.AttachAttribute(Controller.AttrType.Shield, new AddAttribute { nValue = 4, removeWhenCollision = true });
        controller.AttachAttribute(Controller.AttrType.Shield, new AddAttribute { nValue = 2 });
        Assert.True(controller.RemoveAttrByCollision(Controller.AttrType.Shield));
        Assert.Equal(2, controller.shield);
        Assert.False(controller.RemoveAttrByCollision(Controller.AttrType.Shield));

        // Without a rate, a tenacity-aware modifier runs its own time.
        DefaultAttribute chain = new DefaultAttribute();
        chain.Insert(new MulAttribute { fValue = 2f, time = 1f, applyTenacity = true });
        chain.Update();
        Assert.NotNull(chain.next);
    }

    [Fact]
    public void MovementIntegratesTheBaseSpeedButMovesByTheModifiedOne()
    {
        ResetEngine();
        Controller controller = CreateController(new CharacterData { maxSpeed = 10f, acceleration = 100f, fallAcceleration = 50f, fallMaxSpeed = 3f });
        controller.AttachAttribute(Controller.AttrType.CurrentMoveSpeed, new MulAttribute { fValue = 2f });

        // Base speed 2, 4, ... capped at 10; the racer moves at twice that: 2 * 80 * 0.02 = 3.2.
        // Falling adds -1 per step down to -3: (-1 - 2 - 3 * 8) * 0.02 = -0.54.
        EngineHost.RunFrames(10);

        Assert.Equal(10f, controller.originCurMoveSpeed, 4);
        Assert.Equal(20f, controller.curMoveSpeed, 4);
        Vector3 pos = controller.transform.position;
        Assert.Equal(3.2f, pos.x, 3);
        Assert.Equal(-0.54f, pos.y, 3);
    }

    [Fact]
    public void BezierSegmentsFollowTheTransformAndTheStartPointsMode()
    {
        EngineHost.Reset();
        Transform trs = new GameObject("Path").transform;
        trs.position = new Vector3(100f, 50f, 0f);
        trs.localScale = new Vector3(2f, 2f, 1f);
        BezierCurve curve = new BezierCurve();
        curve.lstBezierPoint.Add(new BezierCurve.BezierPoint(2f, 0f));
        curve.lstBezierPoint.Add(new BezierCurve.BezierPoint(10f, 0f));
        curve.lstBezierPoint.Add(new BezierCurve.BezierPoint(10f, 10f));

        // Ends map through the transform; the handles (rt, lt scaled by tangentScale 5, i.e. +25
        // and -25) sit beside their points: at the middle
        // x = 0.125 * 2 + 0.375 * 27 + 0.375 * -15 + 0.125 * 10 = 6 locally.
        Assert.Equal(new Vector2(104f, 50f), curve.GetBezierPosition(trs, 0, 0f));
        Assert.Equal(new Vector2(120f, 50f), curve.GetBezierPosition(trs, 0, 1f));
        Assert.Equal(new Vector2(112f, 50f), curve.GetBezierPosition(trs, 0, 0.5f));

        // A straight segment takes its mode from its starting point; the last point has none.
        curve.GetPoint(1).lineMode = BezierCurve.LineMode.Straight;
        Assert.Equal(new Vector2(120f, 60f), curve.GetBezierPosition(trs, 1, 0.5f));
        Assert.Equal(Vector2.zero, curve.GetBezierPosition(trs, 2, 0.5f));
    }
}
