using UnityEngine;

/// <summary>
/// Adds nValue or fValue, then passes the result down the chain; the last link returns it.
/// </summary>
[System.Serializable]
public class AddAttribute : ExpAttribute
{
    public override int _CalcInt(int _value)
    {
        return (next != null) ? next._CalcInt(_value + nValue) : _value + nValue;
    }

    /// <summary>
    /// The tenacity rate scales only this step's operand, and only when applyTenacity is set; later
    /// links always get 1, so it is never applied twice.
    /// </summary>
    public override float _CalcFloat(float _value, float _tenacityRate = 1.0f)
    {
        return (next != null)
                ? next._CalcFloat(_value + (fValue * ((applyTenacity) ? _tenacityRate : 1.0f)), 1.0f)
                : _value + (fValue * ((applyTenacity) ? _tenacityRate : 1.0f))
                ;
    }
}

/// <summary>
/// Subtracts the operand; e.g. 10 with fValue 3 and tenacity 0.5 gives 8.5.
/// </summary>
[System.Serializable]
public class SubAttribute : ExpAttribute
{
    public override int _CalcInt(int _value)
    {
        return (next != null) ? next._CalcInt(_value - nValue) : _value - nValue;
    }

    public override float _CalcFloat(float _value, float _tenacityRate = 1.0f)
    {
        return (next != null)
                ? next._CalcFloat(_value - fValue * ((applyTenacity) ? _tenacityRate : 1.0f), 1.0f)
                : _value - fValue * ((applyTenacity) ? _tenacityRate : 1.0f)
                ;
    }
}

/// <summary>
/// Multiplies; in _CalcInt an int overflow wraps silently, as C# arithmetic is unchecked by
/// default.
/// </summary>
[System.Serializable]
public class MulAttribute : ExpAttribute
{
    public override int _CalcInt(int _value)
    {
        return (next != null) ? next._CalcInt(_value * nValue) : _value * nValue;
    }

    public override float _CalcFloat(float _value, float _tenacityRate = 1.0f)
    {
        return (next != null)
                ? next._CalcFloat(_value * fValue * ((applyTenacity) ? _tenacityRate : 1.0f), 1.0f)
                : _value * fValue * ((applyTenacity) ? _tenacityRate : 1.0f)
                ;
    }
}

/// <summary>
/// Integer division truncates toward zero and throws on a zero nValue; float division by zero gives
/// infinity or NaN.
/// </summary>
[System.Serializable]
public class DivAttribute : ExpAttribute
{
    public override int _CalcInt(int _value)
    {
        return (next != null) ? next._CalcInt(_value / nValue) : _value / nValue;
    }

    /// <summary>
    /// The tenacity rate scales the divisor, so a rate of 0.5 doubles the result rather than
    /// halving it.
    /// </summary>
    public override float _CalcFloat(float _value, float _tenacityRate = 1.0f)
    {
        return (next != null)
                ? next._CalcFloat(_value / (fValue * ((applyTenacity) ? _tenacityRate : 1.0f)), 1.0f)
                : _value / (fValue * ((applyTenacity) ? _tenacityRate : 1.0f))
                ;
    }
}

/// <summary>
/// Replaces the incoming value, so any steps before this one in the chain have no effect on the
/// result.
/// </summary>
[System.Serializable]
public class SetAttribute : ExpAttribute {
    public override bool _CalcBool(bool _value)
    {
        return (next != null) ? next._CalcBool(bValue) : bValue;
    }

    public override int _CalcInt(int _value)
    {
        return (next != null) ? next._CalcInt(nValue) : nValue;
    }

    // 타입에 따른 계산해서 값 내놓기
    public override float _CalcFloat(float _value, float _tenacityRate = 1.0f)
    {
        return (next != null)
                ? next._CalcFloat(fValue * ((applyTenacity) ? _tenacityRate : 1.0f), 1.0f)
                : fValue * ((applyTenacity) ? _tenacityRate : 1.0f)
                ;
    }
}

/// <summary>
/// Moves straight ahead while toggling between rising and falling every riseToggleTime seconds,
/// which makes the racer bob.
/// </summary>
public class DirectMoveController : Controller
{
    private float curTime = 0;
    public float riseToggleTime = 0.5f;
    public override void MoveProcess(Transform targetTrs, bool isGoalin)
    {
        if (!stop)	//Game is not Stoped
        {
            // Counted in fixed-step time, so this is meant to run from FixedUpdate.
            curTime += Time.fixedDeltaTime;
            if (curTime >= riseToggleTime)
            {
                curTime = 0;
                if (isRising) //상승중이다
                {
                    Fall();
                }
                else
                {
                    Rise();
                }
            }

            // Speed eases toward calcMaxSpeed from either side and is clamped so it never
            // overshoots.
            if (_curMoveSpeed < calcMaxSpeed)
            {
                _curMoveSpeed += acceleration * Time.fixedDeltaTime * calcFrameSpeed;
                if (_curMoveSpeed > calcMaxSpeed)
                {
                    _curMoveSpeed = calcMaxSpeed;
                }
            }
            else if (_curMoveSpeed > calcMaxSpeed)
            {
                _curMoveSpeed -= PlayMng.Instance.decreaseSpeed * Time.fixedDeltaTime * calcFrameSpeed;
                if (_curMoveSpeed < calcMaxSpeed)
                {
                    _curMoveSpeed = calcMaxSpeed;
                }
            }

            if (isRising)
            {
                // bTemp marks the first frame after a direction change; the carried vertical speed
                // is divided once by upSet or downSet to damp the switch.
                if (!bTemp)
                {
                    bTemp = true;
                    _curRiseSpeed /= upSet;
                }
                _curRiseSpeed += riseAcceleration * Time.fixedDeltaTime * calcFrameSpeed;
                if (_curRiseSpeed > calcRiseMaxSpeed)
                {
                    _curRiseSpeed = calcRiseMaxSpeed;
                }
            }
            else
            {
                if (bTemp)
                {
                    bTemp = false;
                    _curRiseSpeed /= downSet;
                }
                _curRiseSpeed -= fallAcceleration * Time.fixedDeltaTime * calcFrameSpeed;
                if (_curRiseSpeed < -calcFallMaxSpeed)
                {
                    _curRiseSpeed = -calcFallMaxSpeed;
                }

            }
            // Uses the curMoveSpeed and curRiseSpeed properties rather than the backing fields
            // just updated.
            movedVector = new Vector3(curMoveSpeed, curRiseSpeed);
            targetTrs.position += movedVector * Time.fixedDeltaTime * calcFrameSpeed;
        }
    }
}
