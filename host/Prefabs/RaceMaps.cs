// The themes and maps of DT_MapData, built with blank art.
// - "Themes/<themefile>/<name>" (PlayMng.LoadTheme: PoolManager.DownloadAll("Themes/" + theme, theme),
//   then MapMng loads the pieces by name): the background pieces "<theme>_bg_start", "_bg_repeat0",
//   "_bg_repeat1", "_bg_end", each a BackgroundPrefab of size BG_PIECE with its sprite renderer.
// - "Maps/<mapfile>/Map" (PlayMng.LoadMap: PoolManager.Download("Maps/" + mapfile, "Map")): MapMng
//   (id, ortho, distance, top/bottom curves, grid, item rates, edge attributes, stars, the renderer
//   and UV animator images taken from the theme) and its CameraMove; the children MapMng and the
//   game look up by name: "Camera_0_BG", "Group_0_Camera" with the cameras "Camera_1_Mask" ..
//   "Camera_6_TileSide" (the player camera holds the view), "Group_1_Obstacle" with what is placed
//   along the course (RaceCourse), "Group_2_Background" with one BackgroundRepeatObject layer (and a
//   BackgroundRepeatVertObject one on maps that follow the heroine vertically), the tile mask
//   (TileMaskObject), the tiles, "OBJ_5_GOAL" at the map distance and "start_pos_dummy" at the start.
// A map of the first theme is a flat corridor; the second theme's maps climb and fall (vertical
// follow on) and hold other objects (see RaceCourse).
using System.Collections.Generic;
using UnityEngine;

public static class RaceMaps
{
    public static readonly Vector2 BG_PIECE = new Vector2(120f, 60f);
    public const float ORTHO = 27f;

    public static void Register()
    {
        DataTableManager tables = DataTableManager.Instance;
        HashSet<string> themes = new HashSet<string>();
        for (int i = 0; i < tables.GetMapDataCount(); i++)
        {
            DT_MapData_Info row = tables.GetMapData(i);
            if (themes.Add(row.m_ThemeFile))
                RegisterTheme(row.m_ThemeFile);
            DT_MapData_Info map = row;
            EngineHost.RegisterPrefab("Maps/" + row.m_MapFile + "/Map", () => Map(map));
        }
    }

    static string[] BackgroundNames(string theme)
    {
        return new[] { theme + "_bg_start", theme + "_bg_repeat0", theme + "_bg_repeat1", theme + "_bg_end" };
    }

    static void RegisterTheme(string theme)
    {
        foreach (string name in BackgroundNames(theme))
        {
            string piece = name;
            EngineHost.RegisterPrefab("Themes/" + theme + "/" + piece, () => BackgroundPiece(piece));
        }
    }

    static GameObject BackgroundPiece(string name)
    {
        GameObject go = new GameObject(name);
        BackgroundPrefab piece = go.AddComponent<BackgroundPrefab>();
        piece.size = BG_PIECE;
        piece.arSpriteRenderer = new SpriteRenderer[] { go.AddComponent<SpriteRenderer>() };
        piece.bgRenderer = new Renderer[] { piece.arSpriteRenderer[0] };
        return go;
    }

    /// <summary>The second theme's maps climb and fall, with the camera following vertically.</summary>
    public static bool IsHilly(DT_MapData_Info row)
    {
        return int.Parse(row.m_ThemeNumber) % 2 == 0;
    }

