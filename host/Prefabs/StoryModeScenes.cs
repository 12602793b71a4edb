// What a story stage loads by name, for each "Story<theme>_<scene>" entry of "Datas/StoryModeInfo":
// - "Story<t>_<s>/StoryModeScene" (StoryModeSceneMng: PoolManager.Download("Story<t>_<s>",
//   "StoryModeScene")): StoryModeScene with its FSM, the map triggers (StoryModeMapTriggerObj, a tall
//   trigger each at TRIGGERS along the course), and the AI objects the racers are put under: the
//   heroine's (HeroineController, then LandingController, then StopController, as
//   StoryMode_NextController hands on) and one per replay of the entry (EventBinaryRecordedController
//   playing the replay, then the same two).
// - "CutScene_<i>/CutScene_<i>" (the cut scene packs, blank), one per texture of the scene's viewer.
// The replays themselves are files: Resources/Story<t>_<s>_Replays/<name>.bytes.
//
// The story's graph is an asset and absent; the FSM answers the events the code sends with the game's
// own story actions (PlayMakerFSM.OnEvent), as the graph would:
//   EVT_StartLogic          the first cut scene (StoryMode_ShowCutScene)
//   EVT_ClickCutScene       the next cut scene, after the last StoryMode_HideCutScene
//   EVT_TriggerEnter        trigger i (triggerIndex) before the last: the line "<stage>_<i+1>" of
//                           DT_StoryDialog in a bubble (StoryMode_ShowBubble; left for even i with the
//                           heroine's icon, right for odd i with the last racer's), on the second also
//                           an alert label
//                           (StoryMode_ShowToggleLabel); the last: the heroine lands LANDING past it
//                           (StoryMode_NextController, then StoryMode_LandingCtrlSetting, whose curve
//                           starts from the speeds handed on). Each trigger
//                           answers once and is then switched off (ColliderEnable).
//   EVT_ClickStoryBoard     both bubbles hidden (StoryMode_HideBubble)
//   EVT_EndedLanding        the alert hidden, the result window opened (StoryMode_OpenResultWnd),
//                           complete when the heroine leads
//   EVT_ClickStoryResultWnd the window closed and the game ended (StoryMode_CloseResultWnd,
//                           StoryMode_ExitStoryModeGame); the graph then loads the launcher (level 0).
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using BubblePosition = StoryModeScriptBubbleMng.BubblePositionType;

public static class StoryModeScenes
{
    public static readonly float[] TRIGGERS = { 30f, 100f, 160f };
    public const float LANDING = 30f;

    public static void Register()
    {
        TextAsset info = Resources.Load("Datas/" + StoryModeSceneMng.INFO_FILE_NAME) as TextAsset;
        JsonArrayCollection stages = BuddyRunJson.Parse(info.text) as JsonArrayCollection;
        for (int i = 0; i < stages.GetCount(); i++)
        {
            JsonObjectCollection stage = stages.GetObject(i) as JsonObjectCollection;
            EngineHost.RegisterPrefab(stage.name + "/StoryModeScene", () => Scene(stage));
        }
        for (int i = 0; i < StoryModeSceneBuilder.CUT_SCENES; i++)
        {
            string name = "CutScene_" + i;
            EngineHost.RegisterPrefab(name + "/" + name, () => new GameObject(name));
        }
    }

    static GameObject Scene(JsonObjectCollection stage)
    {
        GameObject go = new GameObject("StoryModeScene");
        StoryModeScene scene = go.AddComponent<StoryModeScene>();
        scene.fsm = Make.Fsm(go, "FSM");
        scene.sceneName = stage.name;
        scene.mapFileName = (string)stage.GetObject("MAPFILENAME").GetValue();
        scene.heroineId = (int)(double)stage.GetObject("HEROINEID").GetValue();
        scene.cutScenes = Numbers(stage.GetObject("CUTSCENES") as JsonArrayCollection);

        for (int i = 0; i < TRIGGERS.Length; i++)
        {
            StoryModeMapTriggerObj trigger = Make.Child<StoryModeMapTriggerObj>(go, "Trigger" + i);
            trigger.triggerIndex = i;
            trigger.transform.localPosition = new Vector3(TRIGGERS[i], 0f, 0f);
            BoxCollider2D box = trigger.gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 200f);
        }

        scene.heroineAI = AI(Make.Child<HeroineController>(go, "HeroineAI"));
        JsonArrayCollection replays = stage.GetObject("ETCREPLAYS") as JsonArrayCollection;
        scene.etcCharacterAIs = new GameObject[replays != null ? replays.GetCount() : 0];
        for (int i = 0; i < scene.etcCharacterAIs.Length; i++)
            scene.etcCharacterAIs[i] = AI(Make.Child<EventBinaryRecordedController>(go, "EtcAI" + i));

