using UnityEngine;

public class StartHeroineController : StartAIController
{
    private RECORD_TYPE nextControl;
    private float nextTapDist;
    private float addHeight;
    private bool lastTap;
    private Vector3 lastPos;

    private bool firstTap = true;

    private float tapDist;
    /// <summary>
    /// Picks the heroine, tap-tap or single-tap start path; tap-tap is always used when turnPos
    /// equals firstPos.
    /// </summary>
    public override bool InitiateAI(int idx)
    {
        base.InitiateAI(idx);

        if (isHeroine)
        {
            moveFunc = HeroineMoveProcess;
            return true;
        }
        float ortho = MapMng.Instance.ortho;
        Vector2 tmpuseTp = turnPos - firstPos;
        tmpuseTp = tmpuseTp.normalized;
        // One in three AI racers tries the single-tap path.
        bool rand_jukTap = Random.Range(0, 3) == 0;

		if (rand_jukTap == false || tmpuseTp.sqrMagnitude <= float.Epsilon)
        {
            Debug.Log("forcedTapTap");
            tapDist = Random.Range(5, 30);
            nextControl = turnControl;

            float readyDist = PlayMng.Instance.aiDistance / 10f * Random.Range(1, 10);
            Debug.Log("readyDist: " + readyDist);
            // Position of the first tap, counted back from x = 0; later taps come every tapDist
            // units.
            nextTapDist = PlayMng.Instance.aiDistance - readyDist + tapDist * 0.5f;
            // Height added per fixed step so that, at maxSpeed, the racer climbs from startPos.y
            // to firstPos.y across aiDistance.
            addHeight = (firstPos.y - startPos.y) / (PlayMng.Instance.aiDistance / maxSpeed / Time.fixedDeltaTime);

            moveFunc = TapTapMoveProcess;
            return true;
        }
        else if(rand_jukTap == true)
        {
            Debug.Log("forcedJukk");
            nextControl = turnControl;

            // 다음 위치 계산(화면 상단과, 하단)
            // 상단의 다음위치 계산은 마지막에 turnPos가 해주고
            float useNextPos = nextControl == RECORD_TYPE.RISE ? (ortho - firstPos.y) : (firstPos.y + ortho);
            nextTapDist = -useNextPos;
            moveFunc = JJUKJJUKMoveProcess;

            Keyframe[] keys = new Keyframe[2];
            // Gives a start slope of 0 and an end slope of tan 65°, so the final approach
            // steepens.
            float t = -Mathf.Tan(0f);
            keys[0] = new Keyframe(0f, 0f);
            t = Mathf.Tan(65f * Mathf.Deg2Rad);
            keys[1] = new Keyframe(1f, 1f, t, t);

            curve = new AnimationCurve(keys);

            return true;
        }

        return false;
    }

    public override void ForcedFixedUpdate()
    {
        base.ForcedFixedUpdate();

        // Touches drive the heroine only while the game is running and ready; with no touch while
        // rising, the press is released.
        bool action = PlayMng.Instance.isPause == false && isHeroine == true && PlayMng.Instance.ready == true;
        if (action == true)
        {
            if (Input.touchCount > 0)
            {
                switch (Input.GetTouch(0).phase)
                {
                    case TouchPhase.Began:
                    case TouchPhase.Stationary:
                    case TouchPhase.Moved:
                        OnPress(true);
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        OnPress(false);
                        break;
                }
            }
            else if (isRising)
            {
                OnPress(false);
            }
        }// action

        //상승음 시작
        if (isHeroine)
        {
            // Starts and stops the rise sound exactly once on each change of rising or stun state.
            if (!playMoveUpSound && isRising && !stun)
            {
                playMoveUpSound = true;
                PlayMng.Instance.PlayHeroineMoveUpSound();
            }
            else if (playMoveUpSound && (!isRising || stun))
            {
                playMoveUpSound = false;
                PlayMng.Instance.StopHeroineMoveUpSound();
            }
        }
    }

    private void HeroineMoveProcess(Transform targetTrs)
    {
        BaseMoveProcess(targetTrs);
        MapMng.Instance.CheckEnvSound(character.trs);
    }

    public override void Retire(PlayerData playerData)
    {
        PlayMng.Instance.UploadRetire(playerData, character.coin);
        MapMng.Instance.EndCameraVerticalFollow();
        base.Retire(playerData);
    }

    private void TapTapMoveProcess(Transform targetTrs)
    {
        if (targetTrs.position.x >= -nextTapDist)
        {
            switch (nextControl)
            {
                case RECORD_TYPE.RISE:
                    Rise();
                    nextControl = RECORD_TYPE.FALL;
                    break;
                case RECORD_TYPE.FALL:
                    Fall();
                    nextControl = RECORD_TYPE.RISE;
                    break;
            }

            nextTapDist -= tapDist;

            // Once the next tap position would pass x = 0, the racer stops tapping and blends
            // straight toward firstPos.
            if(nextTapDist < float.Epsilon)
            {
                lastTap = true;
                lastPos = targetTrs.position;
            }
        }

        BaseMoveProcess(targetTrs);
        if(lastTap)
        {
            Vector3 pos = targetTrs.position;
            // Progress from lastPos to x = 0; lastPos.x is negative, so the ratio goes from 0 to
            // 1.
            float ratio = (pos.x - lastPos.x) / -lastPos.x;
            pos.y = lastPos.y * (1f - ratio) + firstPos.y * ratio;
            targetTrs.position = pos;
        }
        else
            targetTrs.position += new Vector3(0f, addHeight, 0f);
    }

    private void JJUKJJUKMoveProcess(Transform targetTrs)
    {
        // A single press at the start, then one more at nextTapDist before the curve blend.
        if (firstTap == true)
        {
            switch (nextControl)
            {
                case RECORD_TYPE.RISE:
                    Rise();
                    nextControl = RECORD_TYPE.FALL;
                    break;
                case RECORD_TYPE.FALL:
                    Fall();
                    nextControl = RECORD_TYPE.RISE;
                    break;
            }
            firstTap = false;
        }
        BaseMoveProcess(targetTrs);

        if (lastTap)
        {
            Vector3 pos = targetTrs.position;
            float ratio = (pos.x - lastPos.x) / -lastPos.x;
            float axisY = curve.Evaluate(ratio);
            pos.y = lastPos.y * (1f - axisY) + firstPos.y * axisY;
            targetTrs.position = pos;
        }

        if (!lastTap)
        {
            if (targetTrs.position.x >= nextTapDist)
            {
                lastTap = true;
                lastPos = targetTrs.position;
                switch (nextControl)
                {
                    case RECORD_TYPE.RISE:
                        Rise();
                        break;
                    case RECORD_TYPE.FALL:
                        Fall();
                        break;
                }
            }
        }
    }
}
