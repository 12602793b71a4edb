using UnityEngine;
using System.Collections;

public partial class MapMng
{
    /// <summary>
    /// The map identifier.
    /// </summary>
    public int mapId = 101;

    /// <summary>
    /// The ortho.
    /// </summary>
    public float ortho = 27f;

    /// <summary>
    /// The distance that Map is put of camera path.
    /// </summary>
    public float mapDistance = 1000f;

    /// <summary>
    /// The top click pos rate.
    /// </summary>
    public float topTilePosRate = 0;

    /// <summary>
    /// The bottom click pos rate.
    /// </summary>
    public float bottomTilePosRate = 0;

    /// <summary>
    /// The tile divide unit.
    /// </summary>
    public float tileDivideUnit = 32f;

    public float sideTextureThickness = 2f;

    /// <summary>
    /// The top attribute object.
    /// </summary>
    public AttributeObject topAttrObj;

    /// <summary>
    /// The bottom attribute object.
    /// </summary>
    public AttributeObject bottomAttrObj;

    /// <summary>
    /// The curve top.
    /// </summary>
    [HideInInspector]
    public AnimationCurve curveTop = new AnimationCurve();

    /// <summary>
    /// The curve bottom.
    /// </summary>
    [HideInInspector]
    public AnimationCurve curveBottom = new AnimationCurve();

    public bool extendMap = false;
    [HideInInspector]
    public float maxVerticalMove = 27f;
    public float topPosInKeys { get; protected set; }
    public bool verticalEnable = false;

    public MapGridSystem mapGrid;

    [HideInInspector]
    public GameObject groupCamera;
    [HideInInspector]
    public GameObject groupObstacle;
    [HideInInspector]
    public BackgroundObjInfo[] backgroundObjs;
    public int bgLayerNum { get { return backgroundObjs != null ? backgroundObjs.Length : 0; } }

    [HideInInspector]
    public TileMaskObject maskObj;
    [HideInInspector]
    public GameObject tileObj;
    [HideInInspector]
    public GameObject tileSideTopObj;
    [HideInInspector]
    public GameObject tileSideBottomObj;
    #region CAM_NAME
    /// <summary>
    /// The CAM n a m e_ bg.
    /// </summary>
    public const string CAM_NAME_BG = "Camera_0_BG";
    /// <summary>
    /// The CAM n a m e_ mask.
    /// </summary>
    public const string CAM_NAME_MASK = "Camera_1_Mask";
    /// <summary>
    /// The CAM n a m e_ tile.
    /// </summary>
    public const string CAM_NAME_TILE = "Camera_2_Tile";
    public const string CAM_NAME_OBSTACLE = "Camera_3_Obstacle";
    /// <summary>
    /// The CAM n a m e_ player.
    /// </summary>
    public const string CAM_NAME_PLAYER = "Camera_4_Player";
    public const string CAM_NAME_EFFECT = "Camera_5_Effect";
    public const string CAM_NAME_TILESIDE = "Camera_6_TileSide";
    #endregion

    #region OBJ_NAME    
    public const string OBJ_NAME_MASK = "OBJ_0_MASK";
    public const string OBJ_NAME_TILE = "OBJ_1_TILE";
    public const string OBJ_NAME_TILE_SIDE_TOP = "OBJ_2_TILE_SIDE_TOP";
    public const string OBJ_NAME_TILE_SIDE_BOTTOM = "OBJ_3_TILE_SIDE_BOTTOM";
    public const string OBJ_NAME_GOAL = "OBJ_5_GOAL";
    public const string OBJ_NAME_STAR_ROOT = "_Star_Root";
    #endregion

    public const float PADDING_DISTANCE = 1000;
    private const int EFFECT_CAM_DEPTH = -2;
    private const int PLAYER_CAM_DEPTH = -5;
    private const int BG_CAM_DEPTH = -20;

    public const float ORTHO_MUL = 10;

    #region ImageSetting
    [System.Serializable]
    public class RendererImage
    {
        public Renderer renderer;
        public string imageName;
    }
    [HideInInspector]
    public RendererImage[] arRendererImage;

    [System.Serializable]
    public class UVAnimatorImage
    {
        public UVAnimator animator;
        public string[] imageNames;
    }
    [HideInInspector]
    public UVAnimatorImage[] arUVAnimatorImages;
    #endregion

