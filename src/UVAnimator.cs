using UnityEngine;

/// <summary>
/// Steps a texture through frames of a uc by vc tile sheet, or swaps sprites, either linearly over
/// totalTime or by sampling a curve; the mode is chosen once in Reset.
/// </summary>
public class UVAnimator : MonoBehaviour
{	
    public int uc = 2;
    public int vc = 2;

    public int totalFrame = 4;
    public float totalTime = 1.0f;

    public AnimationCurve curve = new AnimationCurve();

    public bool useSprites;

    public bool isGroup;
    public SpriteRenderer spriteRenderer;
    public Sprite[] arSprite;
    public SpriteRenderer[] arGroupRenderer;
    /// <summary>
    /// RESIZE_GROUP_ARRAY_FLAG has no reader in this class.
    /// </summary>
    private const int RESIZE_GROUP_ARRAY_FLAG = 0x09;

    public int startFrame;

    public Material material;

    public bool useUVFlow;
    public float uFlowPerSecond = 0.0f;
    public float vFlowPerSecond = 0.0f;
    private Vector2 flowedUV = Vector2.zero;

    protected float curFrame;
    protected float curTime;

    private float tw; //tile x
    private float th; //tile y
    private float tx; //offset x
    private float ty; //offset y

    private Vector2 uv = Vector2.zero;

    private delegate void AnimationProcess();
    private AnimationProcess aniFunc;

    private int prevIdx;

    private bool play { get; set; }

    private int curFrameIdx;
    private float animatedTime;

    private int groupNum;
    private int groupStartIdx;
    private int groupEndIdx;
    private float[] arGroupPos;

    /// <summary>
    /// Static, so every instance shares the window measured on the first group update that finds it
    /// below zero.
    /// </summary>
    private static float backDist = -1.0f;
    private static float frontDist = -1.0f;

    private Renderer rdr;

    void Awake()
    {
		// Reset runs before rdr is assigned, so nothing it calls may depend on rdr.
		Reset();
        
        rdr = renderer;

        play = true;
        // Group sprite mode drives arGroupRenderer instead of this object's renderer, so no
        // material is taken from it.
        if (!useSprites || !isGroup)
        {
            if (material == null && rdr != null) {
                material = rdr.sharedMaterial;
            }
        }
    }

    public void Play()
    {
        if (!useSprites || !isGroup)
        {
            if (rdr != null)
            {
                rdr.enabled = true;
            }
        }
        else
        {
            if (arGroupRenderer != null) {
                for (int idx = 0; idx < arGroupRenderer.Length; idx++)
                {
                    arGroupRenderer[idx].enabled = true;
                }
            }
        }

        play = true;
    }

    public void Stop()
    {
        if (!useSprites || !isGroup)
        {
            if (rdr != null)
            {
                rdr.enabled = false;
            }
        }
        else 
        {
            if (arGroupRenderer != null) {
                for (int idx = 0; idx < arGroupRenderer.Length; idx++)
                {
                    arGroupRenderer[idx].enabled = false;
                }
            }
        }

        play = false;

        // Rewinds to startFrame so the next Play starts from the first frame rather than where it
        // stopped.
        curFrame = startFrame;
        curFrameIdx = (int)curFrame;
        prevIdx = startFrame;

        curTime = 0.0f;
        animatedTime = 0.0f;

        if (!useSprites) {
            tw = 1.0f / uc;
            th = 1.0f / vc;
            uv = Vector2.zero;
            flowedUV = Vector2.zero;

            UpdateMtrlOffset();
        }
    }

    public void Pause(bool pause)
    {
        // Deactivating the object also stops Update, so curTime freezes while paused.
        gameObject.SetActive(!pause);
    }

	public void Reset()
	{
        curFrame = startFrame;
        curFrameIdx = (int)curFrame;

        if (useSprites) {
            // With no group renderers the single-sprite path is used even when isGroup is set.
            if (!isGroup || arGroupRenderer == null || arGroupRenderer.Length == 0)
            {
                // A curve needs at least two keys to span a range; with fewer, frames advance
                // linearly over totalTime.
                if (curve == null || curve.length < 2)
                {
                    aniFunc = NoCurveSpriteAnimation;
                }
                else
                {
                    aniFunc = CurveSpriteAnimation;
                }
            }
            else
            {
                if (curve == null || curve.length < 2)
                {
                    aniFunc = NoCurveSpriteGroupAnimation;
                }
                else
                {
                    aniFunc = CurveSpriteGroupAnimation;
                }

                groupNum = arGroupRenderer.Length;
                arGroupPos = new float[groupNum];

                for (int idx = 0; idx < groupNum; idx++)
                {
                    arGroupPos[idx] = arGroupRenderer[idx].transform.position.x;
                }

                // Window indices start at the first group and only move forward, so groups must be
                // ordered by increasing x.
                groupStartIdx = 0;
                groupEndIdx = 0;
            }
        }
        else {
            tw = 1.0f / uc;
            th = 1.0f / vc;
            uv = Vector2.zero;
            flowedUV = Vector2.zero;

            UpdateMtrlOffset();

            // With a single frame there is nothing to step through, so only the scrolling offset
            // is applied.
            if (totalFrame > 1) {
                if (curve == null || curve.length < 2)
                {
                    prevIdx = startFrame;
                    aniFunc = NoCurveAnimation;
                }
                else
                {
                    aniFunc = CurveAnimation;
                }
            }
            else {
                aniFunc = UVFlowAnimation;
            }
        }
	}
	
