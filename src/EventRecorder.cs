using UnityEngine;
using UnityEngine.Networking;
using System;

//Controller 행동 저장 처리
[Serializable]
public class EventRecordKey : RecordKey
{
    /// <summary>
    /// A key that stores only an event type and the frame it happened on.
    /// </summary>
    public RECORD_TYPE recordType;

    public EventRecordKey(int _frame, RECORD_TYPE _recordType)
        : base(_frame)
    {
        recordType = _recordType;
    }
}

public class EventRecorder : Recorder
{
    bool prevRise = false;

    //매 프레임 실행
    public override void ForcedFixedUpdate()
    {
        // Records only changes in rising state, not every frame, so replay depends on starting
        // from the same initial state.
        if (prevRise != controller.isRising)
        {
            prevRise = controller.isRising;
            Record(controller.isRising ? RECORD_TYPE.RISE : RECORD_TYPE.FALL);
        }
    }

    protected void Record(RECORD_TYPE type)
    {
        //입력된 Event Type와 현재 Frame 정보를 EventRecordKey 구조체로 만들어 리스트에 추가
        lstRecordKey.Add(new EventRecordKey((int)controller.curFrame, type));
    }

    public override void OnArrivedGoal(PlayerData playerData)
    {
        Record(RECORD_TYPE.GOAL);
    }
}