    #region Background
    [System.Serializable]
    public class BackgroundObjInfo
    {
        public BackgroundObject backgroundObj;
        public string[] arBackgroundTexNames;
        public BackgroundPrefab backgroundStart;
        public BackgroundPrefab backgroundEnd;
        public BackgroundPrefab[] backgroundRepeats;
        public int backgroundRepeatsNum = 10;
    }
    #endregion

    #region variable
    [HideInInspector]
    public ObstacleObject[] arObstacle;
    [HideInInspector]
    public Texture2D tileTexture;
    [HideInInspector]
    public Texture2D topTileSideTexture;
    [HideInInspector]
    public Texture2D bottomTileSideTexture;
    private int obstacleDivideCnt = 0;
    #endregion

    #region Environment Obstacle
    [System.Serializable]
    public class EnvObstacle
    {
        public int soundIndex;
        public ObstacleObject[] arEnvObstacle;
        public float[] arLeft;
        public float[] arRight;
        [System.NonSerialized]
        public int curChkIdx;
        [System.NonSerialized]
        public bool playing;
        [System.NonSerialized]
        public bool end;
    }
    [HideInInspector]
    public EnvObstacle[] envObstacles;
    #endregion

    #region Grid System
    [System.Serializable]
    public class MapGridLine
    {
        public float topY;
        public int rectNum;

        [System.NonSerialized]
        public bool selected;
        [System.NonSerialized]
        public int[] arSelected;
        [System.NonSerialized]
        public int selectedNum;

        public void Destroy()
        {
            arSelected = null;
        }
    }

    [System.Serializable]
    public class MapGridSystem
    {
        public float wSize = 40f;
        public float hSize = 15f;
        public MapGridLine[] arLine;
        public int wNum;

        [System.NonSerialized]
        public int[][][] arMixedTable; // (rectNum)/num/index
        [System.NonSerialized]
        public float[][] randomTable; // num/index
        [System.NonSerialized]
        public System.Collections.Generic.List<int> lstSelection;
        [System.NonSerialized]
        public int selectedNum;
        [System.NonSerialized]
        public Vector2[] genPositions;

        public void Destroy()
        {
            if(arLine != null)
            {
                for(int i = 0; i < arLine.Length; i++)
                {
                    arLine[i].Destroy();
                }
            }
            if(arMixedTable != null)
            {
                for(int i = 0; i < arMixedTable.Length; i++)
                {
                    if (arMixedTable[i] != null)
                    {
                        for (int j = 0; j < arMixedTable[i].Length; j++)
                        {
                            arMixedTable[i][j] = null;
                        }
                    }
                    arMixedTable[i] = null;
                }
                arMixedTable = null;
            }
            if(randomTable != null)
            {
                for(int i  = 0; i < randomTable.Length; i++)
                {
                    randomTable[i] = null;
                }
                randomTable = null;
            }
            if (lstSelection != null)
            {
                lstSelection.Clear();
                lstSelection = null;
            }
            genPositions = null;
        }
    }

    private const int GRID_TABLE_MIX_NUM = 5;
    private const int RANDOM_TABLE_SIZE = 200;
    #endregion

    #region Star
    [HideInInspector]
    public ObstacleObject[] stars;
    #endregion

    [HideInInspector]
    public GameObject[] arSortObstacle;
    private int obsStartIdx;
    private int obsEndIdx = -1;
    private float backDist = -1;
    private float frontDist = -1;
    private float[] arSortObstaclePos;
    [HideInInspector]
    public CharacterRandomItemRate[] arItemRate;

    private CameraMove cameraMove;
    public Camera playerCamera { get; protected set; }
    private Transform playerCameraTrs;
    public float playerCameraViewWidth { get; protected set; }
    /// <summary>
    /// Left edge of the player camera's view in world units, as half the view width is taken off
    /// the camera's x.
    /// </summary>
    public float playerCameraViewLeft { get { return playerCameraTrs.position.x - playerCameraViewWidth / 2f; } }
    public float playerCameraViewRight { get { return playerCameraTrs.position.x + playerCameraViewWidth / 2f; } }
    public float cameraDistance { get { return cameraMove.distance; } }
    // Use this for initialization
    protected override IEnumerator Start ()
    {
        yield return base.Start();
        Initiate();
    }

    public void OffCulling()
    {
        // Scaling both culling distances by 10000 widens the window so far that FixedUpdate shows
        // every obstacle ahead and hides none behind. Calling this twice multiplies again.
        backDist *= 10000;
        frontDist *= 10000;
    }

