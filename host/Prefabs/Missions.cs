// The mission objects of DT_MissionList, which PlayMng.InitiateMission (and MultipleMissionObject for
// its parts) downloads as "MissionDatas/MissionObject_<id>", one per row, with the fields each reads:
//   1 RankingMissionObject      finish in first place (ranking 1)
//   2 GoalTimeMissionObject     reach the goal within 60 seconds (0..60)
//   3 BoosterMissionObject      use the booster twice (boosterNum 2)
//   4 MultipleMissionObject     its parts 101 (RankingMissionObject, top three) and 102
//                               (RandomItemMissionObject, item 1 used twice)
using System;
using UnityEngine;

public static class Missions
{
    public static void Register()
    {
        Add<RankingMissionObject>(1, m => m.ranking = 1);
        Add<GoalTimeMissionObject>(2, m => { m.minGoalTime = 0f; m.maxGoalTime = 60f; });
        Add<BoosterMissionObject>(3, m => m.boosterNum = 2);
        Add<MultipleMissionObject>(4, m => m.missionIds = new[] { 101, 102 });
        Add<RankingMissionObject>(101, m => m.ranking = 3);
        Add<RandomItemMissionObject>(102, m => { m.itemId = 1; m.useNum = 2; });
    }

    static void Add<T>(int id, Action<T> setup) where T : MissionObject
    {
        string name = MissionObject.PREFIX + id;
        EngineHost.RegisterPrefab("MissionDatas/" + name, () =>
        {
            GameObject go = new GameObject(name);
            T mission = go.AddComponent<T>();
            mission.id = id;
            mission.descriptionTextId = id;
            setup(mission);
            return go;
        });
    }
}
