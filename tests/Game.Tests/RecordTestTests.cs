using UnityEngine;
using Xunit;

// The record test scene's runners: a recorded run shipped as RecordTest_0 (ParserRecordData's
// format, written by its Export from HeroinePlayer's keys) is imported and replayed by a
// RecordedPlayer's mover beside a heroine given the same input.
[Collection("Engine")]
public class RecordTestTests
{
    static T Runner<T>(string name) where T : PlayerController
    {
        GameObject go = new GameObject(name);
        // The object stays inactive while components are added, so T's Awake runs with the mover,
        // animator, renderer and body already in place.
        go.SetActive(false);
        T player = go.AddComponent<T>();
        CharacterMove move = go.AddComponent<CharacterMove>();
        move.anim = go.AddComponent<Animator>();
        move.headSpriteRenderer = go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>();
        // A kinematic body is not moved by physics, so only the mover positions the runner.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.SetActive(true);
        return player;
    }

    [Fact]
    public void ImportedRecordReplaysTheRecordedRun()
    {
        EngineHost.Reset();
        PlayMng mng = new GameObject("PlayMng").AddComponent<PlayMng>();
        new GameObject("InputMng").AddComponent<InputMng>();
        TempUI ui = new GameObject("TempUI").AddComponent<TempUI>();
        ui.finishLabel = new GameObject("FinishLabel");
        ui.finishLabel.SetActive(false);
        GameObject finish = new GameObject("Finish");
        finish.tag = "Finish";
        finish.transform.position = new Vector3(600f, 0f, 0f);
        BoxCollider2D line = finish.AddComponent<BoxCollider2D>();
        line.isTrigger = true;
        // A thin trigger this tall is crossed at any height the runners reach.
        line.size = new Vector2(8f, 100000f);

        HeroinePlayer heroine = Runner<HeroinePlayer>("Heroine");
        RecordedPlayer recorded = Runner<RecordedPlayer>("Recorded");
        // One frame lets Awake and Start run before Initiate.
        EngineHost.Frame();

        ParserRecordData parser = new ParserRecordData();
        Assert.True(parser.Import("RecordTest_0"));
        Assert.Equal("Colette", parser.data.player.name);
        heroine.Initiate(new PlayerData(0, "Tester"), null);
        recorded.Initiate(parser.data.player, null);
        recorded.ImportRecordedData(parser.data);
        // The game starts only after both runners are set up, so they begin on the same frame.
        mng.startedGame = true;

        // RecordTest_0 was pressed at these frames of the race (press, release, press, release).
        int[] presses = { 30, 90, 200, 260 };
        bool up = false;
        // The loop stops at the goal, or after 1000 frames if it is never reached.
        for (int frame = 0; frame < 1000 && !heroine.isGoalIn; frame++)
        {
            if (System.Array.IndexOf(presses, frame) >= 0)
                InputMng.Instance.SendMessage("OnPress", up = !up);
            EngineHost.Frame();
        }

        Assert.True(heroine.isGoalIn);
        Assert.True(recorded.isGoalIn);
        Assert.True(ui.finishLabel.activeSelf);
        Assert.Equal(heroine.transform.position.y, recorded.transform.position.y, 3);
        // A nonzero height shows the input moved the heroine, so equal heights are not both just
        // staying at 0.
        Assert.NotEqual(0f, heroine.transform.position.y);
    }
}