    void Update()
    {
        if (!play)
        {
            return;
        }

        animatedTime += Time.deltaTime;
        curTime += Time.deltaTime;

        aniFunc();
    }

    private void NoCurveAnimation()
    {
        // Loops every totalTime seconds; with totalTime 1 and totalFrame 4, curTime 1.3 gives
        // curFrame 1.2 and index 1.
        curFrame = (curTime % totalTime) / totalTime * totalFrame;
        // The modulo keeps the index below totalFrame even if rounding makes curFrame reach
        // totalFrame.
        curFrameIdx = (int)curFrame % totalFrame;

        // The offset is written only when the frame index changes, not every update.
        if (prevIdx != curFrameIdx)
        {
            prevIdx = curFrameIdx;

            UpdateMtrlOffset();
        }

        if (useUVFlow == true) {
            UVFlowAnimation();
        }
    }

    private void UVFlowAnimation()
    {
        flowedUV = flowedUV + new Vector2(Time.deltaTime * uFlowPerSecond, Time.deltaTime * vFlowPerSecond);
        material.mainTextureOffset = uv + flowedUV;
    }

    private void CurveAnimation()
    {
        // The curve is evaluated at raw curTime, so the frame follows its last value once curTime
        // passes the final key.
        curFrame = curve.Evaluate(curTime);
        curFrameIdx = (int)curFrame % totalFrame;

        if (prevIdx != curFrameIdx)
        {
            prevIdx = curFrameIdx;

            UpdateMtrlOffset();
        }

        if (useUVFlow == true)
        {
            UVFlowAnimation();
        }
    }

    private void NoCurveSpriteAnimation()
    {
        curFrame = (curTime % totalTime) / totalTime * totalFrame;
        curFrameIdx = (int)curFrame % totalFrame;

        if (prevIdx != curFrameIdx)
        {
            prevIdx = curFrameIdx;
            
            UpdateSprite();
        }
    }

    private void CurveSpriteAnimation()
    {
        curFrame = curve.Evaluate(curTime);
        curFrameIdx = (int)curFrame % totalFrame;

        if (prevIdx != curFrameIdx)
        {
            prevIdx = curFrameIdx;

            UpdateSprite();
        }
    }

    private void NoCurveSpriteGroupAnimation()
    {
        curFrame = (curTime % totalTime) / totalTime * totalFrame;
        curFrameIdx = (int)curFrame % totalFrame;

        if (prevIdx != curFrameIdx)
        {
            prevIdx = curFrameIdx;

            UpdateGroupSprites();
        }
    }

    private void CurveSpriteGroupAnimation()
    {
        curFrame = curve.Evaluate(curTime);
        curFrameIdx = (int)curFrame % totalFrame;

        if (prevIdx != curFrameIdx)
        {
            prevIdx = curFrameIdx;

            UpdateGroupSprites();
        }
    }

    private void UpdateSprite()
    {
        spriteRenderer.sprite = arSprite[curFrameIdx];
    }

    private void UpdateGroupSprites()
    {
        // Every group has already fallen behind the window, so there is nothing left to update.
        if (groupNum <= groupStartIdx) {
            return;
        }

        if (!PlayMng.Instance.ready)
        {
            return;
        }

        if (backDist < 0) {
            // The window spans two ortho sizes behind the heroine to four ahead; with ortho 5 it
            // runs from -10 to +20 around her flight distance.
            backDist = -MapMng.Instance.ortho * 2;
            frontDist = MapMng.Instance.ortho * 4;
        }

        float heroinePos = PlayMng.Instance.GetHeroineFlightDistance();
        float backValue = heroinePos + backDist;

        // Advances the start past every group now behind the window; indices never move back, so a
        // group left behind is not updated again.
        if (arGroupPos[groupStartIdx] < backValue)
        {
            groupStartIdx++;

            while (groupStartIdx < groupNum)
            {
                if (arGroupPos[groupStartIdx] >= backValue)
                {
                    break;
                }

                groupStartIdx++;
            }

            if (groupNum <= groupStartIdx) {
                return;
            }
        }

        // Extends the end to cover groups that have come within the front edge of the window.
        if (groupEndIdx + 1 < groupNum)
        {
            float frontValue = heroinePos + frontDist;

            if (arGroupPos[groupEndIdx + 1] <= frontValue)
            {
                groupEndIdx ++;

                while (groupEndIdx < groupNum)
                {
                    if (arGroupPos[groupEndIdx] > frontValue)
                    {
                        break;
                    }

                    groupEndIdx++;
                }

                // The loop can run one past the last group when all remaining positions are within
                // range.
                groupEndIdx = Mathf.Min(groupEndIdx, groupNum - 1);
            }
        }

        Sprite updatedSprite = arSprite[curFrameIdx];

        for (int idx = groupStartIdx; idx <= groupEndIdx; idx++)
        {
            arGroupRenderer[idx].sprite = updatedSprite;
        }
    }