    /// <summary>
    /// Initiate this instance.
    /// </summary>
    public virtual void Initiate()
    {
        #region Obstacle Parameter Setting
        if (arObstacle != null)
        {
            for(int i = 0; i < arObstacle.Length; i++)
            {
                // Each obstacle id equals its index in arObstacle, and ForcedApplyObstacle relies
                // on that to look obstacles up.
                arObstacle[i].obstacleId = i;
            }
        }
        #endregion

        #region Check Curve Value
        // Highest key value of the top curve. With no keys it stays at float.MinValue.
        topPosInKeys = float.MinValue;
        for (int i = 0; i < curveTop.keys.Length; i++)
        {
            topPosInKeys = Mathf.Max(topPosInKeys, curveTop.keys[i].value);
        }
        #endregion

        #region Prepare for Culling
        // Culling expects arSortObstacle sorted by x ascending, because FixedUpdate walks it with
        // two moving indices. Every obstacle starts hidden, and the visible window runs from 8
        // ortho behind the camera target to 8 ortho ahead (216 units each way when ortho is 27).
        if (arSortObstacle != null && arSortObstacle.Length > 0)
        {
            backDist = -ortho * 8f;
            frontDist = ortho * 8f;
            obsStartIdx = 0;
            obsEndIdx = -1;

            arSortObstaclePos = new float[arSortObstacle.Length];
            for (int i = 0; i < arSortObstacle.Length; i++)
            {
                // X positions are cached once here, so an obstacle that moves later is still
                // culled at its starting x.
                arSortObstaclePos[i] = arSortObstacle[i].transform.position.x;
                arSortObstacle[i].gameObject.SetActive(false);
            }
        }
        #endregion

        #region Grid System
        if (mapGrid != null)
        {
            int maxRectNum = 0;
            int minRectNum = int.MaxValue;
            // Lines with rectNum 0 get no arSelected buffer, and SelectGrid skips them before it
            // ever touches that buffer.
            for(int i = 0; i < mapGrid.wNum; i++)
            {
                if(mapGrid.arLine[i].rectNum != 0)
                {
                    maxRectNum = Mathf.Max(maxRectNum, mapGrid.arLine[i].rectNum);
                    minRectNum = Mathf.Min(minRectNum, mapGrid.arLine[i].rectNum);
                    mapGrid.arLine[i].arSelected = new int[mapGrid.arLine[i].rectNum];
                }
            }

            mapGrid.lstSelection = new System.Collections.Generic.List<int>();
            mapGrid.selectedNum = 0;

            // Indexed directly by rectNum, so only the rows from minRectNum to maxRectNum are
            // filled. Each one holds GRID_TABLE_MIX_NUM permutations of 0..rectNum-1.
            mapGrid.arMixedTable = new int[maxRectNum + 1][][];
            for(int i = minRectNum; i <= maxRectNum; i++)
            {
                mapGrid.arMixedTable[i] = new int[GRID_TABLE_MIX_NUM][];
                for(int j = 0; j < GRID_TABLE_MIX_NUM; j++)
                {
                    // Start from a rotation that begins at a random offset, then do rectNum random
                    // swaps. For rectNum 4 and offset 2 the start is {2,3,0,1}. Swaps keep it a
                    // permutation, so no index repeats.
                    mapGrid.arMixedTable[i][j] = new int[i];
                    int firstIdx = Random.Range(0, i);
                    for(int k = 0; k < i; k++)
                    {
                        mapGrid.arMixedTable[i][j][k] = firstIdx;
                        firstIdx++;
                        if(firstIdx >= i)
                        {
                            firstIdx = 0;
                        }
                    }
                    for(int k = 0; k < i; k++)
                    {
                        int tmpIdx = Random.Range(0, i);
                        int tmpIdx2 = Random.Range(0, i);
                        int tmpValue = mapGrid.arMixedTable[i][j][tmpIdx];
                        mapGrid.arMixedTable[i][j][tmpIdx] = mapGrid.arMixedTable[i][j][tmpIdx2];
                        mapGrid.arMixedTable[i][j][tmpIdx2] = tmpValue;
                    }
                }
            }

            // Pool of uniform values in [0,1]. GenerateRandomPosition reads a run of consecutive
            // entries from one of these rows instead of calling Random for each point.
            mapGrid.randomTable = new float[GRID_TABLE_MIX_NUM][];
            for(int i = 0; i < GRID_TABLE_MIX_NUM; i++)
            {
                mapGrid.randomTable[i] = new float[RANDOM_TABLE_SIZE];
                for(int j = 0; j < RANDOM_TABLE_SIZE; j++)
                {
                    mapGrid.randomTable[i][j] = Random.Range(0f, 1f);
                }
            }
        }
        #endregion

        #region 
        // True when the aspect is at most 4:3, for example 4:3 itself or a tall portrait screen.
        // Otherwise the cameras keep their existing settings.
        if ((float)Screen.width / Screen.height - 4f/3f <= float.Epsilon)
        {
            // Scales every camera so the visible height grows to match a 3:2 frame at the full
            // width, then letterboxes the viewport. On 1024x768, winScale is 768/(1024*2/3) =
            // 1.125, the viewport height is about 0.889 and the top margin is about 0.056.
            float winScale = (float)Screen.height / ((float)Screen.width * 2f / 3f);
            float adjustedSize = 1f / winScale;
            float topMargin = (1f - adjustedSize) / 2f;

            var camBack = this.transform.FindChild(CAM_NAME_BG);
            if (camBack != null && camBack.camera != null)
            {
                camBack.camera.orthographicSize = ortho * winScale;
                camBack.camera.rect = new Rect(0, topMargin, 1f, adjustedSize);
            }

            if (groupCamera != null)
            {
                var gcTrs = groupCamera.transform;
                for (int i = 0; i < gcTrs.childCount; i++)
                {
                    var child = gcTrs.GetChild(i);
                    if (child.camera != null)
                    {
                        child.camera.orthographicSize = ortho * winScale;
                        child.camera.rect = new Rect(0, topMargin, 1f, adjustedSize);
                    }
                }
            }
        }
        #endregion
    }

