// "RecordTest": the record test scene (no code loads it; `load RecordTest`). Blank art, only what the
// scripts use:
//   StartButton (its click starts the test: `call StartButton.StartButton.OnClick`): imports
//     "RecordTest_0..2" (src/Resources, written by ParserRecordData.Export from HeroinePlayer's
//     records) into the recorded runners under its character, Runners, and starts PlayMng's race,
//     whose start lets the runners count frames.
//   Runners: the heroine (HeroinePlayer, recording) and three recorded runners (RecordedPlayer), each
//     moved by CharacterMove: the heroine's by InputMng (`call InputMng.InputMng.OnPress true|false`,
//     `call InputMng.InputMng.OnClickSkillButton`), the others' by their records. The course has
//     three skill items and the finish line at FINISH_X.
//   TempUI: the finish label, the skill gauge and the skill button (ArrangeUI puts it in the screen's
//     bottom right corner); ViewScaleControl scales the UI down on screens no wider than 3:2.
//   Camera: rdnTxtTst, the render texture test (its shader pass draws nothing here).
using UnityEngine;

public static class RecordTestScene
{
    public const string NAME = "RecordTest";
    public const int RECORDED = 3;
    public const float FINISH_X = 600f;

    public static void Build()
    {
        // PlayMng's race runs on the first stage's map (MapTest's course), under the runners.
        if (PlayMng.Instance == null)
            Object.Instantiate(Resources.Load("PlayMng/PlayMng"));
        MapTestScene.Course();

        GameObject input = Make.Root("InputMng");
        input.AddComponent<InputMng>();

        GameObject ui = Make.Root("TempUI");
        TempUI tempUI = ui.AddComponent<TempUI>();
        tempUI.finishLabel = Make.Label(ui, "FinishLabel").gameObject;
        tempUI.finishLabel.SetActive(false);
        tempUI.skillGuage = Make.Child<UISprite>(ui, "SkillGauge");
        tempUI.skillButton = Make.Child<UIButton>(ui, "SkillButton");
        ArrangeUI arrange = tempUI.skillButton.gameObject.AddComponent<ArrangeUI>();
        arrange.pivot = UIWidget.Pivot.BottomRight;
        arrange.bound = new Vector2(120f, 120f);
        ui.AddComponent<ViewScaleControl>().sizeScale = 0.8f;

        GameObject cam = Make.Root("Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<rdnTxtTst>().rndTxt = new RenderTexture();

        GameObject runners = Make.Root("Runners");
        Runner(runners, "Heroine", typeof(HeroinePlayer), 0f);
        for (int i = 0; i < RECORDED; i++)
            Runner(runners, "Recorded" + i, typeof(RecordedPlayer), -10f * (i + 1));

        GameObject course = Make.Root("Course");
        for (int i = 1; i <= 3; i++)
        {
            GameObject item = Line(course, "SkillItem" + i, 100f * i, "SkillItem");
            item.AddComponent<SpriteRenderer>();
        }
        Line(course, "Finish", FINISH_X, "Finish");

        GameObject start = Make.Root("StartButton");
        start.AddComponent<StartButton>().character = runners;

        Make.Activate(input, ui, cam, runners, course, start);
    }

    static void Runner(GameObject parent, string name, System.Type player, float y)
    {
        GameObject go = Make.Child(parent, name);
        go.transform.position = new Vector3(0f, y, 0f);
        go.AddComponent(player);
        CharacterMove move = go.AddComponent<CharacterMove>();
        move.anim = go.AddComponent<Animator>();
        move.headSpriteRenderer = Make.Child<SpriteRenderer>(go, "Head");
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Rigidbody2D>().isKinematic = true;
    }

    // A trigger across the whole height of the course at x.
    static GameObject Line(GameObject parent, string name, float x, string tag)
    {
        GameObject go = Make.Child(parent, name);
        go.tag = tag;
        go.transform.position = new Vector3(x, 0f, 0f);
        BoxCollider2D col = go.AddComponent<BoxCollider2D>();
        col.isTrigger = true;
        col.size = new Vector2(8f, 100000f);
        return go;
    }
}