    void ResizeGroupArray()
    {
    }

    private void UpdateMtrlOffset()
    {
        tx = (curFrameIdx % uc) * tw;
        // Row counts from the bottom of the texture; with uc 2, vc 2, totalFrame 4, frame 0 gives
        // tx 0 and ty 0.5, which is the top-left tile.
        ty = (vc - 1 - curFrameIdx / uc) * th;

        uv = new Vector2(tx, ty);

        if (material != null)
        {
            material.mainTextureOffset = uv;
        }
    }

    #region Inspector Functions
    /// <summary>
    /// Editor helper that sets the quad's four UVs to cover exactly one tile, starting at the
    /// bottom-left.
    /// </summary>
    public void ChangedUVNum()
    {
        // Clamps startFrame before checking it against the tile count.
        if (startFrame >= totalFrame)
        {
            startFrame = totalFrame - 1;
        }

        int num = uc * vc;

        if (startFrame >= num) {
            Debug.LogError("Invalid start index. start index: " + startFrame + ", uc: " + uc + ", vc: " + vc + ", total num: " + num);

            return;
        }

        MeshFilter mf = GetComponent<MeshFilter>();

        if (mf == null || mf.sharedMesh == null) {
            Debug.LogWarning("Failed to find mesh. Check MeshFilter and Mesh");

            return;
        }

        Mesh m = mf.sharedMesh;
        
        float w = 1.0f / uc;
        float h = 1.0f / vc;
        
        float x = 0;
        float y = 0;

        // Vertex order 0 to 3 must match the quad mesh's vertex order, or the tile appears
        // flipped.
        Vector2[] vtMap = new Vector2[4]{
            new Vector2(x, y + h), //0
            new Vector2(x + w, y + h), //1
            new Vector2(x, y), //2
            new Vector2(x + w, y) //3
        }; 

        m.uv = vtMap;  
    }

    public void AdjustFrame()
    {
        if (rdr == null) {
            rdr = renderer;
        }

        if (rdr == null) {
            Debug.LogWarning("Failed to get renderer. Check MeshRenderer.");
            return;
        }

        Material m = rdr.sharedMaterial;
        
        if (m == null)
        {
            Debug.LogWarning("Failed to get material. Check MeshRenderer.material.");
            return;
        }

        // There can be no more frames than tiles on the sheet.
        if (totalFrame >= (uc * vc))
        {
            totalFrame = uc * vc;
        }

        if (startFrame >= totalFrame)
        {
            startFrame = totalFrame - 1;
        }

        curFrame = startFrame;
        curFrameIdx = (int)curFrame;

        if (!useSprites)
        {
            UpdateMtrlOffset();
        }
        else
        {
            if (!isGroup)
            {
                UpdateSprite();
            }
        }

        // Pins the curve to run from time 0 to totalTime; a default curve maps 0 to frame 0 and
        // totalTime to totalFrame.
        if (curve != null)
        {
            if (curve.length < 2)
            {
                Keyframe[] arCurveKey = new Keyframe[2]{
                    new Keyframe(0, 0),
                    new Keyframe(totalTime, totalFrame)
                };

                curve.keys = arCurveKey;
            }
            else
            {
                Keyframe firstKey = curve.keys[0];

                if (firstKey.time != 0)
                {
                    // Keyframes are immutable in place, so the key is removed and re-added at time
                    // 0 with the same value and tangents.
                    curve.RemoveKey(0);
                    curve.AddKey(new Keyframe(0, firstKey.value, firstKey.inTangent, firstKey.outTangent));
                }

                // The variable is reused for the last key here.
                firstKey = curve.keys[curve.length - 1];

                if (firstKey.time != totalTime)
                {
                    curve.RemoveKey(curve.length - 1);
                    curve.AddKey(new Keyframe(totalTime, firstKey.value, firstKey.inTangent, firstKey.outTangent));
                }
            }
        }
    }
    #endregion

    void OnDestroy() {
        rdr = null;

        arGroupPos = null;
    }
}