    public void ImageSetting()
    {
        #region Renderer
        if (arRendererImage != null)
        {
            foreach (var ir in arRendererImage)
            {
                if(ir.renderer is SpriteRenderer)
                {
                    (ir.renderer as SpriteRenderer).sprite = SingletonMonoBehaviour<PoolManager>.Instance.Load(ir.imageName) as Sprite;
                }
                else
                {
                    ir.renderer.sharedMaterial.mainTexture = SingletonMonoBehaviour<PoolManager>.Instance.Load(ir.imageName) as Texture;
                }
            }
        }
        #endregion

        #region UVAnimator
        if(arUVAnimatorImages != null)
        {
            foreach(var ir in arUVAnimatorImages)
            {
                // imageNames must hold at least as many entries as animator.arSprite, which is
                // indexed in the same order.
                for(int i = 0; i < ir.animator.arSprite.Length; i++)
                {
                    ir.animator.arSprite[i] = SingletonMonoBehaviour<PoolManager>.Instance.Load(ir.imageNames[i]) as Sprite;
                }
            }
        }
        #endregion
    }

    public void OnUpdatedMapCamera(Vector3 targetPos)
    {
        #region OnHeroineMove
        for (int i = 0; i < bgLayerNum; i++)
        {
            if (backgroundObjs[i].backgroundObj != null)
            {
                backgroundObjs[i].backgroundObj.OnHeroineMoved(targetPos);
            }
        }
        #endregion
    }

    public void StarSetting(bool[] arStar)
    {
        // Only exactly three stars are handled, and any other array length is ignored without a
        // message. A collected star turns its obstacle off.
        if (arStar == null || arStar.Length != 3)
        {
            return;
        }

        if (stars == null || stars.Length != arStar.Length)
        {
            Debug.LogWarning("Not mached number of stars.");
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            if (arStar[i])
            {
                stars[i].TurnoffObstacle();
            }
        }
    }

    public void SetHeroinePlayer(Character heroine)
    {
        if (heroine != null)
        {
            heroine.SetCamera(cameraMove);
        }
    }

