// What a map holds along its course, under "Group_1_Obstacle" (MapMng.groupObstacle), with blank
// art: every object has the trigger collider the racers' colliders meet, and the obstacles are
// listed in MapMng.arObstacle (their ids) and, sorted by x, in arSortObstacle (culling).
// Every map: three stars (MapMng.stars), random item boxes (ObstacleObject RandomItem, respawning),
// coins, and a slowing obstacle (Obstruction, blocked by a shield) on the heroine's lane.
using System.Collections.Generic;
using UnityEngine;

public static class RaceCourse
{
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

        /// <summary>y on the middle of the course at x.</summary>
        public float Mid(float x) { return (map.curveTop.Evaluate(x) + map.curveBottom.Evaluate(x)) / 2f; }

        public GameObject Place(string name, float x, float dy)
        {
            GameObject go = Make.Child(group, name);
            go.transform.localPosition = new Vector3(x, Mid(x) + dy, 0f);
            sorted.Add(go);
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

        ObstacleObject block = Obstacle(c, "Block", 150f, 0f, CollisionType.Obstruction, 4f);
        block.targetType = TargetType.NotMe;
        block.impactEffectIdx = RaceManagers.EFFECT_IMPACT;
        block.soundIndex = 4;
        AttrGroup slow = RaceItems.Group(AniType.MoveDown);
        slow.blockedShield = true;
        slow.attrs = new[] { new AttrData { attrType = Controller.AttrType.MaxSpeed, calcType = 3, fValue = 0.5f, permanence = false, time = 1f, applyTenacity = true, attrName = "slow" } };
        block.attrGroups = new[] { slow };

        map.arObstacle = c.obstacles.ToArray();
        c.sorted.Sort((a, b) => a.transform.localPosition.x.CompareTo(b.transform.localPosition.x));
        map.arSortObstacle = c.sorted.ToArray();
    }

    static ObstacleObject Obstacle(Course c, string name, float x, float dy, CollisionType type, float radius)
    {
        GameObject go = c.Place(name, x, dy);
        go.AddComponent<SpriteRenderer>();
        CircleCollider2D coll = go.AddComponent<CircleCollider2D>();
        coll.radius = radius;
        coll.isTrigger = true;
        ObstacleObject ob = go.AddComponent<ObstacleObject>();
        ob.collisionType = type;
        c.obstacles.Add(ob);
        return ob;
    }
}
