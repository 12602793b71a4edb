using UnityEngine;

//로켓능력 효과 정의를 위한 클래스
public class RocketAbilityAttrObject : RocketAbilityObject
{
    public AttrData[] attrs;

    /// <summary>
    /// Modifies charSource.data in place, so each call compounds on earlier changes. Attribute
    /// types not listed here are ignored.
    /// </summary>
    public override void Apply(CharacterSource charSource)
    {
        if (attrs == null || attrs.Length == 0) return;

        AttrData data;
        for (int i = 0; i < attrs.Length; i++)
        {
            data = attrs[i];
            switch (data.attrType)
            {
                case Controller.AttrType.MaxSpeed:
                    ApplyValue(ref charSource.data.maxSpeed, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.Acceleration:
                    ApplyValue(ref charSource.data.acceleration, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.RiseMaxSpeed:
                    ApplyValue(ref charSource.data.riseMaxSpeed, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.RiseAcceleration:
                    ApplyValue(ref charSource.data.riseAcceleration, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.FallMaxSpeed:
                    ApplyValue(ref charSource.data.fallMaxSpeed, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.FallAcceleration:
                    ApplyValue(ref charSource.data.fallAcceleration, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.Tenacity:
                    ApplyValue(ref charSource.data.tenacity, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.UpSet:
                    ApplyValue(ref charSource.data.upSet, data.fValue, data.calcType);
                    break;
                case Controller.AttrType.DownSet:
                    ApplyValue(ref charSource.data.downSet, data.fValue, data.calcType);
                    break;
            }
        }
    }

    /// <summary>
    /// calcType: 0 adds, 1 subtracts, 2 multiplies, 3 divides, 4 sets, and any other value leaves
    /// data unchanged.
    /// </summary>
    void ApplyValue(ref float data, float val, int calcType)
    {
        switch (calcType)
        {
            case 0: //Add
                data += val;
                break;
            case 1: //Sub
                data -= val;
                break;
            case 2: //Mul
                data *= val;
                break;
            case 3: //Div
                // A divisor within float.Epsilon of zero leaves the value unchanged instead of
                // producing infinity or NaN.
                data = (val < -float.Epsilon || val > float.Epsilon) ? data / val : data;
                break;
            case 4: //Set
                data = val;
                break;
        }
    }
}
