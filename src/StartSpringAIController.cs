using UnityEngine;

/// <summary>
/// Start AI that taps at random and then follows a spline to firstPos and turnPos.
/// </summary>
public class StartSpringAIController : StartAIController
{
    #region PTRIVATE MEMBER

    private int riseTurnPercent = MAX_TURN_PERCENT;
    private int fallTurnPercent = MAX_TURN_PERCENT;

    private Keyframe[] keys;
    private Vector2 curveStartPos = Vector2.zero;
    private Vector2 prevPos = Vector2.zero;

    #endregion

    #region CONSTANTS

    private const int MAX_TURN_PERCENT = 30;
    private const int MIN_TURN_PERCENT = 10;

    #endregion

    public override bool InitiateAI(int idx)
    {
        base.InitiateAI(idx);

        CalcTurnPercent();
        moveFunc = TapTapMoveProcess;

        //캐릭터의 최대 내려가는 경사도, 최저(최고) 정점,시작 경사도
        Vector2 useTp = turnPos - firstPos;

        // Angle of the turn segment from the x axis, signed by its y so the slope keeps its
        // direction.
        float toDot =Vector2.Dot(Vector2.right, useTp.normalized);
        float radian = useTp.y < 0.0f ? -Mathf.Acos(toDot) : Mathf.Acos(toDot);
        float endTurnSlope=Mathf.Tan(radian);
        float beginSlope = endTurnSlope * 0.1f;
        
        //끝지점 높이의 수평 직선
        Vector2 endLine = new Vector2(-100f, turnPos.y);
        
        //turnPos 기점으로 firstPos의 대칭 위치 vector2
        Vector2 lineDir = firstPos - turnPos;
        Vector2 center = turnPos + lineDir / 2.0f;
        Vector2 normalDir = new Vector2(-lineDir.y, lineDir.x);
        Vector2 normalPoint = center + normalDir.normalized * 100f;
        Vector2 crossPoint;
        
        // Starts the curve where the horizontal line at turnPos.y meets the perpendicular bisector
        // of firstPos to turnPos; this is used only when that point lies at x ≤ 0.
        if (BuddyUtil.LineIntersection2D(out crossPoint, turnPos, endLine, center, normalPoint) && crossPoint.x < float.Epsilon)
        {
            float crossDist = (firstPos - crossPoint).magnitude;
            curveStartPos = crossPoint + Vector2.up * crossDist; 
            // keys[0] stays empty until ChangeToCurveMoving fills it with the racer's position at
            // the switch.
            keys = new Keyframe[4];
            keys[1] = new Keyframe(curveStartPos.x, curveStartPos.y, 0f, 0f);
            keys[2] = new Keyframe(0f, firstPos.y, endTurnSlope, endTurnSlope);//최저 고정
            keys[3] = new Keyframe(turnPos.x, turnPos.y, beginSlope, beginSlope);//최고 정점
            curve = new AnimationCurve(keys);
        }
        else
        {
            curveStartPos =new Vector2(0f,firstPos.y);
            if(Mathf.Abs(turnPos.x-curveStartPos.x)> 0.2f && Mathf.Abs(turnPos.y - curveStartPos.y) > 0.2f)
            {
                keys = new Keyframe[3];
                keys[1] = new Keyframe(curveStartPos.x, curveStartPos.y, 0f, 0f);
                keys[2] = new Keyframe(turnPos.x, turnPos.y, beginSlope, beginSlope);
            }
            else
            {
                keys = new Keyframe[2];
                keys[1] = new Keyframe(curveStartPos.x, curveStartPos.y, 0f, 0f);
            }
            
            
        }

        return true;
    }

    private void CalcTurnPercent()
    {
        riseTurnPercent = UnityEngine.Random.Range(MIN_TURN_PERCENT, MAX_TURN_PERCENT + 1);
        // Scaled by the acceleration ratio so that rise and fall runs cover similar distances;
        // e.g. 20 with a ratio of 1.5 gives 30.
        fallTurnPercent = (int)(riseTurnPercent * (data.riseAcceleration / data.fallAcceleration));
    }

    private void TapTapMoveProcess(Transform targetTrs)
    {
        bool isOnPress = isRising;

        // Chance of a change each step is 1 in the current percent, so a low percent means
        // frequent flips.
        bool isRndPass = UnityEngine.Random.Range(0, 
            (isOnPress == true) ? riseTurnPercent : fallTurnPercent) == 0;
        bool curState = !isOnPress;

        if (isRndPass == true)
        {
            OnPress(curState);
            CalcTurnPercent();
        }

        BaseMoveProcess(targetTrs);

        Vector2 curPos = targetTrs.position;
        Vector2 dstToEnd = (curveStartPos - curPos).normalized;
        float toDot = Vector2.Dot(Vector2.right, dstToEnd);
        float radian = Mathf.Acos(toDot);

        // Switches to the curve once the angle toward the curve start is at least
        // springAICurveRadian.
        if (radian >= PlayMng.Instance.springAICurveRadian)
        {
            ChangeToCurveMoving(curPos);
        }

        prevPos = curPos;
    }

    private void ChangeToCurveMoving(Vector2 p)
    {
        Vector2 dir = (p - prevPos).normalized;
        float toDot = Vector2.Dot(Vector2.right, dir);
        float radian = dir.y < 0.0f ? -Mathf.Acos(toDot) : Mathf.Acos(toDot);
        // The start slope is 90% of the current heading slope, which avoids a kink at the switch.
        float turnSlope = Mathf.Tan(radian) * 0.9f;
        keys[0] = new Keyframe(p.x, p.y, turnSlope, turnSlope);

        curve = new AnimationCurve(keys);
        // ClampForever keeps y at the end key values outside the key range.
        curve.preWrapMode = WrapMode.ClampForever;
        curve.postWrapMode = WrapMode.ClampForever;
        moveFunc = CurveMoveProcess;
    }

    private void CurveMoveProcess(Transform targetTrs)
    {
        BaseMoveProcess(targetTrs);

        Vector3 curPos = targetTrs.position;
        curPos.y = curve.Evaluate(curPos.x);
        targetTrs.position = curPos;

        // Sets the press state to match the curve's direction, so the animation follows the
        // motion.
        float moveDir = curPos.y - prevPos.y;

        if (moveDir < 0.0f && isRising)
        {
            OnPress(false);
        }
        else if (moveDir >= 0.0f && !isRising)
        {
            OnPress(true);
        }

        prevPos = curPos;
    }

    public override void NextController()
    {
        // Leaves the opposite rise state to turnControl before handing over.
        isRising = (turnControl == RECORD_TYPE.RISE 
            || turnControl == RECORD_TYPE.RISE_EXT) ? false : true;

        base.NextController();
    }
}
