using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MapTests
{
    // A map whose top edge is at y 20 and bottom edge at y -20, with an edge effect on each.
    static MapMng CreateMap()
    {
        EngineHost.Reset();
        MapMng map = new GameObject("Map").AddComponent<MapMng>();
        map.curveTop = new AnimationCurve(new Keyframe(0f, 20f), new Keyframe(1000f, 20f));
        map.curveBottom = new AnimationCurve(new Keyframe(0f, -20f), new Keyframe(1000f, -20f));
        map.topAttrObj = new GameObject("Top").AddComponent<MapAttributeObject>();
        map.bottomAttrObj = new GameObject("Bottom").AddComponent<MapAttributeObject>();
        return map;
    }

    // A racer with a 2x4 box collider at (x, y) that last moved by moved.
    static Character CreateRacer(float x, float y, Vector2 moved)
    {
        GameObject root = new GameObject("Racer");
        // CharacterSource reads its gauge in Awake, so it is set while the object is inactive.
        root.SetActive(false);
        root.transform.position = new Vector3(x, y, 0f);
        CharacterSource source = root.AddComponent<CharacterSource>();
        source.rootObj = root;
        source.itemGaugeDummy = root.AddComponent<CharItemGaugeObject>();
        root.AddComponent<BoxCollider2D>().size = new Vector2(2f, 4f);
        CharacterCollider coll = root.AddComponent<CharacterCollider>();
        root.SetActive(true);

        Character character = root.AddComponent<Character>();
        character.source = source;
        Controller controller = root.AddComponent<Controller>();
        controller.Initiate(character, new CharacterData(), 0f);
        character.SetController(controller);
        character.SetMovingVector(moved);
        controller.curRiseSpeed = 5f;
        coll.Initiate(character, source, 1f, true);
        return character;
    }

    [Fact]
    public void EdgeHitPushesBackInsideAndBouncesOffTheEdge()
    {
        MapMng map = CreateMap();

        // The box's top reaches 21, one above the top edge: the racer is put back to 18, and its
        // move (30,10) is mirrored to (30,-10) at the minimum length 20.
        Character top = CreateRacer(50f, 19f, new Vector2(30f, 10f));
        map.CheckCollision(top, top.source.rootObj.transform);
        Assert.Equal(18f, top.source.rootObj.transform.position.y, 3);
        Assert.Equal(18.974f, top.GetController().curMoveSpeed, 2);
        Assert.Equal(-6.325f, top.GetController().curRiseSpeed, 2);

        Character bottom = CreateRacer(50f, -19f, new Vector2(30f, -10f));
        map.CheckCollision(bottom, bottom.source.rootObj.transform);
        Assert.Equal(-18f, bottom.source.rootObj.transform.position.y, 3);
        Assert.Equal(6.325f, bottom.GetController().curRiseSpeed, 2);
    }

    [Fact]
    public void RacerInsideTheEdgesIsLeftAlone()
    {
        MapMng map = CreateMap();
        Character racer = CreateRacer(50f, 17.9f, new Vector2(30f, 10f));

        Vector3 p = racer.source.rootObj.transform.position;
        Vector2 range;
        Assert.Equal(-1, map.IsCollidedWithMap(racer, ref p, out range));
        map.CheckCollision(racer, racer.source.rootObj.transform);

        Assert.Equal(17.9f, racer.source.rootObj.transform.position.y, 3);
        Assert.Equal(5f, racer.GetController().curRiseSpeed, 3);
        Assert.Equal(new Vector2(49f, 51f), range);
    }

    [Fact]
    public void CameraFollowsAheadAndCatchesUpVerticallyWithinTheMap()
    {
        MapMng map = CreateMap();
        CameraMove cam = map.gameObject.AddComponent<CameraMove>();
        cam.targetCamera = new GameObject(MapMng.GROUP_NAME_CAM).transform;
        cam.targetCharacter = new GameObject("Heroine").transform;
        cam.targetCharacter.position = new Vector3(100f, 30f, 0f);
        cam.distance = 10f;
        cam.maxVerticalMove = 20f;
        BackgroundObject layer = new GameObject("Layer").AddComponent<BackgroundRepeatObject>();
        map.backgroundObjs = new[] { new MapMng.BackgroundObjInfo { backgroundObj = layer } };

        // The background scrolls against the camera, at scroll speed 1 by default.
        EngineHost.RunSeconds(0.1f);
        Assert.Equal(new Vector3(110f, 0f, 0f), cam.targetCamera.position);
        Assert.Equal(-110f, layer.transform.localPosition.x, 3);

        // 50 units a second: part of the way after 0.1 s, then held at the map's top, 20.
        cam.verticalEnable = true;
        cam.startVerticalFollowSpeed = 50f;
        cam.startVerticalFollow = true;
        EngineHost.RunSeconds(0.1f);
        Assert.InRange(cam.targetCamera.position.y, 1f, 10f);
        EngineHost.RunSeconds(1f);
        Assert.Equal(20f, cam.targetCamera.position.y, 3);

        // Once caught up it keeps to the heroine's height, until the follow ends.
        cam.targetCharacter.position = new Vector3(120f, 5f, 0f);
        EngineHost.RunSeconds(0.05f);
        Assert.Equal(new Vector3(130f, 5f, 0f), cam.targetCamera.position);
        cam.endVerticalFollow = true;
        cam.targetCharacter.position = new Vector3(130f, 15f, 0f);
        EngineHost.RunSeconds(0.05f);
        Assert.Equal(new Vector3(140f, 5f, 0f), cam.targetPos);
    }

    [Fact]
    public void MapTestSceneRacesTheHeroineAndTheMapsThreeBotReplaysToTheGoal()
    {
        // From the start: TestPlayMng copies character 0 right after CharacterSourceMng.Initiate.
        DefineBuddy.DefineNetwork.m_bServerMode = false;
        Program.Start(Path.Combine(Path.GetTempPath(), "maptest-" + System.Guid.NewGuid().ToString("N")));
        TutorialTests.Run("load MapTest", "seconds 5", "touch 0 0", "seconds 1", "release", "seconds 60");

        Assert.Equal(4, PlayMng.Instance.players.Length);
        Assert.True(PlayMng.Instance.heroinePlayer.isGoalin);
        Assert.Contains("Event_CallFirst", GameObject.Find("GameResult").GetComponent<PlayMakerFSM>().EventsSent);
    }
}
