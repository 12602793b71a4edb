// What a map holds along its course, under "Group_1_Obstacle" (MapMng.groupObstacle), with blank
// art: every object has the trigger collider the racers' colliders meet, and the obstacles are
// listed in MapMng.arObstacle (their ids) and, sorted by x, in arSortObstacle (culling).
// Every map: three stars (MapMng.stars), random item boxes (ObstacleObject RandomItem, respawning),
// coins, a booster gauge area (a PlayMakerTriggerStay2D relay whose graph charges the heroine's
// gauge: GetTrigger2DCollidedGameObject, IsHeroineCharacter, then PlayMaker's SendMessage of
// Character.EnteredBoosterGaugeArea), and a slowing obstacle (Obstruction, blocked by a shield)
// across the middle of the course.
// A map of the first theme adds a wall of crash obstacles (CrashObstruction) with a PlayMakerTrigger2D
// relay (PlayMakerTriggerEnter2D, Stay, Exit) in front, whose graph reports GATE_EVENT for the racer
// that enters it (GetTrigger2DCollidedGameObject, EventMissionOccur); one of the second theme instead a pipe
// (PipeObstacle) that carries the racers along a bezier path, a puddle (Environment, MapMng's
// environment sound, slowing while inside), a bird (BirdObstacle with its area trigger and missile
// collider; its graphs send OnPlayerExitArea and OnCollisionBird), a spider on its thread
// (SpiderGrapObstacle, which follows the racer it looks at; its thread's trigger relays to its
// graph, which is not answered here: a dropped spider would meet every collider on its way, as the
// engine's layers that keep it apart are not here), an ink
// blot (PaintObstacle on an obstacle) and a spread item (SpreadItemObject, a coin
// that leaves a mine from RandomItemMng's pool where it is taken).
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static class RaceCourse
{
    /// <summary>The mission event of the first theme's gate.</summary>
    public const string GATE_EVENT = "PassGate";

    /// <summary>The course length: a race takes some 20 to 30 seconds of game time.</summary>
    public static float Distance(DT_MapData_Info row)
    {
        return 240f + 20f * (row.m_MapFile % 3);
    }

    class Course
    {
        public MapMng map;
        public GameObject group;
        public List<ObstacleObject> obstacles = new List<ObstacleObject>();
        public List<GameObject> sorted = new List<GameObject>();
        public List<Vector3> positions = new List<Vector3>();

        /// <summary>y on the middle of the course at x.</summary>
        public float Mid(float x) { return (map.curveTop.Evaluate(x) + map.curveBottom.Evaluate(x)) / 2f; }

        /// <summary>An object at x, dy above the middle, put there once its children are made
        /// (a child keeps its world position when parented).</summary>
        public GameObject Place(string name, float x, float dy)
        {
            GameObject go = Make.Child(group, name);
            sorted.Add(go);
            positions.Add(new Vector3(x, Mid(x) + dy, 0f));
            return go;
        }
    }

    public static void Fill(MapMng map, DT_MapData_Info row)
    {
        Course c = new Course { map = map, group = map.groupObstacle };

        map.stars = new ObstacleObject[3];
        for (int i = 0; i < 3; i++)
        {
            ObstacleObject star = Obstacle(c, "Star" + i, 40f + 60f * i, 8f - 8f * i, CollisionType.Star, 2f);
            star.fadeoutSoundIdx = i;
            map.stars[i] = star;
        }

        foreach (float x in new[] { 25f, 110f })
        {
            for (int k = -1; k <= 1; k++)
            {
                ObstacleObject box = Obstacle(c, "ItemBox", x, 10f * k, CollisionType.RandomItem, 3f);
                box.respawnTime = 3f;
                box.respawnEffectIdx = RaceManagers.EFFECT_RESPAWN;
                box.respawnSoundIdx = 3;
                box.obstacleRenderer = box.GetComponent<SpriteRenderer>();
            }
        }

        for (int i = 0; i < 5; i++)
            Obstacle(c, "Coin", 60f + 4f * i, -4f, CollisionType.Coin, 1f).obstacleRenderer = c.sorted[c.sorted.Count - 1].GetComponent<SpriteRenderer>();

        // The booster gauge area: the heroine's gauge charges each step she is inside at full
        // speed (as its graph calls Character.EnteredBoosterGaugeArea on her), two boosters' worth.
        GameObject area = c.Place("BoosterArea", 130f, 0f);
        area.AddComponent<BoxCollider2D>().size = new Vector2(25f, 60f);
        area.GetComponent<BoxCollider2D>().isTrigger = true;
        area.AddComponent<PlayMakerTriggerStay2D>();
        PlayMakerFSM areaFsm = Make.Fsm(area, "BoosterArea");
        areaFsm.OnEvent("OnTriggerStay2D", f => new GetTrigger2DCollidedGameObject { gameObject = Self(), store = f.FsmVariables.GetFsmGameObject("racer"), isCharacter = true });
        areaFsm.OnEvent("OnTriggerStay2D", f => new IsHeroineCharacter { characterObj = f.FsmVariables.GetFsmGameObject("racer"), trueEvent = new FsmEvent("Heroine") });
        areaFsm.OnEvent("Heroine", f => Call(f.FsmVariables.GetFsmGameObject("racer").Value, "EnteredBoosterGaugeArea"));

        ObstacleObject block = Obstacle(c, "Block", 150f, 0f, CollisionType.Obstruction, 4f);
        block.targetType = TargetType.NotMe;
        block.impactEffectIdx = RaceManagers.EFFECT_IMPACT;
        block.soundIndex = 4;
        AttrGroup slow = RaceItems.Group(AniType.MoveDown);
        slow.blockedShield = true;
        slow.attrs = new[] { new AttrData { attrType = Controller.AttrType.MaxSpeed, calcType = 3, fValue = 0.5f, permanence = false, time = 1f, applyTenacity = true, attrName = "slow" } };
        block.attrGroups = new[] { slow };

        if (RaceMaps.IsHilly(row))
            FillHilly(c);
        else
            FillFlat(c);

        map.arObstacle = c.obstacles.ToArray();
        for (int i = 0; i < c.sorted.Count; i++)
            c.sorted[i].transform.localPosition = c.positions[i];
        c.sorted.Sort((a, b) => a.transform.localPosition.x.CompareTo(b.transform.localPosition.x));
        map.arSortObstacle = c.sorted.ToArray();
    }

    static FsmOwnerDefault Self()
    {
        return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.UseOwner };
    }

    /// <summary>PlayMaker's SendMessage of a method of target, as the graphs call the scripts.</summary>
    static HutongGames.PlayMaker.Actions.SendMessage Call(GameObject target, string method)
    {
        return new HutongGames.PlayMaker.Actions.SendMessage
        {
            gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject { Value = target } },
            functionCall = new FunctionCall { FunctionName = method },
        };
    }

    static AttrGroup Stun(float time)
    {
        return RaceItems.Group(AniType.Stun, new AttrData { attrType = Controller.AttrType.Stun, calcType = 5, bValue = true, permanence = false, time = time, applyTenacity = true, attrName = "stun" });
    }

    static void FillFlat(Course c)
    {
        GameObject relay = c.Place("Relay", 185f, 0f);
        relay.AddComponent<BoxCollider2D>().size = new Vector2(2f, 50f);
        relay.GetComponent<BoxCollider2D>().isTrigger = true;
        relay.AddComponent<PlayMakerTriggerEnter2D>();
        relay.AddComponent<PlayMakerTriggerStay2D>();
        relay.AddComponent<PlayMakerTriggerExit2D>();
        // The gate's graph tells the missions that a racer passed it.
        PlayMakerFSM fsm = Make.Fsm(relay, "Relay");
        fsm.OnEvent("OnTriggerEnter2D", f => new GetTrigger2DCollidedGameObject { gameObject = Self(), store = f.FsmVariables.GetFsmGameObject("racer"), isCharacter = true });
        fsm.OnEvent("OnTriggerEnter2D", f => new EventMissionOccur { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = f.FsmVariables.GetFsmGameObject("racer") }, eventName = GATE_EVENT });

        foreach (float dy in new[] { 15f, -15f })
        {
            ObstacleObject wall = Obstacle(c, "Wall", 200f, dy, CollisionType.CrashObstruction, 5f);
            wall.aniObj = wall.gameObject.AddComponent<Animation>();
            wall.soundIndex = 5;
            wall.impactEffectIdx = RaceManagers.EFFECT_IMPACT;
            Make.Fsm(wall.gameObject, "Wall");
        }
    }

    static void FillHilly(Course c)
    {
        // The pipe: enter at x 160, a bezier path of three points over 30 units.
        GameObject pipeGo = c.Place("Pipe", 160f, 0f);
        pipeGo.AddComponent<BoxCollider2D>().size = new Vector2(2f, 50f);
        pipeGo.GetComponent<BoxCollider2D>().isTrigger = true;
        PipeObstacle pipe = pipeGo.AddComponent<PipeObstacle>();
        pipe.collisionType = CollisionType.Environment;
        pipe.speed = 1.5f;
        pipe.curve.lstBezierPoint.Add(new BezierCurve.BezierPoint(0f, 0f));
        pipe.curve.lstBezierPoint.Add(new BezierCurve.BezierPoint(15f, 5f));
        pipe.curve.lstBezierPoint.Add(new BezierCurve.BezierPoint(30f, 0f));
        pipe.curve.tangentScale = 1f;
        pipe.pathDist = new[] { 16f, 16f };
        Make.Fsm(pipeGo, "Pipe");
        c.obstacles.Add(pipe);

        // The puddle and its environment sound.
        ObstacleObject puddle = Obstacle(c, "Puddle", 70f, -15f, CollisionType.Environment, 8f);
        puddle.detachAttrWhenTriggerExit = true;
        AttrGroup slow = RaceItems.Group(AniType.None);
        slow.attrs = new[] { new AttrData { attrType = Controller.AttrType.MaxSpeed, calcType = 3, fValue = 0.7f, permanence = false, time = 0f, applyTenacity = false, attrName = "puddle" } };
        puddle.attrGroups = new[] { slow };
        c.map.envObstacles = new[] { new MapMng.EnvObstacle { soundIndex = 0, arEnvObstacle = new[] { puddle }, arLeft = new[] { 62f }, arRight = new[] { 78f } } };

        BirdObstacle bird = Obstacle<BirdObstacle>(c, "Bird", 120f, 12f, CollisionType.Obstruction, 3f);
        bird.attrGroups = new[] { Stun(0.5f) };
        bird.applyTenacityToCollisionMoving = false;
        GameObject area = Make.Child(bird.gameObject, "area");
        area.AddComponent<CircleCollider2D>().radius = 10f;
        area.GetComponent<CircleCollider2D>().isTrigger = true;
        bird.areaTriggerExit = area.AddComponent<PlayMakerTriggerExit2D>();
        // The graphs hand the area's exit and the bird's hit to the bird's own methods.
        Make.Fsm(area, "BirdArea").OnEvent("OnTriggerExit2D", f => Call(f.transform.parent.gameObject, "OnPlayerExitArea"));
        bird.missileColliderObj = Make.Child<ObstacleObject>(bird.gameObject, "missile");
        Make.Fsm(bird.gameObject, "Bird").OnEvent("OnCollision", f => Call(f.gameObject, "OnCollisionBird"));

        ObstacleObject ink = Obstacle(c, "Ink", 140f, 0f, CollisionType.Obstruction, 3f);
        ink.targetType = TargetType.NotMe;
        ink.gameObject.AddComponent<PaintObstacle>();
        ink.attrGroups = new[] { RaceItems.Group(AniType.None, new AttrData { attrType = Controller.AttrType.ReverseControlTime, calcType = 5, bValue = true, permanence = false, time = 1f, applyTenacity = true, attrName = "ink" }) };

        // The spider hangs from the top edge on its thread and turns to the racer it looks at.
        GameObject spiderGo = c.Place("Spider", 210f, 10f);
        SpiderGrapObstacle spider = spiderGo.AddComponent<SpiderGrapObstacle>();
        spider.fsm = Make.Fsm(spiderGo, "Spider");
        spider.spider = spiderGo;
        spider.spiderEye = Make.Child(spiderGo, "eye").transform;
        spider.spiderPoint = Make.Child(spiderGo, "point").transform;
        GameObject line = Make.Child(spiderGo, "line");
        spider.spiderLine = line.transform;
        line.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        line.GetComponent<BoxCollider2D>().isTrigger = true;
        spider.spiderLineTrigger = line.AddComponent<PlayMakerTriggerEnter2D>();
        Make.Fsm(line, "SpiderLine");

        SpreadItemObject spread = Obstacle<SpreadItemObject>(c, "Spread", 90f, 0f, CollisionType.Coin, 3f);
        spread.aniObj = spread.gameObject.AddComponent<Animation>();
        spread.obstacleRenderer = spread.GetComponent<SpriteRenderer>();
        spread.markTime = 0.2f;
        spread.idleTime = 30f;
        spread.hitObjIndex = 0;
    }

    static ObstacleObject Obstacle(Course c, string name, float x, float dy, CollisionType type, float radius)
    {
        return Obstacle<ObstacleObject>(c, name, x, dy, type, radius);
    }

    static T Obstacle<T>(Course c, string name, float x, float dy, CollisionType type, float radius) where T : ObstacleObject
    {
        GameObject go = c.Place(name, x, dy);
        go.AddComponent<SpriteRenderer>();
        CircleCollider2D coll = go.AddComponent<CircleCollider2D>();
        coll.radius = radius;
        coll.isTrigger = true;
        T ob = go.AddComponent<T>();
        ob.collisionType = type;
        c.obstacles.Add(ob);
        return ob;
    }
}
