// "RoundRecord" (SCENESTATE.GAME_RECORD): the round record (SetupRecord) with a row per stage of the
// map table (a prefab with the FSM that fades its stars in), the scroll view, the animation manager
// FSM (scroll, grade and reward, feed reward) and the total star counter. Blank art.
using UnityEngine;

public static class RoundRecordScene
{
    public const string NAME = "RoundRecord";

    public static void Build()
    {
        GameObject root = Make.Root("RoundRecord");
        SetupRecord record = Make.Child<SetupRecord>(root, "SetupRecord");
        record.objTestDataTable = Make.Child(root, "TestDataTable");
        record.objTestDataTable.SetActive(false);
        record.scrollViewStageRecord = Make.Child<UIScrollView>(root, "StageRecordScroll");
        record.fsmAniManager = Make.Fsm(root, "AniManager", "FSM");
        record.fsmTotalStar = Make.Fsm(root, "TotalStar", "FSM");
        record.objTotalStar = record.fsmTotalStar.gameObject;
        record.labelTotalStar = Make.Label(record.objTotalStar, "LabelTotalStar");
        record.resStageRecord = EngineHost.BuildPrefab(StageRecord);
        Make.Activate(root);
    }

    static GameObject StageRecord()
    {
        GameObject go = new GameObject("StageRecord");
        go.AddComponent<UIWidget>().height = 80;
        Make.Fsm(go, "FSM");
        return go;
    }
}