    public void InitiateEtc(Character heroine)
    {
        cameraMove = GetComponent<CameraMove>();
        cameraMove.verticalEnable = false;

        playerCameraTrs = cameraMove.targetCamera.FindChild(CAM_NAME_PLAYER);
        if(playerCameraTrs == null)
        {
            Debug.LogError("Failed to find Player Camera GameObject: " + CAM_NAME_PLAYER);
            return;
        }
        playerCamera = playerCameraTrs.camera;
        if(playerCamera == null)
        {
            Debug.LogError("Failed to find Player Camera: " + CAM_NAME_PLAYER);
            return;
        }
        // Width of the orthographic view in world units, which is 2 * size * aspect. The value is
        // taken once here and does not follow later changes to size or aspect.
        playerCameraViewWidth = playerCamera.orthographicSize * playerCamera.aspect * 2f;

        // The vertical travel limit is reduced by ortho, which is the half height of the view.
        cameraMove.maxVerticalMove = maxVerticalMove - ortho;

        SetHeroinePlayer(heroine);

        // With no heroine there is no listener from the player side, so the camera group receives
        // one.
        if (heroine == null)
        {
            groupCamera.AddComponent<AudioListener>();
        }

        for (int i = 0; i < bgLayerNum; i++)
        {
            // The first texture name is the start piece, the last is the end piece, and the names
            // in between are repeat pieces. Each layer needs at least two names, because with
            // fewer the repeat array size goes negative.
            var tmp = SingletonMonoBehaviour<PoolManager>.Instance.Load(backgroundObjs[i].arBackgroundTexNames[0]) as GameObject;
            backgroundObjs[i].backgroundStart = tmp.GetComponent<BackgroundPrefab>();
            tmp = SingletonMonoBehaviour<PoolManager>.Instance.Load(backgroundObjs[i].arBackgroundTexNames[backgroundObjs[i].arBackgroundTexNames.Length - 1]) as GameObject;
            backgroundObjs[i].backgroundEnd = tmp.GetComponent<BackgroundPrefab>();
            backgroundObjs[i].backgroundRepeats = new BackgroundPrefab[backgroundObjs[i].arBackgroundTexNames.Length - 2];
            for (int j = 1; j < backgroundObjs[i].arBackgroundTexNames.Length - 1; j++)
            {
                tmp = SingletonMonoBehaviour<PoolManager>.Instance.Load(backgroundObjs[i].arBackgroundTexNames[j]) as GameObject;
                backgroundObjs[i].backgroundRepeats[j - 1] = tmp.GetComponent<BackgroundPrefab>();
            }

            backgroundObjs[i].backgroundObj.Initiate(ortho, backgroundObjs[i].backgroundStart, backgroundObjs[i].backgroundEnd, backgroundObjs[i].backgroundRepeats, backgroundObjs[i].backgroundRepeatsNum);
        }

        ResponseToObserver(Event.Initiated);

        SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.Initiate();
    }

    public void SetCameraDistance(float dist)
    {
        cameraMove.distance = dist;
    }

    public void StartCameraVerticalFollow(float followSpeed)
    {
        if (verticalEnable)
        {
            cameraMove.startVerticalFollowSpeed = followSpeed;
            cameraMove.startVerticalFollow = true;
            cameraMove.verticalEnable = true;
        }
    }

    public void EndCameraVerticalFollow()
    {
        cameraMove.endVerticalFollow = true;
        cameraMove.startVerticalFollow = false;
    }

    public bool IsInView(Vector2 pos)
    {
        Vector2 camPos = playerCameraTrs.position;
        // Although named a width, this value is the full vertical extent of the view, twice the
        // orthographic size.
        float viewWidth = playerCamera.orthographicSize * 2f;
        float left = camPos.x - playerCameraViewWidth / 2f;
        float right = left + playerCameraViewWidth;
        float top = camPos.y + viewWidth / 2f;
        float bottom = top - viewWidth;
        return pos.x >= left && pos.x <= right && pos.y <= top && pos.y >= bottom;
    }

    public Vector3 ScreenPosToWorldPos(Vector3 p)
    {
        return playerCamera.ScreenToWorldPoint(p);
    }

    public void EndHeroineGoalIn()
    {
        cameraMove.EndHeroineGoalIn(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.cameraEndGoalInDistance);
    }

    /// <summary>
    /// Checks the collision.
    /// </summary>
    /// <param name="character">Character.</param>
    /// <param name="trs">Trs.</param>
    public void CheckCollision(Character character, Transform trs)
    {
        // Characters other than the heroine are skipped once they are ready.
        if (character.isReady && !SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.IsHeroine(character))
        {
            return;
        }
        Vector3 p = trs.position;
        Vector2 range;
        // Type 0 means the top edge was hit, 1 means the bottom, and a negative value means no
        // hit. On a hit p holds the corrected position.
        var type = IsCollidedWithMap(character, ref p, out range);
        MapAttributeObject attrObj = null;
        switch (type)
        {
            case 0:
                attrObj = topAttrObj as MapAttributeObject;
                break;
            case 1:
                attrObj = bottomAttrObj as MapAttributeObject;
                break;
        }
        if (type >= 0)
        {
            trs.position = p;
            character.ResetRiseSpeed();
        }
        // Edge effects apply only at x >= 0 and only to characters that are not invincible.
        if (attrObj != null && !character.isInvincible && p.x >= 0)
        {
            attrObj.OnCollision(character, range, type == 0);
        }
    }

