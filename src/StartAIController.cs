using UnityEngine;

/// <summary>
/// Scripted start run; reaching x = 0 hands over to the next controller.
/// </summary>
public class StartAIController : Controller
{
    protected delegate void aiMoveFunc(Transform targetTrs);

    public bool isHeroine { get; set; }
    public Vector2 turnPos;     //끝 위치
    public Vector2 firstPos;        //아래쪽 고점 위치
    public float firstSpeed;        // 속도
    public RECORD_TYPE turnControl;
    public AnimationCurve curve;

    protected int playerIdx;
    protected aiMoveFunc moveFunc;
    protected Vector2 startPos;

    /// <summary>
    /// moveFunc must be set here before MoveProcess runs, or the delegate call throws.
    /// </summary>
    public virtual bool InitiateAI(int idx)
    {
        playerIdx = idx;
        startPos = transform.position;
        moveFunc = DirectMoveProcess;

        return true;
    }

    public override void MoveProcess(Transform targetTrs, bool isGoalin)
    {
        moveFunc(targetTrs);

        // Reaching x = 0 ends the start run.
        if(targetTrs.position.x >= 0f)
        {
            NextController();
        }
    }

    protected void BaseMoveProcess(Transform targetTrs)
    {
        base.MoveProcess(targetTrs, false);
    }

    private void DirectMoveProcess(Transform targetTrs)
    {
        if (_curMoveSpeed > calcMaxSpeed)
        {
            _curMoveSpeed -= PlayMng.Instance.decreaseSpeed * Time.fixedDeltaTime * calcFrameSpeed;
            if (_curMoveSpeed < calcMaxSpeed)
            {
                _curMoveSpeed = calcMaxSpeed;
            }
        }

        Vector3 pos = targetTrs.position;
        // Unlike the other controllers this step ignores calcFrameSpeed.
        pos.x += _curMoveSpeed * Time.fixedDeltaTime;
        // y is linear in x from startPos to firstPos; equal x values for the two points would
        // divide by zero.
        pos.y = startPos.y + (firstPos.y - startPos.y) * ((pos.x - startPos.x) / (firstPos.x - startPos.x));
        targetTrs.position = pos;
    }

    public override void NextController()
    {
        base.NextController();
        PlayMng.Instance.EndAIController(playerIdx);
    }
}