        Graph(scene);
        return go;
    }

    // The first controller drives; the others wait, switched off, for their turn.
    static GameObject AI(Controller first)
    {
        GameObject ai = first.gameObject;
        LandingController landing = ai.AddComponent<LandingController>();
        StopController stop = ai.AddComponent<StopController>();
        first.nextController = landing;
        landing.nextController = stop;
        landing.enabled = false;
        stop.enabled = false;
        return ai;
    }

    static void Graph(StoryModeScene scene)
    {
        PlayMakerFSM fsm = scene.fsm;
        int[] cuts = scene.cutScenes;
        string stage = scene.sceneName;
        int last = TRIGGERS.Length - 1;

        if (cuts.Length > 0)
            fsm.OnEvent("EVT_StartLogic", f => new StoryMode_ShowCutScene { cutScene = cuts[0] });
        fsm.OnEvent("EVT_ClickCutScene", f =>
        {
            int step = ++f.FsmVariables.GetFsmInt("cutSceneStep").Value;
            if (step < cuts.Length)
                return new StoryMode_ShowCutScene { cutScene = cuts[step] };
            return new StoryMode_HideCutScene();
        });

        fsm.OnEvent("EVT_TriggerEnter", f =>
        {
            int i = Entered(f);
            if (i < 0)
                return null;
            if (i == last)
                return new StoryMode_NextController { playerIndex = 0 };
            bool left = i % 2 == 0;
            Character speaker = PlayMng.Instance.nonSortPlayers[left ? 0 : PlayMng.Instance.playerNum - 1];
            return new StoryMode_ShowBubble
            {
                bubblePositionType = left ? BubblePosition.LeftTop : BubblePosition.RightTop,
                portraitName = DataTableManager.Instance.GetCharacter(speaker.source.characterId).m_IconFileName,
                scriptId = stage + "_" + (i + 1).ToString("D2"),
                bubbleCounter = f.FsmVariables.GetFsmInt("bubbleCounter"),
            };
        });
        fsm.OnEvent("EVT_TriggerEnter", f =>
        {
            int i = Entered(f);
            if (i == last)
                return new StoryMode_LandingCtrlSetting { playerIndex = 0, position = new Vector3(TRIGGERS[last] + LANDING, 0f, 0f), decreaseSpeedDist = 10f, endAnimation = AniType.Standing.ToString() };
            if (i == 1)
                return new StoryMode_ShowToggleLabel { text = "Last stretch!", color1 = Color.red, color2 = Color.white, time = 0.5f };
            return null;
        });
        fsm.OnEvent("EVT_TriggerEnter", f =>
        {
            int i = Entered(f);
            if (i < 0)
                return null;
            FsmOwnerDefault trigger = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject };
            trigger.GameObject.Value = f.transform.Find("Trigger" + i).gameObject;
            return new ColliderEnable { gameObject = trigger, enabled = false };
        });

        fsm.OnEvent("EVT_ClickStoryBoard", f => new StoryMode_HideBubble { bubblePositionType = BubblePosition.LeftTop });
        fsm.OnEvent("EVT_ClickStoryBoard", f => new StoryMode_HideBubble { bubblePositionType = BubblePosition.RightTop });

        fsm.OnEvent("EVT_EndedLanding", f => new StoryMode_HideAlertLabel());
        fsm.OnEvent("EVT_EndedLanding", f => new StoryMode_OpenResultWnd { completeText = "Stage clear!", failedText = "Try again!", missionComplete = PlayMng.Instance.heroinePlayer.ranking == 1, posFromCenter = new Vector3(0f, 0f, 10f) });

        fsm.OnEvent("EVT_ClickStoryResultWnd", f => new StoryMode_CloseResultWnd());
        fsm.OnEvent("EVT_ClickStoryResultWnd", f => new StoryMode_ExitStoryModeGame { giveup = false, fadeoutTime = 1f });
    }

    // The trigger that sent EVT_TriggerEnter while it is still on, else -1.
    static int Entered(PlayMakerFSM f)
    {
        int i = f.FsmVariables.GetFsmInt("triggerIndex").Value;
        return f.transform.Find("Trigger" + i).collider2D.enabled ? i : -1;
    }

    static int[] Numbers(JsonArrayCollection list)
    {
        List<int> numbers = new List<int>();
        for (int i = 0; list != null && i < list.GetCount(); i++)
            numbers.Add((int)(double)list.GetObject(i).GetValue());
        return numbers.ToArray();
    }
}