    /// <summary>
    /// Checks the character's collision points, placed at p, against the top and bottom curves.
    /// Returns 0 when a point is above the top edge, 1 when one is below the bottom edge (the
    /// deeper overlap wins when both are hit) and -1 otherwise. On a hit p is moved back by the
    /// overlap, so the points touch the edge. range holds the lowest and highest x of the points.
    /// Without collision points p itself is checked.
    /// </summary>
    public int IsCollidedWithMap(Character character, ref Vector3 p, out Vector2 range)
    {
        Vector2[] points = character.source.GetCollisionPoints();
        if (points == null)
        {
            points = new Vector2[] { Vector2.zero };
        }

        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float topOver = 0f;
        float bottomOver = 0f;
        for (int i = 0; i < points.Length; i++)
        {
            float x = p.x + points[i].x;
            float y = p.y + points[i].y;
            minX = Mathf.Min(minX, x);
            maxX = Mathf.Max(maxX, x);
            topOver = Mathf.Max(topOver, y - GetTopY(x));
            bottomOver = Mathf.Max(bottomOver, GetBottomY(x) - y);
        }
        range = new Vector2(minX, maxX);

        if (topOver <= 0f && bottomOver <= 0f)
        {
            return -1;
        }
        if (topOver >= bottomOver)
        {
            p.y -= topOver;
            return 0;
        }
        p.y += bottomOver;
        return 1;
    }

    public void ForcedCollision(bool top, Character character, Vector2 r)
    {
        bool tmpBool = true;
        MapAttributeObject attrObj = null;
        if (!top)
        {
            attrObj = bottomAttrObj as MapAttributeObject;
        }
        else if (top == tmpBool)
        {
            attrObj = topAttrObj as MapAttributeObject;
        }
        if (attrObj != null && !character.isInvincible)
        {
            attrObj.ForcedCollision(character, r);
        }
    }

