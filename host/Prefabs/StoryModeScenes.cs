// What a story stage loads by name, for each "Story<theme>_<scene>" entry of "Datas/StoryModeInfo":
// - "Story<t>_<s>/StoryModeScene" (StoryModeSceneMng: PoolManager.Download("Story<t>_<s>",
//   "StoryModeScene")): StoryModeScene with its FSM (the story's graph is absent), the map triggers
//   (StoryModeMapTriggerObj, a tall trigger each at TRIGGERS along the course), and the AI objects the
//   racers are put under: the heroine's (HeroineController, then LandingController, then
//   StopController, as StoryMode_NextController hands on) and one per replay of the entry
//   (EventBinaryRecordedController playing the replay, then LandingController, then StopController).
// - "CutScene_<i>/CutScene_<i>" (the cut scene packs, blank), one per texture of the scene's viewer.
// The replays themselves are files: Resources/Story<t>_<s>_Replays/<name>.bytes.
using System.Collections.Generic;
using UnityEngine;

public static class StoryModeScenes
{
    public static readonly float[] TRIGGERS = { 30f, 120f, 200f };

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
        {
            scene.etcCharacterAIs[i] = AI(Make.Child<EventBinaryRecordedController>(go, "EtcAI" + i));
        }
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

    static int[] Numbers(JsonArrayCollection list)
    {
        List<int> numbers = new List<int>();
        for (int i = 0; list != null && i < list.GetCount(); i++)
            numbers.Add((int)(double)list.GetObject(i).GetValue());
        return numbers.ToArray();
    }
}