    static GameObject Map(DT_MapData_Info row)
    {
        bool hilly = IsHilly(row);
        GameObject go = new GameObject("Map");
        MapMng map = go.AddComponent<MapMng>();
        map.mapId = row.m_ID;
        map.ortho = ORTHO;
        map.mapDistance = RaceCourse.Distance(row);
        map.verticalEnable = hilly;
        map.maxVerticalMove = hilly ? ORTHO + 20f : ORTHO;
        map.curveTop = new AnimationCurve();
        map.curveBottom = new AnimationCurve();
        float end = map.mapDistance + MapMng.PADDING_DISTANCE;
        for (float x = -MapMng.PADDING_DISTANCE; x <= end; x += 100f)
        {
            float y = hilly && x > 0f && x < map.mapDistance ? 15f * Mathf.Sin(x / 100f * Mathf.PI / 2f) : 0f;
            map.curveTop.AddKey(new Keyframe(x, y + 25f));
            map.curveBottom.AddKey(new Keyframe(x, y - 25f));
        }

        // The item box odds, one rate set per rank: the mine layer and the thief often, on a hilly
        // map with jumps and shields instead of speed.
        int[] rates = hilly ? new[] { 0, 0, 25, 15, 15, 0, 0, 25, 0, 20, 0 } : new[] { 0, 25, 0, 10, 0, 15, 0, 30, 0, 20, 0 };
        map.arItemRate = new CharacterRandomItemRate[4];
        for (int i = 0; i < map.arItemRate.Length; i++)
            map.arItemRate[i] = new CharacterRandomItemRate { arRank1 = rates, arRank2 = rates, arRank3 = rates, arRank4 = rates };

        // Grid columns of 40 along the course, three rows of 15 from the top edge.
        map.mapGrid = new MapMng.MapGridSystem();
        map.mapGrid.wNum = (int)(map.mapDistance / map.mapGrid.wSize) + 1;
        map.mapGrid.arLine = new MapMng.MapGridLine[map.mapGrid.wNum];
        for (int i = 0; i < map.mapGrid.wNum; i++)
        {
            float x = i * map.mapGrid.wSize;
            map.mapGrid.arLine[i] = new MapMng.MapGridLine { topY = map.curveTop.Evaluate(x) - 2.5f, rectNum = i == 0 ? 0 : 3 };
        }

        map.topAttrObj = EdgeAttribute(go, "attr_top");
        map.bottomAttrObj = EdgeAttribute(go, "attr_bottom");
        // Scraping the floor holds a racer to a third of its top speed: a racer that never rises falls
        // far behind.
        map.bottomAttrObj.attrGroups = new[] { RaceItems.Group(AniType.None, RaceItems.Attr(Controller.AttrType.CurrentMoveSpeed, 3, 0.2f, 1f)) };

        // Cameras: the background one at the root, the others in the group CameraMove moves.
        Camera bg = Make.Child<Camera>(go, MapMng.CAM_NAME_BG);
        bg.orthographicSize = ORTHO;
        map.groupCamera = Make.Child(go, MapMng.GROUP_NAME_CAM);
        foreach (string cam in new[] { MapMng.CAM_NAME_MASK, MapMng.CAM_NAME_TILE, MapMng.CAM_NAME_OBSTACLE, MapMng.CAM_NAME_PLAYER, MapMng.CAM_NAME_EFFECT, MapMng.CAM_NAME_TILESIDE })
            Make.Child<Camera>(map.groupCamera, cam).orthographicSize = ORTHO;
        go.AddComponent<CameraMove>().targetCamera = map.groupCamera.transform;

        // Images the theme supplies, set by MapMng.ImageSetting.
        string theme = row.m_ThemeFile;
        map.tileObj = Make.Child(go, MapMng.OBJ_NAME_TILE);
        map.tileSideTopObj = Make.Child(go, MapMng.OBJ_NAME_TILE_SIDE_TOP);
        map.tileSideBottomObj = Make.Child(go, MapMng.OBJ_NAME_TILE_SIDE_BOTTOM);
        map.arRendererImage = new[]
        {
            new MapMng.RendererImage { renderer = map.tileSideTopObj.AddComponent<SpriteRenderer>(), imageName = theme + "_tile_top" },
            new MapMng.RendererImage { renderer = map.tileSideBottomObj.AddComponent<SpriteRenderer>(), imageName = theme + "_tile_bottom" },
        };
        map.maskObj = Make.Child<TileMaskObject>(go, MapMng.OBJ_NAME_MASK);
        Make.Child(go, MapMng.OBJ_NAME_GOAL).transform.localPosition = new Vector3(map.mapDistance, 0f, 0f);
        Make.Child(go, "start_pos_dummy"); // where TutorialPlayMng puts the heroine: the course's start, between the edges

        GameObject background = Make.Child(go, MapMng.GROUP_NAME_BACKGROUND);
        List<MapMng.BackgroundObjInfo> layers = new List<MapMng.BackgroundObjInfo>();
        layers.Add(new MapMng.BackgroundObjInfo { backgroundObj = Make.Child<BackgroundRepeatObject>(background, "layer0"), arBackgroundTexNames = BackgroundNames(theme), backgroundRepeatsNum = (int)(map.mapDistance / BG_PIECE.x) + 1 });
        if (hilly)
            layers.Add(new MapMng.BackgroundObjInfo { backgroundObj = Make.Child<BackgroundRepeatVertObject>(background, "layer1"), arBackgroundTexNames = BackgroundNames(theme), backgroundRepeatsNum = (int)(map.mapDistance / BG_PIECE.x) + 1 });
        map.backgroundObjs = layers.ToArray();

        map.groupObstacle = Make.Child(go, MapMng.GROUP_NAME_OBSTACLE);
        RaceCourse.Fill(map, row);
        return go;
    }

    static MapAttributeObject EdgeAttribute(GameObject parent, string name)
    {
        MapAttributeObject attr = Make.Child<MapAttributeObject>(parent, name);
        attr.soundIndex = 2;
        return attr;
    }
}