    /// <summary>
    /// Checks the env sound.
    /// </summary>
    /// <param name="trs">Trs.</param>
    public void CheckEnvSound(Transform trs)
    {
        if(envObstacles != null)
        {
            float tmpX = trs.position.x;
            // Obstacles farther than 100 units from the listener add no volume. Inside that range
            // the volume falls off linearly toward each edge.
            float chkMin = tmpX - 100f;
            float chkMax = tmpX + 100f;

            for(int i = 0; i < envObstacles.Length; i++)
            {
                var tmpE = envObstacles[i];
                if (tmpE.end)
                {
                    continue;
                }

                float tmpV = 0f;
                bool entered = false;
                // curChkIdx only moves forward, which assumes arLeft and arRight are in ascending
                // x order and the listener moves toward positive x. Once every obstacle is passed,
                // the entry is marked end and no longer checked.
                for(int j = tmpE.curChkIdx; j < tmpE.arEnvObstacle.Length; j++)
                {
                    if(chkMin >= tmpE.arRight[j])
                    {
                        tmpE.curChkIdx++;
                        if(tmpE.curChkIdx >= tmpE.arEnvObstacle.Length)
                        {
                            tmpV = 0f;
                            tmpE.end = true;
                            break;
                        }
                    }
                    if(chkMax < tmpE.arLeft[j])
                    {
                        break;
                    }

                    if (tmpE.arEnvObstacle[j].enter)
                    {
                        tmpV = 1f;
                        entered = true;
                        break;
                    }
                    else if (tmpX < tmpE.arLeft[j])
                    {
                        // Each nearby obstacle adds up to 0.5. At 40 units away it adds (1 -
                        // 40/100) * 0.5 = 0.3.
                        tmpV += (1f - (tmpE.arLeft[j] - tmpX) / 100f) * 0.5f;
                    }
                    else if (tmpX > tmpE.arRight[j])
                    {
                        tmpV += (1f - (tmpX - tmpE.arRight[j]) / 100f) * 0.5f;
                    }
                    else
                    {
                        // When the listener stands within an obstacle's span, the volume is fixed
                        // at 0.5 and the scan stops.
                        tmpV = 0.5f;
                        break;
                    }
                }

                if (!entered)
                {
                    // Full volume 1 happens only when an obstacle reports enter. All other volumes
                    // are capped at 0.5.
                    tmpV = Mathf.Min(tmpV, 0.5f);
                }
                if(tmpV < float.Epsilon)
                {
                    if(tmpE.playing)
                    {
                        tmpE.playing = false;
                        SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.StopEnvSound(tmpE.soundIndex);
                    }
                }
                else
                {
                    if (!tmpE.playing)
                    {
                        tmpE.playing = true;
                        SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayEnvSound(tmpE.soundIndex, tmpV);
                    }
                    else
                    {
                        SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.SetEnvVolume(tmpE.soundIndex, tmpV);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the collision.
    /// </summary>
    /// <param name="attrObj">Attribute object.</param>
    /// <param name="character">Character.</param>
    /// <param name="r">Moving vector.</param>
    private void MapCollision(MapAttributeObject attrObj, Character character, Vector2 r)
    {
        character.SetMovingVector(r, attrObj.minimumMovingLength, attrObj.decreaseMovingLengthRate, true);
    }

    /// <summary>
    /// Gets the top y.
    /// </summary>
    /// <returns>The top y.</returns>
    /// <param name="x">The x coordinate.</param>
    public float GetTopY(float x)
    {
        return curveTop.Evaluate(x);
    }

    /// <summary>
    /// Gets the bottom y.
    /// </summary>
    /// <returns>The bottom y.</returns>
    /// <param name="x">The x coordinate.</param>
    public float GetBottomY(float x)
    {
        return curveBottom.Evaluate(x);
    }

    /// <summary>
    /// Retry this instance.
    /// </summary>
    public void Retry()
    {
        groupCamera.transform.position = Vector3.zero;

        SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.ChangeScene(SCENESTATE.GAME, false);
    }

    public void ForcedApplyObstacle(int obstacleId, ObstacleObject.ForcedCollisionType colType, Character character, object data = null)
    {
        if (arObstacle == null || obstacleId < 0 || obstacleId >= arObstacle.Length)
        {
            Debug.LogError("Overflow obstacle id: " + obstacleId + ", ar: " + (arObstacle != null ? arObstacle.Length.ToString() : "null") + ", character: " + character.playerName + ", cs: " + character.source.characterName);
            return;
        }

        var ob = arObstacle[obstacleId];
        ob.ForcedCollision(colType, character, data);
    }

    public void ClearSelectedGrid()
    {
        if (mapGrid == null)
        {
            return;
        }

        mapGrid.lstSelection.Clear();
        mapGrid.selectedNum = 0;
        mapGrid.genPositions = null;
        for (int i = 0; i < mapGrid.wNum; i++)
        {
            if(mapGrid.wNum > 0)
            {
                mapGrid.arLine[i].selected = false;
                mapGrid.arLine[i].selectedNum = 0;
            }
        }
    }

    public int GetGridIndex(float x)
    {
        if(mapGrid == null)
        {
            return -1;
        }

        // Truncating toward zero means a negative x in the range (-wSize, 0) maps to index 0
        // instead of -1.
        return (int)(x / mapGrid.wSize);
    }

    public void SelectGrid(int selAreaLeft, int selAreaWidth, float minRate, bool abledProtect, int casterLeft, int casterRight)
    {
        if (mapGrid == null)
        {
            return;
        }

        int width = mapGrid.wNum;
        int endTmp = selAreaLeft + selAreaWidth;
        // The range includes both ends, so selAreaWidth + 1 columns are covered. Columns outside
        // 0..wNum-1, columns in the caster range when protection is on, and columns already
        // selected are skipped.
        for (int i = selAreaLeft; i <= endTmp; i++)
        {
            if((abledProtect && i >= casterLeft && i <= casterRight) || i < 0 || i >= width)
            {
                continue;
            }
            if(mapGrid.arLine[i].selected)
            {
                continue;
            }
            mapGrid.arLine[i].selected = true;
            int num = mapGrid.arLine[i].rectNum;
            if(num == 0)
            {
                continue;
            }
            int mixIdx = Random.Range(0, GRID_TABLE_MIX_NUM);
            // The result lies in [num*minRate, num - 1] because the integer form of Random.Range
            // excludes the upper bound. A line therefore never has all its cells chosen. The
            // chosen cells are the first selectedNum entries of a random permutation, so no cell
            // repeats.
            mapGrid.arLine[i].selectedNum = Random.Range((int)(num * minRate), num);
            if(mapGrid.arLine[i].selectedNum != 0)
            {
                System.Array.Copy(mapGrid.arMixedTable[num][mixIdx], mapGrid.arLine[i].arSelected, mapGrid.arLine[i].selectedNum);
                mapGrid.selectedNum += mapGrid.arLine[i].selectedNum;
                mapGrid.lstSelection.Add(i);
            }
        }
    }

    public void GenerateRandomPosition(float xPadding, float yPadding)
    {
        if(mapGrid == null || mapGrid.selectedNum == 0)
        {
            return;
        }
        // Each position uses one x value and one y value read in sequence from the random table,
        // so the table must hold at least selectedNum entries.
        if(RANDOM_TABLE_SIZE < mapGrid.selectedNum)
        {
            Debug.LogError("Too small array to get random value. selected num: " + mapGrid.selectedNum + ", table size: " + RANDOM_TABLE_SIZE);
            return;
        }

        mapGrid.genPositions = new Vector2[mapGrid.selectedNum];
        int xIdx = Random.Range(0, GRID_TABLE_MIX_NUM);
        int yIdx = Random.Range(0, GRID_TABLE_MIX_NUM);
        // The starting offset leaves room for selectedNum consecutive reads within the row.
        int xRandomIdx = Random.Range(0, RANDOM_TABLE_SIZE - mapGrid.selectedNum);
        int yRandomIdx = Random.Range(0, RANDOM_TABLE_SIZE - mapGrid.selectedNum);
        var tableX = mapGrid.randomTable[xIdx];
        var tableY = mapGrid.randomTable[yIdx];
        float curGridW = mapGrid.wSize - (xPadding * 2f);
        float curGridH = mapGrid.hSize - (yPadding * 2f);

        int genCnt = 0;
        for(int i = 0; i < mapGrid.lstSelection.Count; i++)
        {
            int gridIdx = mapGrid.lstSelection[i];
            var gLine = mapGrid.arLine[gridIdx];

            float left = gridIdx * mapGrid.wSize + xPadding;

            for(int j = 0; j < gLine.selectedNum; j++)
            {
                int rIdx = gLine.arSelected[j];
                // Rows go downward from topY in steps of hSize, and padding insets each cell on
                // all sides. For example, with wSize 40 and xPadding 5, x falls between gridIdx*40
                // + 5 and gridIdx*40 + 35.
                float top = gLine.topY - rIdx * mapGrid.hSize - yPadding;

                mapGrid.genPositions[genCnt++] = new Vector2(left + curGridW * tableX[xRandomIdx++], top - curGridH * tableY[yRandomIdx++]);
            }
        }
    }

    public Vector2[] GetSelectedGridGenPositions()
    {
        return mapGrid != null ? mapGrid.genPositions : null;
    }
    #region unity
    /// <summary>
    /// Fixeds the update.
    /// </summary>
    private void FixedUpdate()
    {
        if (arSortObstacle != null)
        {
            // Nothing is culled before the game starts or after every obstacle has passed behind
            // the camera.
            if (obsStartIdx >= arSortObstacle.Length ||
                !SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.startedGame)
            {
                return;
            }

            int arCnt = arSortObstacle.Length;
            float tmpX = cameraMove.targetPos.x;

            float tmpBack = tmpX + backDist;
            // Obstacles that fall behind the back edge are hidden for good, because obsStartIdx
            // never moves back.
            if(arSortObstaclePos[obsStartIdx] < tmpBack)
            {
                while(obsStartIdx < arCnt)
                {
                    if(arSortObstaclePos[obsStartIdx] >= tmpBack)
                    {
                        break;
                    }
                    arSortObstacle[obsStartIdx].gameObject.SetActive(false);
                    obsStartIdx++;
                }

                if(arSortObstacle.Length <= obsStartIdx)
                {
                    return;
                }
            }

            if(obsEndIdx + 1 < arSortObstacle.Length)
            {
                float tmpFront = tmpX + frontDist;
                // Obstacles are shown up to and including the first one past the front edge. The
                // next pass then starts from the obstacle after it.
                if(arSortObstaclePos[obsEndIdx + 1] <= tmpFront)
                {
                    obsEndIdx++;
                    while(obsEndIdx < arSortObstacle.Length)
                    {
                        arSortObstacle[obsEndIdx].gameObject.SetActive(true);
                        if(arSortObstaclePos[obsEndIdx] > tmpFront)
                        {
                            break;
                        }
                        obsEndIdx++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        cameraMove = null;
        playerCamera = null;
        playerCameraTrs = null;

        if (mapGrid != null)
        {
            mapGrid.Destroy();
        }
    }
    #endregion unity
}
