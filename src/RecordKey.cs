using UnityEngine;
using System;

//캐릭터의 행동 녹화를 위한 데이터 구조체
[Serializable]
public class RecordKey
{
    /// <summary>
    /// Float, so it can hold fractional controller frames.
    /// </summary>
    public float frame;

    public RecordKey(float _frame)
    {
        frame = _frame;
    }
}
