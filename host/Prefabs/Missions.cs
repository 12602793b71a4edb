// The mission objects of DT_MissionList, which PlayMng.InitiateMission (and MultipleMissionObject for
// its parts) downloads as "MissionDatas/MissionObject_<id>", one per row, with the fields each reads:
//   1 RankingMissionObject      finish in first place (ranking 1)
//   2 GoalTimeMissionObject     reach the goal within 60 seconds (0..60)
//   3 BoosterMissionObject      use the booster twice (boosterNum 2)
//   4 MultipleMissionObject     its parts 101 (RankingMissionObject, top three) and 102
//                               (RandomItemMissionObject, item 1 used twice)
//   5 MapObjectMissionObject    take three coins (Coin, GreatOr 3)
//   6 SuccessItemMissionObject  hit a racer with a mine (MISSILE, 1)
//   7 EventMissionObject        pass the gate (RaceCourse.GATE_EVENT once)
//   8 CheckOtherMissionObject   beat the first racer by up to 60 seconds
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
        Add<MapObjectMissionObject>(5, m => { m.obstacleType = CollisionType.Coin; m.compareType = MapObjectMissionObject.CompareType.GreatOr; m.interactionNum = 3; });
        Add<SuccessItemMissionObject>(6, m => { m.successType = SuccessItemMissionObject.SUCCESS_ITEM_TYPE.MISSILE; m.targetNum = 1; m.successNum = 1; });
        Add<EventMissionObject>(7, m => { m.eventName = RaceCourse.GATE_EVENT; m.eventNum = 1; });
        Add<CheckOtherMissionObject>(8, m => { m.winType = CheckOtherMissionObject.WinType.Win; m.target = CheckOtherMissionObject.Target.Rank1; m.minGapTime = 0f; m.maxGapTime = 60f; });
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
